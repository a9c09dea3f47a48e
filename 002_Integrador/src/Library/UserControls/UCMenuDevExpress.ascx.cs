using System;
using System.Data;
using ControleAcesso.Classes;
using ControleAcesso.Classes.Menu;

namespace Integrador.Library.UserControls
{
    /// <summary>
    /// Menu das páginas do Integrador (início e master Consulta): os itens do módulo IT das linhas
    /// de menu do usuário na sessão, Página Inicial no portal do ControleAcesso e Sair no login dele.
    /// </summary>
    public class UCMenuDevExpress : System.Web.UI.UserControl
    {
        public const string Modulo = "IT";
        public const string PaginaLogin = "/ControleAcesso/Login/Login.aspx";

        protected DevExpress.Web.ASPxMenu.ASPxMenu ASPxMenu1;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Os itens ficam no ViewState do menu: só são montados no primeiro carregamento.
            if (IsPostBack)
                return;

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
