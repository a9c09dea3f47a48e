namespace ControleAcesso.WebForms.Modulo
{
    public partial class ConsModulo
    {
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.TextBox txtDesc;
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnPesquisar;
        protected global::DevExpress.Web.ASPxGridView.ASPxGridView grdConsulta;
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnIncluir;
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnAlterar;
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnVisualizar;
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnExcluir;
    }
}
