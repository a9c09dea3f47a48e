namespace ControleAcesso.WebForms.Perfil
{
    public partial class CadPerfilItemAcesso
    {
        protected global::DevExpress.Web.ASPxRoundPanel.ASPxRoundPanel PainelAtribuir;
        protected global::DevExpress.Web.ASPxPanel.PanelContent PanelContent1;
        protected global::DevExpress.Web.ASPxTabControl.ASPxPageControl Paginas;
        protected global::DevExpress.Web.ASPxClasses.ContentControl ContentControl1;
        protected global::DevExpress.Web.ASPxTreeList.ASPxTreeList tvItensMenu;
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnAdd;
        protected global::DevExpress.Web.ASPxClasses.ContentControl ContentControl2;
        protected global::Utils.Controls.DropDownListUtils ddlItemAcesso;
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnAddOperacao;
        protected global::DevExpress.Web.ASPxClasses.ContentControl ContentControl3;
        protected global::Utils.Controls.DropDownListUtils ddlBotoes;
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnAddBotoes;
        protected global::DevExpress.Web.ASPxRoundPanel.ASPxRoundPanel Painel;
        protected global::DevExpress.Web.ASPxPanel.PanelContent PanelContent2;
        protected global::DevExpress.Web.ASPxGridView.ASPxGridView grdItem;
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnExcluir;
        protected global::DevExpress.Web.ASPxPopupControl.ASPxPopupControl popUp;
        protected global::DevExpress.Web.ASPxPopupControl.PopupControlContentControl PopupControlContentControl1;
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnSalvarFechar;
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnHistorico;
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnFechar;
    }
}
