/*
 * Runs the web form that creates, edits or views one access item. On first load it fills the
 * module and object-type lists, applies the field rules for the selected type, and then runs the
 * include, edit or view setup according to the page action. Edit and view take the row from
 * DadosPesquisa by the Id query string, copy it into the controls, rebuild the parent list for the
 * row's module and reselect the stored parent. Saving clears the fields the chosen type does not
 * use, validates the form, saves through ITEMACESSO, and then returns to the search page or
 * reopens an empty form.
 */
using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using ControleAcesso.Classes;
using ControleAcesso.Classes.ItemAcesso;
using ControleAcesso.Classes.Modulo;
using ControleAcesso.Library.MasterPages;
using Lib;
using Utils.Classes;

namespace ControleAcesso.WebForms.ItemAcesso
{
    public class CadItemAcesso : CadastroBase
    {
        /// <summary>
        /// Search page that closing and save-and-close redirect to, with the current Id attached
        /// when one is known.
        /// </summary>
        public const string PaginaConsulta = "/WebForms/ItemAcesso/ConsItemAcesso.aspx";
        /// <summary>
        /// Key of the record being edited or viewed, parsed from the Id query string; it is set
        /// only during the first-load setup of that request.
        /// </summary>
        private decimal codigo;

        protected Label Label6;
        protected Utils.Controls.TextBoxUtils txtCodigo;
        protected Label Label7;
        protected Utils.Controls.DropDownListUtils ddlModulo;
        protected Label Label9;
        protected Utils.Controls.DropDownListUtils ddlTipoObj;
        protected Label Label3;
        protected Utils.Controls.DropDownListUtils ddlPermissaoPai;
        protected Label Label8;
        protected Utils.Controls.TextBoxUtils txtDesc;
        protected Label Label10;
        protected Utils.Controls.TextBoxUtils txtNomeObj;
        protected Label Label11;
        protected Utils.Controls.TextBoxUtils txtImagemAtiva;
        protected Label Label12;
        protected Utils.Controls.TextBoxUtils txtImagemDesat;
        protected Label Label13;
        protected Utils.Controls.TextBoxUtils txtImagemHover;
        protected Label Label1;
        protected Utils.Controls.TextBoxUtils txtSequencia;
        protected Label Label4;
        protected Utils.Controls.TextBoxUtils txtUrl;
        protected Label Label2;
        protected Utils.Controls.RadioButtonListUtils rbExibeMenu;
        protected Label Label5;
        protected Utils.Controls.RadioButtonListUtils rbSituacao;
        protected DevExpress.Web.ASPxPopupControl.ASPxPopupControl popUp;
        protected DevExpress.Web.ASPxEditors.ASPxButton btnSalvarNovo;
        protected DevExpress.Web.ASPxEditors.ASPxButton btnSalvarFechar;
        protected DevExpress.Web.ASPxEditors.ASPxButton btnHistorico;
        protected DevExpress.Web.ASPxEditors.ASPxButton btnFechar;

        protected void Page_Load(object sender, EventArgs e)
        {
            // On postbacks the enabled and required flags are recomputed from the posted type
            // before click handlers run, so a save is checked against the type currently selected.
            if (!IsPostBack)
            {
                CarregaComboBox();
                // This first pass uses the list's default type; the edit and view setups run it
                // again after the stored row has set the type.
                ControlaComportamento(ddlTipoObj.SelectedValue);
                // Any action other than Criar, Editar or Visualizar leaves the form without a
                // title or data setup.
                switch(Utilitarios.GetAcao())
                {
                    case AcoesPagina.Criar        : PreparaInclusao(); break;
                    case AcoesPagina.Editar       : PreparaAlteracao(); break;
                    case AcoesPagina.Visualizar   : PreparaVisualizacao(); break;
                }
                ScriptManager.GetCurrent(this.Page).SetFocus(this.ddlModulo);
            }
            else
                ControlaComportamento(ddlTipoObj.SelectedValue);
        }

        /// <summary>
        /// Both save buttons share Salvar; the flag only decides where Salvo sends the user
        /// afterwards.
        /// </summary>
        protected void btnSalvarNovo_Click (object sender, EventArgs e) { Salvar(false); }
        protected void btnSalvarFechar_Click(object sender, EventArgs e) { Salvar(true); }

