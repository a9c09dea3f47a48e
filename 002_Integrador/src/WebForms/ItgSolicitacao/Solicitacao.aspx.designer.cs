namespace Integrador.WebForms.ItgSolicitacao
{
    public partial class Solicitacao
    {
        protected global::System.Web.UI.WebControls.Label lblTipoLayout;

        protected global::Utils.Controls.DropDownListUtils ddlTipoLayout;

        protected global::System.Web.UI.WebControls.Label lbPeriodo;

        protected global::Utils.Controls.TextBoxUtils txtDataIni;

        protected global::AjaxControlToolkit.CalendarExtender CalendarExtender1;

        protected global::System.Web.UI.WebControls.Label lbPeriodo2;

        protected global::Utils.Controls.TextBoxUtils txtDataFim;

        protected global::AjaxControlToolkit.CalendarExtender CalendarExtender2;

        protected global::System.Web.UI.WebControls.Label lblCaixaColeta;

        protected global::Utils.Controls.DropDownListUtils ddlCaixaColeta;

        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnEnviar;
    }
}
