<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Library/MasterPages/PopUpCadastro.Master" Inherits="ControleAcesso.WebForms.Perfil.CadPerfil" %>
<asp:Content ID="Campos" ContentPlaceHolderID="ContentCampos" runat="server">
    <dx:ASPxPageControl ID="ASPxPageControl1" runat="server">
        <TabPages>
            <dx:TabPage Text="Perfil">
                <ContentCollection>
                    <dx:ContentControl ID="ContentControl1" runat="server">
                        <p>
                            <asp:Label ID="Label6" runat="server" Text="Código:" />
                            <utils:TextBoxUtils ID="txtCodigo" runat="server" CampoBanco="IDPERFIL" NomeCampo="Código" ReadOnly="true" />
                        </p>
                        <p>
                            <asp:Label ID="Label2" runat="server" Text="Descrição:" />
                            <utils:TextBoxUtils ID="txtDesc" runat="server" CampoBanco="DESCRICAO" NomeCampo="Descrição" Required="true" MaxLength="100" />
                        </p>
                        <p>
                            <asp:Label ID="Label7" runat="server" Text="Módulo:" />
                            <utils:DropDownListUtils ID="ddlModulo" runat="server" CampoBanco="IDMODULO" NomeCampo="Módulo" Required="true" />
                        </p>
                        <p>
                            <asp:Label ID="Label1" runat="server" Text="Situação:" />
                            <utils:RadioButtonListUtils ID="rbSituacao" runat="server" CampoBanco="SITUACAO" NomeCampo="Situação" Required="true" RepeatDirection="Horizontal">
                                <asp:ListItem Value="1" Text="Ativo" />
                                <asp:ListItem Value="0" Text="Inativo" />
                            </utils:RadioButtonListUtils>
                        </p>
                    </dx:ContentControl>
                </ContentCollection>
            </dx:TabPage>
            <dx:TabPage Text="Empresas">
                <ContentCollection>
                    <dx:ContentControl ID="ContentControl2" runat="server">
                        <p>
                            <asp:Label ID="Label8" runat="server" Text="Empresa:" />
                            <utils:DropDownListUtils ID="ddlEmpresa" runat="server" />
                            <dx:ASPxButton ID="btnAdd" runat="server" Text="Adicionar" OnClick="btnAdd_Click" />
                        </p>
                        <dx:ASPxGridView ID="grdItem" runat="server" KeyFieldName="IDPERFILEMPRESA">
                            <Columns>
                                <dx:GridViewCommandColumn ShowSelectCheckbox="true" Caption=" " />
                                <dx:GridViewDataTextColumn FieldName="APELIDO" Caption="Empresa" />
                                <dx:GridViewDataTextColumn FieldName="CNPJ" Caption="CNPJ" />
                            </Columns>
                        </dx:ASPxGridView>
                        <dx:ASPxButton ID="btnExcluir" runat="server" Text="Excluir Selecionadas" OnClick="btnExcluir_Click" />
                    </dx:ContentControl>
                </ContentCollection>
            </dx:TabPage>
        </TabPages>
    </dx:ASPxPageControl>
    <dx:ASPxPopupControl ID="popUp" runat="server" />
</asp:Content>
<asp:Content ID="ToolBar" ContentPlaceHolderID="ContentToolBar" runat="server">
    <dx:ASPxButton ID="btnSalvarNovo" runat="server" Text="Salvar e Novo" OnClick="btnSalvarNovo_Click" />
    <dx:ASPxButton ID="btnSalvarFechar" runat="server" Text="Salvar e Fechar" OnClick="btnSalvarFechar_Click" />
    <dx:ASPxButton ID="btnHistorico" runat="server" Text="Histórico" CausesValidation="false" OnClick="btnHistorico_Click" />
    <dx:ASPxButton ID="btnFechar" runat="server" Text="Fechar" CausesValidation="false" OnClick="btnFechar_Click" />
</asp:Content>
