namespace ControleAcesso.WebForms.Empresa {
    
    
    public partial class CadEmpresa {
        
        protected global::System.Web.UI.WebControls.Label LabelCodigo;
        
        protected global::Utils.Controls.TextBoxUtils txtCodigo;
        
        protected global::System.Web.UI.WebControls.Label Label2;
        
        protected global::Utils.Controls.TextBoxUtils txtDesc;
        
        protected global::System.Web.UI.WebControls.Label Label7;
        
        protected global::Utils.Controls.TextBoxUtils txtApelido;
        
        protected global::System.Web.UI.WebControls.Label Label8;
        
        protected global::Utils.Controls.TextBoxUtils txtCNPJ;
        
        protected global::System.Web.UI.WebControls.Label Label1;
        
        protected global::Utils.Controls.RadioButtonListUtils rbSituacao;
        
        protected global::DevExpress.Web.ASPxPopupControl.ASPxPopupControl popUp;
        
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnSalvarNovo;
        
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnSalvarFechar;
        
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnHistorico;
        
        protected global::DevExpress.Web.ASPxEditors.ASPxButton btnFechar;
    }
}
