/*
 * Edits the system parameters of the logged-in company and module as one form: one department
 * list, two profile lists and a set of e-mail settings. Loading copies each stored parameter row
 * into its control by parameter name. Saving walks the names of ListaParametros, adding rows for
 * filled fields that have none and updating rows whose value changed, all in the table held in
 * session. Only the pending changes are then written in one transaction after audit settings are
 * applied to the connection, and the user is sent back to the consultation page. ObtemValorObjeto
 * and AtribuiValorObjeto map names to controls and must be kept in step with the enum and
 * constants.
 */
using System;
using System.Data;
using System.Web.UI;
using Utils.Classes;
using Utils.Controls;
using System.Web.UI.WebControls;
using ControleAcesso.Library.MasterPages;
using ControleAcesso.Classes.Parametro;
using ControleAcesso.Classes.Auditoria;
using System.Data.OleDb;
using System.Configuration;
using ControleAcesso.Classes.Departamento;
using ControleAcesso.Classes.Perfil;
using ControleAcesso.Classes.Modulo;

namespace ControleAcesso.WebForms.Parametro
{
    public class CadParametro : CadastroBase
    {
        /// <summary>
        /// Its names drive Salvar; each must match a stored NOMEPARAMETRO and one of the Par
        /// constants checked in ObtemValorObjeto. CADUSUARIOEMAILCOPIA has no branch there, so it
        /// is never inserted or changed.
        /// </summary>
        public enum ListaParametros
        {
            DEPARTUSUARIOESCOLAR,
            PERFILUSUARIOESCOLARSUP,
            PERFILUSUARIOESCOLARDIG,
            CADUSUARIOEMAILREMETENTE,
            CADUSUARIOEMAILNOMEREMETENTE,
            CADUSUARIOEMAILCOPIA,
            CADUSUARIOEMAILSMTP,
            CADUSUARIOEMAILUSUARIOAUT,
            CADUSUARIOEMAILSENHAAUT
        }

        public const string PaginaConsulta = "/Default.aspx";
        /// <summary>
        /// Written into GRUPOPARAMETRO of every new row.
        /// </summary>
        public const string ParNomeGrupo = "VTMANAGER";
        public const string ParDepartUsuarioEscolar = "DEPARTUSUARIOESCOLAR";
        public const string ParPerfilUsuarioEscolarSup = "PERFILUSUARIOESCOLARSUP";
        public const string ParPerfilUsuarioEscolarDig = "PERFILUSUARIOESCOLARDIG";
        public const string ParCADUSUARIOEMAILREMETENTE = "CADUSUARIOEMAILREMETENTE";
        public const string ParCADUSUARIOEMAILNOMEREMETENTE = "CADUSUARIOEMAILNOMEREMETENTE";
        public const string ParCADUSUARIOEMAILCOPIA = "CADUSUARIOEMAILCOPIA";
        public const string ParCADUSUARIOEMAILSMTP = "CADUSUARIOEMAILSMTP";
        public const string ParCADUSUARIOEMAILUSUARIOAUT = "CADUSUARIOEMAILUSUARIOAUT";
        public const string ParCADUSUARIOEMAILSENHAAUT = "CADUSUARIOEMAILSENHAAUT";

        public const int TotalParametros = 9;        

        protected DevExpress.Web.ASPxTabControl.ASPxPageControl PaginasConfig;
        protected DevExpress.Web.ASPxClasses.ContentControl ContentControl1;
        protected Label Label39;
        protected DropDownListUtils ddlDepUsuarioEscolar;
        protected Label Label1;
        protected DropDownListUtils ddlPerfilUsuarioEscolarSup;
        protected Label Label2;
        protected DropDownListUtils ddlPerfilUsuarioEscolarDig;
        protected DevExpress.Web.ASPxClasses.ContentControl ContentControl2;
        protected Label Label20;
        protected TextBoxUtils txtEmailRemetente;
        protected Label Label21;
        protected TextBoxUtils txtEmailNomeRemetente;
        protected Label Label22;
        protected TextBoxUtils txtEmailSMTP;
        protected Label Label23;
        protected TextBoxUtils txtEmailUsuarioAut;
        protected Label Label24;
        protected TextBoxUtils txtEmailSenhaAut;
        protected DevExpress.Web.ASPxEditors.ASPxButton btnSalvarFechar;
        protected DevExpress.Web.ASPxEditors.ASPxButton btnFechar;

        /// <summary>
        /// Reset on each first request and filled by PreparaAlteracao; Salvar edits this same table
        /// on the postback and sends its changes to the database.
        /// </summary>
        public DsPARAMETRO.PARAMETRODataTable Parametros
        {
            get{ return Utilitarios.GetSession<DsPARAMETRO.PARAMETRODataTable>(this.Page, "Parametros", false); }
            set{ Utilitarios.AddSession<DsPARAMETRO.PARAMETRODataTable>(this.Page, "Parametros", value); }
        }              


