/*
 * Search page for access profiles. On the first request it checks access, fills the module and
 * company lists, and either starts with an empty result or, on a Voltar return, restores the saved
 * filters and searches again. On postbacks it only rebinds the stored results in DadosPesquisa to
 * the grid. Consultar loads results and Bind shows them and sets which buttons are enabled.
 * Buttons that leave the page save the filters first with GuardaFiltros, so RecuperaFiltros can
 * restore them. Excluir deletes the focused profile in a transaction and removes it from the
 * stored results.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.OleDb;

using Utils.Classes;
using ControleAcesso.Classes;
using ControleAcesso.Classes.Perfil;
using ControleAcesso.Classes.Empresa;
using ControleAcesso.Classes.Auditoria;
using DevExpress.Web.ASPxEditors;
using System.Data.SqlClient;
using Lib;
using ControleAcesso.Classes.Modulo;

namespace ControleAcesso.WebForms.Perfil
{
    public partial class ConsPerfil : ConsultaBase
    {
        //Página de cadastro.
        public const string PaginaCadastro = "/WebForms/Perfil/CadPerfil.aspx";
        //Página de item de acesso.
        public const string PaginaItemAcesso = "/WebForms/Perfil/CadPerfilItemAcesso.aspx";

        //Campo chave para as consultas
        public const string KeyField = "IDPERFIL";

        #region Propriedades

        /// <summary>
        /// The flag is kept in ViewState. It reads as false until PreencheCombos has stored a
        /// value.
        /// </summary>
        private bool MulTiplasEmpresa
        {
            get
            {
                if (Utilitarios.GetViewState(this.ViewState, "MulTiplasEmpresa", false) == null)
                    return false;

                return (bool)Utilitarios.GetViewState(this.ViewState, "MulTiplasEmpresa", false);
            }
            set { Utilitarios.AddViewState(this.ViewState, "MulTiplasEmpresa", value); }
        }

        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            ((Library.MasterPages.Consulta)Master).Titulo = "Consultar Perfis de Acesso";
            
            Utilitarios.AddEnterActionTextBox(txtDesc, btnPesquisar);

            //Eventos da página.
            if (IsPostBack)
            {
                Bind();
                return;
            }

            // The access check runs before PermiteIncluir is read to enable the include button.
            Seguranca.ControlaAcesso(this.Page, (DataTable)SessionsRep.GetSession(this.Page, Sessoes.Menu));
            btnIncluir.Enabled = base.PermiteIncluir;
            
            // The lists must be filled before RecuperaFiltros selects the saved values in them.
            CarregaModulos();
            PreencheCombos();

            // Without a Voltar action the page starts with an empty typed table, so Bind on later
            // postbacks has a table to show.
            if (DadosPesquisa == null || Utilitarios.GetAcao() == AcoesPagina.Nenhum)
                DadosPesquisa = new DsPERFIL.PERFILDataTable();
            else
            {
                // Only Voltar is handled; for any other action DadosPesquisa keeps its current
                // contents.
                switch (Utilitarios.GetAcao())
                {
                    case AcoesPagina.Voltar:
                        this.RecuperaFiltros();
                        this.Consultar();
                        break;
                }
            }

            ScriptManager.GetCurrent(this.Page).SetFocus(this.txtDesc);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            //Verifica Se é retorno de paginas e posiciona alinha corretamente
            string Id = Request.QueryString["Id"];

            // This also runs on postbacks. Without an "Id" query value the grid goes back to its
            // first page and row. With one, as when returning from a redirect below, the row with
            // that key is focused.
            if (string.IsNullOrEmpty(Id))
            {
                grdConsulta.PageIndex = 0;
                grdConsulta.FocusedRowIndex = 0;
            }
            else { GridViewDX.PosicionaLinha(grdConsulta, Id); }
        }

        protected void btnPesquisar_Click(object sender, EventArgs e)
        {
            Consultar();
        }

        protected void btnIncluir_Click(object sender, EventArgs e)
        {
            GuardaFiltros();

            Response.Redirect(Utilitarios.Redirecionar(PaginaCadastro, AcoesPagina.Incluir, null));
        }

        protected void btnAlterar_Click(object sender, EventArgs e)
        {
            // A FocusedRowIndex of -1 means no row is focused, so the user gets an alert instead
            // of a redirect.
            if (grdConsulta.FocusedRowIndex != -1)
            {
                GuardaFiltros();

                // The IDPERFIL key travels as "Id", the same parameter OnPreRender uses to refocus
                // that row.
                Response.Redirect(Utilitarios.Redirecionar(PaginaCadastro, AcoesPagina.Alterar, "Id", grdConsulta.GetDataRow(grdConsulta.FocusedRowIndex)[KeyField].ToString()));
            }
            else
                Utilitarios.Alerta(txtDesc, "Selecione na lista o registro que deseja alterar!");
        }

        protected void btnVisualizar_Click(object sender, EventArgs e)
        {
            if (grdConsulta.FocusedRowIndex != -1)
            {

                GuardaFiltros();

                Response.Redirect(Utilitarios.Redirecionar(PaginaCadastro, AcoesPagina.Visualizar, "Id", grdConsulta.GetDataRow(grdConsulta.FocusedRowIndex)[KeyField].ToString()));
            }
            else
                Utilitarios.Alerta(txtDesc, "Selecione na lista o registro que deseja visualizar!");
        }

        protected void btnExcluir_Click(object sender, EventArgs e)
        {
            if (grdConsulta.FocusedRowIndex != -1)
                Excluir();
            else
                Utilitarios.Alerta(txtDesc, "Selecione na lista o registro que deseja excluir!");
        }

        protected void btnItemAcesso_Click(object sender, EventArgs e)
        {
            if (grdConsulta.FocusedRowIndex != -1)
            {
                GuardaFiltros();

                // Besides the key, the description and module id of the focused row are passed as
                // "Desc" and "IdModulo".
                Response.Redirect(Utilitarios.Redirecionar(PaginaItemAcesso, AcoesPagina.Alterar, "Id", grdConsulta.GetDataRow(grdConsulta.FocusedRowIndex)[KeyField].ToString(),
                                                           "Desc", grdConsulta.GetDataRow(grdConsulta.FocusedRowIndex)["DESCRICAO"].ToString()
                                                         , "IdModulo", grdConsulta.GetDataRow(grdConsulta.FocusedRowIndex)["IDMODULO"].ToString()));
            }
            else
                Utilitarios.Alerta(txtDesc, "Selecione na lista o registro que deseja relacionar os perfis!");
        }

        private void Consultar()
        {
            try
            {
                string PerfilTipo = null;
                // An empty module selection becomes null, while the description text is always
                // passed, even when empty.
                if (ddlModulo.SelectedValue != "") PerfilTipo = ddlModulo.SelectedValue;

                PERFIL perf = new PERFIL();
                // Results go into DadosPesquisa so the rebind on later postbacks can use them.
                DadosPesquisa = perf.GetPerfil(ddlEmpresa.SelectedValue, null, txtDesc.Text, PerfilTipo, null);

                Bind();
            }
            catch (Exception exc)
            {
                Utilitarios.Alerta(this.txtDesc, Utilitarios.MensagemErro(exc));
            }
        }

        private void Bind()
        {
            try
            {
                grdConsulta.KeyFieldName = KeyField;
                grdConsulta.DataSource = this.DadosPesquisa;
                grdConsulta.DataBind();
                
                // Each action button needs its permission and at least one result row; a null or
                // empty result disables them all.
                btnAlterar.Enabled = base.PermiteAlterar && this.DadosPesquisa != null && this.DadosPesquisa.Rows.Count > 0;
                btnExcluir.Enabled = base.PermiteExcluir&& this.DadosPesquisa != null && this.DadosPesquisa.Rows.Count > 0;
                btnVisualizar.Enabled = base.PermiteVisualizar && this.DadosPesquisa != null && this.DadosPesquisa.Rows.Count > 0;
                btnItemAcesso.Enabled = Seguranca.HabilitaBotaoAcaoEspecifica(this.BotoesAcaoEspecifica, "btnItemAcesso") && this.DadosPesquisa != null && this.DadosPesquisa.Rows.Count > 0;
            }
            catch (Exception exc)
            {
                Utilitarios.Alerta(this.txtDesc, Utilitarios.MensagemErro(exc));
            }
        }

        private void Excluir()
        {
            try
            {
                // The cast assumes the grid is bound to the typed DsPERFIL.PERFILDataTable that
                // Consultar stores.
                DsPERFIL.PERFILRow row = (DsPERFIL.PERFILRow)grdConsulta.GetDataRow(grdConsulta.FocusedRowIndex);

                int Id = (int)row.IDPERFIL;

                using (OleDbConnection conn = new OleDbConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
                    {
                        OleDbTransaction trans = null;
                        try
                        {
                            conn.Open();

                            // Audit parameters, including code 5, are set on the open connection
                            // before the transaction starts.
                            int cdAuditoria = 5;
                            AUDITORIA aud = new ControleAcesso.Classes.Auditoria.AUDITORIA();
                            aud.SetarParametrosAuditoria(base.IdEmpresaLogada.ToString(), base.IdUsuarioLogado.ToString(), base.SiglaModulo,
                            this.Page.Request.UserHostName, this.Page.Request.Url.ToString(), "s", conn, cdAuditoria);
                            
                            trans = conn.BeginTransaction();
                            Utilitarios.Gravar(null, row, AcoesPagina.Excluir, conn, trans);
                            trans.Commit();

                            // The row is removed from the stored table only after the commit.
                            // AcceptChanges removes the deleted row from the table, so the rebind
                            // no longer shows it.
                            row.Delete();
                            row.AcceptChanges();

                            Bind();
                        }
                        catch (Exception e)
                        {
                            // trans is still null if Open or the audit setup failed, so only a
                            // started transaction is rolled back.
                            if (trans != null)
                                trans.Rollback();
                            // The error is rethrown as a message and shown by the outer catch.
                            throw new Exception(Utilitarios.MensagemErro(e));
                        }
                    }
                
            }
            catch (Exception exc)
            {
                Utilitarios.Alerta(this.txtDesc, Utilitarios.MensagemErro(exc));
            }
        }

        /// <summary>
        /// Carrega combo modulo.
        /// </summary>
        private void CarregaModulos()
        {
            // Clearing first keeps a repeat call from duplicating the modules.
            ddlModulo.Items.Clear();
            MODULO mod = new MODULO();
            ddlModulo.Items.AddRange(mod.GetListaModulo(null, null, null, null));
        }

        /// <summary>
        /// Preenche combos da página de pesquisa.
        /// </summary>
        private void PreencheCombos()
        {
            try
            {
                //Combo de Empresa.
                ddlEmpresa.Items.Clear();
                EMPRESA ems = new EMPRESA();
                this.ddlEmpresa.Items.AddRange(ems.GetListaEmpresaTodas(null, null, 1, null));

                // The "ADM_MULT_EMP" operation decides whether the user may choose another
                // company. Otherwise the list stays locked on the logged company.
                MulTiplasEmpresa = Seguranca.ControlaOperacaoRestrita(this.Page, "ADM_MULT_EMP", null, (DataTable)SessionsRep.GetSession(this.Page, Sessoes.Menu));

                // If the logged company's id is not in the list, the error is caught below and
                // shown as an alert.
                this.ddlEmpresa.SelectedValue = base.IdEmpresaLogada.ToString();
                this.ddlEmpresa.Enabled = this.MulTiplasEmpresa;
            }
            catch (Exception e)
            {
                Utilitarios.Alerta(this.ddlEmpresa, Utilitarios.MensagemErro(e));
            }
        }

        private void GuardaFiltros()
        {
            // The array order is description, module, company, and RecuperaFiltros reads the same
            // indexes.
            base.FiltrosPesquisa = new string[] {txtDesc.Text,
                                                 ddlModulo.SelectedValue, 
                                                 ddlEmpresa.SelectedValue 
                                               };
        }

        private void RecuperaFiltros()
        {
            // This relies on GuardaFiltros having stored all three values before the page was
            // left.
            txtDesc.Text = base.FiltrosPesquisa[0];
            ddlModulo.SelectedValue = base.FiltrosPesquisa[1];
            ddlEmpresa.SelectedValue = base.FiltrosPesquisa[2];
        }
    }
}
