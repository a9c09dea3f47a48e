/*
 * Backs the form that creates, edits and views modules. On first load, the action from
 * Utilitarios.GetAcao selects the inclusion, alteration or view setup. Edit and view find the row
 * by the Id query value in the DadosPesquisa table and let Utilitarios fill the controls. Salvar
 * checks the controls against a new MODULO row and sets audit parameters on an open connection. It
 * then writes the row inside a transaction and redirects either to the search page or to a fresh
 * inclusion form. The history button opens the audit query in a modal popup.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.OleDb;
using System.Collections;
using System.Configuration;
using Lib;
using ControleAcesso.Library.MasterPages;
using ControleAcesso.Classes.Auditoria;
using static ControleAcesso.Classes.DominioCA;
using ControleAcesso.Classes.Modulo;
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxPopupControl;
using Utils.Classes;
using Utils.Controls;

namespace ControleAcesso.WebForms.Modulo
{
    public class CadModulo : CadastroBase
    {
        /// <summary>
        /// Search page this form returns to when it closes or after saving with close.
        /// </summary>
        public const string PaginaConsulta = "/WebForms/Modulo/ConsModulo.aspx";

        #region Declaracao de campos

        protected Label Label6;
        protected TextBoxUtils txtCodigo;
        protected Label Label2;
        protected TextBoxUtils txtDesc;
        protected Label Label7;
        protected TextBoxUtils txtDesc0;
        protected Label Label1;
        protected RadioButtonListUtils rbSituacao;
        protected ASPxPopupControl popUp;
        protected ASPxButton btnSalvarNovo;
        protected ASPxButton btnSalvarFechar;
        protected ASPxButton btnHistorico;
        protected ASPxButton btnFechar;
        /// <summary>
        /// Id of the record being edited or viewed, replaced by the key returned from Gravar after
        /// a save. It is an instance field, so it is not kept between postbacks.
        /// </summary>
        private decimal codigo;
        #endregion

        #region Eventos

        protected void Page_Load(object sender, System.EventArgs e)
        {
            if (!IsPostBack)
            {
                // Any other action falls through with no setup.
                switch (Utilitarios.GetAcao())
                {
                    case AcoesPagina.Incluir:
                        PreparaInclusao();
                        break;
                    case AcoesPagina.Alterar:
                        PreparaAlteracao();
                        break;
                    case AcoesPagina.Visualizar:
                        PreparaVisualizacao();
                        break;
                }
                ScriptManager.GetCurrent(this.Page).SetFocus(txtDesc);
            }
        }
        protected void btnSalvarNovo_Click(object sender, EventArgs e)
        {
            Salvar(false);
        }
        protected void btnSalvarFechar_Click(object sender, EventArgs e)
        {
            Salvar(true);
        }
        protected void btnHistorico_Click(object sender, EventArgs e)
        {
            ChamaPopupHistorico(DomFuncionalidadeModuloCA.Cadastrar_Modulo, "Módulos");
        }
        protected void btnFechar_Click(object sender, EventArgs e)
        {
            // When a code is shown, the search page reopens with that Id so it can position on the
            // record.
            if (this.txtCodigo.Text != string.Empty)
                Response.Redirect(Utilitarios.Redirecionar(PaginaConsulta, AcoesPagina.Consultar, "Id", this.txtCodigo.Text));
            else Response.Redirect(Utilitarios.Redirecionar(PaginaConsulta, AcoesPagina.Consultar, null));
        }
        #endregion

        #region Metodos
        private void PreparaAlteracao()
        {
            try
            {
                ((Cadastro)Master).Titulo = "Alterar Módulos";
                // A missing or non-numeric Id makes Convert throw and ends in the alert below;
                // FindByIDMODULO gives null when the row is not in the search results held by the
                // base page.
                codigo = Convert.ToDecimal(Request.QueryString["Id"]);
                DsMODULO.MODULORow linha = ((DsMODULO.MODULODataTable)this.DadosPesquisa).FindByIDMODULO(codigo);
                Utilitarios.PreparaAlteracao(this.Page, linha);
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(this.txtCodigo, Utilitarios.MensagemErro(ex));
            }
        }
        private void PreparaVisualizacao()
        {
            try
            {
                ((Cadastro)Master).Titulo = "Visualizar Módulos";
                codigo = Convert.ToDecimal(Request.QueryString["Id"]);
                DsMODULO.MODULORow linha = ((DsMODULO.MODULODataTable)this.DadosPesquisa).FindByIDMODULO(codigo);
                Utilitarios.PreparaVisualizacao(this.Page, linha);
                // View mode keeps the data read-only by disabling both save buttons.
                this.btnSalvarFechar.Enabled = false;
                this.btnSalvarNovo.Enabled = false;
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(this.txtCodigo, Utilitarios.MensagemErro(ex));
            }
        }
        private void PreparaInclusao()
        {
            try
            {
                ((Cadastro)Master).Titulo = "Incluir Módulos";
                Utilitarios.PreparaInclusao(this.Page);
                // History is disabled on inclusion because the record has no Id to filter the
                // audit by yet.
                this.btnHistorico.Enabled = false;
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(this.txtCodigo, Utilitarios.MensagemErro(ex));
            }
        }
        private void Salvar(bool fechar)
        {
            DsMODULO.MODULODataTable tabela = new DsMODULO.MODULODataTable();
            DsMODULO.MODULORow linha = tabela.NewMODULORow();
            // An empty string means the input is valid; anything else is the message shown in the
            // alert at the end.
            string validou = Utilitarios.ValidaPreenchimento(this.Page, linha);
            if (validou == string.Empty)
            {
                // Normalises the description text in the control before the save.
                this.txtDesc.Text = Utilitarios.TextoJusto(this.txtDesc.Text);
                using (OleDbConnection conn = new OleDbConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
                {
                    OleDbTransaction t = null;
                    try
                    {
                        conn.Open();
                        int idFuncionalidade = 3;
                        AUDITORIA audit = new AUDITORIA();
                        // Audit parameters are set on the open connection before the transaction
                        // begins, using the requesting host name and the URL.
                        audit.SetarParametrosAuditoria(IdEmpresaLogada.ToString(), IdUsuarioLogado.ToString(), SiglaModulo,
                                                            Page.Request.UserHostName, Page.Request.Url.ToString(), "s", conn, idFuncionalidade);

                        // Gravar runs inside the transaction and returns the saved key, which is
                        // kept for the redirect. On any failure the transaction, if begun, is
                        // rolled back, an alert is shown and no redirect happens.
                        t = conn.BeginTransaction();
                        this.codigo = Convert.ToDecimal(Utilitarios.Gravar(this.Page, linha, Utilitarios.GetAcao(), conn, t));
                        t.Commit();
                    }
                    catch (Exception ex)
                    {
                        if (t != null)
                            t.Rollback();
                        Utilitarios.Alerta(this.txtCodigo, Utilitarios.MensagemErro(ex));
                        return;
                    }
                }
                // Closing clears Salvo and returns to the search page with the new Id; otherwise
                // Salvo is set to true and this page reloads in inclusion mode for the next
                // record.
                if (fechar)
                {
                    ((Cadastro)Master).Salvo = null;
                    Response.Redirect(Utilitarios.Redirecionar(PaginaConsulta, AcoesPagina.Consultar, "Id", this.codigo));
                }
                else
                {
                    ((Cadastro)Master).Salvo = true;
                    Response.Redirect(Utilitarios.Redirecionar(this.Page.Request.Path, AcoesPagina.Incluir, null));
                }
            }
            else
                Utilitarios.Alerta(this.txtCodigo, validou);
        }
        private void ChamaPopupHistorico(DomFuncionalidadeModuloCA funcionalidade, string tituloPopup)
        {
            try
            {
                // These pairs go to Utilitarios.Redirecionar to build the audit page address:
                // module sigla, functionality number, current record Id, popup title and
                // GeraPostBackVolta "n".
                Hashtable h = new Hashtable();
                h.Add("Sigla", SiglaModulo); h.Add("Func", ((int)funcionalidade).ToString()); h.Add("Id1", Request.QueryString["Id"]);
                h.Add("Titulo", tituloPopup); h.Add("GeraPostBackVolta", "n");
                PopUpModalDX.CriarPopupModal(popUp, 470, 770, true, true, PopupVerticalAlign.WindowCenter, "Histórico",
                                 Utilitarios.Redirecionar(@"/ControleAcesso/WebForms/Auditoria/ConsAuditoria.aspx", AcoesPagina.Consultar, h));

            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(this.txtCodigo, Utilitarios.MensagemErro(ex));
            }
        }
        #endregion
    }
}