        protected void btnHistorico_Click(object sender, EventArgs e)
        {
            ChamaPopupHistorico(DominioCA.DomFuncionalidadeModuloCA.Cadastrar_Item_Acesso, "Item de Acesso");
        }

        protected void btnFechar_Click(object sender, EventArgs e)
        {
            // An empty code box means no saved record is on screen, so the search page opens
            // without an Id filter.
            if (txtCodigo.Text != string.Empty)
                Response.Redirect(Utilitarios.Redirecionar(PaginaConsulta, AcoesPagina.Consultar, "Id", txtCodigo.Text));
            else
                Response.Redirect(Utilitarios.Redirecionar(PaginaConsulta, AcoesPagina.Consultar));
        }

        /// <summary>
        /// Changing the module rebuilds the parent list, which drops any parent chosen for the
        /// previous module.
        /// </summary>
        protected void ddlModulo_SelectedIndexChanged(object sender, EventArgs e) { MontaComboPai(); }

        protected void ddlTipoObj_SelectedIndexChanged(object sender, EventArgs e) { ControlaComportamento(ddlTipoObj.SelectedValue);  }

        private void CarregaComboBox()
        {
            MODULO claModulo = new MODULO();
            // The fourth argument to GetListaModulo is 1 only when the action is Editar and null
            // otherwise.
            ddlModulo.Items.AddRange(claModulo.GetListaModulo(null, null, null, (Utilitarios.GetAcao() == AcoesPagina.Editar) ? 1 : (int?)null));
            
            // The type list is emptied before the domain values are added, so it holds only those
            // values.
            ddlTipoObj.Items.Clear();
            ddlTipoObj.Items.AddRange(DominioCA.GetDominio(DominioCA.Dominios.DomTipoObjItemAcesso));
        }


        private void MontaComboPai()
        {
            
            // Cleared first so parents of two modules never mix; when the selected module's text
            // is empty the list stays empty.
            ddlPermissaoPai.Items.Clear();

            if (ddlModulo.SelectedItem.Text != string.Empty)
            {
                ITEMACESSO claPai = new ITEMACESSO();
                ddlPermissaoPai.Items.AddRange(claPai.GetListaItemAcessoPai(ddlModulo.SelectedValue));
            }
        }

        private void PreparaAlteracao()
        {
            try
            {
                ((Cadastro)Master).Titulo = "Alterar Itens de Acesso";
                codigo = Convert.ToDecimal(Request.QueryString["Id"]);
                // The row is taken from the cached search table, not reloaded; if no row has this
                // key, rw is null, and the later indexer throws into the catch, which shows the
                // error as an alert.
                DsITEMACESSO.ITEMACESSORow rw = ((DsITEMACESSO.ITEMACESSODataTable)DadosPesquisa).FindByIDITEMACESSO(codigo);
                Utilitarios.PreparaAlteracao(this.Page, rw);
                
                // The controls now hold the stored values, so the field rules are recomputed for
                // the stored type and the parent list is rebuilt for the stored module.
                ControlaComportamento(ddlTipoObj.SelectedValue);
                MontaComboPai();

                // A parent is selected only when the row has one and it appears in the rebuilt
                // list; otherwise the list keeps its default selection.
                if (rw["IDPERMISSAOPAI"] != DBNull.Value)
                {
                    ListItem listItem = ddlPermissaoPai.Items.FindByValue(rw.IDPERMISSAOPAI.ToString());                    
                    if (listItem != null)
                        ddlPermissaoPai.SelectedValue = listItem.Value;
                }
            }
            catch (Exception e) { Utilitarios.Alerta(txtCodigo, Utilitarios.MensagemErro(e)); }
        }

        

