/*
 * Code-behind for a page whose load handler does no work, so everything shown comes from its
 * markup.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


namespace ControleAcesso.WebForms.PopUp
{
    public partial class SessaoExpirada : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }

    }
}
