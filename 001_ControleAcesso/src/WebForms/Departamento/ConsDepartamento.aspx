<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Library/MasterPages/Consulta.master" Inherits="ControleAcesso.WebForms.Departamento.ConsDepartamento" %>
<asp:Content ID="Filtros" ContentPlaceHolderID="ContentFiltros" runat="server">
    <asp:Label ID="Label2" runat="server" Text="Código:" AssociatedControlID="txtCodigo" />
    <utils:TextBoxUtils ID="txtCodigo" runat="server" MaxLength="10" />
    <asp:Label ID="Label1" runat="server" Text="Descrição:" AssociatedControlID="txtDesc" />
    <asp:TextBox ID="txtDesc" runat="server" MaxLength="100" />
    <asp:Label ID="Label3" runat="server" Text="Situação:" AssociatedControlID="rbSit" />
    <asp:RadioButtonList ID="rbSit" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow">
        <asp:ListItem Value="1" Text="Ativo" />
        <asp:ListItem Value="0" Text="Inativo" />
        <asp:ListItem Value="2" Text="Todos" Selected="True" />
    </asp:RadioButtonList>
    <dx:ASPxButton ID="btnPesquisar" runat="server" Text="Pesquisar" OnClick="btnPesquisar_Click" />
</asp:Content>
<asp:Content ID="ToolBar" ContentPlaceHolderID="ContentToolBar" runat="server">
    <dx:ASPxButton ID="btnIncluir" runat="server" Text="Incluir" OnClick="btnIncluir_Click" />
    <dx:ASPxButton ID="btnAlterar" runat="server" Text="Alterar" OnClick="btnAlterar_Click" Enabled="false" />
    <dx:ASPxButton ID="btnVisualizar" runat="server" Text="Visualizar" OnClick="btnVisualizar_Click" Enabled="false" />
    <dx:ASPxButton ID="btnExcluir" runat="server" Text="Excluir" OnClick="btnExcluir_Click" Enabled="false" />
</asp:Content>
<asp:Content ID="Grid" ContentPlaceHolderID="ContentGrid" runat="server">
    <dx:ASPxGridView ID="grdConsulta" runat="server" KeyFieldName="IDDEPARTAMENTO">
        <Columns>
            <dx:GridViewDataTextColumn FieldName="IDDEPARTAMENTO" Caption="Código" />
            <dx:GridViewDataTextColumn FieldName="DESCRICAO" Caption="Descrição" />
            <dx:GridViewDataTextColumn FieldName="EMPRESA" Caption="Empresa" />
            <dx:GridViewDataComboBoxColumn FieldName="SITUACAO" Caption="Situação">
                <Items>
                    <asp:ListItem Value="1" Text="Ativo" />
                    <asp:ListItem Value="0" Text="Inativo" />
                </Items>
            </dx:GridViewDataComboBoxColumn>
        </Columns>
    </dx:ASPxGridView>
</asp:Content>
