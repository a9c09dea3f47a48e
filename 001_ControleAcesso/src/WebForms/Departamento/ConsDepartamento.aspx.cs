using System;
using System.Data;
using System.Data.OleDb;
using System.Web.UI;
using ControleAcesso.Classes;
using ControleAcesso.Classes.Auditoria;
using ControleAcesso.Classes.Departamento;
using ControleAcesso.Library.MasterPages;
using Lib;
using Utils.Classes;
using System.Configuration;

namespace ControleAcesso.WebForms.Departamento
{
    public partial class ConsDepartamento : ConsultaBase
    {
        /// <summary>
        /// Nome da página de Cadastro
        /// </summary>
        public const string PaginaCadastro = "/WebForms/Departamento/CadDepartamento.aspx";

        /// <summary>
        /// Chave do grid
        /// </summary>
        public const string KeyField = "IDDEPARTAMENTO";


        #region "Overrides"

        /// <summary>
        /// Page Load da página
        /// </summary>
        /// <param name="sender">Quem chama o evento</param>
        /// <param name="e">Parametros do evento</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            ((Consulta)Master).Titulo = "Consultar Departamentos";
            // Pressing Enter in the description box triggers the search button.
            Utilitarios.AddEnterActionTextBox(txtDesc, btnPesquisar);
            
            if (IsPostBack)
            {
                // On postback the grid is rebound from the stored results so the focused row and
                // button handlers work.
                Bind();
            }
            else
            {
                // Access rules from the menu are applied once on the first request; the Permite
                // flags used in Bind depend on them.
                Seguranca.ControlaAcesso(Page, (DataTable)SessionsRep.GetSession(Page, Sessoes.Menu));
                
                btnIncluir.Enabled = PermiteIncluir;
                
                // With no stored results, or no action, the grid starts empty; coming back with
                // Consultar restores the previous search.
                if (DadosPesquisa == null || Utilitarios.GetAcao() == AcoesPagina.Nenhum)
                {
                    DadosPesquisa = new DsDEPARTAMENTO.DEPARTAMENTODataTable();
                }
                else if (Utilitarios.GetAcao() == AcoesPagina.Consultar)
                {
                    RecuperaFiltros();
                    Consultar();
                }

                ScriptManager.GetCurrent(Page).SetFocus(txtDesc);
            }
        }

        /// <summary>
        /// Estende o prerender da página
        /// </summary>
        /// <param name="e">Parametros do evento</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // This runs after the button handlers, so the grid is positioned against the final
            // data. With no Id the first row of the first page gets focus; otherwise the row for
            // that Id does.
            string idAtual = Request.QueryString["Id"];

