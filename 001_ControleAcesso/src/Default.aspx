<%@ Page Language="C#" AutoEventWireup="true" Inherits="MasterPages._Default" %>
<%@ Register Src="~/Library/UserControls/UCMenuDevExpress.ascx" TagPrefix="uc" TagName="Menu" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Security</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc:Menu ID="UCMenuDevExpress1" runat="server" />
        <p><asp:Label ID="lblInfLogin" runat="server" /></p>
        <utils:HoverImageButton ID="btnModuloConfig" runat="server" AlternateText="Configurações" ToolTip="Módulo Configurações" OnClick="btnModuloConfig_Click" />
        <utils:HoverImageButton ID="btnModuloPdv" runat="server" AlternateText="PDV" ToolTip="Módulo PDV" OnClick="btnModuloPdv_Click" />
        <utils:HoverImageButton ID="btnModuloCCT" runat="server" AlternateText="CCT" ToolTip="Módulo CCT" OnClick="btnModuloCCT_Click" />
        <utils:HoverImageButton ID="btnModuloIntegrador" runat="server" AlternateText="Integrador" ToolTip="Módulo Integrador" OnClick="btnModuloIntegrador_Click" />
        <asp:ImageButton ID="btnPribevio" runat="server" AlternateText="Security" Enabled="false" />
    </form>
</body>
</html>
