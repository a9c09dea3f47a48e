/*
 * Lets the user whose Id arrives in the query string be linked to access profiles: a tree of
 * profiles grouped under modules is the source, and a grid lists the user's current links. Both
 * data tables are kept in session between requests. The first request loads them from the data
 * layer, and each postback rebinds the controls from session. Add and Delete only change the
 * session table in memory, by adding rows or marking them deleted. Nothing reaches the database
 * until Save, which writes the changed rows in one transaction and redirects to the query page.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Utils.Classes;
using ControleAcesso.Library;
using ControleAcesso.Library.MasterPages;
using static ControleAcesso.Classes.Usuario.DsUSUARIO;
using ControleAcesso.Classes.Usuario;
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.ASPxTreeList;
using DevExpress.Web.ASPxGridView;
using System.Data.OleDb;
using static ControleAcesso.Classes.Perfil.DsPERFIL;
using ControleAcesso.Classes.Perfil;
using ControleAcesso.Classes.Auditoria;
using static ControleAcesso.Classes.DominioCA;

namespace ControleAcesso.WebForms.Usuario
{
    public partial class CadUsuarioPerfil : CadastroBase
    {
        /// <summary>
        /// Both Close and a successful Save redirect here, passing the same Id back.
        /// </summary>
        public const string PaginaConsulta = "/WebForms/Usuario/ConsUsuario.aspx";
        /// <summary>
        /// The session key includes the query-string Id, so each user gets its own entry, e.g.
        /// Id=15 is stored as "usuarioPerfil15".
        /// </summary>
        private USUARIOPERFILDataTable usuarioPerfil
        {
            get { return Utils.Classes.Utilitarios.GetSession<USUARIOPERFILDataTable>(this.Page, "usuarioPerfil" + Request.QueryString["Id"], false); }
            set { Utils.Classes.Utilitarios.AddSession<USUARIOPERFILDataTable>(this.Page, "usuarioPerfil" + Request.QueryString["Id"], value); }
        }
        /// <summary>
        /// Unlike the user links, this table is stored under a fixed key that does not depend on
        /// the Id, and it is reloaded on each first request.
        /// </summary>
        private PERFILACESSODataTable perfilAcessoModulo
        {
            get { return Utils.Classes.Utilitarios.GetSession<PERFILACESSODataTable>(this.Page, "perfilAcessoModulo", false); }
            set { Utils.Classes.Utilitarios.AddSession<PERFILACESSODataTable>(this.Page, "perfilAcessoModulo", value); }
        }

        /// <summary>
        /// Desc comes from the query string and is HTML-encoded before it goes into the title.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            ((Cadastro)Master).Titulo = "Relacionar Perfis [" + HttpUtility.HtmlEncode(Convert.ToString(Request.QueryString["Desc"])) + "]";

            // On the first request both tables are loaded from the data layer and replace whatever
            // was in session. On postback they are rebound from session, so the tree and grid have
            // data to resolve selected nodes and row values during the button events.
            if (!IsPostBack)
            {
                AtualizaTreeView();
                AtualizaItens();
                ScriptManager.GetCurrent(this.Page).SetFocus(tvPerfilAcesso);
            }
            else
            {
                BindTreeViewItens();
                BindItens();
            }
        }

        #region Eventos

        protected void btnSalvarFechar_Click(object sender, EventArgs e)
        {
            Salvar();
        }

        protected void btnFechar_Click(object sender, EventArgs e)
        {
            Response.Redirect(Utilitarios.Redirecionar(PaginaConsulta, AcoesPagina.Nova, "Id", Request.QueryString["Id"]));
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            // The grid selection is cleared first, so a later Delete does not act on rows that
            // were selected before this add.
            grdItem.Selection.UnselectAll();
            AdicionaItemListagem();
        }

        protected void btnExcluir_Click(object sender, EventArgs e)
        {
            ExcluiItemListagem();
        }

        protected void btnHistorico_Click(object sender, EventArgs e)
        {
            // The history popup is filtered to this functionality and, through Id1, to the current
            // user.
            ChamaPopupHistorico(DomFuncionalidadeModuloCA.Cadastrar_Usuario_Perfil, "Perfil de Acesso do Usuário");
        }

        #endregion

        #region Métodos

        private void AtualizaTreeView()
        {
            PERFIL objPerfil = new PERFIL();
            // The result replaces the session table that BindTreeViewItens and every later
            // postback bind the tree to.
            this.perfilAcessoModulo = objPerfil.GetTodosPerfisAtivos(null);
            BindTreeViewItens();
        }

        private void AtualizaItens()
        {
            try
            {
                // A missing Id converts to 0. A non-numeric Id throws, and the exception is shown
                // as an alert instead of loading the grid.
                decimal IdUsuario = Convert.ToDecimal(Request.QueryString["Id"]);
                USUARIOPERFILDataTable dtUsuarioPerfil = new USUARIOPERFILDataTable();
                USUARIO objUsuario = new USUARIO();
                dtUsuarioPerfil = objUsuario.GetPerfilByUsuario(IdUsuario);
                usuarioPerfil = dtUsuarioPerfil;
                BindItens();
            }
            catch (Exception e)
            {
                Utilitarios.Alerta(tvPerfilAcesso, Utilitarios.MensagemErro(e));
            }
        }

        private void AdicionaItemListagem()
        {
            // With no node selected, the user is warned and nothing changes.
            if (tvPerfilAcesso.SelectionCount == 0)
            {
                Utilitarios.Alerta(tvPerfilAcesso, "Selecione o Perfil de Acesso desejado antes de continuar!");
                return;
            }
            try
            {
                // conta numbers only the duplicates it reports, starting at 1.
                int conta = 1;
                StringBuilder sbMsg = new StringBuilder();
                foreach (TreeListNode i in tvPerfilAcesso.GetSelectedNodes())
                {
                    // Nodes whose IDPERFIL is negative are skipped. For the other nodes, the
                    // parent node's DESCRICAO is stored as the module name.
                    if (decimal.Parse((i["IDPERFIL"]).ToString()) >= 0)
                    {
                        string strModulo = ( i.ParentNode["DESCRICAO"]).ToString();
                        if (!InserirPerfilAcesso(decimal.Parse((i["IDPERFIL"]).ToString()), (i["DESCRICAO"]).ToString(), strModulo))
                        {
                            // If profiles A and B are already linked, the final text is "Perfis de
                            // Acesso que já estão vinculados ao Usuário:  1-A já esta vinculado ao
                            // Usuário. 2-B já esta vinculado ao Usuário.".
                            sbMsg.Append(" " + conta + "-" + i["DESCRICAO"] + " já esta vinculado ao Usuário.");
                            conta++;
                        }
                    }
                }                                
                // Clearing the tree selection means the next Add starts from nothing selected.
                tvPerfilAcesso.UnselectAll();
                if (sbMsg.Length > 0)
                {
                    sbMsg.Insert(0, "Perfis de Acesso que já estão vinculados ao Usuário: ");
                    Utilitarios.Alerta(tvPerfilAcesso, sbMsg.ToString());
                }
                else
                {
                    Utilitarios.Alerta(tvPerfilAcesso, "Todos os Perfis de Acesso foram inseridos com sucesso.");
                }
            }
            catch (Exception e)
            {
                Utilitarios.Alerta(tvPerfilAcesso, Utilitarios.MensagemErro(e));
            }
        }

        /// <summary>
        /// Returns false instead of adding a duplicate. Lookup uses the same key string that is
        /// written into CompositeKey, e.g. user 15 and profile 3 give "153".
        /// </summary>
        private bool InserirPerfilAcesso(decimal idPerfil, string PerfilDesc, string ModuloDesc)
        {
            try
            {
                decimal IdUsuario = decimal.Parse(Request.QueryString["Id"]);

                if (usuarioPerfil.FindByCompositeKey(Convert.ToString(IdUsuario) + Convert.ToString(idPerfil)) != null)
                {
                    return false;
                }

                USUARIOPERFILRow usuarioperfilRow = usuarioPerfil.NewUSUARIOPERFILRow();
                usuarioperfilRow.IDUSUARIO = IdUsuario;
                usuarioperfilRow.IDPERFIL = idPerfil;
                usuarioperfilRow.DESCRICAOPERFIL = PerfilDesc;
                usuarioperfilRow.DESCRICAOMODULO = ModuloDesc;
                // This must be built the same way as the lookups in this method and in
                // ExcluiItemListagem, or duplicates and deletions would not be found.
                usuarioperfilRow.CompositeKey = IdUsuario.ToString() + idPerfil.ToString();
                usuarioPerfil.AddUSUARIOPERFILRow(usuarioperfilRow);
                BindItens();
                return true;
            }
            catch (Exception e)
            {
                // A parse failure or table error is rethrown with only its message, so
                // AdicionaItemListagem's handler shows it as an alert.
                throw new Exception(e.Message);
            }
        }

        private void BindTreeViewItens()
        {
            tvPerfilAcesso.DataSource = perfilAcessoModulo;
            // The tree is built from a flat table: a row's IDMODULO value names the IDPERFIL of
            // its parent row.
            tvPerfilAcesso.KeyFieldName = "IDPERFIL";
            tvPerfilAcesso.ParentFieldName = "IDMODULO";
            tvPerfilAcesso.DataBind();
        }

        private void BindItens()
        {
            try
            {
                // The grid key matches the key the session table is searched by.
                grdItem.KeyFieldName = "CompositeKey";
                grdItem.DataSource = usuarioPerfil;
                grdItem.ExpandAll();
                grdItem.DataBind();

                btnExcluir.Enabled = (usuarioPerfil != null && usuarioPerfil.Rows.Count != 0);
            }
            catch (Exception e)
            {
                Utilitarios.Alerta(tvPerfilAcesso, Utilitarios.MensagemErro(e));
            }
        }

        private void Salvar()
        {
            // If there are no changes, dtModificada stays empty and Gravar receives a table with
            // no rows.
            USUARIOPERFILDataTable dtModificada = new USUARIOPERFILDataTable();
            // Only added and deleted rows reach the database; GetChanges keeps deleted rows so
            // Gravar can remove them, and rows loaded unchanged are left out (none: nothing to merge).
            if (usuarioPerfil.GetChanges() != null)
                dtModificada.Merge(usuarioPerfil.GetChanges(), true, MissingSchemaAction.Ignore);

            // The audit parameters are set on the same open connection before the transaction
            // begins, so only Gravar runs inside it.
            using (OleDbConnection con = new OleDbConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
            {
                OleDbTransaction tran = null;
                try
                {
                    con.Open();

                    int funcionalidade = 8;
                    AUDITORIA objAuditoria = new AUDITORIA();

                    objAuditoria.SetarParametrosAuditoria(IdEmpresaLogada.ToString(), IdUsuarioLogado.ToString(),
                        SiglaModulo, this.Page.Request.UserHostName, this.Page.Request.Url.ToString(), "s", con, funcionalidade);

                    tran = con.BeginTransaction();
                    Utilitarios.Gravar(dtModificada, con, tran);
                    tran.Commit();
                }
                catch (Exception e)
                {
                    // If Open or the audit call fails, no transaction exists yet, so there is
                    // nothing to roll back. The early return keeps the user on the page with the
                    // session edits intact, so they can try again.
                    if (tran != null)
                        tran.Rollback();
                    Utilitarios.Alerta(tvPerfilAcesso, Utilitarios.MensagemErro(e));
                    return;
                }
            }
            // The redirect sits after the using block, so the connection is closed first. The
            // exception that Response.Redirect raises to end the response is therefore not caught
            // by the catch above.
            Response.Redirect(Utilitarios.Redirecionar(PaginaConsulta, AcoesPagina.Nova, "Id", Request.QueryString["Id"]));
        }

        private void ExcluiItemListagem()
        {
            try
            {
                // Selected rows with profiles 3 and 7 give ";3;7". After Split, the leading empty
                // entry is skipped by the Trim check below.
                string ids = null;
                // Only rows currently visible in the grid are checked for selection.
                for (int i = 0; i < grdItem.VisibleRowCount; i++)
                {
                    if (grdItem.Selection.IsRowSelected(i))
                        ids = ids + ";" + grdItem.GetRowValues(i, "IDPERFIL").ToString();
                }

                if (ids != null)
                {
                    string[] arrId = ids.Split(';');
                    foreach (string strId in arrId)
                    {
                        if (strId.Trim() != "")
                        {
                            // The key is rebuilt as query-string Id plus profile Id. Delete
                            // removes a row added this session outright, and marks a loaded row as
                            // deleted so Salvar sends the removal.
                            USUARIOPERFILRow row = usuarioPerfil.FindByCompositeKey(Request.QueryString["Id"] + strId);
                            row.Delete();
                        }
                    }
                }
                BindItens();
            }
            catch (Exception e)
            {
                Utilitarios.Alerta(tvPerfilAcesso, Utilitarios.MensagemErro(e));
            }
        }

        private void ChamaPopupHistorico(DomFuncionalidadeModuloCA funcionalidade, string tituloPopup)
        {
            System.Collections.Hashtable posVar = new System.Collections.Hashtable();
            posVar.Add("Sigla", SiglaModulo);
            // Int32.GetHashCode returns the value itself, so Func carries the enum's numeric value
            // as text.
            posVar.Add("Func", ((int)funcionalidade).GetHashCode().ToString());
            posVar.Add("Id1", Request.QueryString["Id"]);
            posVar.Add("Titulo", tituloPopup);
            posVar.Add("GeraPostBackVolta", "n");

            // The audit query page opens in a modal popup centred in the window, with its
            // parameters passed in the URL.
            Lib.PopUpModalDX.CriarPopupModal(popUp, 470, 770, true, true, DevExpress.Web.ASPxClasses.PopupVerticalAlign.WindowCenter,
                "Histórico", Utilitarios.Redirecionar("/ControleAcesso/WebForms/Auditoria/ConsAuditoria.aspx", AcoesPagina.Nova, posVar));
        }
        #endregion
    }
}
