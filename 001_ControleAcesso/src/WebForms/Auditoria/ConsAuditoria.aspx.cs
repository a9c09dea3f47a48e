/*
 * Shows the audit history of one record in a pop-up grid. On the first request the query string is
 * read into view state and session (six key values, a module acronym, a function code and a return
 * flag), then the audit rows are fetched once and bound. Later postbacks rebind the grid from the
 * table saved in session, with no new query. Three module/function pairs are queried with a
 * composite key, and all others with six separate keys. Closing emits a startup script that either
 * calls back into the parent window or just hides the parent's pop-up.
 */
using System;
using System.Web.UI.WebControls;
using ControleAcesso.Classes;
using ControleAcesso.Classes.Auditoria;
using System.Web.UI;
using ControleAcesso.Library.MasterPages;
using Utils.Classes;
    
namespace ControleAcesso.WebForms.Auditoria
{
    public class ConsAuditoria : System.Web.UI.Page
    {
        private const string FuncaoRetorno = "CallBackHistorico";

        protected DevExpress.Web.ASPxGridView.ASPxGridView grdHistorico;
        protected DevExpress.Web.ASPxEditors.ASPxButton btnFechar;
        
        /// <summary>
        /// Armazena a funcionalidade que chamou o Historico
        /// </summary>
        private decimal Funcionalidade
        {
            // Set only in ArmazenaChaves on the first request; the cast to decimal relies on that
            // having happened before any read.
            get{return (decimal)Utilitarios.GetViewState(this.ViewState, "Funcionalidade", false, null);}
            set{Utilitarios.AddViewState(this.ViewState, "Funcionalidade", value);}
        }

        /// <summary>
        ///     Armazena o módulo selecionado
        /// </summary>
        private string SiglaModulo
        {
            get { return (string)Utilitarios.GetViewState(this.ViewState, "historico", false, null); }
            set { Utilitarios.AddViewState(this.ViewState, "historico", value); }
        }
        
        /// <summary>
        ///     DataTable com os dados a serem mostrados no grid de histórico
        /// </summary>
        private DsAUDITORIA.AUDITORIADataTable historico
        {
            // Kept in session so postbacks (paging, sorting) can rebind the grid without querying
            // again; one per query string, so each pop-up of the session keeps its own record.
            get { return Utilitarios.GetSession<DsAUDITORIA.AUDITORIADataTable>(this.Page, "historico" + Request.Url.Query, false); }
            set { Utilitarios.AddSession<DsAUDITORIA.AUDITORIADataTable>(this.Page, "historico" + Request.Url.Query, value); }
        }
        
        /// <summary>
        ///     Armazena o ultimo array de chaves ao historico
        /// </summary>
        private ListItem[] Chaves
        {
            // Stored under one fixed session name, not per query string; it is read only in
            // AtualizarHistorico, on the same first request in which ArmazenaChaves fills it.
            get { return Utilitarios.GetSession<ListItem[]>(this.Page, "Chaves", false); }
            set { Utilitarios.AddSession<ListItem[]>(this.Page, "Chaves", value); }
        }
        
