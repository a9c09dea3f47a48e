using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Utils.Classes;
using System.Collections.Generic;
using ControleAcesso.Library.MasterPages;
using Utils.Controls;
using DevExpress.Web.ASPxGridView;
using Utils;
using DevExpress.Web.ASPxEditors;
using ControleAcesso.Classes.Perfil;
using ControleAcesso.Classes;
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.ASPxTabControl;
using static ControleAcesso.Classes.DominioCA;
using ControleAcesso.Classes.Modulo;
using ControleAcesso.Classes.Empresa;
using Lib;
using DevExpress.Web.ASPxPopupControl;

namespace ControleAcesso.WebForms.Perfil
{
    public partial class CadPerfil : Utils.Classes.CadastroBase
    {
        #region Constantes

        public const string PaginaConsulta = "/WebForms/Perfil/ConsPerfil.aspx";

        #endregion

        private decimal codigo;

        #region Properties

        /// <summary>
        /// Session que controla a alimentação dos itens(Empresa) do Perfil
        /// </summary>
        private ControleAcesso.Classes.Perfil.DsPERFIL.PERFILEMPRESADataTable PerfilEmpresa
        {
            // The company list is kept in Session, one per profile (Id), so additions and removals
            // survive postbacks until SalvarPerfil persists them.
            get { return Utilitarios.GetSession<ControleAcesso.Classes.Perfil.DsPERFIL.PERFILEMPRESADataTable>(this, "PerfilEmpresa" + Request.QueryString["Id"], false); }
            set { Utilitarios.AddSession<ControleAcesso.Classes.Perfil.DsPERFIL.PERFILEMPRESADataTable>(this, "PerfilEmpresa" + Request.QueryString["Id"], value); }
        }

        /// <summary>
        /// Id de uso da PerfilEmpresa
        /// </summary>
        private decimal idPerfilEmpresa
        {
            get
            {
                try
                {
                    // Unboxing a missing ViewState entry (null) to decimal throws. The catch turns
                    // that into 0, so the first key from GeraValor is -1.
                    return (decimal)Utilitarios.GetViewState(ViewState, "idPerfilEmpresa", false, null);
                }
                catch
                {
                    return 0;
                }
            }
            set { Utilitarios.AddViewState(ViewState, "idPerfilEmpresa", value); }
        }

        /// <summary>
        /// Indica se o formulário esta em modo de visualização
        /// </summary>
        private bool Visualizacao
        {
            get
            {
                if (Utilitarios.GetViewState(ViewState, "VISUALIZACAO", false, null) == null)
                {
                    return false;
                }
                return (bool)Utilitarios.GetViewState(ViewState, "VISUALIZACAO", false, null);
            }
            set { Utilitarios.AddViewState(ViewState, "VISUALIZACAO", value); }
        }

        /// <summary>
        /// Verifica se o usuário logado possui permissões para Multiplas Empresas
        /// </summary>
        private bool MulTiplasEmpresa
        {
            get
            {
                if (Utilitarios.GetViewState(ViewState, "MulTiplasEmpresa", false, null) == null)
                {
                    return false;
                }
                return (bool)Utilitarios.GetViewState(ViewState, "MulTiplasEmpresa", false, null);
            }
            set { Utilitarios.AddViewState(ViewState, "MulTiplasEmpresa", value); }
        }

        #endregion

        #region Page Method

        /// <summary>
        /// Page_Load
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            ((Cadastro)Master).Titulo = "Cadastrar Perfis de Acesso";

            if (!this.IsPostBack)
            {
                // This must run before the Prepara* calls. It sets MulTiplasEmpresa, which
                // BindPerfilEmpresa reads to enable or disable the company controls.
                CarregarListaEmpresas();

                switch (Utilitarios.GetAcao())
                {
                    case AcoesPagina.Incluir:
                        PreparaInclusao();
                        break;
                    case AcoesPagina.Alterar:
                        PreparaAlteracao();
                        break;
                    case AcoesPagina.Visualizacao:
                        PreparaVisualizacao();
                        break;
                }

                ASPxPageControl1.ActiveTabIndex = 0;
                ScriptManager.GetCurrent(this.Page).SetFocus(txtDesc);
            }
            else if (PerfilEmpresa != null)
            {
                BindPerfilEmpresa();
            }
        }
        #region Eventos

        /// <summary>
        /// Salvar e novo
        /// Chama o método Salvar e atribui o false, pra não fechar a página 
        /// após salvar.
        /// </summary>
        protected void btnSalvarNovo_Click(object sender, EventArgs e)
        {
            Salvar(false);
        }

