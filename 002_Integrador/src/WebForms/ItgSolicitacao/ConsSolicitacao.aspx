<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Library/MasterPages/Consulta.master" Inherits="Integrador.WebForms.ItgSolicitacao.ConsSolicitacao" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentFiltros" runat="server">
    <p>
        <asp:Label ID="lblCodigo" runat="server" Text="Código" />
        <asp:TextBox ID="txtCodigo" runat="server" />
        <asp:Label ID="lblLayout" runat="server" Text="Layout" />
        <asp:DropDownList ID="ddlLayout" runat="server">
            <asp:ListItem Text="TODOS" Value="" />
        </asp:DropDownList>
    </p>
    <p>
        <asp:Label ID="lblDataInicial" runat="server" Text="Data Inicial" />
        <asp:TextBox ID="txtDataInicial" runat="server" />
        <ajaxToolkit:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtDataInicial" Format="dd/MM/yyyy" />
        <asp:Label ID="lblDataFinal" runat="server" Text="Data Final" />
        <asp:TextBox ID="txtDataFinal" runat="server" />
        <ajaxToolkit:CalendarExtender ID="CalendarExtender2" runat="server" TargetControlID="txtDataFinal" Format="dd/MM/yyyy" />
    </p>
    <p>
        <asp:Label ID="lblSituacao" runat="server" Text="Situação" />
        <asp:RadioButtonList ID="rbSituacao" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow">
            <asp:ListItem Text="Todas" Value="" Selected="True" />
            <asp:ListItem Text="Enviada" Value="1" />
            <asp:ListItem Text="Processando" Value="2" />
            <asp:ListItem Text="Pronta" Value="3" />
            <asp:ListItem Text="Erro" Value="4" />
            <asp:ListItem Text="Cancelada" Value="0" />
        </asp:RadioButtonList>
        <dx:ASPxButton ID="btnPesquisar" runat="server" Text="Pesquisar" OnClick="btnPesquisar_Click" />
    </p>
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="ContentToolBar" runat="server">
    <dx:ASPxButton ID="btnAtualizar" runat="server" Text="Atualizar" OnClick="btnAtualizar_Click" />
    <dx:ASPxButton ID="btnDetalhe" runat="server" Text="Detalhe" OnClick="btnDetalhe_Click" />
    <dx:ASPxButton ID="btnCancelar" runat="server" Text="Cancelar" OnClick="btnCancelar_Click" />
</asp:Content>
<asp:Content ID="Content3" ContentPlaceHolderID="ContentGrid" runat="server">
    <dx:ASPxGridView ID="grdConsulta" runat="server" KeyFieldName="IDSOLICITACAO" OnCustomColumnDisplayText="grdConsulta_CustomColumnDisplayText"
        OnHtmlDataCellPrepared="grdConsulta_HtmlDataCellPrepared" OnCommandButtonInitialize="grdConsulta_CommandButtonInitialize">
        <Columns>
            <dx:GridViewDataTextColumn FieldName="IDSOLICITACAO" Caption="Código" />
            <dx:GridViewDataTextColumn FieldName="IDLAYOUT" Caption="Layout" />
            <dx:GridViewDataDateColumn FieldName="DATAINICIAL" Caption="Data Inicial" />
            <dx:GridViewDataDateColumn FieldName="DATAFINAL" Caption="Data Final" />
            <dx:GridViewDataTextColumn FieldName="DATAREGISTRO" Caption="Data Registro" />
            <dx:GridViewDataTextColumn FieldName="DESCSITUACAO" Caption="Situação" />
        </Columns>
    </dx:ASPxGridView>
    <dx:ASPxPopupControl ID="popUp" runat="server" />
</asp:Content>
