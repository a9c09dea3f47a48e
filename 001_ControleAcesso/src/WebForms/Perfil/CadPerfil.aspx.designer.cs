namespace ControleAcesso.WebForms.Perfil
{
    public partial class CadPerfil
    {
        protected DevExpress.Web.ASPxTabControl.ASPxPageControl ASPxPageControl1;

        protected DevExpress.Web.ASPxClasses.ContentControl ContentControl1;

        protected System.Web.UI.WebControls.Label Label6;

        protected Utils.Controls.TextBoxUtils txtCodigo;

        protected System.Web.UI.WebControls.Label Label2;

        protected Utils.Controls.TextBoxUtils txtDesc;

        protected System.Web.UI.WebControls.Label Label7;

        protected Utils.Controls.DropDownListUtils ddlModulo;

        protected System.Web.UI.WebControls.Label Label1;

        protected Utils.Controls.RadioButtonListUtils rbSituacao;

        protected DevExpress.Web.ASPxClasses.ContentControl ContentControl2;

        protected System.Web.UI.WebControls.Label Label8;

        protected Utils.Controls.DropDownListUtils ddlEmpresa;

        protected DevExpress.Web.ASPxEditors.ASPxButton btnAdd;

        protected DevExpress.Web.ASPxGridView.ASPxGridView grdItem;

        protected DevExpress.Web.ASPxEditors.ASPxButton btnExcluir;

        protected DevExpress.Web.ASPxPopupControl.ASPxPopupControl popUp;

        protected DevExpress.Web.ASPxEditors.ASPxButton btnSalvarNovo;

        protected DevExpress.Web.ASPxEditors.ASPxButton btnSalvarFechar;

        protected DevExpress.Web.ASPxEditors.ASPxButton btnHistorico;

        protected DevExpress.Web.ASPxEditors.ASPxButton btnFechar;
    }
}
