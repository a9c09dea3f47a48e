namespace Integrador.WebForms.ItgSolicitacao
{
    public partial class ConsSolicitacao
    {
        protected global::System.Web.UI.WebControls.Label lblCodigo;

        protected global::System.Web.UI.WebControls.TextBox txtCodigo;

        protected global::System.Web.UI.WebControls.Label lblLayout;

        protected global::System.Web.UI.WebControls.DropDownList ddlLayout;

        protected global::System.Web.UI.WebControls.Label lblDataInicial;

        protected global::System.Web.UI.WebControls.TextBox txtDataInicial;

        protected global::AjaxControlToolkit.CalendarExtender CalendarExtender1;

        protected global::System.Web.UI.WebControls.Label lblDataFinal;

        protected global::System.Web.UI.WebControls.TextBox txtDataFinal;

        protected global::AjaxControlToolkit.CalendarExtender CalendarExtender2;

        protected global::System.Web.UI.WebControls.Label lblSituacao;

        protected global::System.Web.UI.WebControls.RadioButtonList rbSituacao;

        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnPesquisar;

        protected global::DevExpress.Web.ASPxGridView.ASPxGridView grdConsulta;

        protected global::DevExpress.Web.ASPxPopupControl.ASPxPopupControl popUp;

        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnAtualizar;

        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnDetalhe;

        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnCancelar;
    }
}
