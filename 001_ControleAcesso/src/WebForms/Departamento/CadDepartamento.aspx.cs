/*
 * Code-behind for a form that creates, edits or shows one department record. On the first request,
 * Page_Load reads the page action from Utilitarios.GetAcao and runs the matching preparation
 * method. Each preparation method sets the master page title, fills the company list and has
 * Utilitarios fill the form. Editing and viewing look up the row by the "Id" query string in the
 * inherited DadosPesquisa table. Both save buttons call Salvar, which validates the form, writes
 * it inside a transaction and then redirects.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data.OleDb;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Utils.Classes;
using Utils.Controls;

using ControleAcesso.Classes.Auditoria;
using static ControleAcesso.Classes.DominioCA;
using ControleAcesso.Classes.Empresa;

using Lib;

namespace ControleAcesso.WebForms.Departamento
{
	public partial class CadDepartamento : CadastroBase
	{
		#region Construtores

		/// <summary>
		/// Both "close" paths redirect here in search mode. They pass the record Id when one is
		/// known.
		/// </summary>
		public const String PaginaConsulta = "/WebForms/Departamento/ConsDepartamento.aspx";

		#endregion

		#region Atributos

		/// <summary>
		/// Set from the "Id" query string when editing or viewing, and from Gravar's return value
		/// in Salvar. Salvar reads it within the same request to build the redirect.
		/// </summary>
		private Decimal codigo; 
		
		#endregion

		#region Metodos

		#region Eventos

		/// <summary>
		/// Eventos da Tela
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void Page_Load(object sender, EventArgs e)
		{
			// Preparation runs only on the first request, so a button postback doesn't reload the
			// form over what the user typed.
			if (!IsPostBack)
			{
				// Any other action skips preparation, but the description box still gets focus.
				switch (Utilitarios.GetAcao())
				{
					case AcoesPagina.Novo:
						PreparaInclusao();
						break;
					case AcoesPagina.Editar:
						PreparaAlteracao();
						break;
					case AcoesPagina.Visualizar:
						PreparaVisualizacao();
						break;
				}
				ScriptManager.GetCurrent(this.Page).SetFocus(this.txtDesc);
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
			ChamaPopupHistorico(DomFuncionalidadeModuloCA.Cadastrar_Departamento, "Departamentos");
		}

		protected void btnFechar_Click(object sender, EventArgs e)
		{
			// After an edit or view the code box is filled, so the search page receives the Id
			// again. A new, unsaved record goes back to a plain search.
			if (txtCodigo.Text != string.Empty)
			{
				Response.Redirect(Utilitarios.Redirecionar(PaginaConsulta, AcoesPagina.Pesquisar, "Id", txtCodigo.Text));
			}
			else
			{
				Response.Redirect(Utilitarios.Redirecionar(PaginaConsulta, AcoesPagina.Pesquisar, null));
			}
		}

		#endregion

		#region Funcoes

		#region Preparacao
		private void PreparaAlteracao()
		{
			try
			{
				((Library.MasterPages.Cadastro)Master).Titulo = "Alterar Departamentos";
				//Monta lista para pre-selecionar a opção de desativado na lista de empresa.
				this.CarregaListaEmpresa(null);
				// A missing Id converts to 0. A non-numeric Id throws, and the catch below shows
				// it as an alert.
				this.codigo = Convert.ToDecimal(Request.QueryString["Id"]);
				// FindByIDDEPARTAMENTO returns null when the key is not in the cached search
				// table.
				ControleAcesso.Classes.Departamento.DsDEPARTAMENTO.DEPARTAMENTORow dr = ((ControleAcesso.Classes.Departamento.DsDEPARTAMENTO.DEPARTAMENTODataTable)DadosPesquisa).FindByIDDEPARTAMENTO(this.codigo);
				Utilitarios.PreparaAlteracao(this.Page, dr);
			}
			catch (Exception ex)
			{
				Utilitarios.Alerta(txtCodigo, Utilitarios.MensagemErro(ex));
			}
		}

		private void PreparaVisualizacao()
		{
			try
			{
				((Library.MasterPages.Cadastro)Master).Titulo = "Visualizar Departamentos";
				//Monta lista para pre-selecionar a opção de desativado na lista de empresa.
				this.CarregaListaEmpresa(null);
				this.codigo = Convert.ToDecimal(Request.QueryString["Id"]);
				ControleAcesso.Classes.Departamento.DsDEPARTAMENTO.DEPARTAMENTORow dr = ((ControleAcesso.Classes.Departamento.DsDEPARTAMENTO.DEPARTAMENTODataTable)DadosPesquisa).FindByIDDEPARTAMENTO(this.codigo);
				Utilitarios.PreparaVisualizacao(this.Page, dr);
				// In view mode both save buttons are disabled, so the form cannot be written back.
				this.btnSalvarFechar.Enabled = false;
				this.btnSalvarNovo.Enabled = false;

			}
			catch (Exception ex)
			{
				Utilitarios.Alerta(txtCodigo, Utilitarios.MensagemErro(ex));
			}
		}

		private void PreparaInclusao()
		{
			((Library.MasterPages.Cadastro)Master).Titulo = "Incluir Departamentos";
			//Monta lista para pre-selecionar a opção de ativado na lista de empresa.
			CarregaListaEmpresa(1);
			Utilitarios.PreparaInclusao(this.Page);
			// History is looked up by the "Id" query string, and there is none yet on insert.
			this.btnHistorico.Enabled = false;
		}

		#endregion

		#region Gravacao
		private void Salvar(Boolean fechar)
		{
			ControleAcesso.Classes.Departamento.DsDEPARTAMENTO.DEPARTAMENTODataTable dt = new ControleAcesso.Classes.Departamento.DsDEPARTAMENTO.DEPARTAMENTODataTable();
			ControleAcesso.Classes.Departamento.DsDEPARTAMENTO.DEPARTAMENTORow dr = dt.NewDEPARTAMENTORow();
			// An empty string means the form passed validation. Any other text is shown as an
			// alert, and nothing is saved.
			String mensagem = Utilitarios.ValidaPreenchimento(this.Page, dr);

			if (mensagem == string.Empty)
			{
				// The description is normalised on the page before Gravar reads the page's
				// controls.
				txtDesc.Text = Utilitarios.TextoJusto(txtDesc.Text);
				using (OleDbConnection Conn = new OleDbConnection(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString))
				{
					OleDbTransaction tran = null;

					try
					{
						Conn.Open();

						Int32 operacao = 2;
						AUDITORIA aud = new AUDITORIA();
						// Audit parameters are set on the open connection before the transaction
						// starts.
						aud.SetarParametrosAuditoria(IdEmpresaLogada.ToString(), IdUsuarioLogado.ToString(), SiglaModulo, this.Page.Request.UserHostName, this.Page.Request.Url.ToString(), "s", Conn, operacao);


						tran = Conn.BeginTransaction();
						// Gravar's result is converted to decimal and becomes codigo, which is
						// used in the redirect below.
						codigo = Convert.ToDecimal(Utilitarios.Gravar(this.Page, dr, Utilitarios.GetAcao(), Conn, tran));
						tran.Commit();
					}
					catch (Exception ex)
					{
						// tran is still null if Open or the audit setup failed, so a rollback
						// happens only once a transaction has begun. The return stops a failed
						// save from redirecting.
						if (tran != null)
							tran.Rollback();
						Utilitarios.Alerta(txtCodigo, Utilitarios.MensagemErro(ex));
						return;
					}
				}
			}
			else
			{
				Utilitarios.Alerta(txtCodigo, mensagem);
				return;
			}

			// Save and close clears Salvo and returns to the search page with the saved Id. Save
			// and new sets Salvo and reloads this page in Novo mode.
			if (fechar)
			{
				((Library.MasterPages.Cadastro)Master).Salvo = null;
				Response.Redirect(Utilitarios.Redirecionar(PaginaConsulta, AcoesPagina.Pesquisar, "Id", codigo));
			}
			else
			{
				((Library.MasterPages.Cadastro)Master).Salvo = true;
				Response.Redirect(Utilitarios.Redirecionar(this.Page.Request.Path, AcoesPagina.Novo, null));
			}
		}
		#endregion

		#region Controles

		/// <summary>
		/// Passes the module, the function number, the record Id, the title and GeraPostBackVolta
		/// "n" to the audit query page. That page opens in a centred modal popup sized 460 by 770.
		/// </summary>
		private void ChamaPopupHistorico(DomFuncionalidadeModuloCA funcionalidade, String tituloPopup)
		{
			try
			{
				Hashtable hashtable = new Hashtable();
				hashtable.Add("Sigla", SiglaModulo);
				hashtable.Add("Func", ((Int32)funcionalidade).ToString());
				hashtable.Add("Id1", Request.QueryString["Id"]);
				hashtable.Add("Titulo", tituloPopup);
				hashtable.Add("GeraPostBackVolta", "n");

				PopUpModalDX.CriarPopupModal(popUp, 460, 770, true, true, DevExpress.Web.ASPxClasses.PopupVerticalAlign.WindowCenter, "Histórico", Utils.Classes.Utilitarios.Redirecionar("/ControleAcesso/WebForms/Auditoria/ConsAuditoria.aspx", AcoesPagina.Pesquisar, hashtable));
			}
			catch (Exception ex)
			{
				Utilitarios.Alerta(txtCodigo, Utilitarios.MensagemErro(ex));
			}
		}

		private void CarregaListaEmpresa(Decimal? situacao)
		{
			// The list is cleared first, so a second call does not duplicate the companies.
			this.ddlEmpresa.Items.Clear();
			EMPRESA empre = new EMPRESA();
			this.ddlEmpresa.Items.AddRange(empre.GetListaEmpresaTodas(null,null,situacao, null));			
		}

		#endregion
		#endregion
		#endregion
	}
}
