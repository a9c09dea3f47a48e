<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Library/MasterPages/PopUpCadastro.Master" Inherits="ControleAcesso.WebForms.Departamento.CadDepartamento" %>
<asp:Content ID="Campos" ContentPlaceHolderID="ContentCampos" runat="server">
    <p>
        <asp:Label ID="Label6" runat="server" Text="Código:" AssociatedControlID="txtCodigo" />
        <utils:TextBoxUtils ID="txtCodigo" runat="server" CampoBanco="IDDEPARTAMENTO" NomeCampo="Código" ReadOnly="true" />
    </p>
    <p>
        <asp:Label ID="Label2" runat="server" Text="Descrição:" AssociatedControlID="txtDesc" />
        <utils:TextBoxUtils ID="txtDesc" runat="server" CampoBanco="DESCRICAO" NomeCampo="Descrição" Required="true" MaxLength="100" />
    </p>
    <p>
        <asp:Label ID="Label7" runat="server" Text="Empresa:" AssociatedControlID="ddlEmpresa" />
        <utils:DropDownListUtils ID="ddlEmpresa" runat="server" CampoBanco="IDEMPRESA" NomeCampo="Empresa" Required="true" />
    </p>
    <p>
        <asp:Label ID="Label1" runat="server" Text="Situação:" AssociatedControlID="rbSituacao" />
        <utils:RadioButtonListUtils ID="rbSituacao" runat="server" CampoBanco="SITUACAO" NomeCampo="Situação" Required="true" RepeatDirection="Horizontal">
            <asp:ListItem Value="1" Text="Ativo" />
            <asp:ListItem Value="0" Text="Inativo" />
        </utils:RadioButtonListUtils>
    </p>
    <dx:ASPxPopupControl ID="popUp" runat="server" />
</asp:Content>
<asp:Content ID="ToolBar" ContentPlaceHolderID="ContentToolBar" runat="server">
    <dx:ASPxButton ID="btnSalvarNovo" runat="server" Text="Salvar e Novo" OnClick="btnSalvarNovo_Click" />
    <dx:ASPxButton ID="btnSalvarFechar" runat="server" Text="Salvar e Fechar" OnClick="btnSalvarFechar_Click" />
    <dx:ASPxButton ID="btnHistorico" runat="server" Text="Histórico" OnClick="btnHistorico_Click" />
    <dx:ASPxButton ID="btnFechar" runat="server" Text="Fechar" OnClick="btnFechar_Click" />
</asp:Content>
