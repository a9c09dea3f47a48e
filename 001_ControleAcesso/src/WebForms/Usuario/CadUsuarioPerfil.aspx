<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Library/MasterPages/PopUpCadastro.Master" Inherits="ControleAcesso.WebForms.Usuario.CadUsuarioPerfil" %>
<asp:Content ID="Campos" ContentPlaceHolderID="ContentCampos" runat="server">
    <dx:ASPxRoundPanel ID="PainelAtribuir" runat="server" HeaderText="Perfis de Acesso por Módulo">
        <PanelCollection>
            <dx:PanelContent ID="PanelContent1" runat="server">
                <dx:ASPxTreeList ID="tvPerfilAcesso" runat="server" KeyFieldName="IDPERFIL" ParentFieldName="IDMODULO">
                    <Columns>
                        <dx:TreeListTextColumn FieldName="DESCRICAO" Caption="Perfil" />
                    </Columns>
                </dx:ASPxTreeList>
                <dx:ASPxButton ID="btnAdd" runat="server" Text="Adicionar" OnClick="btnAdd_Click" />
            </dx:PanelContent>
        </PanelCollection>
    </dx:ASPxRoundPanel>
    <dx:ASPxRoundPanel ID="ASPxRoundPanel1" runat="server" HeaderText="Perfis do Usuário">
        <PanelCollection>
            <dx:PanelContent ID="PanelContent2" runat="server">
                <dx:ASPxGridView ID="grdItem" runat="server" KeyFieldName="CompositeKey">
                    <Columns>
                        <dx:GridViewCommandColumn ShowSelectCheckbox="true" Caption=" " />
                        <dx:GridViewDataTextColumn FieldName="DESCRICAOMODULO" Caption="Módulo" />
                        <dx:GridViewDataTextColumn FieldName="DESCRICAOPERFIL" Caption="Perfil" />
                    </Columns>
                </dx:ASPxGridView>
                <dx:ASPxButton ID="btnExcluir" runat="server" Text="Excluir" OnClick="btnExcluir_Click" />
            </dx:PanelContent>
        </PanelCollection>
    </dx:ASPxRoundPanel>
    <dx:ASPxPopupControl ID="popUp" runat="server" />
</asp:Content>
<asp:Content ID="ToolBar" ContentPlaceHolderID="ContentToolBar" runat="server">
    <dx:ASPxButton ID="btnSalvarFechar" runat="server" Text="Salvar e Fechar" OnClick="btnSalvarFechar_Click" />
    <dx:ASPxButton ID="btnHistorico" runat="server" Text="Histórico" OnClick="btnHistorico_Click" />
    <dx:ASPxButton ID="btnFechar" runat="server" Text="Fechar" CausesValidation="false" OnClick="btnFechar_Click" />
</asp:Content>
