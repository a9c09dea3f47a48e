/*
 * Runs the login page. It authenticates a user, settles which company the session belongs to, and
 * stores user and company data in the session. It also remembers the login name in a cookie, loads
 * the permitted menu and issues the forms-authentication cookie before redirecting. Login can take
 * two postbacks. The first click checks the password through Logar; when the user belongs to
 * several companies, it swaps the password box for a company drop-down. The second click skips
 * Logar because the drop-down is visible, and it uses the chosen company.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Utils.Classes;
using Utils.Controls;
using ControleAcesso.Classes.Menu;
using System.Web.Security;
using ControleAcesso.Classes;
using ControleAcesso.Classes.Usuario;
using ControleAcesso.WebForms.Empresa;
using DevExpress.Web.ASPxPopupControl;
using Lib;

namespace ControleAcesso.Login
{
    public class Login : Base
    {
        /// <summary>
        /// Name of the cookie that remembers the last login name for seven days.
        /// </summary>
        private const string LOGIN = "__login";
        /// <summary>
        /// Licence end date; btnLogar_Click compares it with today's date to block login or to
        /// record a countdown.
        /// </summary>
        private const string DATAVIGENCIA = "31/12/2013";

        #region Declaracao de campos
        protected HtmlHead Head1;
        protected Label lblLogin;
        protected HtmlForm form1;
        protected Label lblUsuario;
        protected Label lblSenha;
        protected DropDownList ddlEmpresa;
        protected RequiredFieldValidator RequiredFieldValidatorEmp;
        protected ImageButton btnLogar;
        protected TextBox txtSenha;
        protected TextBox txtUsuario;
        protected ImageButton LimparCookieLogin;
        protected ImageButton RecuperarSenha;
        protected ASPxPopupControl popUp;
        protected ImageButton ImageButton3;
        #endregion
        /// <summary>
        /// A remembered login shows as a label while a new one is typed in the text box, so the
        /// name is read from whichever control is visible.
        /// </summary>
        public string LoginAtual
        {
            get
            {
                string login = string.Empty;
                if (txtUsuario.Visible)
                    login = this.txtUsuario.Text;
                else
                    login = this.lblUsuario.Text;
                return login;
            }
        }
        /// <summary>
        /// On first load, the previous session and ticket are cleared and any remembered login is
        /// applied. On every load, Enter in the password box triggers the login button, and focus
        /// goes to the password box when a name is already filled in.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                EstadoInicial();
                ConfigurarCookie(Request.Cookies[LOGIN]);
            }
            Utilitarios.AddEnterActionTextBox(txtSenha, this.btnLogar);
            if (txtUsuario.Text != string.Empty)
                txtSenha.Focus();
            else
                txtUsuario.Focus();
        }
        protected void btnLogar_Click(object sender, EventArgs e)
        {
            // Days left on the licence. One day before the end date gives 1 and the day after
            // gives -1, which blocks login; values up to 30 also put a countdown in the session
            // further below.
            TimeSpan verificar = Convert.ToDateTime(DATAVIGENCIA) - System.DateTime.Today;
            if (verificar.Days < 0)
                Utilitarios.Alerta(this.txtUsuario, "ATENÇÃO: A LICENÇA DE USO DO SISTEMA EXPIROU, CONTATE O FORNECEDOR PARA A SUA RENOVAÇÃO.");
            else
            {
                int autenticado;
                // A visible company drop-down means this is the second stage: the credentials were
                // already checked and the session holds the user, so Logar is skipped.
                if (!ddlEmpresa.Visible)
                    autenticado = Logar();
                else autenticado = 1;
                if (autenticado > 0) //Login, autentica e sobe um Cookie.
                {
                    //Verificar qual empresa o usuario está acessando (-1 nao permite o login, 0 exibe a lista de empresas)
                    int valida = ExibirEmpresas();
                    if (valida == -1)
                    {
                        Utilitarios.Alerta(this.txtUsuario, "O usuário logado não está relacionado a uma empresa! Procure o Administrador do Sistema!");
                        return;
                    }
                    else if (valida == 0)
                    {
                        // Showing the drop-down in place of the password box puts the page into
                        // its second stage, so the next click comes back through the branch that
                        // skips Logar.
                        this.lblSenha.Text = "Empresa";
                        this.txtSenha.Visible = false;
                        this.ddlEmpresa.Visible = true;
                        this.RequiredFieldValidatorEmp.Visible = true;
                        this.ddlEmpresa.Focus();
                        return;
                    }
                    //Gravar Empresa Logada na Session
                    SessionsRep.AddSession(this.Page, Sessoes.IdEmpresa_Logado, Convert.ToInt32(ddlEmpresa.SelectedValue));
                    SessionsRep.AddSession(this.Page, Sessoes.NomeEmpresa_Logado, ddlEmpresa.SelectedItem.Text);
                    //Gravar a hora e data do login
                    SessionsRep.AddSession(this.Page, Sessoes.DataHora_Logon, System.DateTime.Now);
                    //Uso de licença...
                    if (verificar.Days <= 30)
                        SessionsRep.AddSession(this.Page, Sessoes.NumDias_Expiracao, verificar.Days);
                    //Gravação do cookie...
                    HttpCookie cookie = null;
                    // An existing cookie is reused, and each successful login pushes its expiry
                    // seven days ahead.
                    if (Request.Cookies[LOGIN] != null)
                        cookie = Request.Cookies[LOGIN];
                    else
                        cookie = new HttpCookie(LOGIN);
                    cookie.Value = this.LoginAtual;
                    cookie.Expires = System.DateTime.Now.AddDays(7);
                    Response.Cookies.Add(cookie);
                    //Criacao da lista de Menus a partir daqui....
                    DsMENU.CarregaMenuDataTable menu = new DsMENU.CarregaMenuDataTable();
                    USUARIO usuario = new USUARIO();
                    menu = usuario.GetItemAcessoByUsuario(IdUsuarioLogado, IdEmpresaLogada.ToString(), null);
                    SessionsRep.AddSession(this.Page, Sessoes.Menu, menu);
                    // The user data is packed into the authentication cookie as a query-style
                    // string (names URL-encoded), so that other modules can read it. It is written
                    // before either redirect below, since Default.aspx needs it.
                    Seguranca.CriarCookieAutenticacao(this.Page,
                                                      SessionsRep.GetSession(this.Page, Sessoes.LoginUsuario_Logado).ToString(),
                                                      80, "idModulo=ControleAcesso&idUsuario=" + this.IdUsuarioLogado.ToString()
                                                        + "&NomeCompleto=" + HttpUtility.UrlEncode(NomeUsuarioLogado) + "&AlteraSenha=" + SessionsRep.GetSession(this.Page, Sessoes.AlteraSenha_Login).ToString()
                                                        + "&idEmpresa=" + IdEmpresaLogada + "&nomeEmpresa=" + HttpUtility.UrlEncode(NomeEmpresaLogada)
                                                        + "&dataHoraLogon=" + SessionsRep.GetSession(this.Page, Sessoes.DataHora_Logon).ToString()); //passar todas as infos da session...
                    // GetRedirectUrl gives the page first requested before the login was demanded.
                    // When that is this login page itself, the user goes to Default.aspx with the
                    // password-change flag instead.
                    string urlLogon = FormsAuthentication.GetRedirectUrl(txtUsuario.Text, false);
                    if (urlLogon == Page.Request.Path)
                    {
                        Response.Redirect("~/Default.aspx?AlteraSenha=" + SessionsRep.GetSession(this.Page, Sessoes.AlteraSenha_Login).ToString());
                        return;
                    }
                    // Passing false lets the current request finish instead of ending it at once.
                    Response.Redirect(urlLogon, false);
                }
            }
        }
        /// <summary>
        /// Forgets the remembered login: it resets the page and expires the cookie so the name
        /// becomes editable again.
        /// </summary>
        protected void LimparCookieLogin_Click(object sender, EventArgs e)
        {
            this.EstadoInicial();
            this.ConfigurarCookie(null);
        }
        protected void RecuperarSenha_Click(object sender, EventArgs e)
        {
            PopUpModalDX.CriarPopupModal(popUp, 170, 600, true, true, DevExpress.Web.ASPxClasses.PopupVerticalAlign.WindowCenter, "Recuperação de Senha",
                                    Utilitarios.Redirecionar("/WebForms/Senha/RecuperacaoSenha.aspx", AcoesPagina.Consultar, null));
        }
        /// <summary>
        /// With a cookie, its value is shown as a fixed label. Without one, any login cookie the
        /// browser sent is expired by sending a same-named cookie dated yesterday, and an empty
        /// text box is shown.
        /// </summary>
        private void ConfigurarCookie(HttpCookie cookie)
        {
            if (cookie != null)
            {
                ConfigurarCamposLogin(true, cookie.Value);
            }
            else
            {
                if (Request.Cookies[LOGIN] != null)
                {
                    HttpCookie cok = new HttpCookie(LOGIN);
                    cok.Expires = DateTime.Now.AddDays(-1);
                    Response.Cookies.Add(cok);
                }
                ConfigurarCamposLogin(false, string.Empty);
            }
        }
        private void ConfigurarCamposLogin(bool lblLoginVisivel, string valueLogin)
        {
            this.lblUsuario.Text = valueLogin;
            this.lblUsuario.Visible = lblLoginVisivel;
            this.txtUsuario.Text = valueLogin;
            this.txtUsuario.Visible = !lblLoginVisivel;
            if(lblLoginVisivel)
                this.txtSenha.Focus();
            else
                this.txtUsuario.Focus();
        }
        /// <summary>
        /// Returns 1 on success and 0 on any failure, after showing an alert. On success it stores
        /// the user's id, name and login in the session, plus a change-password flag, "S" when
        /// ALTSENHAPRXLOGIN is 1 and "N" otherwise; the later steps and the authentication cookie
        /// read these values. An inactive user, with SITUACAO 0, is rejected even when the password
        /// is right. Only the first returned row is used.
        /// </summary>
        private int Logar()
        {
            string senha = this.txtSenha.Text;
            //Fazer a consulta do usuario...
            try
            {
                DsUSUARIO.USUARIODataTable tabelaUser = new DsUSUARIO.USUARIODataTable();
                USUARIO user = new USUARIO();
                tabelaUser = user.AutenticarUsuario(LoginAtual, senha);
                if (tabelaUser.Rows.Count > 0)
                {
                    if (tabelaUser[0].SITUACAO == 0) //usuario inativo, nao passa da barreira de login!
                    {
                        Utilitarios.Alerta(this.txtUsuario, "Usuário inativo!");
                        return 0;
                    }
                    //guardar as infos do usuario em session!
                    SessionsRep.AddSession(this.Page, Sessoes.IdUsuario_Logado, Convert.ToInt32(tabelaUser[0].IDUSUARIO));
                    SessionsRep.AddSession(this.Page, Sessoes.NomeUsuario_Logado, tabelaUser[0].NOMECOMPLETO);
                    SessionsRep.AddSession(this.Page, Sessoes.LoginUsuario_Logado, tabelaUser[0].LOGIN);
                    if (tabelaUser[0].ALTSENHAPRXLOGIN == 1)
                        SessionsRep.AddSession(this.Page, Sessoes.AlteraSenha_Login, "S");
                    else SessionsRep.AddSession(this.Page, Sessoes.AlteraSenha_Login, "N");
                    return 1;
                }
                else
                {
                    Utilitarios.Alerta(this.txtUsuario, "Senha inválida ou usuário inexistente!");
                    return 0;
                }
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(this.txtUsuario, Utilitarios.MensagemErro(ex));
                return 0;
            }
        }
        /// <summary>
        /// Returns -1 when the user has no company, 0 when the user must choose one, and otherwise
        /// the company id. The code treats the first list entry as not a company: a count of 1
        /// means none, and a count of 2 means exactly one, which is selected at index 1. In the
        /// second stage it returns the chosen value.
        /// </summary>
        private int ExibirEmpresas()
        {
            if (!ddlEmpresa.Visible) //vai logar com a lista de empresas, so uma chamada mesmo...
            {
                USUARIO usuario = new USUARIO();
                ddlEmpresa.Items.Clear();
                ddlEmpresa.Items.AddRange(usuario.GetListaEmpresaByUsuario(IdUsuarioLogado));
                if (this.ddlEmpresa.Items.Count == 1)
                    return -1; //usuário não está relacionado a empresa, erro!
                else if (ddlEmpresa.Items.Count == 2)
                {
                    this.ddlEmpresa.SelectedIndex = 1;
                    return int.Parse(this.ddlEmpresa.SelectedValue);
                }
                else return 0; //mais de uma empresa, liberar combo empresas para escolher qual empresa...
            }
            else return int.Parse(this.ddlEmpresa.SelectedValue);
        }
        /// <summary>
        /// Signs out and clears the session so each login starts from nothing, then restores the
        /// first-stage layout: password box shown, company drop-down and its validator hidden.
        /// </summary>
        private void EstadoInicial()
        {
            FormsAuthentication.SignOut();
            this.Session.Clear();
            this.lblSenha.Visible = true;
            this.lblSenha.Text = "Senha";
            this.txtSenha.Visible = true;
            this.ddlEmpresa.Visible = false;
            this.RequiredFieldValidatorEmp.Visible = false;
        }
    }
}
