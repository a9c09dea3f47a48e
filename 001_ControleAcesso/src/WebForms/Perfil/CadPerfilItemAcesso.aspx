<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Library/MasterPages/PopUpCadastro.Master" Inherits="ControleAcesso.WebForms.Perfil.CadPerfilItemAcesso" %>
<asp:Content ID="Campos" ContentPlaceHolderID="ContentCampos" runat="server">
    <dx:ASPxRoundPanel ID="PainelAtribuir" runat="server" HeaderText="Atribuir Itens de Acesso">
        <PanelCollection>
            <dx:PanelContent ID="PanelContent1" runat="server">
                <dx:ASPxPageControl ID="Paginas" runat="server">
                    <TabPages>
                        <dx:TabPage Text="Itens de Menu e Páginas">
                            <ContentCollection>
                                <dx:ContentControl ID="ContentControl1" runat="server">
                                    <dx:ASPxTreeList ID="tvItensMenu" runat="server">
                                        <Columns>
                                            <dx:TreeListTextColumn FieldName="DESCRICAO" Caption="Descrição" />
                                        </Columns>
                                    </dx:ASPxTreeList>
                                    <dx:ASPxButton ID="btnAdd" runat="server" Text="Adicionar" OnClick="btnAdd_Click" />
                                </dx:ContentControl>
                            </ContentCollection>
                        </dx:TabPage>
                        <dx:TabPage Text="Operações Restritas">
                            <ContentCollection>
                                <dx:ContentControl ID="ContentControl2" runat="server">
                                    <utils:DropDownListUtils ID="ddlItemAcesso" runat="server" />
                                    <dx:ASPxButton ID="btnAddOperacao" runat="server" Text="Adicionar" OnClick="btnAdd_Click" />
                                </dx:ContentControl>
                            </ContentCollection>
                        </dx:TabPage>
                        <dx:TabPage Text="Botões">
                            <ContentCollection>
                                <dx:ContentControl ID="ContentControl3" runat="server">
                                    <utils:DropDownListUtils ID="ddlBotoes" runat="server" />
                                    <dx:ASPxButton ID="btnAddBotoes" runat="server" Text="Adicionar" OnClick="btnAdd_Click" />
                                </dx:ContentControl>
                            </ContentCollection>
                        </dx:TabPage>
                    </TabPages>
                </dx:ASPxPageControl>
            </dx:PanelContent>
        </PanelCollection>
    </dx:ASPxRoundPanel>
    <dx:ASPxRoundPanel ID="Painel" runat="server" HeaderText="Itens de Acesso do Perfil">
        <PanelCollection>
            <dx:PanelContent ID="PanelContent2" runat="server">
                <dx:ASPxGridView ID="grdItem" runat="server" KeyFieldName="CompositeKey" OnRowUpdating="grdItem_RowUpdating">
                    <Columns>
                        <dx:GridViewCommandColumn ShowSelectCheckbox="true" ShowEditButton="true" Caption=" " />
                        <dx:GridViewDataTextColumn FieldName="DESCRICAOITEMACESSO" Caption="Item de Acesso" ReadOnly="true" />
                        <dx:GridViewDataTextColumn FieldName="TIPOOBJDESC" Caption="Tipo" ReadOnly="true" />
                        <dx:GridViewDataCheckColumn FieldName="PERMITEVIS" Caption="Visualizar" />
                        <dx:GridViewDataCheckColumn FieldName="PERMITEINC" Caption="Incluir" />
                        <dx:GridViewDataCheckColumn FieldName="PERMITEALT" Caption="Alterar" />
                        <dx:GridViewDataCheckColumn FieldName="PERMITEEXC" Caption="Excluir" />
                    </Columns>
                </dx:ASPxGridView>
                <dx:ASPxButton ID="btnExcluir" runat="server" Text="Excluir Selecionados" OnClick="btnExcluir_Click" />
            </dx:PanelContent>
        </PanelCollection>
    </dx:ASPxRoundPanel>
    <dx:ASPxPopupControl ID="popUp" runat="server">
        <ContentCollection>
            <dx:PopupControlContentControl ID="PopupControlContentControl1" runat="server" />
        </ContentCollection>
    </dx:ASPxPopupControl>
</asp:Content>
<asp:Content ID="ToolBar" ContentPlaceHolderID="ContentToolBar" runat="server">
    <dx:ASPxButton ID="btnSalvarFechar" runat="server" Text="Salvar e Fechar" OnClick="btnSalvarFechar_Click" />
    <dx:ASPxButton ID="btnHistorico" runat="server" Text="Histórico" CausesValidation="false" OnClick="btnHistorico_Click" />
    <dx:ASPxButton ID="btnFechar" runat="server" Text="Fechar" CausesValidation="false" OnClick="btnFechar_Click" />
</asp:Content>
