<%@ Page Language="C#" AutoEventWireup="true" Inherits="Integrador._Default" %>
<%@ Register Src="~/Library/UserControls/UCMenuDevExpress.ascx" TagPrefix="uc" TagName="Menu" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Integrador</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:Menu ID="UCMenuDevExpress1" runat="server" />
    </form>
</body>
</html>
