<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Library/MasterPages/PopUp.Master" Inherits="ControleAcesso.WebForms.Senha.RecuperacaoSenha" %>
<asp:Content ID="Filtros" ContentPlaceHolderID="ContentFiltros" runat="server">
    <p>
        Login:
        <utils:TextBoxUtils ID="txtLogin" runat="server" MaxLength="50" />
    </p>
</asp:Content>
<asp:Content ID="ToolBar" ContentPlaceHolderID="ContentToolBar" runat="server">
    <dx:ASPxButton ID="btnEnviar" runat="server" Text="Enviar" OnClick="btnEnviar_Click" />
    <dx:ASPxButton ID="btnFechar" runat="server" Text="Fechar" CausesValidation="false" OnClick="btnFechar_Click" />
</asp:Content>
