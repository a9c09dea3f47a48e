/*
 * Builds the items of a DevExpress ASPxMenu from a table of menu rows the user may access, then
 * appends fixed navigation entries. CarregarMenu picks the top-level rows and hands each one to
 * AdicionarNodes. AdicionarNodes walks the children recursively by matching IDPERMISSAOPAI to the
 * parent's IDITEMACESSO, and AdicionarNodeFilho builds each child item. After the tree come
 * optional entries for password maintenance, the start page and switching modules, with the logout
 * entry always last.
 */
using System;
using System.Web.UI;
using System.Data;
using DevExpress.Web.ASPxMenu;
using ControleAcesso.Classes.Menu;

namespace ControleAcesso.Classes
{
    public class MenuDx
    {
        private ASPxMenu _menu;

        public string PaginaLogin { get { return _paginaLogin; } set { _paginaLogin = value; } }
        public string PaginaInicial { get { return _paginaInicial; } set { _paginaInicial = value; } }
        public string PaginaManSenha { get { return _paginaManSenha; } set { _paginaManSenha = value; } }
        public string NomeIframePrincipal { get { return _nomeIframe; } set { _nomeIframe = value; } }
        private string _paginaInicial = "";
        private string _paginaLogin = "";
        private string _paginaManSenha = "";
        private string _nomeIframe = "";
        /// <summary>
        /// Items built later take their target from NomeIframePrincipal, which starts as the menu's
        /// Target at construction time.
        /// </summary>
        public MenuDx(ASPxMenu menu, string urlpaginaLogin, string urlpaginaInicial, string urlpaginaManSenha)
        {
            _menu = menu;
            _nomeIframe = menu.Target;
            _paginaLogin = urlpaginaLogin;
            _paginaInicial = urlpaginaInicial;
            _paginaManSenha = urlpaginaManSenha;
        }
        public void CarregarMenu(DsMENU.CarregaMenuDataTable menusLiberados, Page pagina, String siglaModuloLocal, DataTable modulos)
        {
            foreach (DsMENU.CarregaMenuRow linhaMenu in menusLiberados)
            {
                // A row becomes a top-level item only when it is displayed, its TIPOOBJ is 0 or 1,
                // and it has no parent. For example, a row with EXIBEMENU 1, TIPOOBJ 0 and a null
                // IDPERMISSAOPAI is added, while one with TIPOOBJ 2 is skipped along with its
                // whole subtree.
                if (linhaMenu.EXIBEMENU != 0 && (linhaMenu.TIPOOBJ == 0 || linhaMenu.TIPOOBJ == 1) && linhaMenu.IsIDPERMISSAOPAINull())
                {
                    this._menu.Items.Add(AdicionarNodes(null, linhaMenu, menusLiberados, pagina));
                }
            }
            //Usuario pode trocar a senha? se sim colocar o botao...
            if (PaginaManSenha != null && PaginaManSenha != "")
                AddManSenha();
            if (PaginaInicial != null && PaginaInicial != "")
                AddPaginaInicial();
            // The module switcher appears only when more than one module is listed.
            if (modulos != null && modulos.Rows.Count > 1)
                AddModulos(modulos, siglaModuloLocal);
            // Logout is added unconditionally and after everything else, so it is always the final
            // top-level item.
            AddSair();
        }

