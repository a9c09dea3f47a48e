<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Library/MasterPages/Consulta.master" Inherits="ControleAcesso.WebForms.Empresa.ConsEmpresa" %>
<asp:Content ID="Filtros" ContentPlaceHolderID="ContentFiltros" runat="server">
    <asp:Label ID="Label1" runat="server" Text="Razão Social:" AssociatedControlID="txtDesc" />
    <asp:TextBox ID="txtDesc" runat="server" MaxLength="100" />
    <asp:Label ID="Label2" runat="server" Text="CNPJ:" AssociatedControlID="txtCNPJ" />
    <utils:TextBoxUtils ID="txtCNPJ" runat="server" MaxLength="18" />
    <dx:ASPxButton ID="btnPesquisar" runat="server" Text="Pesquisar" OnClick="btnPesquisar_Click" />
</asp:Content>
<asp:Content ID="ToolBar" ContentPlaceHolderID="ContentToolBar" runat="server">
    <dx:ASPxButton ID="btnIncluir" runat="server" Text="Incluir" OnClick="btnIncluir_Click" />
    <dx:ASPxButton ID="btnAlterar" runat="server" Text="Alterar" OnClick="btnAlterar_Click" Enabled="false" />
    <dx:ASPxButton ID="btnVisualizar" runat="server" Text="Visualizar" OnClick="btnVisualizar_Click" Enabled="false" />
    <dx:ASPxButton ID="btnExcluir" runat="server" Text="Excluir" OnClick="btnExcluir_Click" Enabled="false" />
</asp:Content>
<asp:Content ID="Grid" ContentPlaceHolderID="ContentGrid" runat="server">
    <dx:ASPxGridView ID="grdConsulta" runat="server" KeyFieldName="IDEMPRESA">
        <Columns>
            <dx:GridViewDataTextColumn FieldName="IDEMPRESA" Caption="Código" />
            <dx:GridViewDataTextColumn FieldName="RSOCIAL" Caption="Razão Social" />
            <dx:GridViewDataTextColumn FieldName="APELIDO" Caption="Apelido" />
            <dx:GridViewDataTextColumn FieldName="CNPJ" Caption="CNPJ" />
            <dx:GridViewDataComboBoxColumn FieldName="SITUACAO" Caption="Situação">
                <Items>
                    <asp:ListItem Value="1" Text="Ativo" />
                    <asp:ListItem Value="0" Text="Inativo" />
                </Items>
            </dx:GridViewDataComboBoxColumn>
        </Columns>
    </dx:ASPxGridView>
</asp:Content>
