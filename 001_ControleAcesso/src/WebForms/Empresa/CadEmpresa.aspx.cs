/*
 * Drives an include, alter or view form for one EMPRESA record. On the first load the page action
 * picks the mode. Alter and view look up the row by the query-string Id in DadosPesquisa, which
 * comes from CadastroBase. Saving first validates the form into a detached row. It then opens an
 * OleDb connection, sets the audit parameters and writes the data inside a transaction that is
 * either committed or rolled back. A successful save redirects to the query page or to a fresh
 * include form. The history button opens a modal popup of the audit query page for this record.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxTreeList;
using static ControleAcesso.Classes.DominioCA;
using ControleAcesso.Classes;
using System.Collections;
using ControleAcesso.Classes.Empresa;
using Utils.Classes;
using ControleAcesso.Library.MasterPages;
using DevExpress.Web.ASPxClasses;
using System.Data.OleDb;
using System.Configuration;
using ControleAcesso.Classes.Auditoria;


namespace ControleAcesso.WebForms.Empresa
{
    public partial class CadEmpresa : CadastroBase
    {

        /// <summary>
        /// This page is the redirect target for btnFechar and for save-and-close.
        /// </summary>
        public const string PaginaConsulta = "/WebForms/Empresa/ConsEmpresa.aspx";
        /// <summary>
        /// As a plain field, its value is lost between postbacks. Salvar sets it from the value
        /// Gravar returns before using it in a redirect.
        /// </summary>
        decimal codigo;
        /// <summary>
        /// Stored in ViewState under "cnpj", so the value survives postbacks. The getter returns
        /// null when the key is absent and otherwise the stored value's ToString().
        /// </summary>
        private string cnpj
        {
            get
            {
                return (Utilitarios.GetViewState(ViewState, "cnpj", false, null) == null) ? null : Utilitarios.GetViewState(ViewState, "cnpj", false, null).ToString();
            }
            set
            {
                Utilitarios.AddViewState(ViewState, "cnpj", value);
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {

                // Any action other than these three matches no case, so only the focus call below
                // runs.
                switch (Utilitarios.GetAcao())
                {
                    case AcoesPagina.Incluir:
                        this.PreparaInclusao();
                        break;

                    case AcoesPagina.Alterar:
                        this.PreparaAlteracao();
                        break;

                    case AcoesPagina.Visualizar:
                        this.PreparaVisualizacao();
                        break;
                }

                ScriptManager.GetCurrent(Page).SetFocus(txtDesc);
            }

        }

        /// <summary>
        /// Passing false sends the user back to a blank include form after a save.
        /// </summary>
        protected void btnSalvarNovo_Click(object sender, EventArgs e)
        {
            Salvar(false);
        }


        /// <summary>
        /// Passing true returns the user to the query page with the saved Id.
        /// </summary>
        protected void btnSalvarFechar_Click(object sender, EventArgs e)
        {
            Salvar(true);
        }

        protected void btnHistorico_Click(object sender, EventArgs e)
        {
            this.ChamaPopupHistorico(DomFuncionalidadeModuloCA.Cadastrar_Empresa, "Empresa");
        }

        protected void btnFechar_Click(object sender, EventArgs e)
        {
            // When a code is shown, it is passed as the Id parameter with the Refresh action;
            // otherwise the query page is opened with no parameters.
            if (txtCodigo.Text != String.Empty)
                Response.Redirect(Utilitarios.Redirecionar(PaginaConsulta, AcoesPagina.Refresh, "Id", txtCodigo.Text));
            else
                Response.Redirect(Utilitarios.Redirecionar(PaginaConsulta, AcoesPagina.Refresh, (Hashtable)null));
        }

        /// <summary>
        /// Convert.ToDecimal turns a missing Id into 0 and throws FormatException for non-numeric
        /// text. That exception, like any other thrown here, is caught and shown as an alert.
        /// </summary>
        private void PreparaAlteracao()
        {
            try
            {
                ((Cadastro)Master).Titulo = "Alterar Empresas";
                codigo = Convert.ToDecimal(Request.QueryString["Id"]);
                DsEMPRESA.EMPRESARow r = ((DsEMPRESA.EMPRESADataTable)DadosPesquisa).FindByIDEMPRESA(codigo);
                Utilitarios.PreparaAlteracao(Page, r);
            }

            catch (Exception erro)
            {
                Utilitarios.Alerta(txtCodigo, Utilitarios.MensagemErro(erro));
            }
        }

        private void PreparaVisualizacao()
        {
            try
            {
                ((Cadastro)Master).Titulo = "Visualizar Empresas";
                codigo = Convert.ToDecimal(Request.QueryString["Id"]);
                DsEMPRESA.EMPRESARow r = ((DsEMPRESA.EMPRESADataTable)DadosPesquisa).FindByIDEMPRESA(codigo);
                Utilitarios.PreparaVisualizacao(Page, r);
                // View mode disables both save buttons but leaves the history button enabled.
                btnSalvarFechar.Enabled = false;
                btnSalvarNovo.Enabled = false;
            }

            catch (Exception erro)
            {
                Utilitarios.Alerta(txtCodigo, Utilitarios.MensagemErro(erro));
            }
        }

        private void PreparaInclusao()
        {
            ((Cadastro)Master).Titulo = "Incluir Empresas";
            Utilitarios.PreparaInclusao(Page);
            // History is disabled because a new record has no Id for the audit query.
            btnHistorico.Enabled = false;
        }

        /// <summary>
        /// Validates the form into a new detached row; ValidaPreenchimento returns String.Empty on
        /// success or an error message. Valid input is written in one transaction. Any failure, or
        /// invalid input, shows an alert and returns without redirecting, so the user's entries
        /// stay on the page.
        /// </summary>
        private void Salvar(bool fechar)
        {
            DsEMPRESA.EMPRESADataTable tabela = new DsEMPRESA.EMPRESADataTable();
            DsEMPRESA.EMPRESARow row = tabela.NewEMPRESARow();

            string erro;
            erro = Utilitarios.ValidaPreenchimento(Page, row);

            if (erro == String.Empty)
            {
                // Description and nickname are normalised before Gravar runs, since Gravar
                // receives the Page rather than the values themselves.
                this.txtDesc.Text = Utilitarios.TextoJusto(this.txtDesc.Text);
                this.txtApelido.Text = Utilitarios.TextoJusto(this.txtApelido.Text);

                using (OleDbConnection connection = new OleDbConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
                {
                    OleDbTransaction transacao = null;

                    try
                    {
                        connection.Open();

                        // This literal is the functionality id passed to the audit setup.
                        int idFuncionalidade = 1;

                        //Configura os parâmetros da auditoria
                        AUDITORIA auditoria = new AUDITORIA();
                        // The audit parameters are set on the connection before the transaction
                        // begins. They use the logged company, user, module code, client host
                        // name, request URL and the flag "s".
                        auditoria.SetarParametrosAuditoria(IdEmpresaLogada.ToString(), IdUsuarioLogado.ToString(), SiglaModulo, this.Page.Request.UserHostName, this.Page.Request.Url.ToString(), "s", connection, idFuncionalidade);

                        transacao = connection.BeginTransaction();

                        //Grava os dados nas tabelas
                        codigo = Convert.ToDecimal(Utilitarios.Gravar(Page, row, Utilitarios.GetAcao(), connection, transacao));

                        transacao.Commit();

                    }
                    catch (Exception ex)
                    {
                        // transacao is still null if the connection open or the audit setup
                        // failed, so a rollback is attempted only after BeginTransaction
                        // succeeded.
                        if (transacao != null)
                            transacao.Rollback();
                        Utilitarios.Alerta(txtCodigo, Utilitarios.MensagemErro(ex));
                        return;
                    }
                }
            }

            else
            {
                // A validation message is shown and nothing is written to the database.
                Utilitarios.Alerta(txtCodigo, erro);
                return;
            }


            // Save-and-close clears the master page's Salvo flag and passes the new code as Id.
            // Save-and-new sets Salvo to true and reloads this path in include mode.
            if (fechar)
            {
                ((Cadastro)Master).Salvo = null;
                Response.Redirect(Utilitarios.Redirecionar(PaginaConsulta, AcoesPagina.Refresh, "Id", codigo));
            }
            else
            {
                ((Cadastro)Master).Salvo = true;
                Response.Redirect(Utilitarios.Redirecionar(Page.Request.Path, AcoesPagina.Incluir, (Hashtable)null));
            }
        }

        /// <summary>
        /// Builds the audit query parameters, including the module code, the functionality id as an
        /// int, this record's Id and the title, with GeraPostBackVolta set to "n". It then opens a
        /// modal popup sized 470 by 770, centred vertically in the window.
        /// </summary>
        private void ChamaPopupHistorico(DomFuncionalidadeModuloCA funcionalidade, string tituloPopup)
        {
            try
            {
                Hashtable parametros = new Hashtable();
                parametros.Add("Sigla", SiglaModulo);
                parametros.Add("Func", ((int)funcionalidade).ToString());
                parametros.Add("Id1", Request.QueryString["Id"]);
                parametros.Add("Titulo", tituloPopup);
                parametros.Add("GeraPostBackVolta", "n");

                Lib.PopUpModalDX.CriarPopupModal(popUp, 470, 770,
                true, true, PopupVerticalAlign.WindowCenter, "Histórico",
                Utilitarios.Redirecionar("/ControleAcesso/WebForms/Auditoria/ConsAuditoria.aspx", AcoesPagina.Refresh, parametros));
            }

            catch (Exception erro)
            {
                Utilitarios.Alerta(txtCodigo, Utilitarios.MensagemErro(erro));
            }
        }
    }
}