        /// <summary>
        /// Salvar e fechar
        /// Chama o método Salvar e atribui o true, pra fechar a página 
        /// após salvar.
        /// </summary>
        protected void btnSalvarFechar_Click(object sender, EventArgs e)
        {
            Salvar(true);
        }

        /// <summary>
        /// Botão do popup histórico
        /// </summary>
        protected void btnHistorico_Click(object sender, EventArgs e)
        {
            ChamaPopupHistorico(DomFuncionalidadeModuloCA.Cadastrar_Perfil, "Perfil de Acesso");
        }

        /// <summary>
        /// Fechar 
        /// Redireciona pra página de consulta. caso tenha algo selecionado na página de cadastro.
        /// ela retornara a consulta com os dados filtradas com a seleção feita.
        /// </summary>
        protected void btnFechar_Click(object sender, EventArgs e)
        {
            // txtCodigo is empty on inclusion, so the query page then opens without an Id filter.
            if (txtCodigo.Text != String.Empty)
            {
                Response.Redirect(Utilitarios.Redirecionar(PaginaConsulta, AcoesPagina.Buscar, "Id", txtCodigo.Text));
            }
            else
            {
                Response.Redirect(Utilitarios.Redirecionar(PaginaConsulta, AcoesPagina.Buscar, (Hashtable)null));
            }
        }

        /// <summary>
        /// Chama o método de ADD a listagem de empresas
        /// </summary>
        protected void btnAdd_Click(object sender, EventArgs e)
        {
            // The permission is checked again here rather than relying on the button state set in
            // BindPerfilEmpresa.
            if (!MulTiplasEmpresa)
                return;

            CarregaEmpresaDrop();
        }

        /// <summary>
        /// Excluir empresas selecionadas da tabela
        /// </summary>
        protected void btnExcluir_Click(object sender, EventArgs e)
        {
            // Same permission check as btnAdd_Click, so removal also requires ADM_MULT_EMP.
            if (!MulTiplasEmpresa)
                return;

            ExcluiItemListagem();
        }

        #endregion

        #endregion

        #region Métodos

        #region Controle de Ações

        /// <summary>
        /// Prepara a página pra alteração
        /// </summary>
        private void PreparaAlteracao()
        {
            try
            {
                ((Cadastro)Master).Titulo = "Alterar Perfis";

                CarregaListaModulo(null);

                // Convert.ToDecimal returns 0 for a missing Id. The row is looked up in
                // DadosPesquisa, so the Id must be among the rows held there.
                codigo = Convert.ToDecimal(Request.QueryString["Id"]);

                ControleAcesso.Classes.Perfil.DsPERFIL.PERFILRow rowDados = ((ControleAcesso.Classes.Perfil.DsPERFIL.PERFILDataTable)DadosPesquisa).FindByIDPERFIL(codigo);

                Utilitarios.PreparaAlteracao(Page, rowDados);

                Classes.Perfil.PERFIL perfil = new Classes.Perfil.PERFIL();
                PerfilEmpresa =
                           perfil.GetEmpresasByPerfil(codigo.ToString());

                BindPerfilEmpresa();
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(txtCodigo, Utilitarios.MensagemErro(ex));
            }
        }

        /// <summary>
        /// Prepara a página para visualização
        /// </summary>
        private void PreparaVisualizacao()
        {
            try
            {
                ((Cadastro)Master).Titulo = "Visualizar Perfis";

                CarregaListaModulo(null);

                // Same lookup rules as in PreparaAlteracao: a missing Id becomes 0, and the row
                // comes from DadosPesquisa.
                codigo = Convert.ToDecimal(Request.QueryString["Id"]);

                ControleAcesso.Classes.Perfil.DsPERFIL.PERFILRow rowDados =
                    ((ControleAcesso.Classes.Perfil.DsPERFIL.PERFILDataTable)DadosPesquisa).FindByIDPERFIL(codigo);

                Utilitarios.PreparaVisualizacao(Page, rowDados);

                Classes.Perfil.PERFIL perfil = new Classes.Perfil.PERFIL();
                PerfilEmpresa = perfil.GetEmpresasByPerfil(codigo.ToString());

                Visualizacao = true;
                BindPerfilEmpresa();

                // View mode blocks both save buttons and adding companies.
                btnSalvarFechar.Enabled = false;
                btnSalvarNovo.Enabled = false;
                btnAdd.Enabled = false;

            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(txtCodigo, Utilitarios.MensagemErro(ex));
            }
        }

