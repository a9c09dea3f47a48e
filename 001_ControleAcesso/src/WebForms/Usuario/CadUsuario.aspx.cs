/*
 * Drives a web form that creates, edits or shows one user and the departments linked to that user.
 * On first load it fills the company and department lists, prepares the form for the action read
 * by Utilitarios.GetAcao, and loads the user's department and profile tables into session, and
 * later postbacks rebind the grid from that session table. Adding, removing or changing the status
 * of departments only edits the session table. Nothing is stored until Salvar validates the form,
 * checks the login and emails a generated password for new users, then hands both tables to
 * USUARIO.SalvarUsuario and redirects to the query page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web.UI;
using DevExpress.Web.ASPxGridView;
using Lib;
using System.Web.Security;
using ControleAcesso.Classes.Usuario;
using ControleAcesso.Classes.Departamento;
using ControleAcesso.Classes.Parametro;
using ControleAcesso.Classes.Empresa;
using Utils.Classes;
using Utils.Controls;
using DevExpress.Web.ASPxPopupControl;
using DevExpress.Web.ASPxEditors;
using ControleAcesso.Library.MasterPages;
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.ASPxTabControl;
using System.Net.Mail;
using ControleAcesso.Classes;
using static ControleAcesso.Classes.DominioCA;

namespace ControleAcesso.WebForms.Usuario
{
    /// <summary>
    /// Registration page for users; relies on CadastroBase for DadosPesquisa, IdEmpresaLogada,
    /// IdUsuarioLogado and SiglaModulo.
    /// </summary>
    public class CadUsuario : CadastroBase
    {
        /// <summary>
        /// Every exit from this page (close or successful save) redirects here with the Consultar
        /// action.
        /// </summary>
        public const string PaginaConsulta = "/WebForms/Usuario/ConsUsuario.aspx";

        protected ASPxPageControl Paginas;
        protected ContentControl ContentControl1;
        protected System.Web.UI.WebControls.Label Label6;
        protected TextBoxUtils txtCodigo;
        protected System.Web.UI.WebControls.Label Label12;
        protected RadioButtonListUtils rbTipoAcesso;
        protected System.Web.UI.WebControls.Label Label8;
        protected TextBoxUtils txtNomeCompleto;
        protected System.Web.UI.WebControls.Label Label13;
        protected TextBoxUtils txtCPF;
        protected System.Web.UI.WebControls.Label Label1;
        protected TextBoxUtils txtEmail;
        protected System.Web.UI.WebControls.Label lblLogin;
        protected TextBoxUtils txtLogin;
        protected System.Web.UI.WebControls.Label Label9;
        protected RadioButtonListUtils rbSituacao;
        protected System.Web.UI.WebControls.Label Label10;
        protected RadioButtonListUtils rbAltSenha;
        protected TextBoxUtils txtSenha;
        protected ContentControl ContentControl3;
        protected System.Web.UI.WebControls.Label Label7;
        protected DropDownListUtils ddlEmpresa;
        protected System.Web.UI.WebControls.Label Label11;
        protected DropDownListUtils ddlDepartamento;
        protected ASPxButton btnAdd;
        protected ASPxGridView grdItem;
        protected ASPxButton btnExcluir;
        protected ASPxPopupControl popUp;
        protected ASPxButton btnSalvarFechar;
        protected ASPxButton btnHistorico;
        protected ASPxButton btnFechar;

        /// <summary>
        /// Session-backed department links of the user being edited, bound to grdItem. The key is
        /// suffixed with the Id query value so pages editing different users keep separate tables;
        /// on inclusion there is no Id and the suffix is empty.
        /// </summary>
        private DsUSUARIO.USUARIODEPARTAMENTODataTable usuarioDepartamento
        {
            get { return Utilitarios.GetSession<DsUSUARIO.USUARIODEPARTAMENTODataTable>(Page, "usuarioDepartamento" + Request.QueryString["Id"]); }
            set { Utilitarios.AddSession<DsUSUARIO.USUARIODEPARTAMENTODataTable>(Page, "usuarioDepartamento" + Request.QueryString["Id"], value); }
        }
        /// <summary>
        /// Session-backed profile links of the user; never shown on this page, but filled on first
        /// load, extended for access type "2" on inclusion, and passed to SalvarUsuario.
        /// </summary>
        private DsUSUARIO.USUARIOPERFILDataTable usuarioPerfil
        {
            get { return Utilitarios.GetSession<DsUSUARIO.USUARIOPERFILDataTable>(Page, "usuarioPerfil" + Request.QueryString["Id"]); }
            set { Utilitarios.AddSession<DsUSUARIO.USUARIOPERFILDataTable>(Page, "usuarioPerfil" + Request.QueryString["Id"], value); }
        }
        /// <summary>
        /// Id of the user in ViewState: -1 on inclusion, the query Id on edit or view, and the id
        /// returned by SalvarUsuario after saving. The getter falls back to 0 when the cast fails,
        /// for example before any value was stored. It also prefixes every CompositeKey.
        /// </summary>
        private decimal idUsuario
        {
            get
            {
                try
                {
                    return (decimal)Utilitarios.GetViewState(ViewState, "idUsuario");
                }
                catch
                {
                    return 0;
                }
            }
            set { Utilitarios.AddViewState(ViewState, "idUsuario", value); }
        }
        /// <summary>
        /// True only in view mode; BindItens reads it on every rebind so btnExcluir stays disabled
        /// after postbacks. Absent means false.
        /// </summary>
        private bool Visualizacao
        {
            get
            {
                if (Utilitarios.GetViewState(ViewState, "VISUALIZACAO") == null) return false;
                else return (bool)Utilitarios.GetViewState(ViewState, "VISUALIZACAO");
            }
            set { Utilitarios.AddViewState(ViewState, "VISUALIZACAO", value); }
        }
        /// <summary>
        /// Whether the logged user may pick another company, set once in PreencheCombos; when false
        /// BindItens disables ddlEmpresa. Absent means false.
        /// </summary>
        private bool MulTiplasEmpresa
        {
            get
            {
                if (Utilitarios.GetViewState(ViewState, "MulTiplasEmpresa") == null) return false;
                else return (bool)Utilitarios.GetViewState(ViewState, "MulTiplasEmpresa");
            }
            set { Utilitarios.AddViewState(ViewState, "MulTiplasEmpresa", value); }
        }

        /// <summary>
        /// On the first request it prepares the form and loads the session tables; on postbacks it
        /// only rebinds the grid.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                Visualizacao = false;
                // Filling the lists first also sets MulTiplasEmpresa, which BindItens reads when
                // AtualizaItens runs below.
                PreencheCombos();
                // Any action other than these three leaves the form unprepared, but the items are
                // still loaded.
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

                // Loads both tables by idUsuario, so on inclusion the lookup runs with -1.
                AtualizaItens();
                Paginas.ActiveTabIndex = 0;
                ScriptManager.GetCurrent(Page).SetFocus(txtNomeCompleto);
            }
            else
            {
                // The grid is rebound on each postback so selection and row-update events see the
                // current session rows; skipped when the session table is missing.
                if (usuarioDepartamento != null) BindItens();
            }
        }

        protected void btnSalvarFechar_Click(object sender, EventArgs e)
        {
            Salvar(true);
        }
        protected void btnFechar_Click(object sender, EventArgs e)
        {
            // Passes the Id back when there is one so the query page can return to that user.
            if (Request.QueryString["Id"] != null)
            {
                Response.Redirect(Utilitarios.Redirecionar(PaginaConsulta,
                    AcoesPagina.Consultar,
                    "Id", Request.QueryString["Id"]));
            }
            else
            {
                Response.Redirect(Utilitarios.Redirecionar(PaginaConsulta,
                      AcoesPagina.Consultar, (Hashtable)null));
            }
        }

        /// <summary>
        /// Reloads the department list for the chosen company; rows already added keep the company
        /// name they were added with.
        /// </summary>
        protected void ddlEmpresa_SelectedIndexChanged(object sender, EventArgs e)
        {
            AtualizaDepartamento(decimal.Parse(ddlEmpresa.SelectedValue));
        }
        protected void btnExcluir_Click(object sender, EventArgs e)
        {
            ExcluiItemListagem();
        }
        /// <summary>
        /// Only the SITUACAO column is taken from the edit. EditarLinha has already applied it to
        /// the session row, so the event is cancelled to stop the grid writing to its data source
        /// on its own.
        /// </summary>
        protected void grdItem_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
        {
            EditarLinha(e.Keys["CompositeKey"].ToString(),
                        Convert.ToDecimal(e.NewValues["SITUACAO"]));
            e.Cancel = true;
        }
        protected void btnAdd_Click(object sender, EventArgs e)
        {
            grdItem.Selection.UnselectAll();
            AdicionaItemListagem();
        }

        protected void btnHistorico_Click(object sender, EventArgs e)
        {
            // Tab index 1 is the departments tab, so the history shown follows the tab in use.
            if (Paginas.ActiveTabIndex == 1)
                ChamaPopupHistorico(DomFuncionalidadeModuloCA.Cadastrar_Usuario_Departamento, "Departamentos do Usuário");
            else
                ChamaPopupHistorico(DomFuncionalidadeModuloCA.Cadastrar_Usuario, "Usuários");
        }


        /// <summary>
        /// Reads the Id from the query string, finds the row in the base class search result and
        /// fills the controls from it. A missing or non-numeric Id makes decimal.Parse throw, which
        /// ends in the alert below.
        /// </summary>
        private void PreparaAlteracao()
        {
            try
            {
                ((Cadastro)Master).Titulo = "Alterar Usuários";
                idUsuario = decimal.Parse(Request.QueryString["Id"]);

                DsUSUARIO.USUARIORow row = ((DsUSUARIO.USUARIODataTable)DadosPesquisa).FindByIDUSUARIO(idUsuario);

                Utilitarios.PreparaAlteracao(Page, row);

                // Login is editable only for access type "1"; for type "2" Salvar uses the CPF as
                // login.
                HabilitaLogin(rbTipoAcesso.SelectedValue == "1");
            }
            catch (Exception e)
            {
                Utilitarios.Alerta(txtNomeCompleto, Utilitarios.MensagemErro(e));
            }
        }
        private void PreparaInclusao()
        {
            try
            {
                ((Cadastro)Master).Titulo = "Incluir Usuários";
                // -1 marks a user not yet stored; CompositeKeys of rows added before saving start
                // with "-1".
                idUsuario = -1;

                Utilitarios.PreparaInclusao(Page);

                HabilitaLogin(rbTipoAcesso.SelectedValue == "1");

                // A record not yet saved has no history to show.
                btnHistorico.Enabled = false;
            }
            catch (Exception e)
            {
                Utilitarios.Alerta(txtNomeCompleto, Utilitarios.MensagemErro(e));
            }
        }
        /// <summary>
        /// Fills the controls read-only from the search result row and disables every button that
        /// changes data.
        /// </summary>
        private void PreparaVisualizacao()
        {
            try
            {
                ((Cadastro)Master).Titulo = "Visualizar Usuários";
                Visualizacao = true;
                idUsuario = decimal.Parse(Request.QueryString["Id"]);

                DsUSUARIO.USUARIORow row = ((DsUSUARIO.USUARIODataTable)DadosPesquisa).FindByIDUSUARIO(idUsuario);

                Utilitarios.PreparaVisualizacao(Page, row);

                btnSalvarFechar.Enabled = false;
                btnExcluir.Enabled = false;
                btnAdd.Enabled = false;
            }
            catch (Exception e)
            {
                Utilitarios.Alerta(txtNomeCompleto, Utilitarios.MensagemErro(e));
            }
        }

        /// <summary>
        /// Validates in a fixed order, and each failure shows an alert, switches to the tab holding
        /// the field, focuses it and returns without saving. On success it may send a password
        /// email before storing, then redirects. The fechar argument is not read.
        /// </summary>
        private void Salvar(bool fechar)
        {
            try
            {
                #region Validações
                if (txtNomeCompleto.Text == string.Empty)
                {
                    Utilitarios.Alerta(txtCodigo, "Informe o Nome do Usuário antes de continuar!");
                    Paginas.ActiveTabIndex = 0;
                    ScriptManager.GetCurrent(this.Page).SetFocus(txtNomeCompleto);
                    return;
                }
                if (txtCPF.Text == string.Empty)
                {
                    Utilitarios.Alerta(txtCodigo, "Informe o CPF do Usuário antes de continuar!");
                    Paginas.ActiveTabIndex = 0;
                    ScriptManager.GetCurrent(this.Page).SetFocus(txtCPF);
                    return;
                }
                if (!Validacoes.ValidarCPF(txtCPF.Text))
                {
                    Utilitarios.Alerta(txtCodigo, "O CPF informado não é Válido!");
                    Paginas.ActiveTabIndex = 0;
                    ScriptManager.GetCurrent(this.Page).SetFocus(txtCPF);
                    return;
                }
                if (txtEmail.Text == string.Empty)
                {
                    Utilitarios.Alerta(txtCodigo, "Informe o Email do Usuário antes de continuar!");
                    Paginas.ActiveTabIndex = 0;
                    ScriptManager.GetCurrent(this.Page).SetFocus(txtEmail);
                    return;
                }
                if (!Validacoes.ValidarEmail(txtEmail.Text))
                {
                    Utilitarios.Alerta(txtCodigo, "O Email informado não é Válido!");
                    Paginas.ActiveTabIndex = 0;
                    ScriptManager.GetCurrent(this.Page).SetFocus(txtEmail);
                    return;
                }
                // The login is mandatory only while the field is enabled, that is, for access type
                // "1".
                if (txtLogin.Text == string.Empty && txtLogin.Enabled)
                {
                    Utilitarios.Alerta(txtCodigo, "Informe o Login do Usuário antes de continuar!");
                    Paginas.ActiveTabIndex = 0;
                    ScriptManager.GetCurrent(this.Page).SetFocus(txtLogin);
                    return;
                }
                // Type "1" needs at least one department from the grid; type "2" gets its
                // department from a parameter on inclusion.
                if ((usuarioDepartamento == null || usuarioDepartamento.Rows.Count == 0) && rbTipoAcesso.SelectedValue == "1")
                {
                    Utilitarios.Alerta(txtCodigo, "Informe pelo menos um departamento para o Usuário.");
                    Paginas.ActiveTabIndex = 1;
                    ScriptManager.GetCurrent(this.Page).SetFocus(ddlDepartamento);
                    return;
                }
                #endregion

                // The normalized text is written back to the controls, so the user sees it if a
                // later step fails.
                txtNomeCompleto.Text = txtNomeCompleto.Text.ToUpper();
                txtEmail.Text = txtEmail.Text.ToLower();
                // For type "2" the login is the CPF after RemoveMask.
                if (rbTipoAcesso.SelectedValue == "2")
                    txtLogin.Text = Utilitarios.RemoveMask(txtCPF.Text);

                string senhaNova = string.Empty;
                string emailRemetente = string.Empty;
                string emailNomeRemetente = string.Empty;
                string emailSMTP = string.Empty;
                string emailUsuarioAut = string.Empty;
                string emailSenhaAut = string.Empty;
                USUARIO oUsuario = new USUARIO();

                #region Gera e configura senha para usuario incluido
                // Runs only for a new user with a login; the login must not belong to any stored
                // user.
                if (Utilitarios.GetAcao() == AcoesPagina.Incluir && txtLogin.Text != string.Empty)
                {
                    DsUSUARIO.USUARIODataTable dtUsuario = new DsUSUARIO.USUARIODataTable();
                    dtUsuario = oUsuario.GetUsuario(null, txtLogin.Text, null, null, null, null, null);
                    if (dtUsuario.Rows.Count > 0)
                    {
                        Utilitarios.Alerta(txtLogin, "Já Existe uma Usuário Cadastrado com esse Login [" + dtUsuario[0].NOMECOMPLETO.ToString() + "]");
                        return;
                    }
                    dtUsuario.Dispose();

                    // The plain password stays in senhaNova only for the email; the form keeps its
                    // MD5 hash as produced by FormsAuthentication.
                    senhaNova = oUsuario.GerarSenha();
                    txtSenha.Text = FormsAuthentication.HashPasswordForStoringInConfigFile(senhaNova, "md5");

                    // Busca SMTP e demais configurações para envio do email
                    PARAMETRO oParametro = new PARAMETRO();
                    emailRemetente = oParametro.GetValorParametro(IdEmpresaLogada.ToString(), SiglaModulo, null, null, "CADUSUARIOEMAILREMETENTE");
                    emailNomeRemetente = oParametro.GetValorParametro(IdEmpresaLogada.ToString(), SiglaModulo, null, null, "CADUSUARIOEMAILNOMEREMETENTE");
                    emailSMTP = oParametro.GetValorParametro(IdEmpresaLogada.ToString(), SiglaModulo, null, null, "CADUSUARIOEMAILSMTP");
                    emailUsuarioAut = oParametro.GetValorParametro(IdEmpresaLogada.ToString(), SiglaModulo, null, null, "CADUSUARIOEMAILUSUARIOAUT");
                    emailSenhaAut = oParametro.GetValorParametro(IdEmpresaLogada.ToString(), SiglaModulo, null, null, "CADUSUARIOEMAILSENHAAUT");

                    // All five mail settings must be filled, otherwise the save stops before
                    // anything is sent or stored.
                    if (emailRemetente.Equals(string.Empty) ||
                        emailNomeRemetente.Equals(string.Empty) ||
                        emailSMTP.Equals(string.Empty) ||
                        emailUsuarioAut.Equals(string.Empty) ||
                        emailSenhaAut.Equals(string.Empty))
                    {
                        Utilitarios.Alerta(txtLogin, "ATENÇÃO: As Configurações de Envio de Email para Usuários não foram definidas! Contate o Administrador do Sistema.");
                        return;
                    }

                    // Se for ESCOLAR, inclui Departamento e Perfil.
                    if (rbTipoAcesso.SelectedValue == "2")
                    {
                        string strIdDepartUsuarioEscolar = oParametro.GetValorParametro(IdEmpresaLogada.ToString(), SiglaModulo.ToString(), null, null, "DEPARTUSUARIOESCOLAR");
                        string strIdPerfilUsuarioEscolarSup = oParametro.GetValorParametro(IdEmpresaLogada.ToString(), SiglaModulo.ToString(), null, null, "PERFILUSUARIOESCOLARSUP");
                        // Both the department and the profile parameter are needed for type "2".
                        if (string.IsNullOrEmpty(strIdDepartUsuarioEscolar) || string.IsNullOrEmpty(strIdPerfilUsuarioEscolarSup))
                        {
                            Utilitarios.Alerta(txtLogin, "ATENÇÃO: As Configurações para o cadastro de Usuários Externos não foram definidas! Contate o Administrador do Sistema.");
                            return;
                        }

                        // Já na lista quando um salvar anterior falhou.
                        if (usuarioDepartamento.FindByCompositeKey(idUsuario.ToString() + strIdDepartUsuarioEscolar.ToString()) == null)
                            usuarioDepartamento.AddUSUARIODEPARTAMENTORow(idUsuario, decimal.Parse(strIdDepartUsuarioEscolar), 1, "XX", "XX", idUsuario.ToString() + strIdDepartUsuarioEscolar.ToString());
                        // As with the department above, the profile row is added only when its key
                        // is missing. Keys join idUsuario and the parameter text, e.g. "-1" and
                        // "7" give "-17".
                        if (usuarioPerfil.FindByCompositeKey(idUsuario.ToString() + strIdPerfilUsuarioEscolarSup.ToString()) == null)
                            usuarioPerfil.AddUSUARIOPERFILRow(idUsuario, decimal.Parse(strIdPerfilUsuarioEscolarSup), "XX", "XX", idUsuario.ToString() + strIdPerfilUsuarioEscolarSup.ToString());
                    }
                }
                #endregion

                #region Envia email com usuario e senha de acesso

                // Antes de gravar: se o envio falha, nada é gravado e o cadastro pode ser salvo de novo.
                if (Utilitarios.GetAcao() == AcoesPagina.Incluir)
                {
                    // A failure here surfaces as an exception caught below, so the alert is shown
                    // and the user is not saved.
                    EnviarEmailUsuario(txtLogin.Text, senhaNova, txtEmail.Text, emailRemetente, emailNomeRemetente, emailSMTP, emailUsuarioAut, emailSenhaAut);
                }
                #endregion

                #region Salva usuario
                // A fresh row from a new table goes to SalvarUsuario along with the page, both
                // session tables and the action; the returned id is used in the redirect.
                DsUSUARIO.USUARIODataTable usuarioDt = new DsUSUARIO.USUARIODataTable();
                DataRow row = usuarioDt.NewRow();

                idUsuario = oUsuario.SalvarUsuario(row, txtLogin.Text, IdEmpresaLogada.ToString(), IdUsuarioLogado.ToString(), SiglaModulo,
                    Page.Request.UserHostName, Page.Request.Url.ToString(), this.Page, usuarioDepartamento, usuarioPerfil, Utilitarios.GetAcao());
                #endregion
            }
            catch (Exception e)
            {
                Utilitarios.Alerta(txtCodigo, Utilitarios.MensagemErro(e));
                return;
            }
            ((Cadastro)Master).Salvo = null;
            // The redirects sit outside the try block, so the abort that Response.Redirect raises
            // to end the request is not caught and shown as an error. Only inclusion adds the
            // message about the email sent.
            if (Utilitarios.GetAcao() == AcoesPagina.Incluir)
            {
                Response.Redirect(Utilitarios.Redirecionar(PaginaConsulta,
                    AcoesPagina.Consultar,
                    "Id", idUsuario.ToString(),
                    "Msg", "Um email foi enviado para o usuário informando seu Login e Senha!"));
            }
            else
            {
                Response.Redirect(Utilitarios.Redirecionar(PaginaConsulta,
                    AcoesPagina.Consultar,
                    "Id", idUsuario.ToString()));
            }
        }

        /// <summary>
        /// Opens the audit query in a fixed-size modal popup, filtered by module, functionality and
        /// the user Id from the query string.
        /// </summary>
        private void ChamaPopupHistorico(DomFuncionalidadeModuloCA funcionalidade, string tituloPopup)
        {
            Hashtable tabela = new Hashtable();
            tabela.Add("Sigla", SiglaModulo);
            tabela.Add("Func", ((int)funcionalidade).ToString());
            tabela.Add("Id1", Request.QueryString["Id"]);
            tabela.Add("Titulo", tituloPopup);
            tabela.Add("GeraPostBackVolta", "n");

            // "n" in GeraPostBackVolta is handed to the audit page with the other values.
            PopUpModalDX.CriarPopupModal(popUp, 470, 770, true, true, PopupVerticalAlign.WindowCenter, "Histórico",
                Utilitarios.Redirecionar("/ControleAcesso/WebForms/Auditoria/ConsAuditoria.aspx", AcoesPagina.Consultar, tabela));
        }

        /// <summary>
        /// Fills the company list, records the multi-company permission and preselects the logged
        /// company with its departments.
        /// </summary>
        private void PreencheCombos()
        {
            try
            {
                EMPRESA empresa = new EMPRESA();

                ddlEmpresa.Items.Clear();
                ddlEmpresa.Items.AddRange(empresa.GetListaEmpresaTodas(null, null, 1));

                // The permission check uses the menu table kept in session under Sessoes.Menu.
                MulTiplasEmpresa = Seguranca.ControlaOperacaoRestrita(Page, "ADM_MULT_EMP", null,
                        (DataTable)SessionsRep.GetSession(this.Page, Sessoes.Menu));

                ddlEmpresa.SelectedValue = IdEmpresaLogada.ToString();
                AtualizaDepartamento((decimal)IdEmpresaLogada);
            }
            catch (Exception e)
            {
                Utilitarios.Alerta(ddlEmpresa, Utilitarios.MensagemErro(e));
            }

        }

        /// <summary>
        /// Replaces the department list with the departments of the given company; errors are shown
        /// as an alert on the list.
        /// </summary>
        private void AtualizaDepartamento(decimal idEmpresa)
        {
            try
            {
                DEPARTAMENTO depart = new DEPARTAMENTO();
                ddlDepartamento.Items.Clear();
                ddlDepartamento.Items.AddRange(depart.GetListaDepartamento(null, idEmpresa, null, 1));
            }
            catch (Exception e)
            {
                Utilitarios.Alerta(ddlDepartamento, Utilitarios.MensagemErro(e));
            }
        }

        /// <summary>
        /// Replaces both session tables with the stored links of idUsuario, discarding unsaved
        /// edits; only the first load calls it.
        /// </summary>
        private void AtualizaItens()
        {
            try
            {
                USUARIO user = new USUARIO();
                usuarioDepartamento = user.GetDepartamentoByUsuario(idUsuario);
                usuarioPerfil = user.GetPerfilByUsuario(idUsuario);
                BindItens();
            }
            catch (Exception e)
            {
                Utilitarios.Alerta(ddlEmpresa, Utilitarios.MensagemErro(e));
            }
        }

        /// <summary>
        /// Appends the selected department to the session table as an active row. The key joins
        /// user and department ids as text, e.g. user 15 and department 3 give "153", and the same
        /// key is used to reject duplicates.
        /// </summary>
        private void AdicionaItemListagem()
        {
            if (ddlDepartamento.SelectedValue == "")
            {
                Utilitarios.Alerta(ddlDepartamento, "Selecione o Departamento!");
                return;
            }
            try
            {
                decimal idDepartamento = decimal.Parse(ddlDepartamento.SelectedValue);

                if (usuarioDepartamento.FindByCompositeKey(System.Convert.ToString(idUsuario) + System.Convert.ToString(idDepartamento)) != null)
                {
                    Utilitarios.Alerta(ddlDepartamento, "Departamento já Relacionado na Listagem!");
                    return;
                }

                DsUSUARIO.USUARIODEPARTAMENTORow row = usuarioDepartamento.NewUSUARIODEPARTAMENTORow();

                row.IDUSUARIO = idUsuario;
                row.IDDEPARTAMENTO = idDepartamento;
                row.DESCDEPARTAMENTO = ddlDepartamento.SelectedItem.Text;
                // The company name comes from the current company list, which may differ from the
                // logged company when MulTiplasEmpresa allows.
                row.NOMEEMPRESA = ddlEmpresa.SelectedItem.Text;
                row.SITUACAO = 1;
                row.CompositeKey = idUsuario.ToString() + idDepartamento.ToString();

                usuarioDepartamento.AddUSUARIODEPARTAMENTORow(row);

                ddlDepartamento.SelectedIndex = -1;

                BindItens();
            }
            catch (Exception e)
            {
                Utilitarios.Alerta(ddlEmpresa, Utilitarios.MensagemErro(e));
            }
        }

        /// <summary>
        /// KeyFieldName must be CompositeKey because EditarLinha receives this key from the grid
        /// and looks rows up by it.
        /// </summary>
        private void BindItens()
        {
            try
            {
                grdItem.KeyFieldName = "CompositeKey";
                grdItem.DataSource = usuarioDepartamento;
                grdItem.DataBind();

                // Delete is allowed only outside view mode and when the table has rows.
                btnExcluir.Enabled = (!Visualizacao && (usuarioDepartamento != null && usuarioDepartamento.Rows.Count > 0));

                // This only ever disables the company list; nothing here enables it again.
                if (!MulTiplasEmpresa)
                    ddlEmpresa.Enabled = MulTiplasEmpresa;
            }
            catch (Exception e)
            {
                Utilitarios.Alerta(ddlEmpresa, Utilitarios.MensagemErro(e));
            }
        }

        /// <summary>
        /// Collects the IDDEPARTAMENTO of selected rows, rebuilds each CompositeKey with idUsuario
        /// and calls Delete on the matching session row.
        /// </summary>
        private void ExcluiItemListagem()
        {
            try
            {
                // Pego as keys selecionadas
                string keys = null;
                // Only visible rows are checked, so a selected row on a collapsed or filtered part
                // is skipped.
                for (int i = 0; i < grdItem.VisibleRowCount; i++)
                {
                    if (grdItem.Selection.IsRowSelected(i))
                        keys = keys + ";" + grdItem.GetRowValues(i, new string[] { "IDDEPARTAMENTO" });
                }

                if (keys != null)
                {
                    // Keys start with ";", e.g. ";3;8" splits into "", "3" and "8"; the empty
                    // piece is skipped below.
                    string[] strSep = keys.Split(';');
                    foreach (string str in strSep)
                    {
                        // A DataRow.Delete on a row added since loading removes it; a loaded row
                        // stays in the table marked Deleted.
                        if (str.Trim() != "")
                            usuarioDepartamento.FindByCompositeKey(idUsuario.ToString() + str).Delete();
                    }
                }

                BindItens();
            }
            catch (Exception e)
            {
                Utilitarios.Alerta(ddlEmpresa, Utilitarios.MensagemErro(e));
            }

        }
        /// <summary>
        /// Sets the new status on the session row found by the grid key, leaves edit mode and
        /// rebinds so the grid shows the change.
        /// </summary>
        private void EditarLinha(string compositeKey, decimal situacao)
        {
            try
            {
                usuarioDepartamento.FindByCompositeKey(compositeKey).SITUACAO = situacao;
                grdItem.CancelEdit();
                BindItens();
            }
            catch (Exception e)
            {
                Utilitarios.Alerta(ddlEmpresa, Utilitarios.MensagemErro(e));
            }
        }

        /// <summary>
        /// Builds a plain-text message with the user's name, login, plain password and the sender's
        /// name, and sends it through EmailHelper with the configured SMTP server and credentials.
        /// Any failure is rethrown as a new Exception carrying only the message, which Salvar shows
        /// before stopping.
        /// </summary>
        private void EnviarEmailUsuario(string login, string senha, string emailUsuario, string emailRemetente,
                                string emailNomeRemetente, string emailSMTP, string emailUsuarioAut, string emailSenhaAut)
        {
            try
            {
                #region Configura email de envio       

                string assunto = "DRALERIA - Login e Senha de Acesso ao Sistema VT Manager";

                StringBuilder sb = new StringBuilder();

                sb.Append(txtNomeCompleto.Text);
                sb.Append(System.Environment.NewLine);
                sb.Append("Segue abaixo o Login e Senha para acesso ao sistema VT Manager. ");
                sb.Append(System.Environment.NewLine);
                sb.Append("Login: " + login);
                sb.Append(System.Environment.NewLine);
                sb.Append("Senha: " + senha);
                sb.Append(System.Environment.NewLine);
                sb.Append(System.Environment.NewLine);
                sb.Append("Atenciosamente,");
                sb.Append(System.Environment.NewLine);
                sb.Append(System.Environment.NewLine);
                sb.Append(emailNomeRemetente);

                EmailHelper email = new EmailHelper(emailRemetente, emailNomeRemetente, emailUsuario, null, assunto, sb.ToString(), false, MailPriority.Normal, emailSMTP, emailUsuarioAut, emailSenhaAut, null);

                email.EnviarEmail();

                #endregion
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Switching access type toggles the login field and the departments tab while the user
        /// edits.
        /// </summary>
        protected void rbTipoAcesso_SelectedIndexChanged(object sender, EventArgs e)
        {
            HabilitaLogin(rbTipoAcesso.SelectedValue == "1");
        }
        /// <summary>
        /// Tab 1 is the departments tab. Salvar checks txtLogin.Enabled, so this toggle also
        /// decides whether a login and a department are demanded.
        /// </summary>
        private void HabilitaLogin(bool habilitar)
        {
            lblLogin.Enabled = habilitar;
            txtLogin.Enabled = habilitar;
            txtLogin.Required = habilitar;
            Paginas.TabPages[1].Enabled = habilitar;
        }

        protected void Paginas_ActiveTabChanged(object source, TabControlEventArgs e)
        {
            
        }
    }

}
