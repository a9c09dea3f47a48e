/*
 * Search page for access items. On the first request it checks access against the session menu,
 * fills the module and object-type lists, and then either starts an empty result table or restores
 * saved filters and reruns the search. Results are held in DadosPesquisa and bound to the grid
 * again on every postback. Before redirecting to the registration page, the filters are stored in
 * FiltrosPesquisa in a fixed six-slot order that RecuperaFiltros reads back by index. Alter, view
 * and delete act on the grid's focused row, identified by its IDITEMACESSO value.
 */
using System.Web.UI;
using ControleAcesso.Classes;
using ControleAcesso.Classes.ItemAcesso;
using ControleAcesso.Classes.Modulo;
using Utils.Classes;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView;
using Lib;

namespace ControleAcesso.WebForms.ItemAcesso
{
    public class ConsItemAcesso : ConsultaBase
    {
        /// <summary>
        /// Target of the include, alter and view redirects.
        /// </summary>
        public const string PaginaCadastro = "/WebForms/ItemAcesso/CadItemAcesso.aspx";
        /// <summary>
        /// Used both as the grid's key field and to read the id from the focused row, so it must
        /// name a column of DadosPesquisa.
        /// </summary>
        public const string KeyField = "IDITEMACESSO";

        protected System.Web.UI.WebControls.Label Label1;
        protected System.Web.UI.WebControls.TextBox txtDesc;
        protected System.Web.UI.WebControls.Label Label4;
        protected System.Web.UI.WebControls.TextBox txtUrl;
        protected System.Web.UI.WebControls.Label Label3;
        protected System.Web.UI.WebControls.DropDownList ddlTipoObj;
        protected System.Web.UI.WebControls.Label Label2;
        protected System.Web.UI.WebControls.DropDownList ddlModulo;
        protected System.Web.UI.WebControls.Label Label6;
        protected System.Web.UI.WebControls.RadioButtonList rbSituacao;
        protected System.Web.UI.WebControls.Label Label5;
        protected System.Web.UI.WebControls.RadioButtonList rbExibeMenu;
        protected ASPxButton btnPesquisar;
        protected ASPxGridView grdConsulta;
        protected ASPxButton btnIncluir;
        protected ASPxButton btnAlterar;
        protected ASPxButton btnVisualizar;
        protected ASPxButton btnExcluir;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            ((Library.MasterPages.Consulta)Master).Titulo = "Consultar Itens de Acesso";
            //Seta o botão padrão
            Utilitarios.AddEnterActionTextBox(txtDesc, btnPesquisar);

