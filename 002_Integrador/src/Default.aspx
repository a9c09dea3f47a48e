<%@ Page Language="C#" AutoEventWireup="true" Inherits="Integrador._Default" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Integrador</title>
</head>
<body>
    <form id="form1" runat="server">
        <dx:ASPxMenu ID="ASPxMenu1" runat="server" />
    </form>
</body>
</html>
