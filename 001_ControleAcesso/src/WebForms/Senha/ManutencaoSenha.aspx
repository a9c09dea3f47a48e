<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Library/MasterPages/PopUpCadastro.Master" Inherits="ControleAcesso.WebForms.Senha.ManutencaoSenha" %>
<asp:Content ID="Campos" ContentPlaceHolderID="ContentCampos" runat="server">
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <ContentTemplate>
            <p>
                Usuário:
                <utils:TextBoxUtils ID="txtDesc" runat="server" CampoBanco="NOMECOMPLETO" NomeCampo="Usuário" ReadOnly="true" />
                Login:
                <utils:TextBoxUtils ID="txtLogin" runat="server" CampoBanco="LOGIN" NomeCampo="Login" ReadOnly="true" />
            </p>
            <p>
                Nova Senha:
                <asp:TextBox ID="txtNovaSenha" runat="server" TextMode="Password" MaxLength="20" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtNovaSenha" ErrorMessage="Informe a Nova Senha!" Text="*" />
            </p>
            <p>
                Confirma Nova Senha:
                <asp:TextBox ID="txtConfere" runat="server" TextMode="Password" MaxLength="20" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txtConfere" ErrorMessage="Confirme a Nova Senha!" Text="*" />
                <asp:CompareValidator ID="CompareValidator1" runat="server" ControlToValidate="txtConfere" ControlToCompare="txtNovaSenha" ErrorMessage="Confirmação da Senha não Confere com a Senha Digitada!" Text="*" />
            </p>
            <asp:ValidationSummary ID="ValidationSummary1" runat="server" />
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
<asp:Content ID="ToolBar" ContentPlaceHolderID="ContentToolBar" runat="server">
    <dx:ASPxButton ID="btnSalvarFechar" runat="server" Text="Salvar e Fechar" OnClick="btnSalvarFechar_Click" />
    <dx:ASPxButton ID="btnFechar" runat="server" Text="Fechar" CausesValidation="false" OnClick="btnFechar_Click" />
</asp:Content>
