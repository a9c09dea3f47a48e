<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Library/MasterPages/PopUpCadastro.Master" Inherits="Integrador.WebForms.ItgSolicitacao.Solicitacao" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentCampos" runat="server">
    <%-- O handler fica em SelectedIndexChanged: o DropDownList do Mono não dispara TextChanged. --%>
    <p>
        <asp:Label ID="lblTipoLayout" runat="server" Text="Layout" />
        <utils:DropDownListUtils ID="ddlTipoLayout" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlTipoLayout_TextChanged" CampoBanco="IDLAYOUT" NomeCampo="Layout" Required="true" />
    </p>
    <p>
        <asp:Label ID="lbPeriodo" runat="server" Text="Data Inicial" />
        <utils:TextBoxUtils ID="txtDataIni" runat="server" CampoBanco="DATAINICIAL" NomeCampo="Data Inicial" Required="true" />
        <ajaxToolkit:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtDataIni" Format="dd/MM/yyyy" />
        <asp:Label ID="lbPeriodo2" runat="server" Text="Data Final" />
        <utils:TextBoxUtils ID="txtDataFim" runat="server" CampoBanco="DATAFINAL" NomeCampo="Data Final" Required="true" />
        <ajaxToolkit:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="txtDataFim" Format="dd/MM/yyyy" />
    </p>
    <p>
        <asp:Label ID="lblCaixaColeta" runat="server" Text="Caixa Coleta" />
        <utils:DropDownListUtils ID="ddlCaixaColeta" runat="server" CampoBanco="IDCAIXACOL" NomeCampo="Caixa Coleta" Required="true" />
    </p>
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="ContentToolBar" runat="server">
    <dx:ASPxButton ID="btnEnviar" runat="server" Text="Enviar" OnClick="btnEnviar_Click" />
</asp:Content>