        private void PreparaVisualizacao()
        {
            try
            {
                ((Cadastro)Master).Titulo = "Visualizar Itens de Acesso";
                codigo = Convert.ToDecimal(Request.QueryString["Id"]);
                DsITEMACESSO.ITEMACESSORow rw = ((DsITEMACESSO.ITEMACESSODataTable)DadosPesquisa).FindByIDITEMACESSO(codigo);
                Utilitarios.PreparaVisualizacao(this.Page, rw);

                // Same order as in editing: rules for the stored type, the parent list for the
                // stored module, then the stored parent.
                ControlaComportamento(ddlTipoObj.SelectedValue);
                MontaComboPai();

                if (rw["IDPERMISSAOPAI"] != DBNull.Value)
                {
                    ListItem listItem = ddlPermissaoPai.Items.FindByValue(rw.IDPERMISSAOPAI.ToString());
                    if (listItem != null)
                        ddlPermissaoPai.SelectedValue = listItem.Value;
                }

                // View mode disables both save buttons; history and close stay active.
                btnSalvarFechar.Enabled = false;
                btnSalvarNovo.Enabled = false;
            }
            catch (Exception e) { Utilitarios.Alerta(txtCodigo, Utilitarios.MensagemErro(e)); }
        }


        private void PreparaInclusao()
        {
            try
            {                
                ((Cadastro)Master).Titulo = "Incluir Itens de Acesso";
                // The parent list is filled from the module selected at this point, before the
                // generic include setup runs.
                MontaComboPai();
                Utilitarios.PreparaInclusao(this.Page);
                // A new record has no Id yet to pass to the history query, so history is disabled.
                this.btnHistorico.Enabled = false;
            }
            catch (Exception e) { Utilitarios.Alerta(txtCodigo, Utilitarios.MensagemErro(e)); }
        }


        /// <summary>
        /// Enables fields by object type. Example: "1" sets isMnuPag and isPag, so URL is enabled
        /// and required, and sequence, show-in-menu and parent are enabled, while name and images
        /// are off. "3" enables URL without requiring it, enables and requires the name, and
        /// disables the rest. An empty type disables every field that depends on the type.
        /// </summary>
        private void ControlaComportamento(string TipoObj)
        {
            if (TipoObj != string.Empty)
            {
                bool isMnuPag        = ( Convert.ToInt32(TipoObj) == 0 || 1 == Convert.ToInt32(TipoObj)  );
                bool isPag           = ( 1 == Convert.ToInt32(TipoObj) );
                bool isObjInterno    = ( 2 == Convert.ToInt32(TipoObj) );
                bool isObjCallCenter = ( 3 == Convert.ToInt32(TipoObj) );                

                txtUrl.Enabled        = (isPag || isObjInterno || isObjCallCenter);
                txtUrl.Required       = (isPag || isObjInterno );

                txtSequencia.Enabled  = ( isMnuPag );                
                rbExibeMenu.Enabled   = ( isMnuPag );
                ddlPermissaoPai.Enabled = ( isMnuPag );
                txtNomeObj.Enabled    = ( isObjInterno || isObjCallCenter );
                txtNomeObj.Required   = ( isObjInterno || isObjCallCenter );
                
                txtImagemAtiva.Enabled = ( isObjInterno );
                txtImagemDesat.Enabled = ( isObjInterno );
                txtImagemHover.Enabled = ( isObjInterno );
            }
            else
            {
                
                txtUrl.Enabled          = false;
                txtSequencia.Enabled    = false;
                rbExibeMenu.Enabled     = false;
                ddlPermissaoPai.Enabled = false;
                txtNomeObj.Enabled      = false;
                txtImagemAtiva.Enabled  = false;
                txtImagemDesat.Enabled  = false;
                txtImagemHover.Enabled  = false;
            }
        }

        /// <summary>
        /// Overwrites fields the selected type does not use, so input typed under another type is
        /// not saved. Type 3 resets sequence to "0", show-in-menu to "0", clears the parent and the
        /// images, and keeps URL and name.
        /// </summary>
        private void ValidaRegrasPreenchimentoTipoObjeto()
        {
            if (ddlTipoObj.SelectedValue != string.Empty)
            {
                if (Convert.ToInt32(ddlTipoObj.SelectedValue) == 3)
                {
                    txtSequencia.Text = "0";
                    ddlPermissaoPai.SelectedValue = string.Empty;
                    rbExibeMenu.SelectedValue = "0";
                    txtImagemAtiva.Text = string.Empty;
                    txtImagemDesat.Text = string.Empty;
                    txtImagemHover.Text = string.Empty;                    
                    
                } else if (Convert.ToInt32(ddlTipoObj.SelectedValue) == 2)
                {
                    rbExibeMenu.SelectedValue = "0";
                    txtSequencia.Text = "0";
                    ddlPermissaoPai.SelectedValue = string.Empty;

                }
                else if (Convert.ToInt32(ddlTipoObj.SelectedValue) == 0)
                {
                    txtUrl.Text = string.Empty;
                    txtNomeObj.Text = string.Empty;
                    txtImagemAtiva.Text = string.Empty;
                    txtImagemDesat.Text = string.Empty;
                    txtImagemHover.Text = string.Empty;                    

                } else if (Convert.ToInt32(ddlTipoObj.SelectedValue) == 1)
                {
                    txtNomeObj.Text = string.Empty;
                    txtImagemAtiva.Text = string.Empty;
                    txtImagemDesat.Text = string.Empty;
                    txtImagemHover.Text = string.Empty;                    
                }
            }
        }

