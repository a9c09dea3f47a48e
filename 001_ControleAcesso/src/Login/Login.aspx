<%@ Page Language="C#" AutoEventWireup="true" Inherits="ControleAcesso.Login.Login" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Security - Login</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1><asp:Label ID="lblLogin" runat="server" Text="Controle de Acesso" /></h1>
        <asp:ImageButton ID="ImageButton3" runat="server" AlternateText="Security" Enabled="false" />
        <p>
            Usuário:
            <asp:Label ID="lblUsuario" runat="server" />
            <asp:TextBox ID="txtUsuario" runat="server" />
            <asp:ImageButton ID="LimparCookieLogin" runat="server" AlternateText="limpar" CausesValidation="false" OnClick="LimparCookieLogin_Click" />
        </p>
        <p>
            <asp:Label ID="lblSenha" runat="server" Text="Senha" />:
            <asp:TextBox ID="txtSenha" runat="server" TextMode="Password" />
            <asp:DropDownList ID="ddlEmpresa" runat="server" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidatorEmp" runat="server" ControlToValidate="ddlEmpresa" ErrorMessage="Escolha a empresa" />
        </p>
        <asp:ImageButton ID="btnLogar" runat="server" AlternateText="Entrar" OnClick="btnLogar_Click" />
        <asp:ImageButton ID="RecuperarSenha" runat="server" AlternateText="recuperar senha" CausesValidation="false" OnClick="RecuperarSenha_Click" />
        <dx:ASPxPopupControl ID="popUp" runat="server" />
    </form>
</body>
</html>
