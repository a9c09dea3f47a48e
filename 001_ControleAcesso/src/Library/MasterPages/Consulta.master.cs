/*
 * Provides the master page for the query screens. Content pages set the heading through Titulo,
 * which reads and writes the title label. Page_Load shows the logged-in user's name from the
 * session. Before rendering, the mask script is registered under an application root path that
 * Pasta_ROOT caches in the session.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace ControleAcesso.Library.MasterPages
{
    public class Consulta : System.Web.UI.MasterPage
    {
        private const string Modulo = "CA";

        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.ScriptManager ScriptManager1;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected ControleAcesso.Library.UserControls.UCMenuDevExpress UCMenuDevExpress1;
        protected System.Web.UI.WebControls.Label lblTituloPagina;
        protected System.Web.UI.WebControls.ContentPlaceHolder ContentFiltros;
        protected System.Web.UI.WebControls.ContentPlaceHolder ContentGrid;
        protected System.Web.UI.WebControls.ContentPlaceHolder ContentToolBar;
        protected System.Web.UI.WebControls.Label lblInfLogin;
        protected System.Web.UI.UpdateProgress upProgress;
        
        public string Titulo
        {
          get { return lblTituloPagina.Text; }
          set { lblTituloPagina.Text = value; }
        }
        public string Pasta_ROOT
        {
            get
            {
                // The root path is computed only on the first read in a session. It is "/" at the
                // site root; otherwise ApplicationPath plus a slash, e.g. "/ControleAcesso" gives
                // "/ControleAcesso/".
                if (Session["PASTA_ROOT"] == null)
                {
                    // Adiciono a pasta ROOT nas sessões
                    Session.Add("PASTA_ROOT", "/");
                    if (Request.ApplicationPath.Length > 1)
                        Session.Add("PASTA_ROOT", Request.ApplicationPath + "/");
                }
                return Convert.ToString(Session["PASTA_ROOT"]);
            }
            set
            {
                // The assigned value is ignored; the setter recomputes the same root path as the
                // getter.
                Session.Add("PASTA_ROOT", "/");
                if (Request.ApplicationPath.Length > 1)
                    Session.Add("PASTA_ROOT", Request.ApplicationPath + "/");
            }
        }


        #region EVENTOS

        protected void Page_Load(object sender, EventArgs e)
        {
            lblInfLogin.Text = "Usuário Logado: " + Classes.SessionsRep.GetSession(Page, Classes.Sessoes.NomeUsuario_Logado).ToString();      
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Prefixing with Pasta_ROOT keeps the script URL valid when the application runs under
            // a virtual directory.
            this.Page.ClientScript.RegisterClientScriptInclude(this.Page.GetType(), "MaskManagement", Pasta_ROOT + "Library/Javascripts/MaskManagement.js");
        }

        #endregion EVENTOS
    }
}
