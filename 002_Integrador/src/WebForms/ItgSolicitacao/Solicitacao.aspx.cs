/*
 * Creates a new integration request and queues it for processing. The user picks a layout,
 * optional dates and, for layout "2", a collection box. The layout choice decides which of these
 * inputs are shown and which are required. On save, one Oracle transaction inserts the request
 * with situation 1 and then a processing row that points to its new id. The browser is then sent
 * to the search page with that id, which opens already searching for the new request.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Controls = Utils.Controls;
using Utils.Classes;
using System.Data.OracleClient;

namespace Integrador.WebForms.ItgSolicitacao
{
    public partial class Solicitacao : Utils.Classes.ConsultaBase
    {
        public const string PaginaConsulta = "/WebForms/ItgSolicitacao/ConsSolicitacao.aspx";

        /// <summary>
        /// The new request's id, kept in ViewState under "codigo". Salvar sets it from the value
        /// Gravar returns and uses it for the processing row and the redirect.
        /// </summary>
        private int codigo
        {
            set { Utilitarios.AddViewState(this.ViewState, "codigo", value); }
            get { return (int)Utilitarios.GetViewState(this.ViewState, "codigo", false, null); }
        }

        /// <summary>
        /// The required flags are set again on each postback, before Salvar runs
        /// ValidaPreenchimento. They must match the visibility rules in ddlTipoLayout_TextChanged.
        /// Layouts 3 and 4 hide both dates, and layout 5 hides only the end date. Hidden fields
        /// must not be required, or the form could never be sent.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                ((ControleAcesso.Library.MasterPages.Cadastro)this.Master).Titulo = "Enviar Solicitações";
                Seguranca.ControlaAcesso(this.Page, (System.Data.DataTable)ControleAcesso.Classes.SessionsRep.GetSession(this.Page, ControleAcesso.Classes.Sessoes.Menu));
                this.PreparaSolicitacao();
            }
            else
            {
                //Validação do campo obrigatório, como é alterado via código ele fica setado como verdadeiro
                
                txtDataIni.Required = ddlTipoLayout.SelectedValue != "3" && ddlTipoLayout.SelectedValue != "4"; //condicional para evitar que campos que estao invisiveis sejam verificados como null, e nao permitam o envio da solicitação 
                txtDataFim.Required = ddlTipoLayout.SelectedValue != "3" && ddlTipoLayout.SelectedValue != "4" && ddlTipoLayout.SelectedValue != "5"; 
                ddlCaixaColeta.Required = ddlTipoLayout.SelectedValue == "2";
            }
        }

        protected void btnEnviar_Click(object sender, EventArgs e)
        {
            Salvar();
        }

        /// <summary>
        /// Fills both dropdowns and clears the dates. Sending is allowed only when the user has the
        /// PermiteIncluir right.
        /// </summary>
        private void PreparaSolicitacao()
        {
            try
            {
                this.CarregaLayout();
                this.CarregarCaixaColeta();
                this.txtDataIni.Text = string.Empty;
                this.txtDataFim.Text = string.Empty;

                this.btnEnviar.Enabled = this.PermiteIncluir;
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(this.txtDataFim, Utilitarios.MensagemErro(ex));
            }
        }

        private void CarregarCaixaColeta()
        {
            try
            {
                Classes.ItgCaixaColeta.DsITGCAIXACOLETA.ITGCAIXACOLETADataTable dtb = new Classes.ItgCaixaColeta.DsITGCAIXACOLETA.ITGCAIXACOLETADataTable();
                Classes.ItgCaixaColeta.ITGCAIXACOLETA dl = new Classes.ItgCaixaColeta.ITGCAIXACOLETA();
                // The "1" passed here is the only filter given. The rows become dropdown items
                // with IDCAIXACOL as the value and DESCRICAO as the text.
                dtb = dl.GetItgCaixaColeta(null, null, null, null, null, "1", ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);

                ddlCaixaColeta.Items.AddRange(Utilitarios.MontaListaDropDown(dtb, "IDCAIXACOL", "DESCRICAO"));
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        private void CarregaLayout()
        {
            try
            {
                ListItem[] lstLayout = Classes.DominioIT.GetDominio(Classes.DominioIT.Dominios.DomTipoLayoutSolicitacao_Liberado);
                foreach (ListItem item in lstLayout)
                {
                    item.Text = item.Text.Replace("_", " ").ToUpper();
                }
                this.ddlTipoLayout.Items.AddRange(lstLayout);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Nothing is written unless ValidaPreenchimento returns an empty string. Otherwise its
        /// text is shown as the alert.
        /// </summary>
        private void Salvar()
        {
            try
            {
                string retorno = Utilitarios.ValidaPreenchimento(this.Page);

                if (retorno == string.Empty)
                {
                    using (OracleConnection connection = new OracleConnection(ConfigurationManager.ConnectionStrings["ConnectionStringOracleProvider"].ConnectionString))
                    {
                        OracleTransaction trans = null;
                        try
                        {
                            connection.Open();
                            trans = connection.BeginTransaction();

                            //A solicitação será preparada para ser executada no Processamento Assincrono
                            Classes.ItgSolicitacao.DsITGSOLICITACAO.ITGSOLICITACAORow drSolicitacao = new Classes.ItgSolicitacao.DsITGSOLICITACAO.ITGSOLICITACAODataTable().NewITGSOLICITACAORow();
                            // IDSOLICITACAO 0 is sent for a new row. The id actually used
                            // afterwards is the one Gravar returns.
                            drSolicitacao.IDSOLICITACAO = 0;
                            drSolicitacao.IDLAYOUT = decimal.Parse(ddlTipoLayout.SelectedValue);
                            // An empty date field falls back to today. This covers layouts whose
                            // date fields are hidden. DateTime.Parse reads the text in the current
                            // culture.
                            drSolicitacao.DATAINICIAL = (txtDataIni.Text != string.Empty) ? DateTime.Parse(txtDataIni.Text) : DateTime.Today;
                            drSolicitacao.DATAFINAL = (txtDataFim.Text != string.Empty) ? DateTime.Parse(txtDataFim.Text) : DateTime.Today;
                            drSolicitacao.IDUSUARIO = base.IdUsuarioLogado;
                            drSolicitacao.DATAREGISTRO = DateTime.Now;
                            drSolicitacao.SITUACAO = 1;

                            // For an int-backed enum, GetHashCode returns its numeric value. This
                            // compares the selected value with that number as text.
                            if (ddlTipoLayout.SelectedValue == Classes.DominioIT.DomTipoLayoutSolicitacao.Exportacao_Collector_Transnet.GetHashCode().ToString()) // --> Verifica se a solicitação será de EXPORTAÇÂO COLLECTOR TRANSNET
                            {
                                //Consulta os dados da caixa coleta para preenchimento do campo parametro
                                Classes.ItgCaixaColeta.DsITGCAIXACOLETA.ITGCAIXACOLETADataTable dtbCaixaColeta = new Classes.ItgCaixaColeta.DsITGCAIXACOLETA.ITGCAIXACOLETADataTable();
                                Classes.ItgCaixaColeta.ITGCAIXACOLETA dlCaixaColeta = new Classes.ItgCaixaColeta.ITGCAIXACOLETA();
                                dtbCaixaColeta = dlCaixaColeta.GetItgCaixaColeta(ddlCaixaColeta.SelectedValue, null, null, null, null, null, System.Configuration.ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);

                                // Takes the first row found for the selected box. The result looks
                                // like
                                // "@IDCAIXACOLETA=<IDCAIXA>;@IDEMPRESA=<IDEMPRESA>;@IDDEPARTAMENTO=<IDDEPARTAMENTO>".
                                // If no row is found, indexing [0] throws, and the catch rolls the
                                // transaction back.
                                drSolicitacao.PARAMETRO = "@IDCAIXACOLETA=" + dtbCaixaColeta[0].IDCAIXA.ToString() + ";@IDEMPRESA=" + dtbCaixaColeta[0].IDEMPRESA.ToString()
                                                        + ";@IDDEPARTAMENTO=" + dtbCaixaColeta[0].IDDEPARTAMENTO.ToString();
                            }

                            Classes.ItgSolicitacao.ITGSOLICITACAO dl = new Classes.ItgSolicitacao.ITGSOLICITACAO();
                            // The returned text is parsed as the new id. For example, "57" makes
                            // codigo 57. The processing row and the search page's Id then both use
                            // 57.
                            this.codigo = int.Parse(dl.Gravar(drSolicitacao, AcoesPagina.Incluir, connection, trans));

                            Classes.ItgProcessamento.DsITGPROCESSAMENTO.ITGPROCESSAMENTORow drProcessamento = new Classes.ItgProcessamento.DsITGPROCESSAMENTO.ITGPROCESSAMENTODataTable().NewITGPROCESSAMENTORow();
                            drProcessamento.IDPROCESSAMENTO = 0;
                            drProcessamento.IDSOLICITACAO = this.codigo;

                            Classes.ItgProcessamento.ITGPROCESSAMENTO dlProcessamento = new Classes.ItgProcessamento.ITGPROCESSAMENTO();
                            dlProcessamento.Gravar(drProcessamento, AcoesPagina.Incluir, connection, trans);

                            // The request and its processing row are committed together. If either
                            // insert fails, both are rolled back, the alert is shown, and the
                            // early return skips the redirect.
                            trans.Commit();
                        }
                        catch (Exception ex)
                        {
                            if (trans != null)
                            {
                                trans.Rollback();
                            }
                            Utilitarios.Alerta(this.txtDataFim, Utilitarios.MensagemErro(ex));
                            return;
                        }
                    }
                    // The redirect comes after the using block, so the connection is already
                    // closed. The search page then opens showing the new request.
                    // Sem encerrar a resposta: sob o Mono (fastcgi) o ThreadAbort do fim da resposta atinge o pedido seguinte.
                    Response.Redirect(Utilitarios.Redirecionar(Solicitacao.PaginaConsulta, AcoesPagina.Consultar, "Id", this.codigo), false);

                }
                else
                {
                    Utilitarios.Alerta(this.txtDataFim, retorno);
                }
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(this.txtDataFim, Utilitarios.MensagemErro(ex));
            }
        }

        /// <summary>
        /// Shows the collection box only for layout "2". Hides both dates for layouts 3 and 4, and
        /// the end date also for 5. These conditions mirror the required flags set in Page_Load.
        /// </summary>
        protected void ddlTipoLayout_TextChanged(object sender, EventArgs e)
        {
            //Controles visiveis ou não de acordo com a opção selecionada

            this.lblCaixaColeta.Visible = ddlTipoLayout.SelectedValue == "2";
            this.ddlCaixaColeta.Visible = ddlTipoLayout.SelectedValue == "2";

            this.lbPeriodo.Visible = ddlTipoLayout.SelectedValue != "3" && ddlTipoLayout.SelectedValue != "4";
            this.lbPeriodo2.Visible = ddlTipoLayout.SelectedValue != "3" && ddlTipoLayout.SelectedValue != "4" && ddlTipoLayout.SelectedValue != "5";
            this.txtDataIni.Visible = ddlTipoLayout.SelectedValue != "3" && ddlTipoLayout.SelectedValue != "4";
            this.txtDataFim.Visible = ddlTipoLayout.SelectedValue != "3" && ddlTipoLayout.SelectedValue != "4" && ddlTipoLayout.SelectedValue != "5";
        }
    }
}
