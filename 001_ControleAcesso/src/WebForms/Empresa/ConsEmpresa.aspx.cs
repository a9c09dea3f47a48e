/*
 * Search page for company records, built on ConsultaBase, which supplies the cached result
 * DadosPesquisa, the saved filters and the permission flags. The first request starts with an
 * empty result, unless it returns from the edit page in list mode; then it restores the saved
 * filters and reruns the search. Postbacks rebind the cached result so the focused row can be
 * read. Include, edit and view save the filters before redirecting to the edit page with an action
 * and, where needed, the focused row's key. Delete runs inside a database transaction with audit
 * parameters set, then removes the row from the cached table and rebinds.
 */
#region NameSpaces...
using System;
using System.Data;
using System.Configuration;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Utils.Classes;
using ControleAcesso.Classes;
using ControleAcesso.Classes.Empresa; 
using System.Data.OleDb;
using ControleAcesso.Classes.Auditoria; 
#endregion

namespace ControleAcesso.WebForms.Empresa
{
    public partial class ConsEmpresa : ConsultaBase
    {
        #region Variáveis...
        /// <summary>
        /// Target of the include, edit and view redirects. Redirecionar adds the action and, for
        /// edit and view, the row key under "Id".
        /// </summary>
        public const string PaginaCadastro = "/WebForms/Empresa/CadEmpresa.aspx";
        /// <summary>
        /// Used as the grid's KeyFieldName and to read the focused row's id for the edit and view
        /// redirects.
        /// </summary>
        public const string KeyField = "IDEMPRESA"; 
        #endregion

        #region Events...
        protected void Page_Load(object sender, EventArgs e)
        {
            ((Library.MasterPages.Consulta)Master).Titulo = "Consultar Empresas";

            Utilitarios.AddEnterActionTextBox(txtDesc, btnPesquisar);

            if (!IsPostBack)
            {
                Seguranca.ControlaAcesso(this.Page, (DataTable)SessionsRep.GetSession(Page, Sessoes.Menu));
                //Botões..
                btnIncluir.Enabled = PermiteIncluir;
                

                // A new empty table replaces any cached result when nothing is cached or the
                // action is Consulta, so a normal visit shows no rows until a search is made.
                if (DadosPesquisa == null || Utilitarios.GetAcao() == AcoesPagina.Consulta)
                {
                    //Grid...
                    DadosPesquisa = new DsEMPRESA.EMPRESADataTable();
                }
                else if (Utilitarios.GetAcao() == AcoesPagina.Lista)
                {
                    // The filters must be back in the text boxes first, because Consultar reads
                    // its criteria from them.
                    RecuperaFiltros();
                    Consultar();
                }

                ScriptManager.GetCurrent(this.Page).SetFocus(txtDesc);
            }
            else
            {
                // On postback the grid is rebound from the cached result, so GetDataRow in the
                // button handlers finds the focused row.
                Bind();
            }
        }


        protected override void OnPreRender(EventArgs e)
        {

            base.OnPreRender(e);

            // This runs on every request, postbacks included. With no Id in the query string, the
            // page and focus reset to the first row each time; with an Id, PosicionaLinha is given
            // that id to position the grid.
            string id = Request.QueryString["Id"];

            if (string.IsNullOrEmpty(id))
            {
                grdConsulta.PageIndex = 0;
                grdConsulta.FocusedRowIndex = 0;
            }
            else
            {
                Lib.GridViewDX.PosicionaLinha(grdConsulta, id);
            }
        }

        #region Controles

        protected void btnPesquisar_Click(object sender, EventArgs e)
        {
            Consultar();
        }

        protected void btnIncluir_Click(object sender, EventArgs e)
        {
            GuardaFiltros();
            Response.Redirect(Utilitarios.Redirecionar(PaginaCadastro, AcoesPagina.Inclusao));
        }

        protected void btnAlterar_Click(object sender, EventArgs e)
        {
            // -1 means no row is focused; in that case only an alert is shown.
            if (grdConsulta.FocusedRowIndex != -1)
            {
                GuardaFiltros();
                // Filters are saved first so that a return in list mode can rerun the same search.
                Response.Redirect(Utilitarios.Redirecionar(PaginaCadastro, AcoesPagina.Alteracao, "Id", grdConsulta.GetDataRow(grdConsulta.FocusedRowIndex)[KeyField].ToString()));
            }
            else
            {
                Utilitarios.Alerta(txtDesc, "Selecione na lista o registro que deseja alterar!");
            }
        }

        protected void btnVisualizar_Click(object sender, EventArgs e)
        {
            if (grdConsulta.FocusedRowIndex != -1)
            {
                GuardaFiltros();
                Response.Redirect(Utilitarios.Redirecionar(PaginaCadastro, AcoesPagina.Visualizacao, "Id", grdConsulta.GetDataRow(grdConsulta.FocusedRowIndex)[KeyField].ToString()));
            }
            else
            {
                Utilitarios.Alerta(txtDesc, "Selecione na lista o registro que deseja visualizar!");
            }
        }

