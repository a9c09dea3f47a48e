/*
 * Lists integration requests and lets the user cancel or open the details of the one focused in
 * the grid. A search reads the filter controls into FiltrosPesquisa and the result table into
 * DadosPesquisa. Page_Load binds the grid from DadosPesquisa on every postback, so the Cancel and
 * Details handlers can read the focused row. OnPreRender then puts the focus back on a row found
 * by its key. Opening the page with action Consultar and an Id query value runs a search for that
 * request straight away.
 */
using DevExpress.Web.ASPxGridView;
using DevExpress.Web.ASPxClasses;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Integrador.Classes.ItgSolicitacao;
using Utils.Classes;
using System.Data.OracleClient;
using Integrador.Classes.ItgProcessamento;

namespace Integrador.WebForms.ItgSolicitacao
{
    public partial class ConsSolicitacao : ConsultaBase
    {
        public const string KeyField = "IDSOLICITACAO";

        /// <summary>
        /// The Enter key in any of the three filter boxes fires the search button. On a postback
        /// the grid is bound from the stored results and the first-request setup below is skipped.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            ((ControleAcesso.Library.MasterPages.Consulta)Master).Titulo = "Consulta de Solicitações";
            Utilitarios.AddEnterActionTextBox(this.txtCodigo, this.btnPesquisar);
            Utilitarios.AddEnterActionTextBox(this.txtDataInicial, this.btnPesquisar);
            Utilitarios.AddEnterActionTextBox(this.txtDataFinal, this.btnPesquisar);

            if (IsPostBack)
            {
                this.Bind();
                return;
            }
            this.CarregaLayout();
            Seguranca.ControlaAcesso(this.Page, (System.Data.DataTable)ControleAcesso.Classes.SessionsRep.GetSession(this.Page, ControleAcesso.Classes.Sessoes.Menu));

            // A fresh page, or an explicit Pesquisar action, starts from an empty result table so
            // no older results show. Bind below still copes with a null table.
            if (this.DadosPesquisa == null || Utilitarios.GetAcao() == AcoesPagina.Pesquisar)
            {
                this.DadosPesquisa = new DsITGSOLICITACAO.ITGSOLICITACAODataTable();
            }

            // The Id from the query string becomes the code filter. The filters are saved first,
            // so Atualizar can run the same search again later.
            if (Utilitarios.GetAcao() == AcoesPagina.Consultar)
            {
                if (this.Request.QueryString["Id"] != null)
                {
                    this.txtCodigo.Text = this.Request.QueryString["Id"];
                }
                this.GuardaFiltros();
                this.Consultar();
            }

            ScriptManager.GetCurrent(this.Page).SetFocus(this.ddlLayout);

        }