        /// <summary>
        /// Holds the stored SMTP authentication password, which is never put into txtEmailSenhaAut;
        /// ObtemValorObjeto falls back to it when the box is left empty.
        /// </summary>
        private string EmailsenhaAut
        {
            get { return Utilitarios.GetSession<string>(this.Page, "EmailsenhaAut", false); }
            set { Utilitarios.AddSession<string>(this.Page, "EmailsenhaAut", value); }            
        }

              
        protected void Page_Load(object sender, EventArgs e)
        {
            ((Cadastro)this.Master).Titulo = "Parâmetros do Sistema";

            // The session table is cleared first, so a table left from an earlier visit is not
            // reused.
            if (!IsPostBack)
            {
                this.Parametros = null;
                // GetAcao picks the mode: Novo only loads the lists, and any other action also
                // loads the stored values.
                if (Utilitarios.GetAcao() == AcoesPagina.Novo)
                    PreparaInclusao();
                else
                    PreparaAlteracao();           

                ScriptManager.GetCurrent(Page).SetFocus(ddlDepUsuarioEscolar);
            }
        }
        #region [Botoes das acoes]
            protected void btnSalvarFechar_Click(object sender, EventArgs e)
            {
                Salvar(true);                
            }            

            protected void btnFechar_Click(object sender, EventArgs e)
            {
                // Returns to the consultation page, carrying the Id parameter back when one was
                // received.
                if (Request.QueryString["Id"] != null)
                    Response.Redirect(Utilitarios.Redirecionar(PaginaConsulta, AcoesPagina.Consultar, "Id", Request.QueryString["Id"]));
                else
                    Response.Redirect(Utilitarios.Redirecionar(PaginaConsulta, AcoesPagina.Consultar, null));
            }
        #endregion

        #region [Metodos de manipulacao de objetos]
            /// <summary>
            /// Maps a parameter name, compared upper-cased and trimmed, to the current value of its
            /// control; a name with no control gives null, which Salvar treats as leave unchanged.
            /// </summary>
            private string ObtemValorObjeto(string DomPar)
            {
                if (DomPar.ToUpper().Trim() == ParDepartUsuarioEscolar)
                    return ddlDepUsuarioEscolar.SelectedValue;
                else if (DomPar.ToUpper().Trim() == ParPerfilUsuarioEscolarDig)
                    return ddlPerfilUsuarioEscolarDig.SelectedValue;
                else if (DomPar.ToUpper().Trim() == ParPerfilUsuarioEscolarSup)
                    return ddlPerfilUsuarioEscolarSup.SelectedValue;
                else if (DomPar.ToUpper().Trim() == ParCADUSUARIOEMAILREMETENTE)
                    return txtEmailRemetente.Text;
                else if (DomPar.ToUpper().Trim() == ParCADUSUARIOEMAILNOMEREMETENTE)
                    return txtEmailNomeRemetente.Text;
                else if (DomPar.ToUpper().Trim() == ParCADUSUARIOEMAILSMTP)
                    return txtEmailSMTP.Text;
                else if (DomPar.ToUpper().Trim() == ParCADUSUARIOEMAILUSUARIOAUT)
                    return txtEmailUsuarioAut.Text;
                else if (DomPar.ToUpper().Trim() == ParCADUSUARIOEMAILSENHAAUT)
                {
                    // An empty password box means keep: the stored password from EmailsenhaAut is
                    // returned, so an existing row compares equal and is not updated; with nothing
                    // stored the result is an empty string.
                    if (txtEmailSenhaAut.Text != string.Empty)
                        return txtEmailSenhaAut.Text;
                    else if (EmailsenhaAut != null)
                        return EmailsenhaAut;
                    else
                        return string.Empty;
                }
                    
                else
                    return null;
            }

