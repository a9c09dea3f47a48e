namespace ControleAcesso.WebForms.Perfil
{
    public partial class ConsPerfil
    {
        protected global::System.Web.UI.WebControls.Label Label1;

        protected global::System.Web.UI.WebControls.TextBox txtDesc;

        protected global::System.Web.UI.WebControls.Label Label2;

        protected global::System.Web.UI.WebControls.DropDownList ddlModulo;

        protected global::System.Web.UI.WebControls.Label Label3;

        protected global::Utils.Controls.DropDownListUtils ddlEmpresa;

        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnPesquisar;

        protected global::DevExpress.Web.ASPxGridView.ASPxGridView grdConsulta;

        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnIncluir;

        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnAlterar;

        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnExcluir;

        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnVisualizar;

        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnItemAcesso;
    }
}
