<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Library/MasterPages/PopUpCadastro.Master" Inherits="ControleAcesso.WebForms.Usuario.CadUsuarioDepartamento" %>
<asp:Content ID="Campos" ContentPlaceHolderID="ContentCampos" runat="server">
    <p>
        <asp:Label ID="Label7" runat="server" Text="Empresa:" />
        <utils:DropDownListUtils ID="ddlEmpresa" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlEmpresa_SelectedIndexChanged" />
        <asp:Label ID="Label6" runat="server" Text="Departamento:" />
        <utils:DropDownListUtils ID="ddlDepartamento" runat="server" />
        <dx:ASPxButton ID="btnAdd" runat="server" Text="Adicionar" OnClick="btnAdd_Click" />
    </p>
    <dx:ASPxGridView ID="grdItem" runat="server" KeyFieldName="CompositeKey" OnRowUpdating="grdItem_RowUpdating">
        <Columns>
            <dx:GridViewCommandColumn ShowSelectCheckbox="true" ShowEditButton="true" Caption=" " />
            <dx:GridViewDataTextColumn FieldName="NOMEEMPRESA" Caption="Empresa" ReadOnly="true" />
            <dx:GridViewDataTextColumn FieldName="DESCDEPARTAMENTO" Caption="Departamento" ReadOnly="true" />
            <dx:GridViewDataCheckColumn FieldName="SITUACAO" Caption="Ativo" />
        </Columns>
    </dx:ASPxGridView>
    <dx:ASPxButton ID="btnExcluir" runat="server" Text="Excluir" OnClick="btnExcluir_Click" />
    <dx:ASPxPopupControl ID="popUp" runat="server" />
</asp:Content>
<asp:Content ID="ToolBar" ContentPlaceHolderID="ContentToolBar" runat="server">
    <dx:ASPxButton ID="btnSalvarFechar" runat="server" Text="Salvar e Fechar" OnClick="btnSalvarFechar_Click" />
    <dx:ASPxButton ID="btnHistorico" runat="server" Text="Histórico" OnClick="btnHistorico_Click" />
    <dx:ASPxButton ID="btnFechar" runat="server" Text="Fechar" CausesValidation="false" OnClick="btnFechar_Click" />
</asp:Content>