            /// <summary>
            /// Reverse of ObtemValorObjeto, used when loading; null values are ignored. A drop-down
            /// moves only when an item with that value exists, so a stored id missing from the list
            /// leaves the current selection. The password goes to session, not to its box.
            /// </summary>
            private void AtribuiValorObjeto(string DomPar, string valor)
            {
                if (DomPar.ToUpper().Trim() == ParDepartUsuarioEscolar && valor != null)
                {
                    ListItem item = ddlDepUsuarioEscolar.Items.FindByValue(valor);
                    if (item != null)
                        ddlDepUsuarioEscolar.SelectedValue = item.Value;
                }
                else if (DomPar.ToUpper().Trim() == ParPerfilUsuarioEscolarDig && valor != null)
                {
                    ListItem item = ddlPerfilUsuarioEscolarDig.Items.FindByValue(valor);
                    if (item != null)
                        ddlPerfilUsuarioEscolarDig.SelectedValue = item.Value;
                }
                else if (DomPar.ToUpper().Trim() == ParPerfilUsuarioEscolarSup && valor != null)
                {
                    ListItem item = ddlPerfilUsuarioEscolarSup.Items.FindByValue(valor);
                    if (item != null)
                        ddlPerfilUsuarioEscolarSup.SelectedValue = item.Value;
                }
                else if (DomPar.ToUpper().Trim() == ParCADUSUARIOEMAILREMETENTE && valor != null)
                    txtEmailRemetente.Text = valor;
                else if (DomPar.ToUpper().Trim() == ParCADUSUARIOEMAILNOMEREMETENTE && valor != null)
                    txtEmailNomeRemetente.Text = valor;
                else if (DomPar.ToUpper().Trim() == ParCADUSUARIOEMAILSMTP && valor != null)
                    txtEmailSMTP.Text = valor;
                else if (DomPar.ToUpper().Trim() == ParCADUSUARIOEMAILUSUARIOAUT && valor != null)
                    txtEmailUsuarioAut.Text = valor;
                else if (DomPar.ToUpper().Trim() == ParCADUSUARIOEMAILSENHAAUT && valor != null)
                    EmailsenhaAut = valor;
            }
        #endregion
        #region [Preparar a pagina]            
            
            /// <summary>
            /// Seta a página para alteração
            /// </summary>
            private void PreparaAlteracao()
            {
                try
                {
                    // Lists must be filled before stored values are applied, since
                    // AtribuiValorObjeto selects among their items.
                    this.CarregarDepartamento((decimal?)null);
                    this.CarregarPerfilModuloEscolar(null);

                    PARAMETRO c = new PARAMETRO();

                    // Fetches every parameter row for the logged-in company and module acronym.
                    this.Parametros = c.GetParametro(this.IdEmpresaLogada.ToString(), this.SiglaModulo, null, null, null, null);
                    
                    // Rows reach controls by NOMEPARAMETRO; a database null is not a C# null, so
                    // it passes this check and arrives as an empty string.
                    for (int i = 0; i <= Parametros.Rows.Count - 1; i++)                    
                        if(Parametros[i]["VALORPARAMETRO"] != null)
                            AtribuiValorObjeto(Parametros[i].NOMEPARAMETRO, Parametros[i]["VALORPARAMETRO"].ToString());                                      

                    ScriptManager.GetCurrent(this.Page).SetFocus(ddlDepUsuarioEscolar.ClientID);
                }
                catch (Exception x)
                {
                    Utilitarios.Alerta(ddlDepUsuarioEscolar, Utilitarios.MensagemErro(x));
                }
            }

