<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Library/MasterPages/Consulta.master" Inherits="ControleAcesso.WebForms.ItemAcesso.ConsItemAcesso" %>
<asp:Content ID="Filtros" ContentPlaceHolderID="ContentFiltros" runat="server">
    <p>
        <asp:Label ID="Label1" runat="server" Text="Descrição:" />
        <asp:TextBox ID="txtDesc" runat="server" MaxLength="100" />
        <asp:Label ID="Label4" runat="server" Text="URL:" />
        <asp:TextBox ID="txtUrl" runat="server" MaxLength="500" />
    </p>
    <p>
        <asp:Label ID="Label3" runat="server" Text="Tipo:" />
        <asp:DropDownList ID="ddlTipoObj" runat="server" />
        <asp:Label ID="Label2" runat="server" Text="Módulo:" />
        <asp:DropDownList ID="ddlModulo" runat="server" />
    </p>
    <p>
        <asp:Label ID="Label6" runat="server" Text="Situação:" />
        <asp:RadioButtonList ID="rbSituacao" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow">
            <asp:ListItem Value="1" Text="Ativo" />
            <asp:ListItem Value="0" Text="Inativo" />
            <asp:ListItem Value="2" Text="Todos" Selected="True" />
        </asp:RadioButtonList>
        <asp:Label ID="Label5" runat="server" Text="Exibe no Menu:" />
        <asp:RadioButtonList ID="rbExibeMenu" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow">
            <asp:ListItem Value="1" Text="Sim" />
            <asp:ListItem Value="0" Text="Não" />
            <asp:ListItem Value="2" Text="Todos" Selected="True" />
        </asp:RadioButtonList>
        <dx:ASPxButton ID="btnPesquisar" runat="server" Text="Pesquisar" OnClick="btnPesquisar_Click" />
    </p>
</asp:Content>
<asp:Content ID="ToolBar" ContentPlaceHolderID="ContentToolBar" runat="server">
    <dx:ASPxButton ID="btnIncluir" runat="server" Text="Incluir" OnClick="btnIncluir_Click" />
    <dx:ASPxButton ID="btnAlterar" runat="server" Text="Alterar" OnClick="btnAlterar_Click" />
    <dx:ASPxButton ID="btnVisualizar" runat="server" Text="Visualizar" OnClick="btnVisualizar_Click" />
    <dx:ASPxButton ID="btnExcluir" runat="server" Text="Excluir" OnClick="btnExcluir_Click" />
</asp:Content>
<asp:Content ID="Grid" ContentPlaceHolderID="ContentGrid" runat="server">
    <dx:ASPxGridView ID="grdConsulta" runat="server" KeyFieldName="IDITEMACESSO">
        <Columns>
            <dx:GridViewDataTextColumn FieldName="IDITEMACESSO" Caption="Código" />
            <dx:GridViewDataTextColumn FieldName="DESCRICAO" Caption="Descrição" />
            <dx:GridViewDataTextColumn FieldName="DESCRICAOMODULO" Caption="Módulo" />
            <dx:GridViewDataTextColumn FieldName="TIPOOBJDESC" Caption="Tipo" />
            <dx:GridViewDataTextColumn FieldName="URL" Caption="URL" />
            <dx:GridViewDataTextColumn FieldName="NOMEOBJ" Caption="Nome do Objeto" />
            <dx:GridViewDataTextColumn FieldName="SITUACAODESC" Caption="Situação" />
        </Columns>
    </dx:ASPxGridView>
</asp:Content>