        /// <summary>
        /// Prepara a página para a inclusão.
        /// </summary>
        private void PreparaInclusao()
        {
            try
            {
                ((Cadastro)Master).Titulo = "Incluir Perfis";

                // Inclusion passes 1 as the Situacao filter. Alteration and viewing pass null, so
                // the module list is not filtered there.
                CarregaListaModulo(1);

                Utilitarios.PreparaInclusao(Page);

                // The table must exist before CarregaEmpresaAtual inserts into it. This also
                // replaces any table left in Session by an earlier profile.
                PerfilEmpresa = new Classes.Perfil.DsPERFIL.PERFILEMPRESADataTable();

                // A new profile always starts with the logged-in company in its list, even without
                // ADM_MULT_EMP.
                CarregaEmpresaAtual();

                // There is no Id yet to pass as Id1 to the history popup.
                btnHistorico.Enabled = false;

            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(txtCodigo, Utilitarios.MensagemErro(ex));
            }
        }

        #endregion

        #region Controle de Eventos dos Botões

        /// <summary>
        /// Salvar o formulário
        /// </summary>
        /// <param name="fechar">Indica se a página deve ser fechar ou não.</param>
        private void Salvar(bool fechar)
        {
            DsPERFIL.PERFILDataTable dt = new DsPERFIL.PERFILDataTable();

            DataRow rowAdd = dt.NewRow();

            // ValidaPreenchimento fills rowAdd from the page controls. It returns an empty string
            // when everything is filled, otherwise the message to show.
            string link = Utilitarios.ValidaPreenchimento(Page, rowAdd);

            if (link == String.Empty)
            {
                try
                {

                    ControleAcesso.Classes.Perfil.PERFIL perfil = new Classes.Perfil.PERFIL();

                    // The page only navigates away when SalvarPerfil returns true. On false the
                    // form stays as it is.
                    if (perfil.SalvarPerfil(rowAdd, IdEmpresaLogada.ToString(),
                            IdUsuarioLogado.ToString(), SiglaModulo, Page.Request.UserHostName, Page.Request.Url.ToString(), Page, PerfilEmpresa, Utilitarios.GetAcao()))
                        Salvo(fechar);
                }
                catch (Exception ex)
                {
                    Utilitarios.Alerta(txtCodigo, Utilitarios.MensagemErro(ex));
                }
            }
            else
            {
                Utilitarios.Alerta(txtCodigo, link);
            }
        }

        /// <summary>
        /// Indica que a página foi salva
        /// </summary>
        /// <param name="fechar">Indica se a página deve ser fechar ou não após salvar.</param>
        private void Salvo(bool fechar)
        {
            if (fechar)
            {
                ((Cadastro)Master).Salvo = null;
                // After editing, the query page reopens filtered by the same Id. After inclusion
                // it opens with no filter.
                if (Request.QueryString["Id"] != null)
                {
                    Response.Redirect(Utilitarios.Redirecionar(PaginaConsulta, AcoesPagina.Buscar, "Id", Request.QueryString["Id"]));
                }
                else
                {
                    Response.Redirect(Utilitarios.Redirecionar(PaginaConsulta, AcoesPagina.Buscar, (Hashtable)null));
                }
            }
            else
            {
                ((Cadastro)Master).Salvo = true;
                // Save-and-new reopens this same page in Incluir mode, which starts a fresh
                // session table.
                Response.Redirect(Utilitarios.Redirecionar(Page.Request.Path, AcoesPagina.Incluir, (Hashtable)null));
            }
        }


        #endregion

        #region Métodos para de Controle das empresas do Perfil

        /// <summary>
        /// Bind da listagem de empresas do perfil.
        /// </summary>
        private void BindPerfilEmpresa()
        {
            try
            {
                grdItem.KeyFieldName = "IDPERFILEMPRESA";
                grdItem.DataSource = PerfilEmpresa;
                grdItem.DataBind();

                //Verifica se o usuário tem permissão para adicionar empresas
                //Desabilitar a seleção de empresa, e ADD de empresa caso o usuário não tenha permissão
                // E habilitar o botão de exclusão das empresas
                if (MulTiplasEmpresa)
                {
                    // Removal is allowed only outside view mode and only when the list has at
                    // least one company.
                    btnExcluir.Enabled = !Visualizacao && PerfilEmpresa != null && PerfilEmpresa.Rows.Count > 0;
                }
                else
                {
                    // In this branch MulTiplasEmpresa is false, so removal, adding and company
                    // selection are all disabled.
                    btnExcluir.Enabled = MulTiplasEmpresa;
                    btnAdd.Enabled = MulTiplasEmpresa;
                    ddlEmpresa.Enabled = MulTiplasEmpresa;
                }
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(ddlEmpresa, Utilitarios.MensagemErro(ex));
            }
        }

