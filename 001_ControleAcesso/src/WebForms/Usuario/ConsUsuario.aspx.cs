/*
 * Searches users and lets the operator act on the grid's focused row. The search result is kept in
 * DadosPesquisa and rebound on every postback, so grid events can read the focused row. Include,
 * edit, view, profile, department and password actions save the text and company filters, then
 * redirect with the row's IDUSUARIO. When the page is reached again with the Retornar action,
 * those filters are restored and the search is rerun. Deletion reloads the user by key and removes
 * it inside an OleDb transaction, after setting the audit parameters.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ControleAcesso.Classes.Usuario;
using Utils.Classes;
using DevExpress.Web.ASPxGridView;
using System.Data.OleDb;
using ControleAcesso.Classes;
using Utils.Controls;
using ControleAcesso.Classes.Auditoria;
using ControleAcesso.Classes.Empresa;

namespace ControleAcesso.WebForms.Usuario
{
    public class ConsUsuario : ConsultaBase
    {
        #region Declarações

        protected System.Web.UI.WebControls.Label Label1;
        protected System.Web.UI.WebControls.TextBox txtDesc;
        protected System.Web.UI.WebControls.Label Label2;
        protected System.Web.UI.WebControls.TextBox txtLogin;
        protected System.Web.UI.WebControls.Label Label3;
        protected Utils.Controls.DropDownListUtils ddlEmpresa;
        protected System.Web.UI.WebControls.Label Label4;
        protected System.Web.UI.WebControls.RadioButtonList rbTipoAcesso;
        protected System.Web.UI.WebControls.Label Label5;
        protected System.Web.UI.WebControls.RadioButtonList rbSit;
        protected DevExpress.Web.ASPxEditors.ASPxButton btnPesquisar;
        protected DevExpress.Web.ASPxGridView.ASPxGridView grdConsulta;
        protected DevExpress.Web.ASPxEditors.ASPxButton btnIncluir;
        protected DevExpress.Web.ASPxEditors.ASPxButton btnAlterar;
        protected DevExpress.Web.ASPxEditors.ASPxButton btnExcluir;
        protected DevExpress.Web.ASPxEditors.ASPxButton btnVisualizar;
        protected DevExpress.Web.ASPxEditors.ASPxButton btnPerfil;
        protected DevExpress.Web.ASPxEditors.ASPxButton btnDepartamento;
        protected DevExpress.Web.ASPxEditors.ASPxButton btnAltSenha;
        #endregion Declarações

        #region Propriedades

        public const string PaginaCadastro = "/WebForms/Usuario/CadUsuario.aspx";
        public const string PaginaAlterarSenha = "/WebForms/Senha/ManutencaoSenha.aspx";
        public const string PaginaRelacionarPerfil = "/WebForms/Usuario/CadUsuarioPerfil.aspx";
        public const string PaginaRelacionarDepartamento = "/WebForms/Usuario/CadUsuarioDepartamento.aspx";
        public const string PaginaRelacionarLocalExterno = "/WebForms/Usuario/CadUsuarioLocalExterno.aspx";
        /// <summary>
        /// This name is both the grid's KeyFieldName and the column read from the focused row for
        /// every redirect.
        /// </summary>
        public const string KeyField = "IDUSUARIO";
       
        /// <summary>
        ///Boolean que indica se permite multiplas empresas.
        /// </summary>
        private Boolean MulTiplasEmpresa
        {
            // Kept in ViewState so the flag survives postbacks; it reads as false until
            // PreencheCombos sets it from the "ADM_MULT_EMP" restricted operation.
            get { return Convert.ToBoolean(Utilitarios.GetViewState(ViewState, "MulTiplasEmpresa", false)); }
            set { Utilitarios.AddViewState(ViewState, "MulTiplasEmpresa", value); }
        }

        #endregion Propriedades

        #region Eventos

        protected void Page_Load(object sender, EventArgs e)
        {
            (Master as ControleAcesso.Library.MasterPages.Consulta).Titulo = "Consultar Usuários";
            // Pressing Enter in either text box fires the search button.
            Utilitarios.AddEnterActionTextBox(txtDesc, btnPesquisar);
            Utilitarios.AddEnterActionTextBox(txtLogin, btnPesquisar);

            if (!IsPostBack)
            {
                DataTable dt = (DataTable)SessionsRep.GetSession(this.Page, Sessoes.Menu);
                Seguranca.ControlaAcesso(Page, dt);
                btnIncluir.Enabled = PermiteIncluir;
                PreencheCombos();
                // A missing table, or one of another type, is replaced by an empty user table so
                // Bind always receives this page's table type. Filters are restored only when a
                // user table already exists and the action is Retornar.
                if ((DadosPesquisa == null) || !(DadosPesquisa is DsUSUARIO.USUARIODataTable))
                    DadosPesquisa = new DsUSUARIO.USUARIODataTable();
                else if (Utilitarios.GetAcao() == AcoesPagina.Retornar)
                {
                    RecuperaFiltros();
                    Consultar();
                    // A message passed back by the target page is shown as an alert after the list
                    // is rebuilt.
                    if (Request.QueryString["Msg"] != null)
                        Utilitarios.Alerta(txtDesc, Request.QueryString["Msg"]);
                }
            }
            else {
                // On postback the stored result is rebound so the grid's FocusedRowIndex and
                // GetDataRow see the same rows. The early return skips setting focus.
                Bind();
                return;
            }
            
            ScriptManager.GetCurrent(this.Page).SetFocus(txtDesc);
        }

        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);

            // OnPreRender runs on postbacks too. Without an "Id" in the query string, the grid is
            // moved back to its first page and row every time. With one, the grid is positioned on
            // that key.
            string primaryKey = Request.QueryString["Id"];

            if (string.IsNullOrEmpty(primaryKey))
            {
                grdConsulta.PageIndex = 0;
                grdConsulta.FocusedRowIndex = 0;
                return;
            }

            Lib.GridViewDX.PosicionaLinha(grdConsulta, primaryKey);
        }
        protected void btnPesquisar_Click(object sender, EventArgs e)
        {
            Consultar();
        }

        protected void btnIncluir_Click(object sender, EventArgs e)
        {
            GuardaFiltros();
            Response.Redirect(Utils.Classes.Utilitarios.Redirecionar(PaginaCadastro, AcoesPagina.Incluir));
        }
        protected void btnAlterar_Click(object sender, EventArgs e)
        {
            // -1 means the grid has no focused row, so an alert is shown instead of redirecting.
            if (grdConsulta.FocusedRowIndex != -1)
            {

                GuardaFiltros();
                Response.Redirect(Utils.Classes.Utilitarios.Redirecionar(PaginaCadastro, AcoesPagina.Alterar, "Id", grdConsulta.GetDataRow(grdConsulta.FocusedRowIndex)[KeyField].ToString()));
            }
            else
                Utils.Classes.Utilitarios.Alerta(txtDesc, "Selecione na lista o registro que deseja alterar!");
        }

        protected void btnExcluir_Click(object sender, EventArgs e)
        {
            if (grdConsulta.FocusedRowIndex != -1)
                Excluir();
            else
                Utils.Classes.Utilitarios.Alerta(txtDesc, "Selecione na lista o registro que deseja excluir!");
        }

        protected void btnVisualizar_Click(object sender, EventArgs e)
        {
            if (grdConsulta.FocusedRowIndex != -1)
            {
                GuardaFiltros();
                Response.Redirect(Utils.Classes.Utilitarios.Redirecionar(PaginaCadastro, AcoesPagina.Visualizar, "Id", grdConsulta.GetDataRow(grdConsulta.FocusedRowIndex)[KeyField].ToString()));
            }
            else
                Utils.Classes.Utilitarios.Alerta(txtDesc, "Selecione na lista o registro que deseja visualizar!");
        }

        protected void btnPerfil_Click(object sender, EventArgs e)
        {
            if (grdConsulta.FocusedRowIndex != -1)
            {
                GuardaFiltros();
                // The full name goes along as "Desc" so the target page can show which user is
                // being related.
                Response.Redirect(Utils.Classes.Utilitarios.Redirecionar(PaginaRelacionarPerfil, AcoesPagina.Alterar, "Id", grdConsulta.GetDataRow(grdConsulta.FocusedRowIndex)[KeyField].ToString(), "Desc", grdConsulta.GetDataRow(grdConsulta.FocusedRowIndex)["NOMECOMPLETO"].ToString()));
            }
            else
                Utils.Classes.Utilitarios.Alerta(txtDesc, "Selecione na lista o registro que deseja relacionar os perfis!");
        }

        protected void btnDepartamento_Click(object sender, EventArgs e)
        {
            if (grdConsulta.FocusedRowIndex != -1)
            {
                GuardaFiltros();
                Response.Redirect(Utils.Classes.Utilitarios.Redirecionar(PaginaRelacionarDepartamento, AcoesPagina.Alterar, "Id", grdConsulta.GetDataRow(grdConsulta.FocusedRowIndex)[KeyField].ToString(), "Desc", grdConsulta.GetDataRow(grdConsulta.FocusedRowIndex)["NOMECOMPLETO"].ToString()));
            }
            else
                Utils.Classes.Utilitarios.Alerta(txtDesc, "Selecione na lista o registro que deseja relacionar os departamentos!");
        }

        protected void btnAltSenha_Click(object sender, EventArgs e)
        {
            if (grdConsulta.FocusedRowIndex != -1)
            {
                // The password page receives "IdUsuario" and "NomeUsuario" rather than "Id";
                // like the other actions, the filters are saved for the return to the list.
                GuardaFiltros();
                Response.Redirect(Utils.Classes.Utilitarios.Redirecionar(PaginaAlterarSenha, AcoesPagina.Alterar, "IdUsuario", grdConsulta.GetDataRow(grdConsulta.FocusedRowIndex)[KeyField].ToString(), "NomeUsuario", grdConsulta.GetDataRow(grdConsulta.FocusedRowIndex)["NOMECOMPLETO"].ToString()));
            }
            else
                Utils.Classes.Utilitarios.Alerta(txtDesc, "Selecione na lista o Usuário ao qual deseja alterar a senha!");
        }


        #endregion Eventos

        #region Métodos Auxiliares


        private void PreencheCombos()
        {
            try
            {
                EMPRESA emp = new EMPRESA();
                ddlEmpresa.Items.Clear();
                // The company list is rebuilt, then the logged company is selected. The list can
                // be changed only by users granted the multi-company operation.
                ddlEmpresa.Items.AddRange(emp.GetListaEmpresaTodas(null,null,1,null));
                DataTable dt = (DataTable)SessionsRep.GetSession(this.Page, Sessoes.Menu);
                MulTiplasEmpresa = Seguranca.ControlaOperacaoRestrita(this.Page, "ADM_MULT_EMP", null, dt);
                ddlEmpresa.SelectedValue = IdEmpresaLogada.ToString();
                ddlEmpresa.Enabled = MulTiplasEmpresa;
            }
            catch (Exception ex)
            {
                // Failures are shown as an alert on the combo, not thrown.
                Utils.Classes.Utilitarios.Alerta(ddlEmpresa, Utils.Classes.Utilitarios.MensagemErro(ex));
            }
        }

        private void Consultar()
        {
            try
            {
                USUARIO usu = new USUARIO();
                
                // The third radio option of access type ("3") and the second of situation ("2")
                // mean no filter and are sent as null. For example, rbSit "2" lists users in every
                // situation.
                DadosPesquisa = usu.GetUsuario(txtDesc.Text, txtLogin.Text, null, null, ddlEmpresa.SelectedValue, rbTipoAcesso.SelectedValue == "3" ? null : rbTipoAcesso.SelectedValue , rbSit.SelectedValue == "2" ? null : rbSit.SelectedValue);
                Bind();                
            }
            catch (Exception ex)
            {
                Utils.Classes.Utilitarios.Alerta(txtDesc, Utils.Classes.Utilitarios.MensagemErro(ex));
            }
        }

        private void Bind()
        {
            // The key field is set before DataBind so focus and row positioning resolve by
            // IDUSUARIO.
            grdConsulta.KeyFieldName = KeyField;
            grdConsulta.DataSource = DadosPesquisa;
            grdConsulta.DataBind();

            // Edit, delete and view need both permission and at least one row, so an empty result
            // disables them. Include is left as Page_Load set it.
            btnAlterar.Enabled = PermiteAlterar && DadosPesquisa != null && DadosPesquisa.Rows.Count > 0;
            btnExcluir.Enabled = PermiteExcluir && DadosPesquisa != null && DadosPesquisa.Rows.Count > 0;
            btnVisualizar.Enabled = PermiteVisualizar && DadosPesquisa != null && DadosPesquisa.Rows.Count > 0;

            // These three buttons are enabled through the specific-action list, matched by the
            // control's ID.
            btnAltSenha.Enabled = Seguranca.HabilitaBotaoAcaoEspecifica(BotoesAcaoEspecifica, "btnAltSenha") && DadosPesquisa != null && DadosPesquisa.Rows.Count > 0;
            btnDepartamento.Enabled = Seguranca.HabilitaBotaoAcaoEspecifica(BotoesAcaoEspecifica, "btnDepartamento") && DadosPesquisa != null && DadosPesquisa.Rows.Count > 0;
            btnPerfil.Enabled = Seguranca.HabilitaBotaoAcaoEspecifica(BotoesAcaoEspecifica, "btnPerfil") && DadosPesquisa != null && DadosPesquisa.Rows.Count > 0;
        }

        private void Excluir()
        {
            try
            {
                DsUSUARIO.USUARIODataTable dtExcl = new DsUSUARIO.USUARIODataTable();
                USUARIO usu = new USUARIO();
               
                // The user is reloaded by key (the third argument), and the first returned row is
                // the one deleted.
                dtExcl = usu.GetUsuario(null, null, grdConsulta.GetDataRow(grdConsulta.FocusedRowIndex)[KeyField].ToString(), null, null, null, null);
                
                using (OleDbConnection conn = new OleDbConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
                {
                    OleDbTransaction trans = null;
                    try{
                        conn.Open();
                        int acao = 6;
                        ControleAcesso.Classes.Auditoria.AUDITORIA aud = new ControleAcesso.Classes.Auditoria.AUDITORIA();
                        // The audit parameters are set on the connection before the transaction
                        // starts; acao is passed as given.
                        aud.SetarParametrosAuditoria(IdEmpresaLogada.ToString(), IdUsuarioLogado.ToString(), SiglaModulo, Page.Request.UserHostName, Page.Request.Url.ToString(), "s", conn, acao);

                        // Commit happens only when Gravar completes; any exception rolls back a
                        // started transaction and is shown as an alert.
                        trans = conn.BeginTransaction();               
                        Utilitarios.Gravar(null, dtExcl.Rows[0], AcoesPagina.Excluir, conn, trans);
                        trans.Commit();
                    }
                    catch (Exception ex)
                    {
                        if (trans != null)
                            trans.Rollback();
                        Utils.Classes.Utilitarios.Alerta(txtDesc, Utils.Classes.Utilitarios.MensagemErro(ex));
                    }
                }
                // The search reruns with the current filters whether or not the delete succeeded,
                // so the grid reflects the database.
                Consultar();
            }
            catch (Exception ex)
            {
                Utils.Classes.Utilitarios.Alerta(txtDesc, Utils.Classes.Utilitarios.MensagemErro(ex));
            }
	        
            
        }
        /// <summary>
        /// Guarda os valores dos filtros utilizados na pesquisa na pagina
        /// </summary>
        private void GuardaFiltros()
        {
            // The order is description, login, company; RecuperaFiltros reads the same indexes.
            // The radio buttons are not saved, so a restored search uses their current values.
            FiltrosPesquisa = new string[] { txtDesc.Text,txtLogin.Text,ddlEmpresa.SelectedValue };
        }
        /// <summary>
        /// Recupera os valores dos filtros guardados na pesquisa da pagina
        /// </summary>
        private void RecuperaFiltros()
        {
            txtDesc.Text = FiltrosPesquisa[0];
            txtLogin.Text = FiltrosPesquisa[1];
            ddlEmpresa.SelectedValue = FiltrosPesquisa[2];
        }
        #endregion Métodos Auxiliares

    }
}
