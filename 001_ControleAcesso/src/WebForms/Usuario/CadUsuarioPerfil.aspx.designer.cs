namespace ControleAcesso.WebForms.Usuario
{
    public partial class CadUsuarioPerfil
    {
        protected global::DevExpress.Web.ASPxRoundPanel.ASPxRoundPanel PainelAtribuir;

        protected global::DevExpress.Web.ASPxPanel.PanelContent PanelContent1;

        protected global::DevExpress.Web.ASPxTreeList.ASPxTreeList tvPerfilAcesso;

        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnAdd;

        protected global::DevExpress.Web.ASPxRoundPanel.ASPxRoundPanel ASPxRoundPanel1;

        protected global::DevExpress.Web.ASPxPanel.PanelContent PanelContent2;

        protected global::DevExpress.Web.ASPxGridView.ASPxGridView grdItem;

        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnExcluir;

        protected global::DevExpress.Web.ASPxPopupControl.ASPxPopupControl popUp;

        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnSalvarFechar;

        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnHistorico;

        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnFechar;
    }
}
