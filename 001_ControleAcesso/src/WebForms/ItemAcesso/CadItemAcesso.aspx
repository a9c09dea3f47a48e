<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Library/MasterPages/PopUpCadastro.Master" Inherits="ControleAcesso.WebForms.ItemAcesso.CadItemAcesso" %>
<asp:Content ID="Campos" ContentPlaceHolderID="ContentCampos" runat="server">
    <p>
        <asp:Label ID="Label6" runat="server" Text="Código:" />
        <utils:TextBoxUtils ID="txtCodigo" runat="server" CampoBanco="IDITEMACESSO" NomeCampo="Código" ReadOnly="true" />
    </p>
    <p>
        <asp:Label ID="Label7" runat="server" Text="Módulo:" />
        <utils:DropDownListUtils ID="ddlModulo" runat="server" CampoBanco="IDMODULO" NomeCampo="Módulo" Required="true" AutoPostBack="true" OnSelectedIndexChanged="ddlModulo_SelectedIndexChanged" />
        <asp:Label ID="Label9" runat="server" Text="Tipo:" />
        <utils:DropDownListUtils ID="ddlTipoObj" runat="server" CampoBanco="TIPOOBJ" NomeCampo="Tipo" Required="true" AutoPostBack="true" OnSelectedIndexChanged="ddlTipoObj_SelectedIndexChanged" />
    </p>
    <p>
        <asp:Label ID="Label3" runat="server" Text="Item Pai:" />
        <utils:DropDownListUtils ID="ddlPermissaoPai" runat="server" CampoBanco="IDPERMISSAOPAI" NomeCampo="Item Pai" />
    </p>
    <p>
        <asp:Label ID="Label8" runat="server" Text="Descrição:" />
        <utils:TextBoxUtils ID="txtDesc" runat="server" CampoBanco="DESCRICAO" NomeCampo="Descrição" Required="true" MaxLength="100" />
    </p>
    <p>
        <asp:Label ID="Label10" runat="server" Text="Nome do Objeto:" />
        <utils:TextBoxUtils ID="txtNomeObj" runat="server" CampoBanco="NOMEOBJ" NomeCampo="Nome do Objeto" MaxLength="100" />
    </p>
    <p>
        <asp:Label ID="Label11" runat="server" Text="Imagem Ativa:" />
        <utils:TextBoxUtils ID="txtImagemAtiva" runat="server" CampoBanco="IMAGEMATIVA" NomeCampo="Imagem Ativa" MaxLength="200" />
        <asp:Label ID="Label12" runat="server" Text="Imagem Desativada:" />
        <utils:TextBoxUtils ID="txtImagemDesat" runat="server" CampoBanco="IMAGEMDESAT" NomeCampo="Imagem Desativada" MaxLength="200" />
        <asp:Label ID="Label13" runat="server" Text="Imagem Hover:" />
        <utils:TextBoxUtils ID="txtImagemHover" runat="server" CampoBanco="IMAGEMHOVER" NomeCampo="Imagem Hover" MaxLength="200" />
    </p>
    <p>
        <asp:Label ID="Label1" runat="server" Text="Sequência:" />
        <utils:TextBoxUtils ID="txtSequencia" runat="server" CampoBanco="SEQUENCIA" NomeCampo="Sequência" MaxLength="5" />
        <asp:Label ID="Label4" runat="server" Text="URL:" />
        <utils:TextBoxUtils ID="txtUrl" runat="server" CampoBanco="URL" NomeCampo="URL" MaxLength="500" />
    </p>
    <p>
        <asp:Label ID="Label2" runat="server" Text="Exibe no Menu:" />
        <utils:RadioButtonListUtils ID="rbExibeMenu" runat="server" CampoBanco="EXIBEMENU" NomeCampo="Exibe no Menu" RepeatDirection="Horizontal" RepeatLayout="Flow">
            <asp:ListItem Value="1" Text="Sim" />
            <asp:ListItem Value="0" Text="Não" />
        </utils:RadioButtonListUtils>
        <asp:Label ID="Label5" runat="server" Text="Situação:" />
        <utils:RadioButtonListUtils ID="rbSituacao" runat="server" CampoBanco="SITUACAO" NomeCampo="Situação" Required="true" RepeatDirection="Horizontal" RepeatLayout="Flow">
            <asp:ListItem Value="1" Text="Ativo" />
            <asp:ListItem Value="0" Text="Inativo" />
        </utils:RadioButtonListUtils>
    </p>
    <dx:ASPxPopupControl ID="popUp" runat="server" />
</asp:Content>
<asp:Content ID="ToolBar" ContentPlaceHolderID="ContentToolBar" runat="server">
    <dx:ASPxButton ID="btnSalvarNovo" runat="server" Text="Salvar e Novo" OnClick="btnSalvarNovo_Click" />
    <dx:ASPxButton ID="btnSalvarFechar" runat="server" Text="Salvar e Fechar" OnClick="btnSalvarFechar_Click" />
    <dx:ASPxButton ID="btnHistorico" runat="server" Text="Histórico" CausesValidation="false" OnClick="btnHistorico_Click" />
    <dx:ASPxButton ID="btnFechar" runat="server" Text="Fechar" CausesValidation="false" OnClick="btnFechar_Click" />
</asp:Content>