        /// <summary>
        ///     Caso seja "s" ao sair chama a função de callback da página pai; caso contrário apenas fecha o popup
        /// </summary>
        private string geraPostBackVolta
        {
            // Holds the GeraPostBackVolta query value, or "s" when it is absent; Sair compares it
            // exactly with lowercase "s", so any other value, including "S", only hides the
            // pop-up.
            get { return (string)Utilitarios.GetViewState(this.ViewState, "geraPostBackVolta", false, null); }
            set { Utilitarios.AddViewState(this.ViewState, "geraPostBackVolta", value); }
        }
        #region [Preparar a pagina para montar Historico pelos parametros passados]
            protected void Page_Load(object sender, EventArgs e)
            {
                // The title comes from the query string and is HTML-encoded before it reaches the
                // master's label; without the parameter the title is blanked.
                if (Request.QueryString["Titulo"] != null)
                    ((Library.MasterPages.PopUp)Master).Titulo = Server.HtmlEncode(Request.QueryString["Titulo"]);
                else
                    ((Library.MasterPages.PopUp)Master).Titulo = string.Empty;

                // Keys must be stored before the first query, because AtualizarHistorico reads
                // Chaves, SiglaModulo and Funcionalidade.
                if (!this.IsPostBack)
                {
                    ArmazenaChaves();
                    AtualizarHistorico();
                }
                else
                {
                    // Postbacks skip the database and rebind the table kept in session.
                    BindHistorico();
                } 
            }
        #endregion
        #region [OndCommand]
            protected void btnFechar_Click(object sender, EventArgs e)
            {
                Sair();
            }
        #endregion
        #region [Atualizar e Bind]
            private void AtualizarHistorico()
            {
                try
                {
                    AUDITORIA cls = new AUDITORIA();
                    // Three module/function pairs are audited with one composite key made of the
                    // first two ids joined by a comma, e.g. Id1=10 and Id2=3 give "10,3"; every
                    // other pair passes the six ids as separate arguments. Function codes are
                    // compared with the hash code of the enum member.
                    if (this.SiglaModulo == "CF" && Funcionalidade == DominioCA.DomFuncionalidadeModuloCF.Cadastrar_Instituicao_Ensino.GetHashCode())
                        historico = cls.GetAuditoriaComposta(null, null, SiglaModulo, Funcionalidade, null, null, null, null, Chaves[0].Value + "," + Chaves[1].Value, null, null, null, null, null);
                    else if (this.SiglaModulo == "VT" && Funcionalidade == DominioCA.DomFuncionalidadeModuloVT.Cadastrar_Locations.GetHashCode())
                        historico = cls.GetAuditoriaComposta(null, null, SiglaModulo, Funcionalidade, null, null, null, null, Chaves[0].Value + "," + Chaves[1].Value, null, null, null, null, null);
                    else if (this.SiglaModulo == "CC" && Funcionalidade == DominioCA.DomFuncionalidadeModuloCC.Cadastrar_Empresas_Transportes.GetHashCode())
                        historico = cls.GetAuditoriaComposta(null, null, SiglaModulo, Funcionalidade, null, null, null, null, Chaves[0].Value + "," + Chaves[1].Value, null, null, null, null, null);
                    else                    
                        historico = cls.GetAuditoria(null, null, null, SiglaModulo, Funcionalidade, null, null, null, null, Chaves[0].Value, Chaves[1].Value, Chaves[2].Value, Chaves[3].Value, Chaves[4].Value, Chaves[5].Value, null);       
                     
                    // Binding happens only after a successful query; on failure the grid is left
                    // unbound for this request.
                    BindHistorico();
                }
                catch (Exception e)
                {
                    // Any exception from the query or the bind becomes an alert attached to the
                    // grid instead of reaching the page.
                    Utilitarios.Alerta(grdHistorico, Utilitarios.MensagemErro(e));    
                }                
            }        
    