            if (this.IsPostBack)
            {
                // Page_Load runs before the button handlers, so rebinding here gives GetDataRow
                // and FocusedRowIndex rows to work with in those handlers.
                Bind();
            }
            else
            {
                // Access control, permission-driven button state and list loading run only on the
                // first request.
                Seguranca.ControlaAcesso(this.Page, (System.Data.DataTable)SessionsRep.GetSession(this.Page, Sessoes.Menu));

                btnIncluir.Enabled = PermiteIncluir;
                CarregaModulos();
                CarregaTipoObj();

                // With no stored data or a new search, an empty table is bound, so the
                // row-dependent buttons start disabled.
                if (DadosPesquisa == null || Utilitarios.GetAcao() == AcoesPagina.NovaPesquisa)
                {
                    DadosPesquisa = new DsITEMACESSO.ITEMACESSODataTable();
                }
                else if (Utilitarios.GetAcao() == AcoesPagina.AbrirPesquisaSalva)
                {
                    // Runs after both lists are filled, so the saved module and type values
                    // already exist as items when they are selected.
                    RecuperaFiltros();
                    Consultar();
                }

                ScriptManager.GetCurrent(this.Page).SetFocus(txtDesc);
            }
        }

        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            // When an Id is in the query string, the grid is positioned on that record; otherwise
            // it goes back to the first page and first row.
            string Id = Request.QueryString["Id"];
            if (string.IsNullOrEmpty(Id))
            {
                grdConsulta.PageIndex = 0;
                grdConsulta.FocusedRowIndex = 0;
            }
            else
            {
                GridViewDX.PosicionaLinha(grdConsulta, Id);
            }
        }


        #region Métodos de eventos da página

        protected void btnPesquisar_Click(object sender, System.EventArgs e)
        {
            Consultar();
        }

        protected void btnIncluir_Click(object sender, System.EventArgs e)
        {
            GuardaFiltros();
            Response.Redirect(Utilitarios.Redirecionar(PaginaCadastro, AcoesPagina.Incluir, null));
        }

        protected void btnAlterar_Click(object sender, System.EventArgs e)
        {
            // A FocusedRowIndex of -1 means no row is focused, so there is no key to send.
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

        protected void btnVisualizar_Click(object sender, System.EventArgs e)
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

        protected void btnExcluir_Click(object sender, System.EventArgs e)
        {
            if (grdConsulta.FocusedRowIndex != -1)
                Excluir();
            else
                Utilitarios.Alerta(txtDesc, "Selecione na lista o registro que deseja excluir!");
        }
        #endregion


        #region Métodos da página

        private void Consultar()
        {
            try
            {
                ITEMACESSO itemAcesso = new ITEMACESSO();
                // The value "2" means no filter on this field and becomes an empty string; for
                // example "2" gives "" and "1" stays "1". The same rule applies to rbExibeMenu.
                string inSituacao = rbSituacao.SelectedValue == "2" ? string.Empty : rbSituacao.SelectedValue;
                string inExibeMenu = rbExibeMenu.SelectedValue == "2" ? string.Empty : rbExibeMenu.SelectedValue;
                // The nulls are parameters this page never filters on; the result replaces
                // DadosPesquisa and is bound at once.
                DadosPesquisa = itemAcesso.GetItemAcesso(null, txtDesc.Text, inSituacao, null, txtUrl.Text, ddlModulo.SelectedValue, ddlTipoObj.SelectedValue, null, inExibeMenu);
                Bind();
            }
            catch (System.Exception ex)
            {
                Utilitarios.Alerta(txtDesc, Utilitarios.MensagemErro(ex));
            }
        }

        private void Excluir()
        {
            ITEMACESSO Obj = new ITEMACESSO();
            // The focused row's key is sent together with the logged-in company and user, the
            // module acronym, the client host and the request URL.
            Obj.Excluir(grdConsulta.GetDataRow(grdConsulta.FocusedRowIndex)[KeyField].ToString(), IdEmpresaLogada.ToString(), IdUsuarioLogado.ToString(), txtDesc, SiglaModulo, Page.Request.UserHostName, Page.Request.Url.ToString());
            // Reloading with the current filters refreshes the grid after the deletion.
            Consultar();
        }

        private void Bind()
        {
            try
            {
                grdConsulta.KeyFieldName = KeyField;
                grdConsulta.DataSource = this.DadosPesquisa;
                grdConsulta.DataBind();

                // Each action button needs both its permission and at least one row in the
                // results; a null or empty result disables all three.
                btnAlterar.Enabled = PermiteAlterar && DadosPesquisa != null && DadosPesquisa.Rows.Count > 0;
                btnExcluir.Enabled = PermiteExcluir && DadosPesquisa != null && DadosPesquisa.Rows.Count > 0;
                btnVisualizar.Enabled = PermiteVisualizar && DadosPesquisa != null && DadosPesquisa.Rows.Count > 0;
            }
            catch (System.Exception ex)
            {
                Utilitarios.Alerta(txtDesc, Utilitarios.MensagemErro(ex));
            }
        }

        private void CarregaModulos()
        {
            MODULO mod = new MODULO();
            ddlModulo.Items.Clear();
            ddlModulo.Items.AddRange(mod.GetListaModulo(null, null, null, null));
        }

        private void CarregaTipoObj()
        {
            ddlTipoObj.Items.Clear();
            // The blank first entry is the default selection, so the type filter starts empty.
            ddlTipoObj.Items.Add("");
            ddlTipoObj.Items.AddRange(DominioCA.GetDominio(DominioCA.Dominios.DomTipoObjItemAcesso));
        }

        private void GuardaFiltros()
        {
            // Slot order is description, URL, object type, module, status, show-in-menu;
            // RecuperaFiltros depends on the same order.
            FiltrosPesquisa = new string[] { txtDesc.Text, txtUrl.Text, ddlTipoObj.SelectedValue, ddlModulo.SelectedValue, rbSituacao.SelectedValue, rbExibeMenu.SelectedValue };
        }

        private void RecuperaFiltros()
        {
            // Assumes FiltrosPesquisa holds the six values written by GuardaFiltros.
            txtDesc.Text = FiltrosPesquisa[0];
            txtUrl.Text = FiltrosPesquisa[1];
            ddlTipoObj.SelectedValue = FiltrosPesquisa[2];
            ddlModulo.SelectedValue = FiltrosPesquisa[3];
            rbSituacao.SelectedValue = FiltrosPesquisa[4];
            rbExibeMenu.SelectedValue = FiltrosPesquisa[5];
        }
        #endregion
    }
}
