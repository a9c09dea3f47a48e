/*
 * Shows the detail rows of one request, picked by the Id query string, in a pop-up and lets the
 * user download that request's CSV file. On first load the request's situation decides the view: 3
 * loads the detail table into view state and shows the grid and download button, and 4 shows the
 * stored error text instead. Postbacks rebind the grid from the view-state copy rather than
 * querying again. The download button is registered for a full postback so the file response can
 * replace the page output.
 */
using System;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView;
using System.IO;
using Utils.Classes;
using Integrador.Classes.ItgSolicitacaoDet8;
using System.Configuration;
using Integrador.Classes.ItgSolicitacao;
using System.Web.UI;

namespace Integrador.WebForms.PopUp
{
    public class PopUpDetalheSolicitacaoDet8 : System.Web.UI.Page
    {
        protected ASPxGridView grdConsulta;
        protected System.Web.UI.WebControls.Label lblTituloDescErro;
        protected System.Web.UI.WebControls.Label lblDescErro;
        protected ASPxButton btnBaixar;
        protected ASPxButton btnVoltar;

        #region Gets and Sets

        /// <summary>
        /// The request id is read from the query string only on first load, so it is kept in
        /// ViewState for later postbacks such as the download.
        /// </summary>
        private decimal codigo
        {
            get { return (decimal)Utilitarios.GetViewState(ViewState, "codigo", false); }
            set { Utilitarios.AddViewState(ViewState, "codigo", value); }
        }

        /// <summary>
        /// Stays null unless the situation was 3; Bind copes with that by disabling the download
        /// button.
        /// </summary>
        private Classes.ItgSolicitacaoDet8.DsITGSOLICITACAODET8.ITGSOLICITACAODET8_CONSULTADataTable dtDados
        {
            get { return (Classes.ItgSolicitacaoDet8.DsITGSOLICITACAODET8.ITGSOLICITACAODET8_CONSULTADataTable)Utilitarios.GetViewState(ViewState, "dtDados", false); }
            set { Utilitarios.AddViewState(ViewState, "dtDados", value); }
        }

        #endregion Gets and Sets

        #region Eventos

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    ((ControleAcesso.Library.MasterPages.PopUp)Master).Titulo = "Detalhe da Solicitação";

                    // decimal.Parse throws when Id is missing or not numeric, and the catch below
                    // turns that into an alert.
                    codigo = decimal.Parse(Request.QueryString["Id"]);
                    PreparaForm();
                }
                else
                {
                    // DataSource is not kept between requests, so the grid is rebound from the
                    // view-state table on every postback.
                    Bind();
                }

                // This runs on every request so the download click always does a full postback,
                // which lets Baixar write the file directly to the response.
                ScriptManager.GetCurrent(this).RegisterPostBackControl(btnBaixar);
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(btnBaixar, Utilitarios.MensagemErro(ex));
            }
        }

        protected void btnBaixar_Click(object sender, EventArgs e)
        {
            Baixar();
        }

        protected void btnVoltar_Click(object sender, EventArgs e)
        {
            // Closes the pop-up by calling Hide on the popUp object of the parent window that
            // hosts this page.
            string script = @"
                function Retorno() 
                {  
                    window.parent.popUp.Hide();
                }; 
                Retorno();";

            // The key includes ClientID so the script is registered once per page instance.
            ScriptManager.RegisterStartupScript(this, GetType(), "Retorno_" + this.ClientID, script, true);
        }
        #endregion Eventos

        #region Metodos

        private void PreparaForm()
        {
            try
            {
                string strDS = ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;

                ITGSOLICITACAO itgsolicitacao = new ITGSOLICITACAO();
                DsITGSOLICITACAO.ITGSOLICITACAORow rowsolicitacao = itgsolicitacao.GetItgSolicitacaoFindByIdSolicitacao(codigo.ToString(), null, strDS);

                // Only situations 3 and 4 change the controls; any other value leaves the
                // visibility set in the markup.
                if (rowsolicitacao.SITUACAO == 3)
                {
                    ITGSOLICITACAODET8 itgdet8 = new ITGSOLICITACAODET8();
                    dtDados = itgdet8.GetItgSolicitacaoDet8(rowsolicitacao.IDSOLICITACAO.ToString(), strDS);

                    Bind();

                    lblDescErro.Visible = false;
                    lblTituloDescErro.Visible = false;
                    grdConsulta.Visible = true;
                    btnBaixar.Visible = true;
                }
                else if (rowsolicitacao.SITUACAO == 4)
                {
                    lblDescErro.Text = rowsolicitacao.DESCERRO.ToString();
                    lblDescErro.Visible = true;
                    lblTituloDescErro.Visible = true;
                    grdConsulta.Visible = false;
                    btnBaixar.Visible = false;
                }
            }
            catch (Exception ex)
            {
                // The error is rethrown with its message so the catch in Page_Load shows it as an
                // alert.
                throw new Exception(ex.Message);
            }
        }

        private void Bind()
        {
            try
            {
                grdConsulta.KeyFieldName = "NUMEROLINHA";
                grdConsulta.DataSource = dtDados;
                grdConsulta.DataBind();

                // Download is enabled only when at least one detail row exists, so a null or empty
                // table disables it.
                btnBaixar.Enabled = (dtDados != null && dtDados.Rows.Count > 0);

            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(btnBaixar, Utilitarios.MensagemErro(ex));
            }
        }

        private void Baixar()
        {
            try
            {
                string strDS = ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;

                ITGSOLICITACAO itgsolicitacao = new ITGSOLICITACAO();
                // The request row is read again here because the file path depends on its id and
                // layout.
                DsITGSOLICITACAO.ITGSOLICITACAORow rowsolicitacao = itgsolicitacao.GetItgSolicitacaoFindByIdSolicitacao(codigo.ToString(), null, strDS);

                // Example: IDSOLICITACAO 57 and IDLAYOUT 8 give
                // Library/Arquivos/Solicitacao/57/57-008.csv under the application base directory,
                // with the layout padded to three digits.
                FileInfo fi = new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Library", "Arquivos", "Solicitacao", rowsolicitacao.IDSOLICITACAO.ToString(), rowsolicitacao.IDSOLICITACAO.ToString() + "-" + rowsolicitacao.IDLAYOUT.ToString().PadLeft(3, '0') + ".csv"));

                Response.Clear();
                Response.AddHeader("Content-Disposition", "attachment; filename=" + fi.Name);
                // fi.Length throws if the file does not exist, so a missing file ends in the alert
                // below before any content is written.
                Response.AddHeader("Content-Length", fi.Length.ToString());
                Response.ContentType = "application/octet-stream";
                Response.WriteFile(fi.FullName);

                // Ending the response stops page rendering, so no page markup is added after the
                // file bytes.
                Response.End();

            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(btnBaixar, Utilitarios.MensagemErro(ex));

            }
        }

        #endregion
    }
}