        /// <summary>
        /// Faz a tratativa de inserir a empresa atual selecionada na lista de empresa
        /// do perfil
        /// </summary>
        private void CarregaEmpresaAtual()
        {
            // The CNPJ is looked up again from the database because only the id and name of the
            // logged-in company are at hand.
            InserirPerfilEmpresa(IdEmpresaLogada.ToString(), txtCodigo.Text, NomeEmpresaLogada, GetCnpjEmpresa((decimal)IdEmpresaLogada));
        }

        /// <summary>
        /// Carrega a empresa selecionada no dropdownlist para a listagem
        /// </summary>
        private void CarregaEmpresaDrop()
        {
            try
            {
                // An empty selection is ignored here. InserirPerfilEmpresa also rejects an empty
                // id when called from elsewhere.
                if (ddlEmpresa.SelectedValue != String.Empty)
                    InserirPerfilEmpresa(ddlEmpresa.SelectedValue, txtCodigo.Text, ddlEmpresa.SelectedItem.Text, GetCnpjEmpresa(decimal.Parse(ddlEmpresa.SelectedValue)));
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(ddlEmpresa, Utilitarios.MensagemErro(ex));
            }
        }

        /// <summary>
        /// Busca o cnpj para mostrar na listagem das empresas
        /// do perfil
        /// </summary>
        /// <param name="idEmpresa"></param>
        /// <returns></returns>
        private string GetCnpjEmpresa(decimal idEmpresa)
        {
            Classes.Empresa.DsEMPRESA.EMPRESADataTable dtEmpresa =
                new Classes.Empresa.DsEMPRESA.EMPRESADataTable();

            Classes.Empresa.EMPRESA empresa =
                new Classes.Empresa.EMPRESA();

            dtEmpresa = empresa.GetEmpresaByIDEmpresa(idEmpresa);

            if (dtEmpresa.Rows.Count > 0)
            {
                // The typed CNPJ accessor throws on DBNull, so the column is checked through the
                // indexer first. A company that is missing or has no CNPJ shows an empty string.
                if (dtEmpresa[0]["CNPJ"] != DBNull.Value)
                {
                    return dtEmpresa[0].CNPJ;
                }
                else
                {
                    return string.Empty;
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Gera um valor negativo para ser usado no coluna
        /// IDPERFILEMPRESA, para não correr o risco de substituir algum dado
        /// da tabela PERFILEMPRESA caso haja algum insert. 
        /// </summary>
        private decimal GeraValor()
        {
            // The counter lives in ViewState, so it keeps growing across postbacks of this page.
            // The first call returns -1, then -2, and so on. New rows never repeat a key already
            // given out on this page, and their keys stay distinct from the IDPERFILEMPRESA values
            // loaded by GetEmpresasByPerfil.
            idPerfilEmpresa++;
            return (idPerfilEmpresa * -1);
        }

        /// <summary>
        ///  Insere uma empresa na listagem de empresas do Perfil
        /// </summary>
        /// <param name="idEmpresa"></param>
        /// <param name="idPerfil"></param>
        /// <param name="DescricaoEmpresa"></param>
        /// <param name="CNPJEmpresa"></param>
        private void InserirPerfilEmpresa(string idEmpresa, string idPerfil, string DescricaoEmpresa, string CNPJEmpresa)
        {
            if (idEmpresa == "")
            {
                Utilitarios.Alerta(ddlEmpresa, "Selecione a Empresa antes de continuar!");
                return;
            }

            // Duplicates are detected by IDEMPRESA. idEmpresa is concatenated into the filter
            // expression, so it must be a numeric string.
            if (PerfilEmpresa.Select("IDEMPRESA = " + idEmpresa).Length > 0)
            {
                Utilitarios.Alerta(ddlEmpresa, "Empresa já Relacionada na Listagem do Perfil!");
                return;
            }

            // On inclusion txtCodigo is still empty, so new rows carry IDPERFIL -1 until the
            // profile is saved.
            if (idPerfil == null || idPerfil == string.Empty)
            {
                idPerfil = "-1";
            }

            try
            {
                DsPERFIL.PERFILEMPRESARow row =
                    PerfilEmpresa.NewPERFILEMPRESARow();

                row.IDPERFILEMPRESA = GeraValor();
                row.IDPERFIL = decimal.Parse(idPerfil);
                row.IDEMPRESA = decimal.Parse(idEmpresa);
                row.APELIDO = DescricaoEmpresa;
                row.CNPJ = CNPJEmpresa;

                PerfilEmpresa.AddPERFILEMPRESARow(row);

                BindPerfilEmpresa();
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(ddlEmpresa, Utilitarios.MensagemErro(ex));
            }
        }

        /// <summary>
        /// Exclui os itens que estão selecionados na Grid
        /// e exclui na session
        /// </summary>
        private void ExcluiItemListagem()
        {
            try
            {
                string idItens = null;

                for (int i = 0; i < grdItem.VisibleRowCount; i++)
                {
                    if (grdItem.Selection.IsRowSelected(i))
                    {
                        // idItens starts as null, and concatenating onto null yields an empty
                        // prefix. The list therefore starts with ";", for example ";-1;-2", and
                        // the empty first piece after Split is skipped below.
                        idItens += ";" + grdItem.GetRowValues(i, new string[] { "IDPERFILEMPRESA" }).ToString();
                    }
                }

                // idItens is still null only when no visible row was selected.
                if (idItens != null)
                {
                    foreach (string id in idItens.Split(';'))
                    {
                        if (id.Trim() != "")
                        {
                            // Delete removes a row added on this page (RowState Added) from the
                            // table entirely. A row loaded from the database is only marked
                            // Deleted and stays in the session table, so SalvarPerfil still
                            // receives it.
                            PerfilEmpresa.FindByIDPERFILEMPRESA(decimal.Parse(id)).Delete();
                        }
                    }
                }
                else
                {
                    Utilitarios.Alerta(ddlEmpresa, "Nenhuma Empresa foi selecionada para a operação de Exclusão.");
                }
                BindPerfilEmpresa();
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(ddlEmpresa, Utilitarios.MensagemErro(ex));
            }
        }

        #endregion

        #region Métodos para carregar as listagens do formulario.

        /// <summary>
        /// Carrega a lista de módulos.
        /// </summary>
        private void CarregaListaModulo(decimal? Situacao)
        {
            MODULO modulo = new MODULO();
            ddlModulo.Items.Clear();
            ddlModulo.Items.AddRange(modulo.GetListaModulo(null, null, null, Situacao));
        }

        /// <summary>
        /// Carrega a lista de Empresas.
        /// </summary>
        private void CarregarListaEmpresas()
        {
            EMPRESA empresa = new EMPRESA();
            ddlEmpresa.Items.Clear();
            ddlEmpresa.Items.AddRange(empresa.GetListaEmpresaTodas(null, null, 1, null));

            //Faz a verificação se o Usuario logado possui permissão para inserir empresa diferentes em um mesmo perfil
            //ADM_MULT_EMP (Administração - Multiplas Empresa) Operação: Permite Inserir-Excluir Empresas em um Perfil.
            MulTiplasEmpresa = Seguranca.ControlaOperacaoRestrita(Page, "ADM_MULT_EMP", null, (DataTable)SessionsRep.GetSession(Page, Sessoes.Menu));
        }

        #endregion

        #region Validação de Formulário e formatação

        /// <summary>
        /// Chama o popup de histórico da página, define a página selecionada
        /// </summary>
        private void ChamaPopupHistorico(DomFuncionalidadeModuloCA funcionalidade, string tituloPopup)
        {
            try
            {
                Hashtable parametros = new Hashtable();
                parametros.Add("Sigla", SiglaModulo);
                parametros.Add("Func", ((int)funcionalidade).ToString());
                // On inclusion the query string has no Id, which is why btnHistorico is disabled
                // in PreparaInclusao.
                parametros.Add("Id1", Request.QueryString["Id"]);
                parametros.Add("Titulo", tituloPopup);
                parametros.Add("GeraPostBackVolta", "n");

                PopUpModalDX.CriarPopupModal(popUp, 470, 770, true, true, PopupVerticalAlign.WindowCenter,
                    "Histórico", Utilitarios.Redirecionar("/ControleAcesso/WebForms/Auditoria/ConsAuditoria.aspx", AcoesPagina.Buscar, parametros));
            }
            catch (Exception ex)
            {
                Utilitarios.Alerta(txtCodigo, Utilitarios.MensagemErro(ex));
            }
        }
        #endregion

        #endregion
    }
}