        /// <summary>
        /// Attaches the children of menuPai to item, creating item from menuPai's description when
        /// it is null, as in the top-level call. A child with no children of its own is added only
        /// when its EXIBEMENU is 1. A child that has children is always added and then filled by
        /// recursing, whatever its EXIBEMENU. Example: parent 10 has leaf 11 with EXIBEMENU 0 and
        /// child 12, which has child 13; the result is an item for 12 holding 13 (if 13's EXIBEMENU
        /// is 1) and nothing for 11.
        /// </summary>
        private MenuItem AdicionarNodes(MenuItem item, DsMENU.CarregaMenuRow menuPai, DsMENU.CarregaMenuDataTable menusLiberados, Page pagina)
        {
            if (item == null)
            {
                item = new MenuItem();
                item.Text = menuPai.DESCRICAO;
                item.Selected = false;
            }
            foreach (DsMENU.CarregaMenuRow linhaMenu in menusLiberados.Select("IDPERMISSAOPAI = " + menuPai.IDITEMACESSO.ToString()) as DsMENU.CarregaMenuRow[])
            {
                // This lookup decides whether the current child is a leaf or a branch that needs
                // recursion.
                DataRow[] ListaFilhosMenu = menusLiberados.Select("IDPERMISSAOPAI = " + linhaMenu.IDITEMACESSO.ToString());
                if (ListaFilhosMenu.Length == 0)
                {
                    if (linhaMenu.EXIBEMENU == 1)
                        AdicionarNodeFilho(item, linhaMenu, pagina);
                }
                else
                {
                    MenuItem menuFilho = AdicionarNodeFilho(item, linhaMenu, pagina);
                    AdicionarNodes(menuFilho, linhaMenu, menusLiberados, pagina);
                }
            };
            return item;
        }
        /// <summary>
        /// Creates the item for one row, attaches it to the given parent and returns it so the
        /// caller can nest further children under it. A URL that already contains the application
        /// path is used as it is; otherwise the path is prefixed. For example, /ControleAcesso with
        /// WebForms/X.aspx gives /ControleAcesso/WebForms/X.aspx. A row whose URL is DBNull gets no
        /// NavigateUrl.
        /// </summary>
        private MenuItem AdicionarNodeFilho(MenuItem MenuitemPai, DsMENU.CarregaMenuRow linhaItemMenu, Page pagina)
        {
            try
            {
                MenuItem item = new MenuItem();
                item.Selected = false;
                item.Text = linhaItemMenu.DESCRICAO.ToString();
                if (linhaItemMenu["URL"] != DBNull.Value)
                {
                    if(linhaItemMenu.URL.Contains(pagina.Request.ApplicationPath))
                        item.NavigateUrl = linhaItemMenu.URL;
                    else
                        item.NavigateUrl = pagina.Request.ApplicationPath + "/" + linhaItemMenu.URL;
                }
                item.Target = NomeIframePrincipal;
                item.ToolTip = linhaItemMenu.DESCRICAO;
                MenuitemPai.Items.Add(item);
                return item;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        private string GetUrlImage(string nome)
        {
            return _menu.Page.ClientScript.GetWebResourceUrl(GetType(), nome);
        }
        private void AddPaginaInicial()
        {
            MenuItem itemPaginaIni = new MenuItem();
            itemPaginaIni.Selected = false;
            itemPaginaIni.Text = "Página Inicial";
            itemPaginaIni.NavigateUrl = PaginaInicial;
            // Target _parent opens the page in the parent of the frame rather than in the content
            // frame; the logout and password entries do the same.
            itemPaginaIni.Target = "_parent";
            _menu.Items.Add(itemPaginaIni);
        }
        private void AddSair()
        {
            MenuItem itemSair = new MenuItem();
            itemSair.Selected = false;
            itemSair.Text = "Sair";
            itemSair.NavigateUrl = PaginaLogin;
            itemSair.Target = "_parent";
            _menu.Items.Add(itemSair);
        }
        private void AddManSenha()
        {
            MenuItem itemSair = new MenuItem();
            itemSair.Selected = false;
            itemSair.Text = "Manutenção de Senha";
            itemSair.NavigateUrl = PaginaManSenha;
            itemSair.Target = "_parent";
            _menu.Items.Add(itemSair);
        }
        /// <summary>
        /// Groups every module except the current one, compared by SIGLAMODULO, under a single "Ir
        /// Para o Módulo" parent item targeting the main frame.
        /// </summary>
        private void AddModulos(DataTable modulos, String siglaModuloLocal)
        {
            MenuItem itemPai = new MenuItem();
            itemPai.Text = "Ir Para o Módulo";
            itemPai.Selected = false;
            foreach(DataRow linha in modulos.Rows)
            {
                if (linha["SIGLAMODULO"].ToString()!= siglaModuloLocal)
                {
                    MenuItem itemSair = new MenuItem();
                    itemSair.Selected = false;
                    itemSair.Text = linha["DESCMODULO"].ToString();
                    itemSair.Target = NomeIframePrincipal;
                    itemSair.ToolTip = "Acessar o módulo " + linha["DESCMODULO"].ToString();
                    itemPai.Items.Add(itemSair);
                }
            }
            _menu.Items.Add(itemPai);
        }
    }
}
