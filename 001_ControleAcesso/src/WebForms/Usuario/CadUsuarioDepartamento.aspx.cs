/*
 * Manages the departments linked to the user whose Id is in the query string. On the first load it
 * fills the company combo and copies that user's links from the database into a session table.
 * Each postback rebinds the grid from that table. Adding, removing and editing a row's situation
 * change only the session copy. Salvar then sends the whole table, with the logged company, user,
 * module, host and URL, to USUARIO.SalvarUsuarioDepartamento. Picking a company refills the
 * department combo with that company's departments.
 */
using System;
using System.Collections;
using ControleAcesso.Classes.Auditoria;
using ControleAcesso.Classes.Departamento;
using static ControleAcesso.Classes.DominioCA;
using ControleAcesso.Classes.Empresa;
using ControleAcesso.Classes.Usuario;
using ControleAcesso.Library.MasterPages;
using Lib;
using Utils.Classes;
using Utils.Controls;
using DevExpress.Web.ASPxGridView;
using System.Web.UI;
using DevExpress.Web.ASPxEditors;

namespace ControleAcesso.WebForms.Usuario
{
    public partial class CadUsuarioDepartamento : CadastroBase
    {
        /// <summary>
        /// Pagina de Consulta
        /// </summary>
        public const string PaginaConsulta = "/WebForms/Usuario/ConsUsuario.aspx";

        #region "Propriedades"

        /// <summary>
        /// Departamentos do usuário guardados em sessão
        /// </summary>
        private DsUSUARIO.USUARIODEPARTAMENTODataTable usuarioDepartamento
        {
            // The table lives in session, one per user (Id), so rows added, removed or edited survive
            // postbacks until Salvar sends them all at once.
            get
            {
                // The session key ends with the raw query-string Id, so Id=12 reads
                // "usuarioDepartamento12". Each user edited in the same session keeps a separate
                // table.
                return Utilitarios.GetSession<DsUSUARIO.USUARIODEPARTAMENTODataTable>(Page, "usuarioDepartamento" + Request.QueryString["Id"], false);
            }
            set
            {
                // Writes under the same key as the getter. AtualizaItens is the only caller and
                // replaces the table with the database copy.
                Utilitarios.AddSession<DsUSUARIO.USUARIODEPARTAMENTODataTable>(Page, "usuarioDepartamento" + Request.QueryString["Id"], value);
            }
        }
        #endregion

        #region "Overrides"

        /// <summary>
        /// Page Load da página
        /// </summary>
        /// <param name="sender">Quem chama o evento</param>
        /// <param name="e">Parametros do evento</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            ((Cadastro)Master).Titulo = "Relacionar Departamentos [" + Request.QueryString["Desc"] + "]";
            
            // Only the first request reloads from the database. This overwrites any table left in
            // session by an earlier visit for the same Id. Reloading on postbacks would discard
            // unsaved grid edits.
            if (!IsPostBack)
            {
                PreencheCombos();
                AtualizaItens();

                ScriptManager.GetCurrent(Page).SetFocus(ddlEmpresa);
            }
            else
            {
                // The grid's DataSource is set in code, so each postback rebinds it from the
                // session table before the button and grid handlers run against it.
                BindItens();
            }
        }
        #endregion

        #region "Eventos"

        /// <summary>
        /// Trata o evento de Salvar e fechar da página de cadastro
        /// </summary>
        /// <param name="sender">Quem chama o evento</param>
        /// <param name="e">Parametros do evento</param>
        protected void btnSalvarFechar_Click(object sender, EventArgs e)
        {
            // Saves, and returns to the query page only if the save reports success.
            Salvar();
        }

        /// <summary>
        /// Trata o evento de Fechar da página de cadastro
        /// </summary>
        /// <param name="sender">Quem chama o evento</param>
        /// <param name="e">Parametros do evento</param>
        protected void btnFechar_Click(object sender, EventArgs e)
        {
            // Leaves without saving. The session table keeps its edits until the next first load
            // for this Id replaces it.
            Response.Redirect(Utilitarios.Redirecionar(PaginaConsulta, AcoesPagina.Consultar, "Id", Request.QueryString["Id"]));
        }

        /// <summary>
        /// Adicionar o Item a lista
        /// </summary>
        /// <param name="sender"> Object que chamou a rotina </param>
        /// <param name="e"> Evento </param>
        protected void btnAdd_Click(object sender, EventArgs e)
        {
            // Clears the selection first, so rows ticked for deletion are not still marked after
            // the grid is rebound with the new row.
            grdItem.Selection.UnselectAll();
            AdicionaItemListagem();
        }

        /// <summary>
        /// Excluir o Item da Lista
        /// </summary>
        protected void btnExcluir_Click(object sender, EventArgs e)
        {
            ExcluiItemListagem();
        }

        /// <summary>
        /// Rotina quando a Linha da Grid esta sendo Editada
        /// </summary>
        protected void grdItem_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
        {
            // The grid key is CompositeKey, set in BindItens, and only SITUACAO is taken from the
            // edited values. Setting e.Cancel stops the grid from updating its data source itself,
            // so the change reaches only the session table through EditarLinha.
            EditarLinha(e.Keys["CompositeKey"].ToString(), Convert.ToDecimal(e.NewValues["SITUACAO"]));
            e.Cancel = true;
        }