            /// <summary>
            /// Seta a página para inclusão
            /// </summary>
            private void PreparaInclusao()
            {
                // Inclusion loads both kinds of list with a situation argument of 1, where
                // alteration passes null.
                this.CarregarDepartamento(1);
                this.CarregarPerfilModuloEscolar("1");

                Utilitarios.PreparaInclusao(this.Page);                
            }

            
            private void Salvar(bool fechar)
            {
                // Valida o preenchimento dos campos
                string script = Utilitarios.ValidaPreenchimento(this.Page);
                // Any validation message stops the save before the table is touched.
                if (script != string.Empty)
                {
                    Utilitarios.Alerta(ddlDepUsuarioEscolar, script);
                    return;
                }

                // Temporary negative ids for new rows. The counter advances once for each name
                // that has no row, whether or not a row is added, so the first such name gets -100
                // and the next -99.
                int sequencia = -100;
                DataRow[] linhas;
                DsPARAMETRO.PARAMETRORow param;

                foreach (string enu in Enum.GetNames(typeof(ListaParametros)))
                {
                    // Looks up the stored row for this name in the session table.
                    linhas = Parametros.Select("NOMEPARAMETRO = '" + enu + "'");
                   
                    if (linhas.Length <= 0)
                    {
                        // A new row is created only for a non-empty value: an empty field with no
                        // stored row adds nothing, while clearing a field that already has a row
                        // updates it to an empty string.
                        if (ObtemValorObjeto(enu) != null && ObtemValorObjeto(enu) != string.Empty)
                        {
                            param = Parametros.NewPARAMETRORow();

                            param["IDEMPRESA"] = this.IdEmpresaLogada.ToString();
                            param["SIGLA"] = this.SiglaModulo;
                            param["IDPARAMETRO"] = sequencia;
                            param["GRUPOPARAMETRO"] = ParNomeGrupo;
                            param["NOMEPARAMETRO"] = enu;
                            param["VALORPARAMETRO"] = ObtemValorObjeto(enu);
                            // ANO takes the current year of the server clock.
                            param["ANO"] = DateTime.Now.Year;

                            Parametros.AddPARAMETRORow(param);
                        }

                       sequencia++;
                    }
                    else
                    {
                        // Updates only when the value differs, so GetChanges stays null when
                        // nothing was edited and no write takes place; a name with no control
                        // (null) keeps its stored value.
                        if (ObtemValorObjeto(enu) != null && !linhas[0]["VALORPARAMETRO"].ToString().Equals(ObtemValorObjeto(enu)))
                        {
                            linhas[0]["VALORPARAMETRO"] = ObtemValorObjeto(enu);
                            // BeginLoadData suspends notifications, index upkeep and constraints
                            // during the load; LoadDataRow with false does not accept the changes,
                            // so the row still shows up in GetChanges.
                            Parametros.BeginLoadData();
                            Parametros.LoadDataRow(linhas[0].ItemArray, false);
                            Parametros.EndLoadData();
                        }
                    }
                }    
                #region [Gravacao dos dados]	 
                    try
                    {
                        // One connection serves both the audit setup and the write; the finally
                        // block disposes it whatever happens.
                        OleDbConnection conexao = new OleDbConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
                        OleDbTransaction transacao = null;                    

                        try
                        {
                            conexao.Open();                        
                            int tipoAuditoria = 3;                        
                            AUDITORIA aud = new AUDITORIA();
                            // Audit context (company, user, module, client host name and URL) is
                            // attached to the open connection before the transaction begins.
                            aud.SetarParametrosAuditoria(this.IdEmpresaLogada.ToString(),
                                                         this.IdUsuarioLogado.ToString(),
                                                         this.SiglaModulo,
                                                         this.Page.Request.UserHostName,
                                                         this.Page.Request.Url.ToString(),
                                                         "s",
                                                         conexao,
                                                         tipoAuditoria);
                            transacao = conexao.BeginTransaction();
                            // GetChanges returns null when no row was added or modified, in which
                            // case an empty transaction is committed.
                            if (Parametros.GetChanges() != null)
                                Utilitarios.Gravar(Parametros.GetChanges(), conexao, transacao);

                            transacao.Commit();
                        }
                        catch
                        {
                            // Rollback runs only if the transaction was started; the exception is
                            // rethrown so the outer handler shows it and returns without
                            // redirecting.
                            if (transacao != null)
                                transacao.Rollback();
                            throw;
                        }
                        finally
                        {
                            if (conexao != null)
                                conexao.Dispose();
                        }
                    }
                    catch (Exception ex)
                    {
                        Utilitarios.Alerta(ddlDepUsuarioEscolar, Utilitarios.MensagemErro(ex));
                        return;
                    }
                #endregion
                #region [Retorno da tela]
                    ((Cadastro)this.Master).Salvo = null;

                    // The master's session flag was cleared just before, so a page using that
                    // master shows no timed save message; the return to the consultation page
                    // carries no Id.
                    Response.Redirect(Utilitarios.Redirecionar(PaginaConsulta, AcoesPagina.Consultar, null));
                #endregion
            }

            #region [Carregar listas]
            /// <summary>
            /// Replaces the department items on each call; the situation argument goes straight to
            /// GetListaDepartamento.
            /// </summary>
            private void CarregarDepartamento(decimal? situacao)
            {
                DEPARTAMENTO c = new DEPARTAMENTO();
                this.ddlDepUsuarioEscolar.Items.Clear();
                this.ddlDepUsuarioEscolar.Items.AddRange(c.GetListaDepartamento(null, this.IdEmpresaLogada, null, situacao));
            }

            private void CarregarPerfilModuloEscolar(string situacao)
            {
                // Profiles are those of the module with acronym ES; the first returned module row
                // supplies the id, so an empty result throws here.
                DsMODULO.MODULODataTable dt  = new MODULO().GetModulo(null,"ES",null,null);
                string idmodulo = dt[0].IDMODULO.ToString();
                PERFIL c = new PERFIL();                
                this.ddlPerfilUsuarioEscolarSup.Items.Clear();
                this.ddlPerfilUsuarioEscolarDig.Items.Clear();
                // Both drop-downs are filled from separate calls with the same arguments.
                this.ddlPerfilUsuarioEscolarDig.Items.AddRange(c.GetListaPerfil(this.IdEmpresaLogada.ToString(), null, null, idmodulo, situacao));
                this.ddlPerfilUsuarioEscolarSup.Items.AddRange(c.GetListaPerfil(this.IdEmpresaLogada.ToString(), null, null, idmodulo, situacao));                                                    
            }
            #endregion
        #endregion
    }
}