        private void Salvar(bool fechar)
        {

            // The clearing step runs first, so validation and the save see only the values that
            // belong to the chosen type.
            ValidaRegrasPreenchimentoTipoObjeto();


            string msg = Utilitarios.ValidaPreenchimento(this.Page);

            // An empty message means the form passed validation; otherwise the message is shown
            // and nothing is saved.
            if (msg == string.Empty)
            {
                ITEMACESSO claItemAcesso = new ITEMACESSO();
                // Salvo runs only when ITEMACESSO.Salvar returns true; it gets the company, user,
                // module acronym, client host and request URL along with the page.
                if (claItemAcesso.Salvar(this.Page ,IdEmpresaLogada.ToString(), IdUsuarioLogado.ToString(), this.txtDesc, SiglaModulo, this.Page.Request.UserHostName, Page.Request.Url.ToString()))                    
                    Salvo(fechar);
            }
            else
                Utilitarios.Alerta(txtCodigo, msg);
        }

        /// <summary>
        /// With fechar true it refreshes the application buttons, clears the master's Salvo flag
        /// and returns to the search page. Otherwise it sets Salvo to true and reloads this same
        /// path with Inserir, for a fresh entry.
        /// </summary>
        private void Salvo(bool fechar)
        {
            if (fechar)
            {
                ITEMACESSO claItemAcesso = new ITEMACESSO();
                claItemAcesso.AtualizarBotoesAplicacao(this.Page, SiglaModulo, true);
                ((Cadastro)Master).Salvo = null;

                // The Id comes from the query string, so after a new record is saved and closed
                // the search page opens without a filter.
                if (Request.QueryString["Id"] != null)
                    Response.Redirect(Utilitarios.Redirecionar(PaginaConsulta, AcoesPagina.Consultar, "Id", Request.QueryString["Id"]));
                else
                    Response.Redirect(Utilitarios.Redirecionar(PaginaConsulta, AcoesPagina.Consultar));

            }
            else
            {
                ((Cadastro)Master).Salvo = true;
                Response.Redirect(Utilitarios.Redirecionar(this.Page.Request.Path, AcoesPagina.Inserir));
            }
        }

        /// <summary>
        /// Builds the audit query: module acronym, functionality as its integer value, the record
        /// Id, the title and GeraPostBackVolta "n". It opens that page in a modal popup sized 470
        /// and 770 and centered in the window; any failure is shown as an alert.
        /// </summary>
        private void ChamaPopupHistorico(DominioCA.DomFuncionalidadeModuloCA funcionalidade, string tituloPopup)
        {
            try
            {
                Hashtable ht = new Hashtable();

                ht.Add("Sigla", SiglaModulo);
                ht.Add("Func", ((int)funcionalidade).ToString());
                ht.Add("Id1", Request.QueryString["Id"]);
                ht.Add("Titulo", tituloPopup);
                ht.Add("GeraPostBackVolta", "n");

                PopUpModalDX.CriarPopupModal(popUp, 470, 770, true, true, DevExpress.Web.ASPxClasses.PopupVerticalAlign.WindowCenter, "Histórico", Utilitarios.Redirecionar("/ControleAcesso/WebForms/Auditoria/ConsAuditoria.aspx", AcoesPagina.Consultar, ht));

            }
            catch (Exception e)
            { Utilitarios.Alerta(txtCodigo, Utilitarios.MensagemErro(e)); }
        }
    }
}
