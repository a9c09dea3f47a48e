<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Library/MasterPages/Consulta.master" Inherits="ControleAcesso.WebForms.Modulo.ConsModulo" %>
<asp:Content ID="Filtros" ContentPlaceHolderID="ContentFiltros" runat="server">
    <asp:Label ID="Label1" runat="server" Text="Descrição:" AssociatedControlID="txtDesc" />
    <asp:TextBox ID="txtDesc" runat="server" MaxLength="100" />
    <dx:ASPxButton ID="btnPesquisar" runat="server" Text="Pesquisar" OnClick="btnPesquisar_Click" />
</asp:Content>
<asp:Content ID="ToolBar" ContentPlaceHolderID="ContentToolBar" runat="server">
    <dx:ASPxButton ID="btnIncluir" runat="server" Text="Incluir" OnClick="btnIncluir_Click" />
    <dx:ASPxButton ID="btnAlterar" runat="server" Text="Alterar" OnClick="btnAlterar_Click" Enabled="false" />
    <dx:ASPxButton ID="btnVisualizar" runat="server" Text="Visualizar" OnClick="btnVisualizar_Click" Enabled="false" />
    <dx:ASPxButton ID="btnExcluir" runat="server" Text="Excluir" OnClick="btnExcluir_Click" Enabled="false" />
</asp:Content>
<asp:Content ID="Grid" ContentPlaceHolderID="ContentGrid" runat="server">
    <dx:ASPxGridView ID="grdConsulta" runat="server" KeyFieldName="IDMODULO">
        <Columns>
            <dx:GridViewDataTextColumn FieldName="IDMODULO" Caption="Código" />
            <dx:GridViewDataTextColumn FieldName="DESCRICAO" Caption="Descrição" />
            <dx:GridViewDataTextColumn FieldName="SIGLA" Caption="Sigla" />
            <dx:GridViewDataTextColumn FieldName="SITUACAODESC" Caption="Situação" />
        </Columns>
    </dx:ASPxGridView>
</asp:Content>
