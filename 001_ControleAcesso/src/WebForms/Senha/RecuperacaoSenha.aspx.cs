/*
 * Pop-up page that resets a user's password from their login and emails the new one. Enviar
 * checks, in order: a login was typed, it matches a user, that user is active and has an email,
 * and two web.config settings name an existing company and user. The first failed check shows an
 * alert and stops. After that, it reads the sender and SMTP parameters for that company, generates
 * a password, stores its hash, emails the plain value, and closes the pop-up through the parent
 * window.
 */
#region Namespaces...
using System;
using System.Configuration;
using System.Web.UI;
using System.Web.Security;
using System.Web.UI.WebControls;
using Utils.Classes;
using Utils.Controls;
using DevExpress.Web.ASPxEditors;
using ControleAcesso.Classes.Usuario;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ControleAcesso.Classes.Parametro;
using ControleAcesso.Classes.Empresa;
using System.Text;
using System.Net.Mail;
#endregion

namespace ControleAcesso.WebForms.Senha
{
    public partial class RecuperacaoSenha : System.Web.UI.Page
    {
        #region Events...
        protected void Page_Load(object sender, EventArgs e)
        {
            ((Library.MasterPages.PopUp)Master).Titulo = "Esqueceu sua Senha ? Enviaremos uma nova senha para seu email.";

            // Runs on every request, so focus returns to the login box after each postback as
            // well.
            txtLogin.Focus();
        }

        protected void btnEnviar_Click(object sender, EventArgs e)
        {
            Enviar();
        }

        protected void btnFechar_Click(object sender, EventArgs e)
        {
            Fechar();
        }

        #endregion