        /// <summary>
        /// The same text rule is used by grdConsulta_CustomColumnDisplayText, so the dropdown and
        /// the grid show the same layout names. For example "a_b" becomes "A B".
        /// </summary>
        private void CarregaLayout()
        {
            try
            {
                ListItem[] lstLayout = Classes.DominioIT.GetDominio(Classes.DominioIT.Dominios.DomTipoLayoutSolicitacao);
                foreach (ListItem item in lstLayout)
                {
                    item.Text = item.Text.Replace("_", " ").ToUpper();
                }
                this.ddlLayout.Items.AddRange(lstLayout);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Runs after the click handlers, so a search they just ran is already bound. The key is
        /// taken from the focused row, or else from the Id query value. With no key, the grid goes
        /// to page 0, row 0. Otherwise PosicionaLinha moves the focus to the row with that key.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            string codigo;
            if (this.grdConsulta.FocusedRowIndex != -1)
            {
                codigo = this.grdConsulta.GetDataRow(this.grdConsulta.FocusedRowIndex)[ConsSolicitacao.KeyField].ToString();
            }
            else
            {
                codigo = Request.QueryString["Id"];
            }

            if (string.IsNullOrEmpty(codigo))
            {
                this.grdConsulta.PageIndex = 0;
                this.grdConsulta.FocusedRowIndex = 0;
                return;
            }

            Lib.GridViewDX.PosicionaLinha(this.grdConsulta, codigo);
        }

        protected void btnPesquisar_Click(object sender, EventArgs e)
        {
            this.GuardaFiltros();
            this.Consultar();
        }

        /// <summary>
        /// Puts the saved filters back into the controls before searching. Edits the user made to
        /// the filters since the last search are dropped.
        /// </summary>
        protected void btnAtualizar_Click(object sender, EventArgs e)
        {
            this.RecuperaFiltros();
            this.Consultar();
        }

        /// <summary>
        /// Only situations 1 and 2 can be cancelled; the message calls them ENVIADA and
        /// PROCESSANDO. Cancelar moves the request to situation 0.
        /// </summary>
        protected void btnCancelar_Click(object sender, EventArgs e)
        {
            if (this.grdConsulta.FocusedRowIndex != -1)
            {
                if (this.grdConsulta.GetDataRow(this.grdConsulta.FocusedRowIndex)["SITUACAO"].ToString() == "1" || this.grdConsulta.GetDataRow(this.grdConsulta.FocusedRowIndex)["SITUACAO"].ToString() == "2")
                {
                    this.Cancelar((DsITGSOLICITACAO.ITGSOLICITACAORow)this.grdConsulta.GetDataRow(this.grdConsulta.FocusedRowIndex));
                }
                else
                {
                    Utilitarios.Alerta(this.txtCodigo, "A solicitação deve estar com a situação ENVIADA ou PROCESSANDO para ser cancelada!");
                }
            }
            else
            {
                Utilitarios.Alerta(this.txtCodigo, "Selecione a solicitação que deseja cancelar!");
            }
        }

        /// <summary>
        /// Details open only when the situation is not 0, 1 or 2. The filters are saved first, so
        /// Atualizar can later repeat the current search.
        /// </summary>
        protected void btnDetalhe_Click(object sender, EventArgs e)
        {
            if (this.grdConsulta.FocusedRowIndex != -1)
            {
                if (this.grdConsulta.GetDataRow(this.grdConsulta.FocusedRowIndex)["SITUACAO"].ToString() != "1" && this.grdConsulta.GetDataRow(this.grdConsulta.FocusedRowIndex)["SITUACAO"].ToString() != "2" && this.grdConsulta.GetDataRow(this.grdConsulta.FocusedRowIndex)["SITUACAO"].ToString() != "0")
                {
                    this.GuardaFiltros();
                    this.VisualizarDetalhes((DsITGSOLICITACAO.ITGSOLICITACAORow)this.grdConsulta.GetDataRow(this.grdConsulta.FocusedRowIndex));
                }
                else
                {
                    Utilitarios.Alerta(this.txtCodigo, "A solicitação deve estar com a situação igual a PRONTA ou ERRO!");
                }
            }
            else
            {
                Utilitarios.Alerta(this.txtCodigo, "Selecione na lista o registro que deseja visualizar!");
            }
        }

        /// <summary>
        /// Replaces the numeric IDLAYOUT in each cell with the matching domain text, using the same
        /// formatting as the dropdown. The domain list is read again for every cell. If no value
        /// matches, the grid's default text stays.
        /// </summary>
        protected void grdConsulta_CustomColumnDisplayText(object sender, ASPxGridViewColumnDisplayTextEventArgs e)
        {
            if (e.Column.FieldName == "IDLAYOUT")
            {
                foreach (ListItem item in Classes.DominioIT.GetDominio(Classes.DominioIT.Dominios.DomTipoLayoutSolicitacao))
                {
                    if (item.Value.ToString() == e.Value.ToString())
                    {
                        e.DisplayText = item.Text.Replace('_', ' ').ToUpper();
                    }
                }
            }
        }

        /// <summary>
        /// The filters go to the data layer as raw control text. If the query fails, the alert is
        /// shown and the earlier DadosPesquisa and grid stay as they were.
        /// </summary>
        private void Consultar()
        {
            try
            {
                Classes.ItgSolicitacao.ITGSOLICITACAO dl = new Classes.ItgSolicitacao.ITGSOLICITACAO();
                this.DadosPesquisa = dl.GetItgSolicitacao(this.txtCodigo.Text, this.ddlLayout.SelectedValue,
                                                          this.txtDataInicial.Text, this.txtDataFinal.Text, this.rbSituacao.SelectedValue);
                this.Bind();
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(this.txtDataFinal, Utilitarios.MensagemErro(ex));
            }
        }

        private void Bind()
        {
            try
            {
                this.grdConsulta.KeyFieldName = KeyField;
                this.grdConsulta.DataSource = this.DadosPesquisa;
                this.grdConsulta.DataBind();

                // Atualizar needs rows. Cancelar and Detalhe also need the user's PermiteAlterar
                // or PermiteVisualizar right.
                this.btnAtualizar.Enabled = this.DadosPesquisa != null && this.DadosPesquisa.Rows.Count > 0;
                this.btnCancelar.Enabled = this.PermiteAlterar && this.DadosPesquisa != null && this.DadosPesquisa.Rows.Count > 0;
                this.btnDetalhe.Enabled = this.PermiteVisualizar && this.DadosPesquisa != null && this.DadosPesquisa.Rows.Count > 0;
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(this.txtCodigo, Utilitarios.MensagemErro(ex));
            }
        }

        /// <summary>
        /// The position of each filter in this array is the index RecuperaFiltros reads it back
        /// from: 0 code, 1 layout, 2 start date, 3 end date, 4 situation. Both methods must keep
        /// the same order.
        /// </summary>
        private void GuardaFiltros()
        {
            try
            {
                this.FiltrosPesquisa = new string[] { this.txtCodigo.Text, this.ddlLayout.SelectedValue,
                                                      this.txtDataInicial.Text, this.txtDataFinal.Text, this.rbSituacao.SelectedValue};
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(this.txtDataFinal, Utilitarios.MensagemErro(ex));
            }
        }
        private void RecuperaFiltros()
        {
            try
            {
                this.txtCodigo.Text = this.FiltrosPesquisa[0];
                this.ddlLayout.SelectedValue = this.FiltrosPesquisa[1];
                this.txtDataInicial.Text = this.FiltrosPesquisa[2];
                this.txtDataFinal.Text = this.FiltrosPesquisa[3];
                this.rbSituacao.SelectedValue = this.FiltrosPesquisa[4];
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(this.txtDataFinal, Utilitarios.MensagemErro(ex));
            }
        }

        /// <summary>
        /// Picks the popup page by layout: 1, 3, 4, 5, 7 and 8 each have their own page, shown in a
        /// 550 by 800 modal. Any other layout, such as 2 or 6, opens nothing and shows no message.
        /// </summary>
        private void VisualizarDetalhes(DsITGSOLICITACAO.ITGSOLICITACAORow drSelecionada)
        {
            try
            {
                if (drSelecionada.IDLAYOUT == 1)
                {
                   Lib.PopUpModalDX.CriarPopupModal(this.popUp, 550, 800, true, true, PopupVerticalAlign.WindowCenter, "Detalhe", Utilitarios.Redirecionar("/WebForms/PopUp/PopUpDetalheSolicitacao.aspx", AcoesPagina.Consultar, "Id", drSelecionada.IDSOLICITACAO.ToString()));
                }
                else if (drSelecionada.IDLAYOUT == 3)
                {
                    Lib.PopUpModalDX.CriarPopupModal(this.popUp, 550, 800, true, true, PopupVerticalAlign.WindowCenter, "Detalhe", Utilitarios.Redirecionar("/WebForms/PopUp/PopUpDetalheSolicitacaoDet3.aspx", AcoesPagina.Consultar, "Id", drSelecionada.IDSOLICITACAO.ToString()));
                }
                else if (drSelecionada.IDLAYOUT == 4)
                {
                    Lib.PopUpModalDX.CriarPopupModal(this.popUp, 550, 800, true, true, PopupVerticalAlign.WindowCenter, "Detalhe", Utilitarios.Redirecionar("/WebForms/PopUp/PopUpDetalheSolicitacaoDet4.aspx", AcoesPagina.Consultar, "Id", drSelecionada.IDSOLICITACAO.ToString()));
                }
                else if (drSelecionada.IDLAYOUT == 5)
                {
                    Lib.PopUpModalDX.CriarPopupModal(this.popUp, 550, 800, true, true, PopupVerticalAlign.WindowCenter, "Detalhe", Utilitarios.Redirecionar("/WebForms/PopUp/PopUpDetalheSolicitacaoDet5.aspx", AcoesPagina.Consultar, "Id", drSelecionada.IDSOLICITACAO.ToString()));
                }
                else if (drSelecionada.IDLAYOUT == 7)
                {
                    Lib.PopUpModalDX.CriarPopupModal(this.popUp, 550, 800, true, true, PopupVerticalAlign.WindowCenter, "Detalhe", Utilitarios.Redirecionar("/WebForms/PopUp/PopUpDetalheSolicitacaoDet7.aspx", AcoesPagina.Consultar, "Id", drSelecionada.IDSOLICITACAO.ToString()));
                }
                else if (drSelecionada.IDLAYOUT == 8)
                {
                    Lib.PopUpModalDX.CriarPopupModal(this.popUp, 550, 800, true, true, PopupVerticalAlign.WindowCenter, "Detalhe", Utilitarios.Redirecionar("/WebForms/PopUp/PopUpDetalheSolicitacaoDet8.aspx", AcoesPagina.Consultar, "Id", drSelecionada.IDSOLICITACAO.ToString()));
                }
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(this.txtDataFinal, Utilitarios.MensagemErro(ex));
            }
        }

        /// <summary>
        /// Inside one Oracle transaction, the request is set to situation 0 with the current time,
        /// and its processing row is deleted. The search then runs again so the grid shows the new
        /// situation. If any step fails, nothing is committed and the error reaches the outer
        /// alert.
        /// </summary>
        private void Cancelar(DsITGSOLICITACAO.ITGSOLICITACAORow drSelecionada)
        {
            try
            {
                using (OracleConnection connection = new OracleConnection(ConfigurationManager.ConnectionStrings["ConnectionStringOracleProvider"].ConnectionString))
                {
                    OracleTransaction trans = null;
                    try
                    {
                        connection.Open();
                        trans = connection.BeginTransaction();

                        Classes.ItgSolicitacao.ITGSOLICITACAO dlSolicitacao = new Classes.ItgSolicitacao.ITGSOLICITACAO();

                        drSelecionada.BeginEdit();
                        drSelecionada.SITUACAO = 0;
                        drSelecionada.DATASITUACAO = DateTime.Now;

                        dlSolicitacao.Gravar(drSelecionada, AcoesPagina.Alterar, connection, trans);

                        Classes.ItgProcessamento.ITGPROCESSAMENTO dlProcessamento = new Classes.ItgProcessamento.ITGPROCESSAMENTO();
                        // The processing row is read through the "ConnectionString" entry, not
                        // through the open connection and transaction.
                        DsITGPROCESSAMENTO.ITGPROCESSAMENTORow drProcessamentoSelecionado = dlProcessamento.GetItgProcessamentoFindByIdSolicitacao(drSelecionada.IDSOLICITACAO.ToString(), 
                                                                                                                                                    ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);

                        // --> Deleta o registro da tabela de processamento
                        dlProcessamento.Gravar(drProcessamentoSelecionado, AcoesPagina.Excluir, connection, trans);
                        trans.Commit();

                        this.Consultar();
                    }
                    catch (Exception ex)
                    {
                        if (trans != null)
                        {
                            trans.Rollback();
                        }
                        // The listed row goes back to its stored values, as the database did.
                        drSelecionada.CancelEdit();
                        throw new Exception(ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(this.txtDataFinal, Utilitarios.MensagemErro(ex));
            }
        }

        /// <summary>
        /// Colours only the DESCSITUACAO cells: ERRO is tomato and PRONTA is pale green. Every
        /// other situation keeps the default colour.
        /// </summary>
        protected void grdConsulta_HtmlDataCellPrepared(object sender, ASPxGridViewTableDataCellEventArgs e)
        {
            if (e.DataColumn.FieldName == "DESCSITUACAO")
            {
                if (e.CellValue.ToString() == "ERRO")
                {
                    e.Cell.ForeColor = System.Drawing.Color.Tomato;
                }
                else if (e.CellValue.ToString() == "PRONTA")
                {
                    e.Cell.ForeColor = System.Drawing.Color.PaleGreen;
                }
            }
        }

        protected void grdConsulta_CommandButtonInitialize(object sender, ASPxGridViewCommandButtonEventArgs e)
        {

        }
    }
}
