/*
 * Lists module records and lets the user search them, open one in the register page to include,
 * alter or view it, or delete it. On the first request the page runs the access check and sets the
 * Incluir button from the user's permission. It then either starts with an empty table or, when
 * coming back from the register page, restores the saved search text and runs the query again.
 * Later postbacks rebind the grid from the stored result in DadosPesquisa. Before any redirect to
 * the register page, the search text is saved with GuardaFiltros so that the Voltar action can
 * restore it.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ControleAcesso.Classes;
using ControleAcesso.Classes.Modulo;
using Utils.Classes;
using Lib;
using DevExpress.Web.ASPxGridView;
using ControleAcesso.Library;


namespace ControleAcesso.WebForms.Modulo
{
    public partial class ConsModulo : Utils.Classes.ConsultaBase
    {
        /// <summary>
        /// Target of the include, alter and view redirects. The action and, when a row is chosen,
        /// its key are carried in the query string that Utilitarios.Redirecionar builds.
        /// </summary>
        public const string PaginaCadastro = "/WebForms/Modulo/CadModulo.aspx";
        /// <summary>
        /// Column the grid uses as its key. The focused row's value in this column is sent as "Id"
        /// to the register page, and the same "Id" is read back in OnPreRender.
        /// </summary>
        public const string KeyField = "IDMODULO";

        #region "Page_Load e Prerender"

        protected void Page_Load(object sender, EventArgs e)
        {
            (this.Master as ControleAcesso.Library.MasterPages.Consulta).Titulo = "Consultar Módulos";

            // Adiciona ação para enter (Pesquisa), nos controles desejados.
            Utilitarios.AddEnterActionTextBox(this.txtDesc, this.btnPesquisar);

            // Only the first request runs the access check and loads the initial data. Postbacks
            // just rebind, so the button handlers see the same rows and focused index as the last
            // render.
            if (!IsPostBack)
            {

                // Passes the page and the menu table kept in session to the access check.
                Seguranca.ControlaAcesso(this.Page, (DataTable)SessionsRep.GetSession(this.Page, ControleAcesso.Classes.Sessoes.Menu));

                this.btnIncluir.Enabled = this.PermiteIncluir;

                // A new search, or no stored result yet, starts from an empty typed table. The
                // grid is not bound here, so no rows appear until Pesquisar is clicked.
                if (this.DadosPesquisa == null || Utilitarios.GetAcao() == AcoesPagina.Pesquisa)
                {
                    this.DadosPesquisa = new DsMODULO.MODULODataTable();
                }
                else if (Utilitarios.GetAcao() == AcoesPagina.Voltar)
                {
                    // Coming back from the register page: the filter text is restored first so
                    // that Consultar runs with the same description as before the user left.
                    this.RecuperaFiltros();

                    this.Consultar();
                }

                ScriptManager.GetCurrent(this.Page).SetFocus(this.txtDesc);
            }
            else
            {
                // Rebinds from DadosPesquisa rather than querying again, so rows deleted locally
                // by Excluir stay removed.
                this.Bind();
            }
        }

        /// <summary>
        /// Manipulação na grid (Posição da Linha, Qtde de Linhas por página) é feita sempre no evento Prerender
        /// pois o Databind é feito por último.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            string idSelecionado = Request.QueryString["Id"]; // deve ser atualizado após salvar o registro, para
            // que o mesmo seja posicionado caso esteja fora do primeiro DataPagina.
            if (idSelecionado == null || idSelecionado == string.Empty)
            {
                // Necessário para corrigir um bug no componente que estava buscando registros inexistentes
                this.grdConsulta.PageIndex = 0;
                this.grdConsulta.FocusedRowIndex = 0;
            }
            else
            {
                // With an Id present, the grid moves to the page and row holding that key value.
                GridViewDX.PosicionaLinha(grdConsulta, idSelecionado);
            }
        }

        #endregion

        #region "Eventos dos Botões"

        protected void btnPesquisar_Click(object sender, EventArgs e)
        {
            this.Consultar();
        }

        protected void btnIncluir_Click(object sender, EventArgs e)
        {
            this.GuardaFiltros();

            // Include sends no key. Filters are saved first so the Voltar action can restore the
            // list.
            Response.Redirect(Utilitarios.Redirecionar(ConsModulo.PaginaCadastro, AcoesPagina.Incluir, null));
        }

        protected void btnAlterar_Click(object sender, EventArgs e)
        {
            // A value of -1 means no row is focused; the user gets an alert instead of a redirect.
            if (this.grdConsulta.FocusedRowIndex != -1)
            {
                this.GuardaFiltros();

                Response.Redirect(Utilitarios.Redirecionar(ConsModulo.PaginaCadastro, AcoesPagina.Alterar, "Id", this.grdConsulta.GetDataRow(grdConsulta.FocusedRowIndex)[ConsModulo.KeyField].ToString()));
            }
            else
            {
                Utilitarios.Alerta(this.txtDesc, "Selecione na lista o registro que deseja alterar!");
            }
        }

        protected void btnVisualizar_Click(object sender, EventArgs e)
        {
            if (this.grdConsulta.FocusedRowIndex != -1)
            {
                this.GuardaFiltros();

                Response.Redirect(Utilitarios.Redirecionar(ConsModulo.PaginaCadastro, AcoesPagina.Visualizar, "Id", this.grdConsulta.GetDataRow(grdConsulta.FocusedRowIndex)[ConsModulo.KeyField].ToString()));
            }
            else
            {
                Utilitarios.Alerta(this.txtDesc, "Selecione na lista o registro que deseja visualizar!");
            }
        }

        protected void btnExcluir_Click(object sender, EventArgs e)
        {
            if (this.grdConsulta.FocusedRowIndex != -1)
            {
                // Excluir reads the focused row itself, so the check here is its only guard.
                this.Excluir();
            }
            else
            {
                Utilitarios.Alerta(this.txtDesc, "Selecione na lista o registro que deseja excluir!");
            }
        }

        #endregion

        #region "Métodos Locais"

        /// <summary>
        /// Consulta a base de dados e grava o resultado no Session
        /// </summary>
        private void Consultar()
        {
            try
            {
                ControleAcesso.Classes.Modulo.MODULO objModulo = new ControleAcesso.Classes.Modulo.MODULO();

                // An empty box sends all four filters as null. Otherwise the text is only the
                // first filter, e.g. "Fin" gives GetModulo("Fin", null, null, null).
                if (txtDesc.Text == string.Empty)
                {
                    this.DadosPesquisa = objModulo.GetModulo(null, null, null, null);
                }
                else
                {
                    this.DadosPesquisa = objModulo.GetModulo(txtDesc.Text, null, null, null);
                }

                // Binds only after a successful query. If GetModulo throws, DadosPesquisa keeps
                // its previous rows and the error is shown as an alert.
                Bind();
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(this.txtDesc, Utilitarios.MensagemErro(ex));
            }
        }

        /// <summary>
        /// Carrega a listagem a partir dos Datasets
        /// </summary>
        private void Bind()
        {
            try
            {
                this.grdConsulta.KeyFieldName = ConsModulo.KeyField;
                this.grdConsulta.DataSource = this.DadosPesquisa;
                this.grdConsulta.DataBind();
                // The row-dependent buttons need both the permission and at least one row. For
                // example, PermiteAlterar true with 0 rows still leaves Alterar disabled.
                this.btnAlterar.Enabled = this.PermiteAlterar && (this.DadosPesquisa != null && this.DadosPesquisa.Rows.Count > 0);
                this.btnExcluir.Enabled = this.PermiteExcluir && (this.DadosPesquisa != null && this.DadosPesquisa.Rows.Count > 0);
                this.btnVisualizar.Enabled = this.PermiteVisualizar && (this.DadosPesquisa != null && this.DadosPesquisa.Rows.Count > 0);
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(this.txtDesc, Utilitarios.MensagemErro(ex));
            }
        }

        /// <summary>
        /// Faz a exclusão do modulo selecionada e atualiza o DataSet
        /// </summary>
        private void Excluir()
        {
            try
            {
                // The data row behind the focused grid row belongs to DadosPesquisa, so the later
                // Delete removes it from the table Bind reads.
                ControleAcesso.Classes.Modulo.DsMODULO.MODULORow row = (ControleAcesso.Classes.Modulo.DsMODULO.MODULORow)this.grdConsulta.GetDataRow(this.grdConsulta.FocusedRowIndex);

                using (OleDbConnection conn = new OleDbConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
                {
                    OleDbTransaction tran = null;

                    try
                    {
                        conn.Open();

                        // seta AUDITORIA.IDEVENTO para EXCLUIR
                        int idEvento = (int)ControleAcesso.Classes.DominioCA.DomEventoCA.Excluir;

                        ControleAcesso.Classes.Auditoria.AUDITORIA auditoria = new ControleAcesso.Classes.Auditoria.AUDITORIA();
                        // Audit parameters are set on the open connection with the Excluir event,
                        // before the transaction starts.
                        auditoria.SetarParametrosAuditoria(IdEmpresaLogada.ToString(), IdUsuarioLogado.ToString(), SiglaModulo, this.Page.Request.UserHostName, this.Page.Request.Url.ToString(), "s", conn, idEvento);

                        tran = conn.BeginTransaction();

                        // The database delete runs inside the transaction, with the row as its
                        // source.
                        Utilitarios.Gravar(null, row, Utils.Classes.AcoesPagina.Excluir, conn, tran);

                        tran.Commit();

                        // The local row is removed only after the commit. AcceptChanges right
                        // after Delete detaches the row, so it is not kept as a Deleted row in the
                        // table.
                        row.Delete();
                        row.AcceptChanges();

                        this.Bind();
                    }
                    catch (Exception ex)
                    {
                        // tran stays null when Open or the audit step fails, so rollback only
                        // happens once a transaction exists. The rethrown message reaches the
                        // outer catch, which shows it.
                        if (tran != null)
                            tran.Rollback();
                        throw new Exception(Utilitarios.MensagemErro(ex));
                    }
                }
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(this.txtDesc, Utilitarios.MensagemErro(ex));
            }
        }

        private void GuardaFiltros()
        {
            // Only one filter is saved. Index 0 must match what RecuperaFiltros reads back.
            string[] dadosPesquisa = { this.txtDesc.Text };

            FiltrosPesquisa = dadosPesquisa;
        }

        private void RecuperaFiltros()
        {
            this.txtDesc.Text = FiltrosPesquisa[0];
        }

        #endregion
    }
}
