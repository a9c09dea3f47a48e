/*
 * Code-behind for a user control whose page-load and pre-render handlers are both empty. It adds
 * no server-side behavior of its own beyond what UserControl provides.
 */
#region Namespaces...
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using ControleAcesso.Classes; 
#endregion

namespace ControleAcesso.Library.UserControls
{
    public partial class UCCronometroSessao : System.Web.UI.UserControl
    {
        #region Events...
        protected void Page_Load(object sender, EventArgs e)
        {
            
        }

        protected override void OnPreRender(EventArgs e)
        {
            
        }
        #endregion
    }
}
