<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Library/MasterPages/PopUpCadastro.Master" Inherits="ControleAcesso.WebForms.Parametro.CadParametro" %>
<asp:Content ID="Campos" ContentPlaceHolderID="ContentCampos" runat="server">
    <dx:ASPxPageControl ID="PaginasConfig" runat="server">
        <TabPages>
            <dx:TabPage Text="Escolar">
                <ContentCollection>
                    <dx:ContentControl ID="ContentControl1" runat="server">
                        <p>
                            <asp:Label ID="Label39" runat="server" Text="Departamento do Usuário Escolar:" />
                            <utils:DropDownListUtils ID="ddlDepUsuarioEscolar" runat="server" />
                        </p>
                        <p>
                            <asp:Label ID="Label1" runat="server" Text="Perfil do Usuário Escolar Supervisor:" />
                            <utils:DropDownListUtils ID="ddlPerfilUsuarioEscolarSup" runat="server" />
                        </p>
                        <p>
                            <asp:Label ID="Label2" runat="server" Text="Perfil do Usuário Escolar Digitador:" />
                            <utils:DropDownListUtils ID="ddlPerfilUsuarioEscolarDig" runat="server" />
                        </p>
                    </dx:ContentControl>
                </ContentCollection>
            </dx:TabPage>
            <dx:TabPage Text="E-mail">
                <ContentCollection>
                    <dx:ContentControl ID="ContentControl2" runat="server">
                        <p>
                            <asp:Label ID="Label20" runat="server" Text="E-mail do Remetente:" />
                            <utils:TextBoxUtils ID="txtEmailRemetente" runat="server" MaxLength="500" />
                        </p>
                        <p>
                            <asp:Label ID="Label21" runat="server" Text="Nome do Remetente:" />
                            <utils:TextBoxUtils ID="txtEmailNomeRemetente" runat="server" MaxLength="500" />
                        </p>
                        <p>
                            <asp:Label ID="Label22" runat="server" Text="Servidor SMTP:" />
                            <utils:TextBoxUtils ID="txtEmailSMTP" runat="server" MaxLength="500" />
                        </p>
                        <p>
                            <asp:Label ID="Label23" runat="server" Text="Usuário de Autenticação:" />
                            <utils:TextBoxUtils ID="txtEmailUsuarioAut" runat="server" MaxLength="500" />
                        </p>
                        <p>
                            <asp:Label ID="Label24" runat="server" Text="Senha de Autenticação:" />
                            <utils:TextBoxUtils ID="txtEmailSenhaAut" runat="server" TextMode="Password" MaxLength="500" />
                        </p>
                    </dx:ContentControl>
                </ContentCollection>
            </dx:TabPage>
        </TabPages>
    </dx:ASPxPageControl>
</asp:Content>
<asp:Content ID="ToolBar" ContentPlaceHolderID="ContentToolBar" runat="server">
    <dx:ASPxButton ID="btnSalvarFechar" runat="server" Text="Salvar e Fechar" OnClick="btnSalvarFechar_Click" />
    <dx:ASPxButton ID="btnFechar" runat="server" Text="Fechar" CausesValidation="false" OnClick="btnFechar_Click" />
</asp:Content>
