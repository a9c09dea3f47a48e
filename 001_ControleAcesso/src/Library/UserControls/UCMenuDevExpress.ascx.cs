/*
 * Builds this module's navigation menu on the first request and handles clicks on its items. The
 * user's access items for the logged-in user and company are fetched once and cached in session.
 * Each first load copies the cached rows whose module code is 'CA' into a new table and passes
 * that table to MenuDx, which fills ASPxMenu1. Clicking 'Sair' clears the session and goes to the
 * login page. The two module items instead write an authentication cookie built from the session's
 * user and company values, then redirect outside this application.
 */
#region Namespaces...
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Utils.Classes;
using ControleAcesso.Classes;
using ControleAcesso.Classes.Menu;
using ControleAcesso.Classes.Usuario;
using ControleAcesso.Classes.Parametro;
using DevExpress.Web.ASPxMenu;

#endregion

namespace ControleAcesso.Library.UserControls
{
    public partial class UCMenuDevExpress : System.Web.UI.UserControl
    {
        /// <summary>
        /// Module code passed to MenuDx. The row filter below uses the same value written as a
        /// literal.
        /// </summary>
        private const string Modulo = "CA";

        #region Events...
        
        protected void Page_Load(object sender, EventArgs e)
        {
            // The menu is built only on the first request. Postbacks skip this block.
            if (!IsPostBack)
            {
                DsMENU.CarregaMenuDataTable oCarregaMenu = new DsMENU.CarregaMenuDataTable();

                // The session cache is filled once per session, so later access changes for the
                // user are not picked up until the session is cleared, for example by 'Sair'.
                if (SessionsRep.GetSession(Page, Sessoes.Menu) == null)
                {
                    USUARIO oUsuario = new USUARIO();
                    SessionsRep.AddSession(Page, Sessoes.Menu, oUsuario.GetItemAcessoByUsuario(Convert.ToDecimal(SessionsRep.GetSession(Page, Sessoes.IdUsuario_Logado)),
                                                                                               SessionsRep.GetSession(Page, Sessoes.IdEmpresa_Logado).ToString(),
                                                                                               null));
                }

                // Select returns rows that still belong to the cached table. A DataRow can belong
                // to only one table, so their values are copied into the new table rather than the
                // rows being added directly.
                DataRow[] oRows = ((DsMENU.CarregaMenuDataTable)SessionsRep.GetSession(Page, Sessoes.Menu)).Select("SIGLAMODULO = 'CA'");
                
                // BeginLoadData suspends notifications, index upkeep and constraints during the
                // copy. LoadDataRow with false adds each row without accepting changes, and if the
                // table has a primary key, a row with a matching key is updated rather than
                // duplicated.
                oCarregaMenu.BeginLoadData();
                foreach (DataRow row in oRows)
                {
                    oCarregaMenu.LoadDataRow(row.ItemArray, false);
                }
                oCarregaMenu.EndLoadData();

                MenuDx oMenu = new MenuDx(ASPxMenu1, null, "~/Default.aspx", "~/WebForms/Senha/ManutencaoSenha.aspx");
                oMenu.CarregarMenu(oCarregaMenu, Page, Modulo, null);
            }
        }

        protected void ASPxMenu1_ItemClick(object source, DevExpress.Web.ASPxMenu.MenuItemEventArgs e)
        {
            // Branches are chosen by the item's display text, so changing a caption changes which
            // branch runs.
            if (e.Item.Text == "Sair")
            {
                Session.Clear();
                Response.Redirect("~/Login/Login.aspx");
            }
            #region Redireciona Modulos...
            else if (e.Item.Text == "VT MANAGER")
            {
                // The cookie payload is a query-string-style list. The full name and company name
                // are URL-encoded because they may contain spaces, '&' or '='. Every session value
                // is read with ToString(), so a missing entry throws NullReferenceException before
                // the cookie is written.
                Utils.Classes.Seguranca.CriarCookieAutenticacao(Page, SessionsRep.GetSession(Page, Sessoes.LoginUsuario_Logado).ToString(), 80, 
                    "idModulo=ControleAcesso&idUsuario=" + SessionsRep.GetSession(Page, Sessoes.IdUsuario_Logado).ToString() + 
                    "&NomeCompleto=" + HttpUtility.UrlEncode(SessionsRep.GetSession(Page, Sessoes.NomeUsuario_Logado).ToString()) +
                    "&AlteraSenha=" + SessionsRep.GetSession(Page, Sessoes.AlteraSenha_Login).ToString() +
                    "&idEmpresa=" + SessionsRep.GetSession(Page, Sessoes.IdEmpresa_Logado).ToString() +
                    "&nomeEmpresa=" + HttpUtility.UrlEncode(SessionsRep.GetSession(Page, Sessoes.NomeEmpresa_Logado).ToString()) +
                    "&dataHoraLogon=" + SessionsRep.GetSession(Page, Sessoes.DataHora_Logon).ToString());
                
                // A site-root path rather than an app-relative "~/" path, so the target is another
                // application on the same host.
                Response.Redirect("/VTManager/");
            }
            else if (e.Item.Text == "CONFIGURAÇÕES")
            {
                // Same payload as the branch above; only the redirect target differs.
                Utils.Classes.Seguranca.CriarCookieAutenticacao(Page, SessionsRep.GetSession(Page, Sessoes.LoginUsuario_Logado).ToString(), 80,
                    "idModulo=ControleAcesso&idUsuario="      + SessionsRep.GetSession(Page, Sessoes.IdUsuario_Logado).ToString()  +
                    "&NomeCompleto="   + HttpUtility.UrlEncode(SessionsRep.GetSession(Page, Sessoes.NomeUsuario_Logado).ToString()) +
                    "&AlteraSenha="    + SessionsRep.GetSession(Page, Sessoes.AlteraSenha_Login).ToString()  +
                    "&idEmpresa="      + SessionsRep.GetSession(Page, Sessoes.IdEmpresa_Logado).ToString()   +
                    "&nomeEmpresa="    + HttpUtility.UrlEncode(SessionsRep.GetSession(Page, Sessoes.NomeEmpresa_Logado).ToString()) +
                    "&dataHoraLogon="  + SessionsRep.GetSession(Page, Sessoes.DataHora_Logon).ToString());

                Response.Redirect("/Configuracoes/");
            }
            #endregion
        } 
        #endregion
    }
}