        protected void btnExcluir_Click(object sender, EventArgs e)
        {
            if (grdConsulta.FocusedRowIndex != -1)
            {
                Excluir();
            }
            else
            {
                Utilitarios.Alerta(txtDesc, "Selecione na lista o registro que deseja excluir!");
            }
        }

        #endregion 
        #endregion

        #region Metodos...

        #region Consulta CRUD
        private void Consultar()
        {
            try
            {
                // Empty text boxes are passed to GetEmpresa as null rather than as empty strings.
                string cnpj = (txtCNPJ.Text != string.Empty? txtCNPJ.Text: null);
                string desc = (txtDesc.Text != string.Empty? txtDesc.Text : null);

                EMPRESA oEmpresa = new EMPRESA();

                DadosPesquisa = oEmpresa.GetEmpresa(desc, cnpj, null, null);

                Bind();
            }
            catch (Exception oException)
            {
                Utilitarios.Alerta(txtDesc, Utilitarios.MensagemErro(oException));
            }
        }

        private void Bind()
        {
            try
            {
                grdConsulta.KeyFieldName = KeyField;

                grdConsulta.DataSource = DadosPesquisa;
                grdConsulta.DataBind();
                
                //Botões..
                btnAlterar.Enabled = PermiteAlterar && DadosPesquisa != null && DadosPesquisa.Rows.Count > 0;
                // Edit, delete and view need both the permission and at least one row. Include is
                // set only on the first request, from its permission alone.
                btnExcluir.Enabled = PermiteExcluir && DadosPesquisa != null && DadosPesquisa.Rows.Count > 0;
                btnVisualizar.Enabled = PermiteVisualizar && DadosPesquisa != null && DadosPesquisa.Rows.Count > 0;
            }
            catch (Exception oException)
            {
                Utilitarios.Alerta(txtDesc, Utilitarios.MensagemErro(oException));
            }
        }

        private void Excluir()
        {
            try
            {
                // Typed row taken from the bound table. It is removed from the cache only after
                // the database commit succeeds.
                DsEMPRESA.EMPRESARow row = (DsEMPRESA.EMPRESARow)grdConsulta.GetDataRow(grdConsulta.FocusedRowIndex);
                
                using (OleDbConnection myConnection = new OleDbConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
                {
                    OleDbTransaction myTrans = null;

                    try
                    {
                        myConnection.Open();

                        int Cust = 1;
                        AUDITORIA oAuditoria = new AUDITORIA();
                        // Audit parameters are set on the open connection before the transaction
                        // begins.
                        oAuditoria.SetarParametrosAuditoria(IdEmpresaLogada.ToString(), IdUsuarioLogado.ToString(), SiglaModulo, Page.Request.UserHostName, Page.Request.Url.ToString(), "s", myConnection, Cust);

                        myTrans = myConnection.BeginTransaction();

                        #region Gravar tabela Empresa, de acordo com o Enum AcoesPagina...
                        //Gravar tabela Empresa, de acordo com o Enum AcoesPagina...
                        Utilitarios.Gravar(null, row, AcoesPagina.Exclusao, myConnection, myTrans);
                        #endregion 

                        // The commit comes before the in-memory delete, so a failed database
                        // delete leaves the row visible in the grid.
                        myTrans.Commit();

                        // AcceptChanges removes the deleted row from the table instead of leaving
                        // it marked Deleted. Rows.Count would still include a Deleted row, so
                        // without this the button states after Bind would use a stale count.
                        row.Delete();
                        row.AcceptChanges();

                        Bind();
                    }
                    catch (Exception oException)
                    {
                        // myTrans is still null when the failure comes from Open or the audit
                        // step, before BeginTransaction, so there is nothing to roll back.
                        if (myTrans != null)
                        {
                            myTrans.Rollback();
                        }
                        // Rethrown with the formatted message. The outer catch formats it again
                        // and shows it as an alert.
                        throw new Exception(Utilitarios.MensagemErro(oException));
                    }
                }
            }
            catch (Exception oException)
            {
                Utilitarios.Alerta(txtDesc, Utilitarios.MensagemErro(oException));
            }
        }

        #endregion

        #region Guardar/Recuperar filtros da consulta
        /// <summary>
        /// Order matters: index 0 holds the CNPJ and index 1 the description, and RecuperaFiltros
        /// reads them back in the same positions.
        /// </summary>
        private void GuardaFiltros()
        {
            //Salva os Filtros Utilizados na seção...
            FiltrosPesquisa = new string[]{
                txtCNPJ.Text,
                txtDesc.Text 
            };
        }

        /// <summary>
        /// Expects FiltrosPesquisa to hold at least two entries, as GuardaFiltros writes them. If
        /// it is null or shorter, this throws.
        /// </summary>
        private void RecuperaFiltros()
        {
            //Recupera os Filtros da Seção...
            txtCNPJ.Text = FiltrosPesquisa[0];
            txtDesc.Text = FiltrosPesquisa[1];
        }
        #endregion

        #endregion
}}
