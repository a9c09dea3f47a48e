<%@ Page Language="C#" AutoEventWireup="true" Inherits="ControleAcesso.WebForms.PopUp.SessaoExpirada" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Sessão expirada</title>
</head>
<body>
    <form id="form1" runat="server">
        <h2><asp:Label ID="Label1" runat="server" Text="Sua sessão expirou." /></h2>
        <p><asp:Label ID="Label2" runat="server" Text="Entre novamente no sistema." />
           <a href="/ControleAcesso/Login/Login.aspx" target="_top">Login</a></p>
    </form>
</body>
</html>
