using System;
using System.Data;
using ControleAcesso.Classes;
using ControleAcesso.Classes.Menu;
using ControleAcesso.Classes.Usuario;

namespace Integrador
{
    /// <summary>
    /// Início do Integrador: lê o login compartilhado para a sessão desta aplicação e mostra os
    /// itens do módulo IT do menu do usuário.
    /// </summary>
    public class _Default : System.Web.UI.Page
    {
        private const string Modulo = "IT";
        private const string PaginaLogin = "/ControleAcesso/Login/Login.aspx";

        protected DevExpress.Web.ASPxMenu.ASPxMenu ASPxMenu1;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Utils.Classes.Seguranca.ObterCookieAutenticacao(Page))
            {
                Response.Redirect(PaginaLogin);
                return;
            }
            // O módulo da sessão: as páginas do IT o usam quando não há linha de menu delas.
            SessionsRep.AddSession(Page, Sessoes.Sigla_Modulo, Modulo);

            // Como o menu do ControleAcesso: as linhas do usuário ficam na sessão, o menu mostra as do módulo.
            if (SessionsRep.GetSession(Page, Sessoes.Menu) == null)
            {
                USUARIO oUsuario = new USUARIO();
                SessionsRep.AddSession(Page, Sessoes.Menu, oUsuario.GetItemAcessoByUsuario(Convert.ToDecimal(SessionsRep.GetSession(Page, Sessoes.IdUsuario_Logado)),
                                                                                           SessionsRep.GetSession(Page, Sessoes.IdEmpresa_Logado).ToString(),
                                                                                           null));
            }

            DsMENU.CarregaMenuDataTable oCarregaMenu = new DsMENU.CarregaMenuDataTable();
            oCarregaMenu.BeginLoadData();
            foreach (DataRow row in ((DsMENU.CarregaMenuDataTable)SessionsRep.GetSession(Page, Sessoes.Menu)).Select("SIGLAMODULO = '" + Modulo + "'"))
            {
                oCarregaMenu.LoadDataRow(row.ItemArray, false);
            }
            oCarregaMenu.EndLoadData();

            MenuDx oMenu = new MenuDx(ASPxMenu1, PaginaLogin, "/ControleAcesso/Default.aspx", null);
            oMenu.CarregarMenu(oCarregaMenu, Page, Modulo, null);
        }
    }
}
