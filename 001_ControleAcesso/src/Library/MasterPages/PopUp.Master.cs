/*
 * Master page for pop-up windows. It shows the page title through the Titulo property. Before
 * rendering, it registers the input-mask script using a root path kept in session. Pasta_ROOT
 * builds that path from the application path the first time it is read in a session, and later
 * reads reuse the stored value.
 */
#region Namespaces...
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Utils.Classes; 
#endregion

namespace ControleAcesso.Library.MasterPages
{
    public partial class PopUp : System.Web.UI.MasterPage
    {
        #region Properties...
        public string Titulo
        {
            get { return lblTituloPagina.Text; }
            set { lblTituloPagina.Text = value; }
        }

        /// <summary>
        /// Retorna a variável Sessão com o valor do Applicacao em um formato para ROOT
        /// </summary>
        public string Pasta_ROOT
        {
            get
            {
                // The root is computed only when the session has no value yet, so later reads
                // return the stored string without looking at ApplicationPath again.
                if (Session["PASTA_ROOT"] == null)
                {
                    Session.Add("PASTA_ROOT", "/");
                    // ApplicationPath is "/" for a site-root application, which has length 1, so
                    // the root stays "/". For "/App", the second Add overwrites the first and the
                    // stored root becomes "/App/".
                    if (Request.ApplicationPath.Length > 1)
                    {
                        Session.Add("PASTA_ROOT", Request.ApplicationPath + "/");
                    }
                }

                return Convert.ToString(Session["PASTA_ROOT"]);
            }
            set
            {
                // The assigned value is ignored. Assigning anything recomputes the root from the
                // current application path, using the same rule as the getter.
                Session.Add("PASTA_ROOT", "/");
                if (Request.ApplicationPath.Length > 1)
                {
                    Session.Add("PASTA_ROOT", Request.ApplicationPath + "/");
                }
            }
        } 
        #endregion

        #region Events...
        protected void Page_Load(object sender, EventArgs e)
        {
          
        }

        protected override void OnPreRender(EventArgs e)
        {
            #region Registro Scripts JS(s)...
            // The key is fixed for the page type, so repeated registration emits one script tag.
            // The URL relies on Pasta_ROOT always ending with a slash.
            Page.ClientScript.RegisterClientScriptInclude(Page.GetType(), "MaskManagement", Pasta_ROOT + "Library/Javascripts/MaskManagement.js");  
            #endregion
        } 
        #endregion
    }
}