            private void BindHistorico()
            {
                // DataSource is set only here, so every request path goes through this method;
                // IDAUDITORIA is the field the grid uses to identify rows.
                grdHistorico.KeyFieldName = "IDAUDITORIA";
                grdHistorico.DataSource = historico;
                grdHistorico.DataBind();      
            }
        #endregion
        #region [Armazena Chaves]
            private void ArmazenaChaves()
            {
                // Six slots, one per IdN parameter from Id1 to Id6; an absent parameter leaves its
                // slot's Value set to null.
                Chaves = new ListItem[6];
                Chaves[0] = new ListItem();
                Chaves[1] = new ListItem();
                Chaves[2] = new ListItem();
                Chaves[3] = new ListItem();
                Chaves[4] = new ListItem();
                Chaves[5] = new ListItem();                                           

                if (Request.QueryString["Id1"] != null)
                    Chaves[0].Value = Request.QueryString["Id1"].ToString();
                else
                    Chaves[0].Value = null;

                if (Request.QueryString["Id2"] != null)
                    Chaves[1].Value = Request.QueryString["Id2"].ToString();
                else
                    Chaves[1].Value = null;             

                if (Request.QueryString["Id3"] != null)
                    Chaves[2].Value = Request.QueryString["Id3"].ToString();
                else
                    Chaves[2].Value = null;                            

                if (Request.QueryString["Id4"] != null)
                    Chaves[3].Value = Request.QueryString["Id4"].ToString();
                else
                    Chaves[3].Value = null;          

                if (Request.QueryString["Id5"] != null)
                    Chaves[4].Value = Request.QueryString["Id5"].ToString();
                else
                    Chaves[4].Value = null;

                if (Request.QueryString["Id6"] != null)
                    Chaves[5].Value = Request.QueryString["Id6"].ToString();
                else
                    Chaves[5].Value = null;

                //Caso a sigla não for especificada então o padrão obviamente será a "CA"
                if (Request.QueryString["Sigla"] != null)
                    SiglaModulo = Request.QueryString["Sigla"].ToString();
                else
                    SiglaModulo = "CA";

                // A missing or unparsable Func leaves func at 0.
                decimal func = 0;
                if (Request.QueryString["Func"] != null)
                    decimal.TryParse(Request.QueryString["Func"].ToString(), out func);
                else
                    func = 0;

                // The function list is chosen by module acronym: CA, CF, ES and CC have their own
                // lists, and any other acronym, not only VT, falls back to the VT list.
                ListItem[] dominioFuncionalidade;
                if (SiglaModulo == "CA")
                    dominioFuncionalidade = DominioCA.GetDominio(DominioCA.Dominios.DomFuncionalidadeModuloCA);
                else if(SiglaModulo == "CF")
                    dominioFuncionalidade = DominioCA.GetDominio(DominioCA.Dominios.DomFuncionalidadeModuloCF);
                else if (SiglaModulo == "ES")
                    dominioFuncionalidade = DominioCA.GetDominio(DominioCA.Dominios.DomFuncionalidadeModuloES);
                else if (SiglaModulo == "CC")
                    dominioFuncionalidade = DominioCA.GetDominio(DominioCA.Dominios.DomFuncionalidadeModuloCC);
                else
                    dominioFuncionalidade = DominioCA.GetDominio(DominioCA.Dominios.DomFuncionalidadeModuloVT);

                // Funcionalidade keeps the parsed code only when it appears among that module's
                // values, compared as strings; e.g. Func=12 is kept only if some item has Value
                // "12", otherwise it stays 0.
                Funcionalidade = 0;
                for (int i = 0; i < dominioFuncionalidade.Length; i++)
                {
                    if (dominioFuncionalidade[i].Value == func.ToString())
                        Funcionalidade = decimal.Parse(dominioFuncionalidade[i].Value);
                }

                if (Request.QueryString["GeraPostBackVolta"] != null)
                    geraPostBackVolta = Request.QueryString["GeraPostBackVolta"].ToString();                                     
                else           
                    geraPostBackVolta = "s";        
            }
        #endregion        
        #region [Sair]
            public void Sair()
            {
                string script = string.Empty;
                // With the default "s" the parent page's CallBackHistorico function is called with
                // this pop-up's window; otherwise the parent's popUp object is hidden.
                if (geraPostBackVolta == "s")
                {
                    script =
                    @"
                function fecha() 
                {
                    eval('window.parent.CallBackHistorico(this);');
                };
                fecha();";
                }                                
                else
                {
                    script = @"
                function fecha() 
                {
                    window.parent.popUp.Hide();
                };
                fecha();";
                }

                // Registered through ScriptManager so the script also runs after a partial
                // postback; the key includes ClientID.
                ScriptManager.RegisterStartupScript(this, this.GetType(), "Historico_" + this.ClientID, script, true);
            }        
        #endregion
    }
}
