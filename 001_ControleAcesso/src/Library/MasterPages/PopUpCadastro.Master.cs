using System;
using System.Web.UI;
using System.Text;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace ControleAcesso.Library.MasterPages
{
    /// <summary>
    /// Classe Master de popUp de cadastro, mantem propriedades importantes como titulo da pagina
    /// Uso - Usar em todas páginas de alteração como descrito na interface
    /// </summary>
    public class Cadastro : System.Web.UI.MasterPage
    {
        /// <summary>
        /// Declared but not read anywhere in this class.
        /// </summary>
        private const string Modulo = "CA";

        protected HtmlHead Head1;
        protected HtmlForm form1;
        protected ScriptManager ScriptManager1;
        protected Label lblTituloPagina;
        protected Literal ltrAlertaTemporario;
        protected ContentPlaceHolder ContentCampos;
        protected ContentPlaceHolder ContentToolBar;
        protected UpdateProgress upProgress;

        /// <summary>
        /// Propriedade para controlar o titulo dos formulários.
        /// </summary>
        public string Titulo
        {
            get
            {
                return lblTituloPagina.Text;
            }

            set
            {
                lblTituloPagina.Text = value;
            }
        }   
        /// <summary>
        /// Propriedade ScriptManager. Funciona para acessarmos a master.SCRIPTMANAGER e manter o script manager com o mesmo id para 
        /// todas as telas sem a necessidade de manipular 3 tipos de contentapleceholders e sim apenas 1 contentp.
        /// </summary>
        public ScriptManager SCRIPTMANAGER
        {
            get{return ScriptManager1;}
            set{ScriptManager1 = value;}
        }   
        /// <summary>
        /// Acesso na referencia do alerta a nivel de código para Mensagens de Sucesso após a gravação.
        /// </summary>
        public Literal LiteralControl
        {
            get { return ltrAlertaTemporario; }
            set { ltrAlertaTemporario = value; }
        }

        /// <summary>
        /// Essa propriedade mantem informacao de erro ou sucesso após salvar pelo banco de dados
        /// </summary>
        public Nullable<bool> Salvo
        {
            // Stored in session so the flag survives the redirect after a save and is shown on the
            // next page rendered with this master.
            get { return (Nullable<bool>)Session["registroSalvo"]; }
            set { Session["registroSalvo"] = value; }
        }

        /// <summary>
        /// Essa propriedade mantem informacao do diretóriode folhas de estilo de todo projeto. Importante para os links de paginas html que necessitem de popups.
        /// Já que os links serão pegos a partir desta propriedade e não realmente dos caminhos atribuidos no código.
        /// </summary>
        public string Pasta_ROOT
        {
            get
            {
                // Computed once per session: "/" at the site root, or the application path plus
                // "/" for a virtual directory, so it always ends in a slash.
                if (Session["PASTA_ROOT"] == null)
                {
                    Session.Add("PASTA_ROOT", "/");
                    //NomeProjeto
                    if (Request.ApplicationPath.Length > 1)
                        Session.Add("PASTA_ROOT", Request.ApplicationPath + "/");
                }

                return Convert.ToString(Session["PASTA_ROOT"]);
            }
            // The assigned value is ignored; the setter only recalculates the path.
            set
            {
                Session.Add("PASTA_ROOT", "/");
                //NomeProjeto
                if (Request.ApplicationPath.Length > 1)
                    Session.Add("PASTA_ROOT", Request.ApplicationPath + "/");
            }
        }
        #region [Page_Load]
            protected void Page_Load(object sender, EventArgs e)
            {
            }
        #endregion
        #region [PreR0ender]
            protected override void OnPreRender(System.EventArgs e)
            {
                this.Page.ClientScript.RegisterClientScriptInclude(this.Page.GetType(), 
                                                             "MaskManagement",
                                                              Pasta_ROOT + "Library/Javascripts/MaskManagement.js");
                
                // Runs in PreRender so that a Salvo set during this request's events is seen in
                // the same render.
                MensagemStatusSalvar();
            }
        #endregion
        #region [Menságem Salvo Sucesso]
            /// <summary>
            /// Fica verificando se está apto para colocar a mensagem de salvo com sucesso
            /// </summary>
            private void MensagemStatusSalvar()
            {
                if (this.Salvo != null)
                {
                    if (Salvo.Value)
                        AlertaTemporizado(ltrAlertaTemporario, "Registro Salvo com Sucesso !", 3, true);
                    else
                        AlertaTemporizado(ltrAlertaTemporario, "Ocorreu um Erro na Confirmação !", 3, false);
                }
                else
                    ltrAlertaTemporario.Text = string.Empty;

                // Cleared after every render so each message shows only once.
                this.Salvo = null;
            }
        #endregion
        #region [Alerta Sucesso Automático]
            /// <summary>
            /// Exibe no literal uma mensagem que some após o número de segundos informado
            /// </summary>
            public static void AlertaTemporizado(Literal literal, string mensagem, int segundos, bool sucesso)
            {
                StringBuilder estiloMensagem = new StringBuilder();

                estiloMensagem.Append("font-family: Tahoma; ");
                estiloMensagem.Append("font-size: 11px; ");
                estiloMensagem.Append("font-weight: bold; ");
                estiloMensagem.Append("visibility: visible; ");
                estiloMensagem.Append("height: 20px; ");
                estiloMensagem.Append("padding-top: 5px; ");
                estiloMensagem.Append("padding-right: 10px; ");
                estiloMensagem.Append("padding-left: 10px; ");
                estiloMensagem.Append("width: 170px; ");

                if (sucesso)
                {
                    estiloMensagem.Append("background-color: #FFCC33;");
                }
                else
                {
                    estiloMensagem.Append("background-color: #990000; ");
                    estiloMensagem.Append("color: #ffffff; ");
                }

                // The message is put into HTML without encoding, so callers must pass text that is
                // safe as markup.
                string message = string.Format("<div id='divAlertaTemporario' style='{1}'>{0}</div>", mensagem, estiloMensagem.ToString());

                #region [Mensagem em Tela]
                literal.Text = message;
                #endregion
                #region [Codigo de sumir a mensagem temporizada]
                    string script = "function FecharDivAlerta() { document.getElementById('divAlertaTemporario').style.visibility = 'hidden'; } " +
                        string.Format("window.setTimeout(FecharDivAlerta, {0});", (segundos) * 1000);
                    // The script key is fixed, so only the first timed alert registered on a page
                    // gets its hide script; the div id is also fixed.
                    literal.Page.ClientScript.RegisterStartupScript(literal.Page.GetType(), "AlertaSalvoSucesso", script, true);                
                #endregion               
            }
        #endregion
    }
}