        /// <summary>
        /// Chama o Evento que Atualiza o Departamnto
        /// </summary>
        protected void ddlEmpresa_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Refills the department combo for each company chosen. Any department picked before
            // is cleared along with the old items.
            AtualizaDepartamento(decimal.Parse(ddlEmpresa.SelectedValue));
        }

        /// <summary>
        /// Trata o click do botão de histórico da página
        /// </summary>
        protected void btnHistorico_Click(object sender, EventArgs e)
        {
            // Opens the audit history for this functionality, filtered by the user Id.
            ChamaPopupHistorico(DomFuncionalidadeModuloCA.Cadastrar_Usuario_Departamento, "Departamentos do Usuário");
        }

        #endregion

        #region "Métodos"

        /// <summary>
        /// Atualiza os itens da grid de acordo com o ID
        /// </summary>
        private void AtualizaItens()
        {
            try
            {
                // Convert.ToDecimal returns 0 for a null string, so a request without Id loads the
                // links of user 0.
                decimal id = Convert.ToDecimal(Request.QueryString["Id"]);

                USUARIO usuario = new USUARIO();
                DsUSUARIO.USUARIODEPARTAMENTODataTable usuarioDepartamentoBanco = new DsUSUARIO.USUARIODEPARTAMENTODataTable();
                usuarioDepartamentoBanco = usuario.GetDepartamentoByUsuario(id);
                //cria variaveis de sessao
                usuarioDepartamento = usuarioDepartamentoBanco;
              
                BindItens();
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(ddlEmpresa, Utilitarios.MensagemErro(ex));
            }
        }

        /// <summary>
        /// Inserir o Item na Lista
        /// </summary>
        private void AdicionaItemListagem()
        {
            // An empty value means no department is chosen, including right after a previous add,
            // which resets the combo.
            if (ddlDepartamento.SelectedValue == "")
            {
                Utilitarios.Alerta(ddlDepartamento, "Selecione o Departamento!");
                return;
            }

            try
            {
                decimal idUsuarioDepartamento = decimal.Parse(Request.QueryString["Id"]);
                decimal idDepartamentoPopup = decimal.Parse(ddlDepartamento.SelectedValue);

                // Duplicates are found by the text key of user id followed by department id. For
                // example, user 12 and department 5 give "125".
                if (usuarioDepartamento.FindByCompositeKey(Convert.ToString(idUsuarioDepartamento) +
                                                                Convert.ToString(idDepartamentoPopup)) != null)
                {
                    Utilitarios.Alerta(ddlDepartamento, "Departamento já Relacionado na Listagem!");
                    return;
                }
           
                // The display columns are filled from the combos' texts, so the grid shows the
                // names without another database query.
                DsUSUARIO.USUARIODEPARTAMENTORow linha = usuarioDepartamento.NewUSUARIODEPARTAMENTORow();
                      
                linha.IDUSUARIO = idUsuarioDepartamento;
                linha.IDDEPARTAMENTO = idDepartamentoPopup;

                linha.DESCDEPARTAMENTO = ddlDepartamento.SelectedItem.Text;
                linha.NOMEEMPRESA = ddlEmpresa.SelectedItem.Text;
                  
                // New links start with situation 1, the same value used as the situation filter
                // when both combos are filled.
                linha.SITUACAO = 1;
                
                // Must be built exactly as in the duplicate check and as ExcluiItemListagem
                // rebuilds it, or lookups by this key will miss the row.
                linha.CompositeKey = idUsuarioDepartamento.ToString() + idDepartamentoPopup.ToString();

                usuarioDepartamento.AddUSUARIODEPARTAMENTORow(linha);

                // Deselects the department, so a second add needs a new choice.
                ddlDepartamento.SelectedIndex = -1;
                BindItens();
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(ddlEmpresa, Utilitarios.MensagemErro(ex));
            }
        }

        /// <summary>
        /// Atualizar o bind do grid
        /// </summary>
        private void BindItens()
        {
            try
            {
                // KeyFieldName must be CompositeKey so that grdItem_RowUpdating receives the key
                // that FindByCompositeKey expects.
                grdItem.KeyFieldName = "CompositeKey";
                grdItem.DataSource = usuarioDepartamento;
                grdItem.DataBind();
               
                // Deleting is possible only while the table has rows.
                btnExcluir.Enabled = (usuarioDepartamento != null && usuarioDepartamento.Rows.Count > 0);
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(ddlEmpresa, Utilitarios.MensagemErro(ex));
            }
        }

        /// <summary>
        /// Preenche os Combos
        /// </summary>
        private void PreencheCombos()
        {
            try
            {
                EMPRESA empresa = new EMPRESA();
                
                ddlEmpresa.Items.Clear();

                // Lists companies with situation 1 and no other filter.
                ddlEmpresa.Items.AddRange(empresa.GetListaEmpresaTodas(
                                                        null,
                                                        null,
                                                        1,
                                                        null));
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(ddlEmpresa,Utilitarios.MensagemErro(ex));
            }
        }

        /// <summary>
        /// Salva as informações da página
        /// </summary>
        private void Salvar()
        {
            try
            {
                USUARIO usuario = new USUARIO();
            
                // The whole session table is sent, with the page action taken from the request.
                // Rows loaded from the database and then deleted stay in the table with Deleted
                // state. Added rows are new, and edited rows are Modified. If the call returns
                // false, the user stays on the page and the edits remain in session.
                if (usuario.SalvarUsuarioDepartamento(null,
                                                            usuarioDepartamento,
                                                            Utilitarios.GetAcao(),
                                                            null,
                                                            null,
                                                            IdEmpresaLogada.ToString(),
                                                            IdUsuarioLogado.ToString(),
                                                            SiglaModulo,
                                                            Page.Request.UserHostName,
                                                            Page.Request.Url.ToString()))
                {
                    Response.Redirect(Utilitarios.Redirecionar(PaginaConsulta, AcoesPagina.Consultar, "Id", Request.QueryString["Id"]));
                }
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(ddlEmpresa, Utilitarios.MensagemErro(ex));
            }
        }

        /// <summary>
        /// Exclui o Item da Listagem
        /// </summary>
        private void ExcluiItemListagem()
        {
            try
            {
                string itemExcluido = null;
                // Joins the IDDEPARTAMENTO of each selected row into one string, each value
                // prefixed with ';'. For example, departments 5 and 9 give ";5;9".
                for (int i = 0; i < grdItem.VisibleRowCount; i++)
                {
                    if (grdItem.Selection.IsRowSelected(i))
                    {
                        itemExcluido += ";" + grdItem.GetRowValues(i, "IDDEPARTAMENTO").ToString();
                    }
                }

                if (itemExcluido != null)
                {
                    // Splitting ";5;9" yields "", "5" and "9". The leading empty piece is skipped
                    // by the Trim check.
                    string[] vetor = itemExcluido.Split(';');

                    foreach (string item in vetor)
                    {
                        if (item.Trim() != "")
                        {
                            // Rebuilds the key as the query Id followed by the department, e.g.
                            // "12" + "5" = "125". If a key is not found, the null result throws.
                            // The catch then alerts, and rows deleted earlier in the loop stay
                            // deleted.
                            usuarioDepartamento.FindByCompositeKey(Request.QueryString["Id"] + item).Delete();
                        }
                    }
                }

                BindItens();
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(ddlEmpresa, Utilitarios.MensagemErro(ex));
            }
        }

        /// <summary>
        /// Edita o Item da Lista
        /// </summary>
        /// <param name="compositeKey">Chave</param>
        /// <param name="situacao">Situacao do item</param>
        private void EditarLinha(string compositeKey, decimal situacao)
        {
            try
            {
                // Changes only the situation of the row in the session table. Nothing is saved
                // until Salvar.
                usuarioDepartamento.FindByCompositeKey(compositeKey).SITUACAO = situacao;

                // Closes the grid's edit form, since the cancelled update would otherwise leave it
                // open.
                grdItem.CancelEdit();

                BindItens();
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(ddlEmpresa, Utilitarios.MensagemErro(ex));
            }
        }
        /// <summary>
        /// Repopula o combo de Departamento
        /// </summary>
        /// <param name="idEmpresa">id da empresa selecionada</param>
        private void AtualizaDepartamento(decimal idEmpresa)
        {
            try
            {
                DEPARTAMENTO departamento = new DEPARTAMENTO();

                ddlDepartamento.Items.Clear();

                // Loads only the chosen company's departments that have situation 1.
                ddlDepartamento.Items.AddRange(departamento.GetListaDepartamento(
                    null,
                    idEmpresa,
                    null,
                    1));
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(ddlDepartamento, Utilitarios.MensagemErro(ex));
            }
        }

        /// <summary>
        /// Chama a tela de Histórico da Página
        /// </summary>
        private void ChamaPopupHistorico(DomFuncionalidadeModuloCA funcionalidade, string tituloPopup)
        {
            Hashtable paramHis = new Hashtable();

            paramHis.Add("Sigla", SiglaModulo);
            // For an enum with an int underlying type, GetHashCode returns its numeric value,
            // which is passed as the functionality code.
            paramHis.Add("Func", funcionalidade.GetHashCode().ToString());
            paramHis.Add("Id1", Request.QueryString["Id"]);
            paramHis.Add("Titulo", tituloPopup);
            paramHis.Add("GeraPostBackVolta", "n");

            // Redirecionar turns the hashtable into query parameters for the audit query page,
            // which opens in a modal popup centred in the window.
            PopUpModalDX.CriarPopupModal(popUp, 470, 770, true, true,
                                    DevExpress.Web.ASPxClasses.PopupVerticalAlign.WindowCenter,
                                    "Histórico",
                                    Utilitarios.Redirecionar("/ControleAcesso/WebForms/Auditoria/ConsAuditoria.aspx", Utils.Classes.AcoesPagina.Consultar, paramHis));
        }

        #endregion
    }
}