        #region Metodos...
        private void Enviar()
        {
            // Only an exactly empty string is rejected; a login of spaces goes on to the lookup.
            if (txtLogin.Text != ""){
                USUARIO oUsuario = new USUARIO();
                DsUSUARIO.USUARIODataTable oDtUsuario = new DsUSUARIO.USUARIODataTable();

                oDtUsuario = oUsuario.GetUsuario(null, txtLogin.Text, null, null, null, null, null);

                if (oDtUsuario.Rows.Count > 0)
                {
                    // Only the first matching row is checked. SITUACAO 1 is treated as active, and
                    // any other value gets the inactive-user alert.
                    if (oDtUsuario[0].SITUACAO == 1)
                    {
                        if (!oDtUsuario[0].IsEMAILNull())
                        {
                            // These settings give the company and user ids passed as the acting
                            // ones when the password is changed. Both must be present and numeric.
                            string idEmpresaLogado = ConfigurationSettings.AppSettings["AcaoSistemaIDEmpresaLogado"];
                            string idUsuarioLogado = ConfigurationSettings.AppSettings["AcaoSistemaIDUsuarioLogado"];

                            if (!string.IsNullOrEmpty(idEmpresaLogado) && !string.IsNullOrEmpty(idUsuarioLogado))
                            {
                                decimal IDEmpresaLogado = 0;
                                decimal IDUsuarioLogado = 0;

                                try
                                {
                                    // Convert.ToDecimal uses the current culture. A value such as
                                    // "12" parses; "abc" throws and is reported as non-numeric.
                                    IDEmpresaLogado = Convert.ToDecimal(idEmpresaLogado);
                                    IDUsuarioLogado = Convert.ToDecimal(idUsuarioLogado);
                                }
                                catch
                                {
                                    Utilitarios.Alerta(txtLogin, "Funcionalidade indisponível no momento ! Detalhes: Parâmetros [AcaoSistemaIDEmpresaLogado] e [AcaoSistemaIDUsuarioLogado] no WebConfig devem conter valores numericos.");
                                    return;
                                }
                                	
                                #region Verifica Empresa Cadastrada...
                                    // Both ids must exist in the database. The company id also
                                    // selects which email parameters are read below.
                                    if (new EMPRESA().GetEmpresaByIDEmpresa(IDEmpresaLogado).Rows.Count > 0)
                                    {
                                        if (oUsuario.GetUsuario(null, null, IDUsuarioLogado.ToString(), null, IDEmpresaLogado.ToString(), null, null).Rows.Count > 0)
                                        {
                                            #region Verificando parâmetros de Email...
                                            PARAMETRO oParametro = new PARAMETRO();

                                            // Five parameters for module "CA" under the configured
                                            // company. If any of them is an empty string, nothing
                                            // is sent.
                                            string emailUsuarioRemetente = oParametro.GetValorParametro(IDEmpresaLogado.ToString(), "CA", null, null, "CADUSUARIOEMAILREMETENTE", null);
                                            string emailUsuarioNomeRemetente = oParametro.GetValorParametro(IDEmpresaLogado.ToString(), "CA", null, null, "CADUSUARIOEMAILNOMEREMETENTE", null);
                                            string emailUsuarioSMTP = oParametro.GetValorParametro(IDEmpresaLogado.ToString(), "CA", null, null, "CADUSUARIOEMAILSMTP", null);
                                            string emailUsuarioAut = oParametro.GetValorParametro(IDEmpresaLogado.ToString(), "CA", null, null, "CADUSUARIOEMAILUSUARIOAUT", null);
                                            string emailSenhaAut = oParametro.GetValorParametro(IDEmpresaLogado.ToString(), "CA", null, null, "CADUSUARIOEMAILSENHAAUT", null);
                                 
                                            if (emailUsuarioRemetente.Equals(string.Empty) || emailUsuarioNomeRemetente.Equals(string.Empty) || emailUsuarioSMTP.Equals(string.Empty) || emailUsuarioAut.Equals(string.Empty) || emailSenhaAut.Equals(string.Empty))
                                            {
                                                Utilitarios.Alerta(txtLogin, "Funcionalidade indisponível no momento ! Detalhes: As Configurações de Envio de Email para Usuários não foram definidas.");
                                            }
                                            else 
                                            {
                                                // GerarSenha is called once, and that same value is
                                                // both hashed for storage and placed in the email.
                                                // Enviar has no try block, so an exception from this
                                                // call propagates, and neither the success alert nor
                                                // Fechar runs.
                                                this.EnviarEmailUsuario(oDtUsuario[0].IDUSUARIO.ToString(), oDtUsuario[0].LOGIN, oUsuario.GerarSenha(), oDtUsuario[0].EMAIL,
                                                                        emailUsuarioRemetente, emailUsuarioNomeRemetente, emailUsuarioSMTP, emailUsuarioAut, emailSenhaAut, oDtUsuario[0].NOMECOMPLETO,
                                                                        IDEmpresaLogado.ToString(), IDUsuarioLogado.ToString());

                                                Utilitarios.Alerta(txtLogin, "A nova senha foi enviada para o email " + oDtUsuario[0].EMAIL);

                                                #region Fechar Janela...
                                                Fechar();
                                                #endregion
                                            }
                                            #endregion
                                        }
                                        else
                                        {
                                            Utilitarios.Alerta(txtLogin, "Funcionalidade indisponível no momento ! Detalhes: O valor do Parâmetro [AcaoSistemaIDUsuarioLogado] no WebConfig não corresponde a um usuario cadastrado.");
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        Utilitarios.Alerta(txtLogin, "Funcionalidade indisponível no momento ! Detalhes: O valor do Parâmetro [AcaoSistemaIDEmpresaLogado] no WebConfig não corresponde a uma empresa cadastrada.");
                                        return;
                                    }
                                #endregion
                            }
                            else
                            {
                                Utilitarios.Alerta(txtLogin, "Funcionalidade indisponível no momento ! Detalhes: Parâmetros [AcaoSistemaIDEmpresaLogado] e [AcaoSistemaIDUsuarioLogado] não definidos no WebConfig.");
                                return;
                            }
                        }
                        else
                        {
                            Utilitarios.Alerta(txtLogin, "Funcionalidade indisponível no momento ! Detalhes: Usuário não possui email cadastrado.");
                            return;
                        }
                    }
                    else 
                    {
                        Utilitarios.Alerta(txtLogin, "Login Informado corresponde a um Usuário Inativo!");
                        return;
                    }
                }
                else
                {
                    Utilitarios.Alerta(txtLogin, "Login Informado não corresponde a um Usuário!");
                    return;
                }
            }
            else
            {
                Utilitarios.Alerta(txtLogin, "Informe o seu Login!");
                return;
            }
        }

        private void Fechar()
        {
            var script = string.Empty;

            // The script calls Hide on a popUp object taken from the parent window, so this page
            // must be opened inside a parent that defines it.
            script = @"
                function Retorno() 
                {
                    window.parent.popUp.Hide();
                };
                Retorno();";

            // The key includes ClientID, so registering the script twice in one response still
            // emits it once.
            ScriptManager.RegisterStartupScript(this, GetType(), "Retorno_" + ClientID, script, true);
        }

        private void EnviarEmailUsuario(string idUsuario, string login, string novaSenha, string emailUsuario, 
                                        string emailRemetente, string emailNomeRemetente, string emailSMTP, 
                                        string emailUsuarioAut, string emailSenhaAut, string nomeUsuario, string idEmpresaLogado, string idUsuarioLogado)
        {
            try
            {
                string assunto = "DRALERIA - Login e Senha de Acesso ao Sistema VT Manager";

                // Body lines are joined with Environment.NewLine: the user's name, an intro line,
                // the login, the new password, a blank line, the closing, another blank line and
                // the sender name.
                StringBuilder corpo = new StringBuilder();
                corpo.Append(nomeUsuario);
                corpo.Append(Environment.NewLine);
                corpo.Append("Segue abaixo a nova senha para acesso ao sistema VT Manager.");
                corpo.Append(Environment.NewLine);
                corpo.Append("Login: " + login);
                corpo.Append(Environment.NewLine);
                corpo.Append("Nova Senha: " + novaSenha);
                corpo.Append(Environment.NewLine);
                corpo.Append(Environment.NewLine);
                corpo.Append("Atenciosamente,");
                corpo.Append(Environment.NewLine);
                corpo.Append(Environment.NewLine);
                corpo.Append(emailNomeRemetente);

                EmailHelper email = new EmailHelper(
                    emailRemetente,
                    emailNomeRemetente,
                    emailUsuario,
                    null,
                    assunto,
                    corpo.ToString(),
                    false,
                    MailPriority.Normal,
                    emailSMTP,
                    emailUsuarioAut,
                    emailSenhaAut,
                    null
                    );

                // A senha é gravada antes do envio: o e-mail só leva uma senha que já vale.
                USUARIO oUsuario = new USUARIO();
                // The stored value is the MD5 hex digest that FormsAuthentication computes for the
                // new password. It is sent with the acting company and user ids and the request's
                // host name and URL.
                oUsuario.AlteraSenhaUsuario(idUsuario, FormsAuthentication.HashPasswordForStoringInConfigFile(novaSenha, "md5"), 1, idEmpresaLogado, idUsuarioLogado, "CA", Page.Request.UserHostName, Page.Request.Url.ToString());

                // Sending happens after the change is saved. A send failure therefore surfaces
                // with the new password already in effect.
                email.EnviarEmail();
            }
            catch (Exception oException)
            {
                // Only the message is kept; the original exception type and stack trace are not
                // carried into the new exception.
                throw new Exception(oException.Message);
            }
        } 
        #endregion
    }
}
