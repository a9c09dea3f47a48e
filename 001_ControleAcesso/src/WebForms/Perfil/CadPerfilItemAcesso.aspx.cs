/*
 * Edits which access items are linked to one profile inside one module. The query parameters Id
 * (profile) and IdModulo (module) drive every lookup. Id is also appended to the session keys, so
 * different profiles get separate cached tables. On first load the page loads the module's menu
 * tree, the restricted operation and button lists, and the profile's current links into a session
 * table. Add, remove and permission edits change only that table, and postbacks rebind the grid
 * and tree from session. Salvar writes the pending row changes in a transaction with audit data,
 * then returns to the profile search.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Configuration;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DevExpress.Web;
using DevExpress.Web.ASPxTreeList;
using System.Text;
using Lib;
using Utils.Classes;
using DevExpress.Web.ASPxClasses;
using ControleAcesso.Classes;
using ControleAcesso.Library;

namespace ControleAcesso.WebForms.Perfil
{
    public partial class CadPerfilItemAcesso : Utils.Classes.CadastroBase
    {

        #region "Atributos e Propriedades"

        /// <summary>
        /// Page reached after saving or closing.
        /// </summary>
        public const string PaginaConsulta = "/WebForms/Perfil/ConsPerfil.aspx";

        private ControleAcesso.Classes.Perfil.DsPERFIL.PERFILITEMACESSODataTable perfilItemAcesso
        {

            get
            {
                // Working copy of the profile's links, kept in session under "perfilItemAcesso"
                // plus the profile Id (Id=7 gives "perfilItemAcesso7"). Every add, delete and edit
                // changes this table, and Salvar sends its changes.
                return Utilitarios.GetSession<ControleAcesso.Classes.Perfil.DsPERFIL.PERFILITEMACESSODataTable>(this.Page, "perfilItemAcesso" + Request.QueryString["Id"]);
            }
            set
            {
                Utilitarios.AddSession<ControleAcesso.Classes.Perfil.DsPERFIL.PERFILITEMACESSODataTable>(this.Page, "perfilItemAcesso" + Request.QueryString["Id"], value);
            }
        }

        /// <summary>
        /// Armazena a tabela com os itens do Módulo, para carregamento da treeview
        /// </summary>
        private ControleAcesso.Classes.Menu.DsMENU.CarregaMenuDataTable ItensAcessoModulo
        {
            get
            {
                // Cached tree source, keyed per profile the same way, e.g. "ItensAcessoModulo7".
                return Utilitarios.GetSession<ControleAcesso.Classes.Menu.DsMENU.CarregaMenuDataTable>(this.Page, "ItensAcessoModulo" + Request.QueryString["Id"]);
            }
            set
            {
                Utilitarios.AddSession<ControleAcesso.Classes.Menu.DsMENU.CarregaMenuDataTable>(this.Page, "ItensAcessoModulo" + Request.QueryString["Id"], value);
            }
        }

        private decimal idModulo
        {
            get
            {
                // Set once on first load from IdModulo. The cast to decimal needs it to be set
                // before any read.
                return (decimal)Utilitarios.GetViewState(this.ViewState, "idModulo", false, null);
            }
            set
            {
                Utilitarios.AddViewState(this.ViewState, "idModulo", value);
            }
        }

        #endregion

        #region "Métodos"

        private void LimpaVariaveisSessao()
        {
            // Clears only the tree cache, so PreencheTreeView queries again on each fresh load.
            // The link table is replaced by AtualizaItens instead.
            this.ItensAcessoModulo = null;
        }

        private void AtualizaItens()
        {
            try
            {
                decimal idPerfil = Convert.ToDecimal(Request.QueryString["Id"]);
                ControleAcesso.Classes.Perfil.DsPERFIL.PERFILITEMACESSODataTable tabela = new ControleAcesso.Classes.Perfil.DsPERFIL.PERFILITEMACESSODataTable();
                ControleAcesso.Classes.Perfil.PERFIL objAcesso = new ControleAcesso.Classes.Perfil.PERFIL();
                // Loads the profile's current links for this module and replaces the session
                // table, dropping any unsaved edits.
                tabela = objAcesso.GetItemAcessoByPerfilModulo(idPerfil, this.idModulo);
                this.perfilItemAcesso = tabela;
                BindItens();
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(this.ddlItemAcesso, Utilitarios.MensagemErro(ex));
            }
        }

        /// <summary>
        /// Método que insere objetos na lista temporária de permissão. Retorna true caso o objeto seja inserido
        /// ou false caso ele já exista na lista.
        /// </summary>
        /// <returns>Boolean</returns>
        private bool InserirItemAcesso(decimal idItemAcesso, string Descricao, string TipoObjDesc, decimal? idItemPai)
        {
            decimal idPerfil = decimal.Parse(Request.QueryString["Id"]);

            // The duplicate check joins the profile id text with the item id text, e.g. profile 7
            // and item 15 give "715". A match returns false and leaves the table untouched.
            if (this.perfilItemAcesso.FindByCompositeKey(Convert.ToString(idPerfil) + (Convert.ToString(idItemAcesso))) != null)
                return false;

            ControleAcesso.Classes.Perfil.DsPERFIL.PERFILITEMACESSORow row = this.perfilItemAcesso.NewPERFILITEMACESSORow();

            row.IDPERFIL = idPerfil;
            row.IDITEMACESSO = idItemAcesso;
            row.DESCRICAOITEMACESSO = Descricao;
            row.TIPOOBJDESC = TipoObjDesc;
            // Only tree nodes pass a parent. Restricted operations and buttons pass null and leave
            // IDPERMISSAOPAI unset.
            if (idItemPai != null)
                row.IDPERMISSAOPAI = idItemPai.Value;

            // A new link starts with all four permissions at 1. They are changed later through the
            // grid's edit form.
            row.PERMITEVIS = 1;
            row.PERMITEINC = 1;
            row.PERMITEALT = 1;
            row.PERMITEEXC = 1;
            // Built the same way as the lookup key, so FindByCompositeKey and the grid key both
            // find this row.
            row.CompositeKey = idPerfil.ToString() + idItemAcesso.ToString();

            // The row is added in the Added state, so Salvar picks it up through GetChanges.
            this.perfilItemAcesso.AddPERFILITEMACESSORow(row);

            // Limpa ddl
            ddlItemAcesso.SelectedIndex = -1;
            BindItens();
            return true;
        }

        private void AdicionaItemListagem()
        {
            if (this.tvItensMenu.SelectionCount == 0)
            {
                Utilitarios.Alerta(this.ddlItemAcesso, "Selecione o Item de Acesso!");
                return;
            }

            try
            {
                // Numbers the duplicates in the message: the first is "1-", the second "2-", and
                // so on.
                int codigoAtividade = 1;
                StringBuilder mensagens = new StringBuilder();

                foreach (TreeListNode tlNode in this.tvItensMenu.GetSelectedNodes())
                {
                    // TIPOOBJ "0" maps to "ITEM DE MENU"; any other value maps to "PÁGINA".
                    string TipoObjDesc = tlNode["TIPOOBJ"].ToString() == "0" ? "ITEM DE MENU" : "PÁGINA";
                    decimal? idPai = null;
                    // Root nodes carry DBNull as parent and keep idPai null.
                    if (tlNode["IDPERMISSAOPAI"] != DBNull.Value)
                        idPai = (decimal)(tlNode["IDPERMISSAOPAI"]);

                    if (!InserirItemAcesso(decimal.Parse(tlNode["IDITEMACESSO"].ToString()), tlNode["DESCRICAO"].ToString(), TipoObjDesc, idPai))
                    {
                        mensagens.Append(" " + codigoAtividade + "-" + tlNode["DESCRICAO"] + " já esta vinculada ao perfil atual.");
                        codigoAtividade++;
                    }

                }
                // Nodes that are not duplicates are still inserted. Only when none were duplicates
                // is the tree selection cleared and a success message shown.
                if (mensagens.Length > 0)
                {
                    mensagens.Insert(0, "Itens de Menu que já estão vinculados ao Perfil: ");
                    Utilitarios.Alerta(this.tvItensMenu, mensagens.ToString());
                }
                else
                {

                    tvItensMenu.UnselectAll();
                    Utilitarios.Alerta(this.tvItensMenu, "Todos os Itens de Menu foram inseridos com sucesso.");

                }
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(this.ddlItemAcesso, Utilitarios.MensagemErro(ex));
            }
        }

        private void AdicionaItemOperacaoRestritaListagem()
        {

            if (this.ddlItemAcesso.SelectedValue == "")
            {
                Utilitarios.Alerta(this.ddlItemAcesso, "Selecione uma Operação Restrita antes de continuar!");
                return;
            }

            try
            {
                if (this.ddlItemAcesso.SelectedValue != string.Empty)
                {
                    // Restricted operations have no parent and a fixed type text.
                    if (!InserirItemAcesso(decimal.Parse(this.ddlItemAcesso.SelectedValue), this.ddlItemAcesso.SelectedItem.Text, "OPERAÇÃO RESTRITA", null))
                    {
                        Utilitarios.Alerta(this.ddlItemAcesso, "A Operação Restrita: " + this.ddlItemAcesso.SelectedItem.Text + " já esta vinculada ao perfil atual.");
                    }
                    else
                    {
                        Utilitarios.Alerta(this.ddlItemAcesso, "A Operação Restrita: " + this.ddlItemAcesso.SelectedItem.Text + " foi vinculada com sucesso.");
                    }
                }
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(this.ddlItemAcesso, Utilitarios.MensagemErro(ex));
            }
        }

        private void AdicionaItemBotoesListagem()
        {

            if (this.ddlBotoes.SelectedValue == "")
            {
                Utilitarios.Alerta(this.ddlBotoes, "Selecione um Item de Acesso Botão antes de continuar!");
                return;
            }

            try
            {
                if (this.ddlBotoes.SelectedValue != string.Empty)
                {
                    // Buttons follow the same path as restricted operations, with the type text
                    // "BOTÃO".
                    if (!InserirItemAcesso(decimal.Parse(this.ddlBotoes.SelectedValue), this.ddlBotoes.SelectedItem.Text, "BOTÃO", null))
                    {
                        Utilitarios.Alerta(this.ddlBotoes, "O Item de Acesso Botão: " + this.ddlBotoes.SelectedItem.Text + " já esta vinculado ao perfil atual.");
                    }
                    else
                    {
                        Utilitarios.Alerta(this.ddlBotoes, "O Item de Acesso Botão: " + this.ddlBotoes.SelectedItem.Text + " foi vinculado com sucesso.");
                    }
                }
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(this.ddlItemAcesso, Utilitarios.MensagemErro(ex));
            }
        }


        private void BindTreeViewItens()
        {
            // The tree is built from a flat table, where IDPERMISSAOPAI of a row points to the
            // IDITEMACESSO of its parent row.
            tvItensMenu.DataSource = ItensAcessoModulo;
            tvItensMenu.KeyFieldName = "IDITEMACESSO";
            tvItensMenu.ParentFieldName = "IDPERMISSAOPAI";
            tvItensMenu.DataBind();
        }

        private void BindItens()
        {
            try
            {
                // CompositeKey is the key that grdItem_RowUpdating passes on to EditarLinha.
                this.grdItem.KeyFieldName = "CompositeKey";
                grdItem.DataSource = this.perfilItemAcesso;
                grdItem.DataBind();
                // Delete is enabled only while the table has rows.
                this.btnExcluir.Enabled = (this.perfilItemAcesso != null && this.perfilItemAcesso.Rows.Count > 0);
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(this.ddlItemAcesso, Utilitarios.MensagemErro(ex));
            }
        }

        private void PreencheTreeView()
        {
            // Queries only when nothing is cached, and binds only while the tree has no nodes.
            if (this.ItensAcessoModulo == null)
            {
                ControleAcesso.Classes.ItemAcesso.ITEMACESSO itemAcesso = new ControleAcesso.Classes.ItemAcesso.ITEMACESSO();
                this.ItensAcessoModulo = itemAcesso.GetItemMenuByModulo(this.idModulo.ToString());
            }
            if (tvItensMenu.Nodes.Count == 0)
            {
                BindTreeViewItens();
            }
        }

        private void PreencheCombos()
        {
            try
            {
                ControleAcesso.Classes.ItemAcesso.ITEMACESSO itemAcesso = new ControleAcesso.Classes.ItemAcesso.ITEMACESSO();
                this.ddlItemAcesso.Items.Clear();
                // Both lists are cleared and refilled for the current module, so items are not
                // duplicated.
                this.ddlItemAcesso.Items.AddRange(itemAcesso.GetListaOperacaoRestritaByModulo(this.idModulo));

                this.ddlBotoes.Items.Clear();
                this.ddlBotoes.Items.AddRange(itemAcesso.GetListaBotoesByModulo(this.idModulo));
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(this.ddlItemAcesso, Utilitarios.MensagemErro(ex));
            }
        }

        private void Salvar()
        {
            // Copies only the rows changed since the table was loaded. Merge keeps each row's
            // state, so Gravar gets inserts, updates and deletes apart. When nothing changed,
            // GetChanges is null and an empty table is sent.
            ControleAcesso.Classes.Perfil.DsPERFIL.PERFILITEMACESSODataTable linhasInseridas = new ControleAcesso.Classes.Perfil.DsPERFIL.PERFILITEMACESSODataTable();
            if (perfilItemAcesso.GetChanges() != null)
                linhasInseridas.Merge(perfilItemAcesso.GetChanges(), true, MissingSchemaAction.Ignore);

            using (OleDbConnection conn = new OleDbConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
            {
                OleDbTransaction tran = null;
                try
                {
                    conn.Open();

                    // funcionalidade da auditoria: a mesma que o botão Histórico desta tela consulta
                    int idEvento = (int)ControleAcesso.Classes.DominioCA.DomFuncionalidadeModuloCA.Cadastrar_Permissao_Acesso;

                    ControleAcesso.Classes.Auditoria.AUDITORIA auditoria = new ControleAcesso.Classes.Auditoria.AUDITORIA();
                    // Audit data is set on the open connection before the transaction starts, as
                    // in the module deletion.
                    auditoria.SetarParametrosAuditoria(IdEmpresaLogada.ToString(), IdUsuarioLogado.ToString(), SiglaModulo, this.Page.Request.UserHostName, this.Page.Request.Url.ToString(), "s", conn, idEvento);

                    tran = conn.BeginTransaction();


                    Utilitarios.Gravar(linhasInseridas, conn, tran);

                    tran.Commit();
                    // Leaves the page only after the commit.
                    Response.Redirect(Utilitarios.Redirecionar(CadPerfilItemAcesso.PaginaConsulta, AcoesPagina.Pesquisa, null));

                }
                catch (Exception ex)
                {
                    try
                    {
                        // The inner try keeps a failing rollback from hiding the original error.
                        // The page stays open with its session table unchanged.
                        tran.Rollback();
                    }
                    catch { }
                    Utilitarios.Alerta(this.ddlItemAcesso, Utilitarios.MensagemErro(ex));
                }
            }
        }

        private void ExcluiItemListagem()
        {
            try
            {
                string keys = null;

                // Gathers the IDITEMACESSO of the selected visible rows into a ";"-joined string,
                // e.g. ";15;22". The empty leading piece is skipped by the check below.
                for (int i = 0; i < grdItem.VisibleRowCount; i++)
                {
                    if (grdItem.Selection.IsRowSelected(i))
                        keys = keys + ";" + grdItem.GetRowValues(i, new string[] { "IDITEMACESSO" }).ToString();
                }

                if (keys != null)
                {
                    string[] chaves = keys.Split(';');
                    foreach (string chave in chaves)
                    {
                        if (chave.Trim() != "")
                            this.perfilItemAcesso.FindByCompositeKey(Request.QueryString["Id"] + chave).Delete();
                    }
                }

                BindItens();
            }
            catch (Exception ex)
            {

                Utilitarios.Alerta(this.ddlItemAcesso, Utilitarios.MensagemErro(ex));
            }
        }

        private void EditarLinha(string compositeKey, decimal permiteVis, decimal permiteInc, decimal permiteAlt, decimal permiteExc)
        {
            try
            {
                // All four writes target the same row found by the grid's key.
                this.perfilItemAcesso.FindByCompositeKey(compositeKey).PERMITEVIS = permiteVis;
                this.perfilItemAcesso.FindByCompositeKey(compositeKey).PERMITEINC = permiteInc;
                this.perfilItemAcesso.FindByCompositeKey(compositeKey).PERMITEALT = permiteAlt;
                this.perfilItemAcesso.FindByCompositeKey(compositeKey).PERMITEEXC = permiteExc;

                // The table is already updated, so the edit form is closed and the grid rebound.
                this.grdItem.CancelEdit();
                this.BindItens();
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(this.ddlItemAcesso, Utilitarios.MensagemErro(ex));
            }
        }

        private void ChamaPopupHistorico(ControleAcesso.Classes.DominioCA.DomFuncionalidadeModuloCA funcionalidade, string tituloPopup)
        {
	    Hashtable parametros = new Hashtable();
            parametros.Add("Sigla", SiglaModulo);
            // An int's hash code equals its value, so "Func" carries the enum's numeric code as
            // text.
            parametros.Add("Func", ((int)funcionalidade).GetHashCode().ToString());
            parametros.Add("Id1", Request.QueryString["Id"]);
	    parametros.Add("Titulo", tituloPopup);
            parametros.Add("GeraPostBackVolta", "n");
            // Opens the audit search page in a modal popup, filtered by module sigla,
            // functionality and this profile's Id.
            Lib.PopUpModalDX.CriarPopupModal(this.popUp, 470, 770, true, true, DevExpress.Web.ASPxClasses.PopupVerticalAlign.WindowCenter, tituloPopup, Utilitarios.Redirecionar("/ControleAcesso/WebForms/Auditoria/ConsAuditoria.aspx", AcoesPagina.ConsultarIntensivo, parametros));
        }

        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            (this.Master as ControleAcesso.Library.MasterPages.Cadastro).Titulo = "Relacionar Itens de Acesso [" + Convert.ToString(Request.QueryString["Desc"]) + "]";

            // Order matters: idModulo must be set before the tree, the lists and the links are
            // loaded, because each of them reads it.
            if (!Page.IsPostBack)
            {
                LimpaVariaveisSessao();
                this.idModulo = decimal.Parse(Request.QueryString["IdModulo"]);
                PreencheTreeView();
                PreencheCombos();
                AtualizaItens();
            }
            else
            {
                // The grid and the tree are rebound from session on every postback so their events
                // find their data.
                BindItens();
                BindTreeViewItens();
            }
        }

        protected void btnSalvarFechar_Click(object sender, EventArgs e)
        {
            Salvar();
        }

        protected void btnFechar_Click(object sender, EventArgs e)
        {
            Response.Redirect(Utilitarios.Redirecionar(CadPerfilItemAcesso.PaginaConsulta, AcoesPagina.Pesquisa, null));
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            this.grdItem.Selection.UnselectAll();

            // Tab 0 adds from the menu tree, tab 1 from restricted operations, tab 2 from buttons.
            if (this.Paginas.ActiveTabIndex == 0)
                AdicionaItemListagem();
            else if (this.Paginas.ActiveTabIndex == 1)
                AdicionaItemOperacaoRestritaListagem();
            else if (this.Paginas.ActiveTabIndex == 2)
                AdicionaItemBotoesListagem();
        }

        protected void btnExcluir_Click(object sender, EventArgs e)
        {
            ExcluiItemListagem();
        }

        protected void grdItem_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
        {
            EditarLinha(e.Keys["CompositeKey"].ToString(), Convert.ToDecimal(e.NewValues["PERMITEVIS"]), Convert.ToDecimal(e.NewValues["PERMITEINC"]),
                Convert.ToDecimal(e.NewValues["PERMITEALT"]), Convert.ToDecimal(e.NewValues["PERMITEEXC"]));
            // The change is already applied to the session table, so the grid's own update is
            // cancelled.
            e.Cancel = true;
        }

        protected void btnHistorico_Click(object sender, EventArgs e)
        {

            // Opens the history of permission changes for this profile.
            ChamaPopupHistorico(ControleAcesso.Classes.DominioCA.DomFuncionalidadeModuloCA.Cadastrar_Permissao_Acesso, "Histórico de Ocorrências - Permissão de Acesso");
        }
    }
}
