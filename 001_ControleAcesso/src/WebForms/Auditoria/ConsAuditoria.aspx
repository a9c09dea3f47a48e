<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Library/MasterPages/PopUp.Master" Inherits="ControleAcesso.WebForms.Auditoria.ConsAuditoria" %>
<asp:Content ID="ToolBar" ContentPlaceHolderID="ContentToolBar" runat="server">
    <dx:ASPxButton ID="btnFechar" runat="server" Text="Fechar" OnClick="btnFechar_Click" />
</asp:Content>
<asp:Content ID="Grid" ContentPlaceHolderID="ContentGrid" runat="server">
    <dx:ASPxGridView ID="grdHistorico" runat="server" KeyFieldName="IDAUDITORIA">
        <Columns>
            <dx:GridViewDataDateColumn FieldName="DATAHORA" Caption="Data/Hora" DisplayFormatString="dd/MM/yyyy HH:mm:ss" />
            <dx:GridViewDataTextColumn FieldName="TIPOACAODESC" Caption="Ação" />
            <dx:GridViewDataTextColumn FieldName="NOMEUSUARIO" Caption="Usuário" />
            <dx:GridViewDataTextColumn FieldName="NOMEEMPRESA" Caption="Empresa" />
            <dx:GridViewDataTextColumn FieldName="DESCFUNCIONALIDADE" Caption="Funcionalidade" />
            <dx:GridViewDataTextColumn FieldName="DESCRICAO" Caption="Descrição" />
            <dx:GridViewDataTextColumn FieldName="ESTACAOTRABALHO" Caption="Estação" />
        </Columns>
    </dx:ASPxGridView>
</asp:Content>