            if (string.IsNullOrEmpty(idAtual))
            {
                grdConsulta.PageIndex = 0;
                grdConsulta.FocusedRowIndex = 0;
            }
            else
            {
                GridViewDX.PosicionaLinha(grdConsulta, idAtual);
            }
        }
        #endregion

        #region "Ações"

        /// <summary>
        /// Trata o evento de Pesquisar da página
        /// </summary>
        /// <param name="sender">Quem chama o evento</param>
        /// <param name="e">Parametros do evento</param>
        protected void btnPesquisar_Click(object sender, EventArgs e)
        {
            Consultar();
        }

        /// <summary>
        /// Trata o evento de Incluir da página
        /// </summary>
        /// <param name="sender">Quem chama o evento</param>
        /// <param name="e">Parametros do evento</param>
        protected void btnIncluir_Click(object sender, EventArgs e)
        {
            // The filters are saved before leaving so the search can be repeated when the user
            // comes back.
            GuardaFiltros();
            Response.Redirect(Utilitarios.Redirecionar(PaginaCadastro, AcoesPagina.Incluir, (System.Collections.Hashtable)null));
        }

        /// <summary>
        /// Trata o evento de Alterar da página
        /// </summary>
        /// <param name="sender">Quem chama o evento</param>
        /// <param name="e">Parametros do evento</param>
        protected void btnAlterar_Click(object sender, EventArgs e)
        {
            // -1 means no row has focus, for example when the grid is empty.
            if (grdConsulta.FocusedRowIndex != -1)
            {
                GuardaFiltros();
                Response.Redirect(Utilitarios.Redirecionar(PaginaCadastro, AcoesPagina.Alterar, "Id", grdConsulta.GetDataRow(grdConsulta.FocusedRowIndex)[KeyField].ToString()));
            }
            else
            {
                Utilitarios.Alerta(txtDesc, "Selecione na lista o registro que deseja alterar!");
            }
        }

        /// <summary>
        /// Trata o evento de Visualizar da página
        /// </summary>
        /// <param name="sender">Quem chama o evento</param>
        /// <param name="e">Parametros do evento</param>
        protected void btnVisualizar_Click(object sender, EventArgs e)
        {
            if (grdConsulta.FocusedRowIndex != -1)
            {
                GuardaFiltros();
                Response.Redirect(Utilitarios.Redirecionar(PaginaCadastro, AcoesPagina.Visualizar, "Id", grdConsulta.GetDataRow(grdConsulta.FocusedRowIndex)[KeyField].ToString()));
            }
            else
            {
                Utilitarios.Alerta(txtDesc, "Selecione na lista o registro que deseja visualizar!");
            }
        }

        /// <summary>
        /// Trata o evento de Excluir da página
        /// </summary>
        /// <param name="sender">Quem chama o evento</param>
        /// <param name="e">Parametros do evento</param>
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

        #region "Métodos"

        /// <summary>
        /// Executa a consulta na base do banco
        /// </summary>
        private void Consultar()
        {
            try
            {
                // Empty fields become null, which means that filter is not used; a non-numeric
                // code throws and is shown as an alert.
                decimal? id = txtCodigo.Text != string.Empty ? Convert.ToDecimal(txtCodigo.Text) : (decimal?)null;
                string descricao = txtDesc.Text != string.Empty ? txtDesc.Text : null;
                // The value "2" in the status list means any status, so no status filter is sent.
                decimal? sit = rbSit.SelectedValue != "2" ? Convert.ToDecimal(rbSit.SelectedValue) : (decimal?)null;

                DEPARTAMENTO departamento = new DEPARTAMENTO();
                DadosPesquisa = departamento.GetDepartamento(
                                                        id,
                                                        null,
                                                        descricao,
                                                        sit);

                Bind();
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(txtDesc, Utilitarios.MensagemErro(ex));
            }
        }

        /// <summary>
        /// Atribui os dados da consulta ao grid
        /// </summary>
        private void Bind()
        {
            try
            {
                grdConsulta.KeyFieldName = KeyField;
                grdConsulta.DataSource = DadosPesquisa;
                grdConsulta.DataBind();

                // Each button needs both its permission and at least one result row.
                btnAlterar.Enabled = (PermiteAlterar && DadosPesquisa != null) && DadosPesquisa.Rows.Count > 0;
                btnExcluir.Enabled = (PermiteExcluir && DadosPesquisa != null) && DadosPesquisa.Rows.Count > 0;
                btnVisualizar.Enabled = (PermiteVisualizar && DadosPesquisa != null) && DadosPesquisa.Rows.Count > 0;
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(txtDesc, Utilitarios.MensagemErro(ex));
            }
        }

        /// <summary>
        /// Trata a exclusão da linha
        /// </summary>
        private void Excluir()
        {
            try
            {
                DsDEPARTAMENTO.DEPARTAMENTORow linha = ((DsDEPARTAMENTO.DEPARTAMENTORow)grdConsulta.GetDataRow(grdConsulta.FocusedRowIndex));
                // The id is read while the row is still valid; after Delete its fields can no
                // longer be read normally.
                decimal idDepartamento = linha.IDDEPARTAMENTO;

                using (OleDbConnection conn = new OleDbConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
                {
                    OleDbTransaction trans = null;
                    try
                    {
                        conn.Open();
                        //Seta os parametros da auditoria
                        int origemAuditoria = (int)OrigemAuditoria.ASPNet;
                        AUDITORIA auditoria = new AUDITORIA();
                        // Audit settings are applied on the open connection before the transaction
                        // starts.
                        auditoria.SetarParametrosAuditoria(IdEmpresaLogada.ToString(), IdUsuarioLogado.ToString(), SiglaModulo, Page.Request.UserHostName, Page.Request.Url.ToString(), "s", conn, origemAuditoria);

                        // The audit record is written in its own transaction and committed before
                        // the row leaves the grid.
                        trans = conn.BeginTransaction();
                        //Grava a Auditoria
                        Utilitarios.Gravar(null, linha, AcoesPagina.Excluir, conn, trans);
                        trans.Commit();
                        //Deleta a linha da tabela
                        linha.Delete();
                        // AcceptChanges removes the deleted row from DadosPesquisa, so the rebound
                        // grid no longer shows it.
                        linha.AcceptChanges();

                        Bind();
                    }
                    catch (Exception e)
                    {
                        // trans is null if the failure came before BeginTransaction, so there is
                        // nothing to roll back.
                        if (trans != null)
                        {
                            trans.Rollback();
                        }
                        // The error is thrown again as a message and shown by the outer handler.
                        throw new Exception(Utilitarios.MensagemErro(e));
                    }
                }

            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(txtDesc, Utilitarios.MensagemErro(ex));
            }
        }

        /// <summary>
        /// Guarda os filtros de pesquisa em uma variável de seesão
        /// </summary>
        private void GuardaFiltros()
        {
            // The order code, description, status must match the indexes read in RecuperaFiltros.
            FiltrosPesquisa = new string[3] { txtCodigo.Text, txtDesc.Text, rbSit.SelectedValue};

        }

        /// <summary>
        /// Recupera os filtros de pesquisa da variável de sessão
        /// </summary>
        private void RecuperaFiltros()
        {
            txtCodigo.Text = FiltrosPesquisa[0];
            txtDesc.Text = FiltrosPesquisa[1];
            rbSit.SelectedValue = FiltrosPesquisa[2];
        }
        #endregion
    }
}
