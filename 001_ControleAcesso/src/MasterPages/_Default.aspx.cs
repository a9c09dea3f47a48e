/*
 * Serves the entry page that lets a logged-in user move into one of four other modules. On the
 * first load it stores the module code "CA" in session if none is set. It then checks the
 * authentication cookie and sends the user to the login page or the password page when needed;
 * otherwise it may show a message alert. Finally it enables each module button only if the user's
 * menu, cached in session, has rows for that module. Each button click writes a new authentication
 * cookie built from session values and redirects to that module's root path.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ControleAcesso.Library.MasterPages;
using System.Data;
using ControleAcesso.Classes;
using System.Data.OleDb;
using ControleAcesso.Classes.Usuario;
using ControleAcesso.Classes.Menu;
using ControleAcesso.Classes.Auditoria;
using Utils.Classes;

namespace MasterPages
{
    public partial class _Default : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // The code "CA" is written only when the key is absent, so a value already in
                // session is kept.
                if (SessionsRep.GetSession(Page, Sessoes.Sigla_Modulo) == null)
                {
                    SessionsRep.AddSession(Page, Sessoes.Sigla_Modulo, "CA");
                }

                //busca o cookie de autenticacao e verifica se as informações retornadas conferem com a entrada de usuario no submódulo
                if (!Utils.Classes.Seguranca.ObterCookieAutenticacao(Page))
                {
                    // Response.Redirect with a single argument ends the request, so none of the
                    // steps below run for a user without a valid cookie.
                    Response.Redirect("~/Login/Login.aspx");
                }
                else if (SessionsRep.GetSession(Page, Sessoes.AlteraSenha_Login).ToString() == "S")
                {
                    // A password-change flag of "S" forces the user to the password page before
                    // any module can be reached.
                    Response.Redirect("~/WebForms/Senha/ManutencaoSenha.aspx");
                }
                else
                {
                    // A "msg" query value takes priority over the expiry notice, so at most one
                    // alert is shown. JavaScriptStringEncode escapes it because Alerta places the
                    // text inside script.
                    if (Request.QueryString["msg"] != null)
                    {
                        Utilitarios.Alerta(Page, HttpUtility.JavaScriptStringEncode(Request.QueryString["msg"]));
                    }
                    else if (SessionsRep.GetSession(Page, Sessoes.NumDias_Expiracao) != null)
                    {
                        // This warning appears only when the session holds a day count and no
                        // "msg" was passed.
                        Utilitarios.Alerta(Page, "ATENÇÃO: FALTA(M) " + SessionsRep.GetSession(Page, Sessoes.NumDias_Expiracao).ToString() + " DIA(S) PARA A LICENÇA DE USO DO SISTEMA EXPIRAR, CONTATE O FORNECEDOR PARA RENOVAÇÃO.");
                    }

                }

                // Button states are set only on the first load; on postbacks the buttons keep the
                // Enabled and ToolTip values from that load.
                HabilitaBotoesModulos();
            }

            // This line sits outside the IsPostBack block, so the user's name label is rewritten
            // on every request, including button postbacks.
            lblInfLogin.Text = "Usuário Logado: " + SessionsRep.GetSession(Page, Sessoes.NomeUsuario_Logado).ToString() ;
        }


        /// <summary>
        /// Loads the user's menu table once and caches it in session, then enables each module
        /// button only if at least one menu row has that module code. Disabled buttons get an
        /// "access denied" tooltip. Enabled buttons keep the tooltip set in markup.
        /// </summary>
        private void HabilitaBotoesModulos()
        {
           ControleAcesso.Classes.Usuario.USUARIO u;

            if (SessionsRep.GetSession(Page, Sessoes.Menu) == null)
            {
                u = new ControleAcesso.Classes.Usuario.USUARIO();
                // The menu is queried with the logged user id converted to decimal, the company id
                // as a string and a null third argument. The result is cached under the Menu key,
                // so later loads skip the query.
                SessionsRep.AddSession(Page, Sessoes.Menu, u.GetItemAcessoByUsuario(Convert.ToDecimal(SessionsRep.GetSession(Page, Sessoes.IdUsuario_Logado)), SessionsRep.GetSession(Page, Sessoes.IdEmpresa_Logado).ToString(), null));
            }

            DataTable dtMenu = new DataTable();
            // The cast requires the session value to be a DsMENU.CarregaMenuDataTable. Any other
            // type stored under the Menu key throws InvalidCastException here.
            dtMenu = (DsMENU.CarregaMenuDataTable)SessionsRep.GetSession(Page, Sessoes.Menu);

            // DataTable.Select with a filter expression returns the matching rows. For example, a
            // menu whose rows all have SIGLAMODULO 'VT' enables only btnModuloPdv and disables the
            // other three buttons.
            DataRow[] linhasMenu = dtMenu.Select("SIGLAMODULO = 'CF'");
            btnModuloConfig.Enabled = (linhasMenu.Length > 0) ? true : false;

            linhasMenu = dtMenu.Select("SIGLAMODULO = 'VT'");
            btnModuloPdv.Enabled = (linhasMenu.Length > 0) ? true : false;

            linhasMenu = dtMenu.Select("SIGLAMODULO = 'CC'");
            btnModuloCCT.Enabled = (linhasMenu.Length > 0) ? true : false;

            linhasMenu = dtMenu.Select("SIGLAMODULO = 'IT'");
            btnModuloIntegrador.Enabled = (linhasMenu.Length > 0) ? true : false;

            // The tooltip is replaced only when the button is disabled. Because this runs only on
            // the first load, it cannot overwrite a tooltip that was set on an earlier request.
            btnModuloConfig.ToolTip = (btnModuloConfig.Enabled) ? btnModuloConfig.ToolTip : "Acesso Negado ao Módulo Configurações";
            btnModuloPdv.ToolTip = (btnModuloPdv.Enabled) ? btnModuloPdv.ToolTip : "Acesso Negado ao Módulo PDV";
            btnModuloCCT.ToolTip = (btnModuloCCT.Enabled) ? btnModuloCCT.ToolTip : "Acesso Negado ao Módulo CCT";
            btnModuloIntegrador.ToolTip = (btnModuloIntegrador.Enabled) ? btnModuloIntegrador.ToolTip : "Acesso Negado ao Módulo Integrador";
        }

        /// <summary>
        /// Writes a new authentication cookie for the login, with the number 80 and a payload of
        /// key=value pairs joined by "&amp;". The user and company names are URL-encoded because
        /// they may contain spaces or "&amp;". The ids, flag and logon time are appended as stored.
        /// The payload always starts with idModulo=ControleAcesso, and the redirect then goes to
        /// the target module's root.
        /// </summary>
        protected void btnModuloConfig_Click(object sender, ImageClickEventArgs e)
        {
            Utils.Classes.Seguranca.CriarCookieAutenticacao(Page, SessionsRep.GetSession(Page, Sessoes.LoginUsuario_Logado).ToString(), 80,
                                    "idModulo=ControleAcesso&idUsuario=" + SessionsRep.GetSession(Page, Sessoes.IdUsuario_Logado).ToString() +
                                    "&NomeCompleto=" + HttpUtility.UrlEncode(SessionsRep.GetSession(Page, Sessoes.NomeUsuario_Logado).ToString()) +
                                    "&AlteraSenha=" + SessionsRep.GetSession(Page, Sessoes.AlteraSenha_Login).ToString() +
                                    "&idEmpresa=" + SessionsRep.GetSession(Page, Sessoes.IdEmpresa_Logado).ToString() +
                                    "&nomeEmpresa=" + HttpUtility.UrlEncode(SessionsRep.GetSession(Page, Sessoes.NomeEmpresa_Logado).ToString()) +
                                    "&dataHoraLogon=" + SessionsRep.GetSession(Page, Sessoes.DataHora_Logon).ToString()
                                    );

            Response.Redirect("/Configuracoes/");
        }

        /// <summary>
        /// The cookie payload is the same as in btnModuloConfig_Click; only the redirect target
        /// differs.
        /// </summary>
        protected void btnModuloPdv_Click(object sender, ImageClickEventArgs e)
        {

            Utils.Classes.Seguranca.CriarCookieAutenticacao(Page, SessionsRep.GetSession(Page, Sessoes.LoginUsuario_Logado).ToString(), 80,
                                    "idModulo=ControleAcesso&idUsuario=" + SessionsRep.GetSession(Page, Sessoes.IdUsuario_Logado).ToString() +
                                    "&NomeCompleto=" + HttpUtility.UrlEncode(SessionsRep.GetSession(Page, Sessoes.NomeUsuario_Logado).ToString()) +
                                    "&AlteraSenha=" + SessionsRep.GetSession(Page, Sessoes.AlteraSenha_Login).ToString() +
                                    "&idEmpresa=" + SessionsRep.GetSession(Page, Sessoes.IdEmpresa_Logado).ToString() +
                                    "&nomeEmpresa=" + HttpUtility.UrlEncode(SessionsRep.GetSession(Page, Sessoes.NomeEmpresa_Logado).ToString()) +
                                    "&dataHoraLogon=" + SessionsRep.GetSession(Page, Sessoes.DataHora_Logon).ToString()
                                    );

            Response.Redirect("/VTManager/");
            
        }

        /// <summary>
        /// The payload is again identical; only the "/CCT/" target differs.
        /// </summary>
        protected void btnModuloCCT_Click(object sender, ImageClickEventArgs e)
        {
            Utils.Classes.Seguranca.CriarCookieAutenticacao(Page, SessionsRep.GetSession(Page, Sessoes.LoginUsuario_Logado).ToString(), 80,
                                    "idModulo=ControleAcesso&idUsuario=" + SessionsRep.GetSession(Page, Sessoes.IdUsuario_Logado).ToString() +
                                    "&NomeCompleto=" + HttpUtility.UrlEncode(SessionsRep.GetSession(Page, Sessoes.NomeUsuario_Logado).ToString()) +
                                    "&AlteraSenha=" + SessionsRep.GetSession(Page, Sessoes.AlteraSenha_Login).ToString() +
                                    "&idEmpresa=" + SessionsRep.GetSession(Page, Sessoes.IdEmpresa_Logado).ToString() +
                                    "&nomeEmpresa=" + HttpUtility.UrlEncode(SessionsRep.GetSession(Page, Sessoes.NomeEmpresa_Logado).ToString()) +
                                    "&dataHoraLogon=" + SessionsRep.GetSession(Page, Sessoes.DataHora_Logon).ToString()
                                    );

            Response.Redirect("/CCT/");
        }

        /// <summary>
        /// The payload is again identical; only the "/Integrador/" target differs.
        /// </summary>
        protected void btnModuloIntegrador_Click(object sender, ImageClickEventArgs e)
        {
            Utils.Classes.Seguranca.CriarCookieAutenticacao(Page, SessionsRep.GetSession(Page, Sessoes.LoginUsuario_Logado).ToString(), 80,
                                    "idModulo=ControleAcesso&idUsuario=" + SessionsRep.GetSession(Page, Sessoes.IdUsuario_Logado).ToString() +
                                    "&NomeCompleto=" + HttpUtility.UrlEncode(SessionsRep.GetSession(Page, Sessoes.NomeUsuario_Logado).ToString()) +
                                    "&AlteraSenha=" + SessionsRep.GetSession(Page, Sessoes.AlteraSenha_Login).ToString() +
                                    "&idEmpresa=" + SessionsRep.GetSession(Page, Sessoes.IdEmpresa_Logado).ToString() +
                                    "&nomeEmpresa=" + HttpUtility.UrlEncode(SessionsRep.GetSession(Page, Sessoes.NomeEmpresa_Logado).ToString()) +
                                    "&dataHoraLogon=" + SessionsRep.GetSession(Page, Sessoes.DataHora_Logon).ToString()
                                    );

            Response.Redirect("/Integrador/");
        }
    }
}
