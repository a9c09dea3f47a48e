namespace ControleAcesso.WebForms.Usuario
{
    public partial class CadUsuarioDepartamento
    {
        protected global::System.Web.UI.WebControls.Label Label7;
        protected global::Utils.Controls.DropDownListUtils ddlEmpresa;
        protected global::System.Web.UI.WebControls.Label Label6;
        protected global::Utils.Controls.DropDownListUtils ddlDepartamento;
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnAdd;
        protected global::DevExpress.Web.ASPxGridView.ASPxGridView grdItem;
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnExcluir;
        protected global::DevExpress.Web.ASPxPopupControl.ASPxPopupControl popUp;
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnSalvarFechar;
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnHistorico;
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnFechar;
    }
}
