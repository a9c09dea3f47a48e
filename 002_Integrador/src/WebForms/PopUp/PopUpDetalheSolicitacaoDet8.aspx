<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Library/MasterPages/PopUp.Master" Inherits="Integrador.WebForms.PopUp.PopUpDetalheSolicitacaoDet8" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentFiltros" runat="server">
    <asp:Label ID="lblTituloDescErro" runat="server" Text="Erro:" Visible="false" />
    <asp:Label ID="lblDescErro" runat="server" Visible="false" />
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="ContentToolBar" runat="server">
    <dx:ASPxButton ID="btnBaixar" runat="server" Text="Baixar" OnClick="btnBaixar_Click" />
    <dx:ASPxButton ID="btnVoltar" runat="server" Text="Voltar" OnClick="btnVoltar_Click" />
</asp:Content>
<asp:Content ID="Content3" ContentPlaceHolderID="ContentGrid" runat="server">
    <dx:ASPxGridView ID="grdConsulta" runat="server" KeyFieldName="NUMEROLINHA">
        <Columns>
            <dx:GridViewDataTextColumn FieldName="NUMEROLINHA" Caption="Linha" />
            <dx:GridViewDataTextColumn FieldName="CODIGO_EMPRESA" Caption="Código Empresa" />
            <dx:GridViewDataTextColumn FieldName="NOME_EMPRESA" Caption="Empresa" />
            <dx:GridViewDataTextColumn FieldName="VEICULO_LINHA" Caption="Linha do Veículo" />
            <dx:GridViewDataTextColumn FieldName="CODIGO_VEICULO" Caption="Veículo" />
            <dx:GridViewDataDateColumn FieldName="DATA" Caption="Data" />
            <dx:GridViewDataTextColumn FieldName="PARTIDA" Caption="Partida" DisplayFormatString="HH:mm" />
            <dx:GridViewDataTextColumn FieldName="CHEGADA" Caption="Chegada" DisplayFormatString="HH:mm" />
            <dx:GridViewDataTextColumn FieldName="QTDE_PASSAGEIROS" Caption="Passageiros" />
            <dx:GridViewDataTextColumn FieldName="NOME_SITUACAO" Caption="Situação" />
        </Columns>
    </dx:ASPxGridView>
</asp:Content>
