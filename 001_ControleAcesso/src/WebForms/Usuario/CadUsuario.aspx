<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Library/MasterPages/PopUpCadastro.Master" Inherits="ControleAcesso.WebForms.Usuario.CadUsuario" %>
<asp:Content ID="Campos" ContentPlaceHolderID="ContentCampos" runat="server">
    <dx:ASPxPageControl ID="Paginas" runat="server" OnActiveTabChanged="Paginas_ActiveTabChanged">
        <TabPages>
            <dx:TabPage Text="Usuário">
                <ContentCollection>
                    <dx:ContentControl ID="ContentControl1" runat="server">
                        <p>
                            <asp:Label ID="Label6" runat="server" Text="Código:" />
                            <utils:TextBoxUtils ID="txtCodigo" runat="server" CampoBanco="IDUSUARIO" NomeCampo="Código" ReadOnly="true" />
                        </p>
                        <p>
                            <asp:Label ID="Label12" runat="server" Text="Tipo de Acesso:" />
                            <utils:RadioButtonListUtils ID="rbTipoAcesso" runat="server" CampoBanco="TIPOACESSO" NomeCampo="Tipo de Acesso" Required="true"
                                RepeatDirection="Horizontal" RepeatLayout="Flow" AutoPostBack="true" OnSelectedIndexChanged="rbTipoAcesso_SelectedIndexChanged">
                                <asp:ListItem Value="1" Text="Colaborador" />
                                <asp:ListItem Value="2" Text="Acesso Externo" />
                            </utils:RadioButtonListUtils>
                        </p>
                        <p>
                            <asp:Label ID="Label8" runat="server" Text="Nome Completo:" />
                            <utils:TextBoxUtils ID="txtNomeCompleto" runat="server" CampoBanco="NOMECOMPLETO" NomeCampo="Nome Completo" Required="true" MaxLength="100" />
                        </p>
                        <p>
                            <asp:Label ID="Label13" runat="server" Text="CPF:" />
                            <utils:TextBoxUtils ID="txtCPF" runat="server" CampoBanco="CPF" NomeCampo="CPF" Required="true" MaxLength="14" />
                        </p>
                        <p>
                            <asp:Label ID="Label1" runat="server" Text="E-mail:" />
                            <utils:TextBoxUtils ID="txtEmail" runat="server" CampoBanco="EMAIL" NomeCampo="E-mail" Required="true" MaxLength="100" />
                        </p>
                        <p>
                            <asp:Label ID="lblLogin" runat="server" Text="Login:" />
                            <utils:TextBoxUtils ID="txtLogin" runat="server" CampoBanco="LOGIN" NomeCampo="Login" MaxLength="30" />
                        </p>
                        <p>
                            <asp:Label ID="Label9" runat="server" Text="Situação:" />
                            <utils:RadioButtonListUtils ID="rbSituacao" runat="server" CampoBanco="SITUACAO" NomeCampo="Situação" Required="true"
                                RepeatDirection="Horizontal" RepeatLayout="Flow">
                                <asp:ListItem Value="1" Text="Ativo" />
                                <asp:ListItem Value="0" Text="Inativo" />
                            </utils:RadioButtonListUtils>
                        </p>
                        <p>
                            <asp:Label ID="Label10" runat="server" Text="Alterar Senha no Próximo Login:" />
                            <utils:RadioButtonListUtils ID="rbAltSenha" runat="server" CampoBanco="ALTSENHAPRXLOGIN" NomeCampo="Alterar Senha no Próximo Login" Required="true"
                                RepeatDirection="Horizontal" RepeatLayout="Flow">
                                <asp:ListItem Value="1" Text="Sim" />
                                <asp:ListItem Value="0" Text="Não" />
                            </utils:RadioButtonListUtils>
                            <utils:TextBoxUtils ID="txtSenha" runat="server" CampoBanco="SENHA" Visible="false" />
                        </p>
                    </dx:ContentControl>
                </ContentCollection>
            </dx:TabPage>
            <dx:TabPage Text="Departamentos">
                <ContentCollection>
                    <dx:ContentControl ID="ContentControl3" runat="server">
                        <p>
                            <asp:Label ID="Label7" runat="server" Text="Empresa:" />
                            <utils:DropDownListUtils ID="ddlEmpresa" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlEmpresa_SelectedIndexChanged" />
                            <asp:Label ID="Label11" runat="server" Text="Departamento:" />
                            <utils:DropDownListUtils ID="ddlDepartamento" runat="server" />
                            <dx:ASPxButton ID="btnAdd" runat="server" Text="Adicionar" OnClick="btnAdd_Click" />
                        </p>
                        <dx:ASPxGridView ID="grdItem" runat="server" KeyFieldName="CompositeKey" OnRowUpdating="grdItem_RowUpdating">
                            <Columns>
                                <dx:GridViewCommandColumn ShowSelectCheckbox="true" ShowEditButton="true" Caption=" " />
                                <dx:GridViewDataTextColumn FieldName="NOMEEMPRESA" Caption="Empresa" ReadOnly="true" />
                                <dx:GridViewDataTextColumn FieldName="DESCDEPARTAMENTO" Caption="Departamento" ReadOnly="true" />
                                <dx:GridViewDataCheckColumn FieldName="SITUACAO" Caption="Ativo" />
                            </Columns>
                        </dx:ASPxGridView>
                        <dx:ASPxButton ID="btnExcluir" runat="server" Text="Excluir" OnClick="btnExcluir_Click" />
                    </dx:ContentControl>
                </ContentCollection>
            </dx:TabPage>
        </TabPages>
    </dx:ASPxPageControl>
    <dx:ASPxPopupControl ID="popUp" runat="server" />
</asp:Content>
<asp:Content ID="ToolBar" ContentPlaceHolderID="ContentToolBar" runat="server">
    <dx:ASPxButton ID="btnSalvarFechar" runat="server" Text="Salvar e Fechar" OnClick="btnSalvarFechar_Click" />
    <dx:ASPxButton ID="btnHistorico" runat="server" Text="Histórico" OnClick="btnHistorico_Click" />
    <dx:ASPxButton ID="btnFechar" runat="server" Text="Fechar" CausesValidation="false" OnClick="btnFechar_Click" />
</asp:Content>
