/*
 * Lets a user set a new password for their own account or, with the ADM_USU restricted operation,
 * for the user named by IdUsuario in the query string. First load decides whose record to show and
 * records in ViewState whether the admin path was granted. Saving checks both password boxes,
 * stores an MD5 hash through USUARIO, and then returns to user search or renews the current login
 * before going home. Closing is blocked while the session's AlteraSenha_Login value is set and is
 * not "N".
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ControleAcesso.Classes;
using ControleAcesso.Classes.Usuario;
using ControleAcesso.Library.MasterPages;
using Utils.Classes;
using System.Web.Security;

namespace ControleAcesso.WebForms.Senha
{
    public class ManutencaoSenha : CadastroBase
    {
        protected UpdatePanel UpdatePanel1;
        protected Utils.Controls.TextBoxUtils txtDesc;
        protected Utils.Controls.TextBoxUtils txtLogin;
        protected TextBox txtNovaSenha;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected TextBox txtConfere;
        protected RequiredFieldValidator RequiredFieldValidator2;
        protected CompareValidator CompareValidator1;
        protected ValidationSummary ValidationSummary1;
        protected DevExpress.Web.ASPxEditors.ASPxButton btnSalvarFechar;
        protected DevExpress.Web.ASPxEditors.ASPxButton btnFechar;

        /// <summary>
        /// Kept in ViewState, so the decision made at first load survives the save postback; a
        /// missing value or a failed read counts as false.
        /// </summary>
        private bool RetornoCadUsuario
        {
            get
            {
                try { if (Utilitarios.GetViewState(ViewState, "RetornoCadUsuario", true, false) == null) { return false; } else return (bool)Utilitarios.GetViewState(ViewState, "RetornoCadUsuario", true, false); }
                catch (Exception ex) { return false; }
            }
            set { Utilitarios.AddViewState(ViewState, "RetornoCadUsuario", value); }
        }
        const string PaginaUsuario = "/WebForms/Usuario/ConsUsuario.aspx";
        
        protected void Page_Load(object sender, EventArgs e)
        {
            ((Cadastro)Master).Titulo = "Manutenção de Senha";

            if (!IsPostBack)
            {                
                PreparaAlteracao();
                ScriptManager.GetCurrent(this.Page).SetFocus(this.txtNovaSenha);
            }
        }
        protected void btnSalvarFechar_Click(object sender, EventArgs e) { Salvar(); }

        protected void btnFechar_Click(object sender, EventArgs e)
        {
            // Closing is allowed when the flag is absent or "N"; otherwise the user is told that
            // the first-login change is mandatory.
            if ((SessionsRep.GetSession(this.Page, Sessoes.AlteraSenha_Login) == null) || (SessionsRep.GetSession(this.Page, Sessoes.AlteraSenha_Login).ToString() == "N"))
                Response.Redirect(Utilitarios.Redirecionar("/Default.aspx", AcoesPagina.ChamarPagina));
            else
                Utilitarios.Alerta(txtLogin, "A Alteração da Senha no Primeiro Login é Obrigatório!");
        }

        private void PreparaAlteracao()
        {
            try
            {
                // Reset first, so a missing or refused IdUsuario leaves the page in self-service
                // mode.
                RetornoCadUsuario = false;
                string IdUsuarioAlterar;

                if (Request.QueryString["IdUsuario"] != null)
                {
                    // Only a caller passing the ADM_USU check against the session menu table may
                    // edit the requested user; otherwise the page quietly falls back to the
                    // logged-in user.
                    if (Seguranca.ControlaOperacaoRestrita(this.Page, "ADM_USU", this.Page.Request.Path, (System.Data.DataTable)SessionsRep.GetSession(this.Page, Sessoes.Menu)))
                    {
                        IdUsuarioAlterar = Request.QueryString["IdUsuario"];
                        RetornoCadUsuario = true;
                    }
                    else
                        IdUsuarioAlterar = SessionsRep.GetSession(this.Page, Sessoes.IdUsuario_Logado).ToString();

                }
                else
                    IdUsuarioAlterar = SessionsRep.GetSession(this.Page, Sessoes.IdUsuario_Logado).ToString();        
                

                DsUSUARIO.USUARIODataTable tabela = new DsUSUARIO.USUARIODataTable();
                USUARIO claDoc = new USUARIO();

                // The first row of the result fills the controls; if there is none, the indexer
                // throws and the catch shows the error as an alert.
                tabela = claDoc.GetUsuario(null, null, IdUsuarioAlterar, null, null, null, null);

                Utilitarios.PreparaAlteracao(this.Page, tabela[0]);
            }
            catch (Exception e) { Utilitarios.Alerta(txtLogin, Utilitarios.MensagemErro(e)); }
        }

        private void Salvar()
        {
            try
            {
                // Checked in order: empty new password, empty confirmation, mismatch; each case
                // alerts and returns before anything is saved.
                if (txtNovaSenha.Text == "") { Utilitarios.Alerta(txtLogin, "Informe a Nova Senha!"); return; }
                if (txtConfere.Text == "")   { Utilitarios.Alerta(txtLogin, "Confirme a Nova Senha digitando-a novamente no campo Confirma Nova Senha!"); return; }
                if (txtNovaSenha.Text != txtConfere.Text) { Utilitarios.Alerta(txtLogin, "Confirmação da Senha não Confere com a Senha Digitada!"); return; }
                
                // Only the hex MD5 digest of the typed password is passed on, never the plain
                // text.
                string senha = FormsAuthentication.HashPasswordForStoringInConfigFile(txtNovaSenha.Text, "md5");

                string IdUsuarioAlterar;

                // The query user is the target only when IdUsuario is present and the ViewState
                // flag shows the admin check passed at load, so the query string alone cannot
                // change the target.
                if (Request.QueryString["IdUsuario"] == null || !RetornoCadUsuario)
                    IdUsuarioAlterar = IdUsuarioLogado.ToString();
                else
                    IdUsuarioAlterar = Request.QueryString["IdUsuario"];
                    

                USUARIO claUsuario = new USUARIO();                
                // The call also carries the acting company and user, the client host and the URL
                // alongside the new hash.
                claUsuario.AlteraSenhaUsuario(IdUsuarioAlterar, senha, 0, IdEmpresaLogada.ToString(), IdUsuarioLogado.ToString(), "CA", this.Page.Request.UserHostName, Page.Request.Url.ToString());

            }
            catch (Exception e) { Utilitarios.Alerta(txtLogin, Utilitarios.MensagemErro(e)); return; }

            ((Cadastro)Master).Salvo = null;

            // Reached only after a save that did not throw, since the catch returns. Admin changes
            // go back to user search; a self change rebuilds the auth cookie from the session
            // values with AlteraSenha set to N and URL-encoded names.
            if (RetornoCadUsuario)
                Response.Redirect(Utilitarios.Redirecionar(PaginaUsuario, AcoesPagina.ChamarPagina, "msg", "Senha Alterada com Sucesso!"));
            else
            {
                // renovar o login com o novo tipo de senha
                Seguranca.CriarCookieAutenticacao(this.Page, SessionsRep.GetSession(this.Page, Sessoes.LoginUsuario_Logado).ToString(), 80, "idModulo=ControleAcesso" + "&idUsuario=" + SessionsRep.GetSession(this.Page, Sessoes.IdUsuario_Logado).ToString() + "&NomeCompleto=" + HttpUtility.UrlEncode(SessionsRep.GetSession(this.Page, Sessoes.NomeUsuario_Logado).ToString()) +  "&AlteraSenha=" + "N" + "&idEmpresa=" + SessionsRep.GetSession(this.Page, Sessoes.IdEmpresa_Logado).ToString() + "&nomeEmpresa=" + HttpUtility.UrlEncode(SessionsRep.GetSession(this.Page, Sessoes.NomeEmpresa_Logado).ToString()) + "&dataHoraLogon=" + SessionsRep.GetSession(this.Page, Sessoes.DataHora_Logon).ToString());
                
                // The success message travels as the msg query parameter to the home page.
                Response.Redirect(Utilitarios.Redirecionar("/Default.aspx", AcoesPagina.ChamarPagina, "msg", "Senha Alterada com Sucesso!"));
            }
        }
    }
}
