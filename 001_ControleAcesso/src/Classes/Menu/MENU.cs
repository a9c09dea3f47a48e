/*
 * Fills an ASP.NET Menu control from a table of permitted access rows, then appends fixed
 * navigation items. The constructor captures the control, its Target as the content iframe name
 * and the page URLs, and CarregarMenu then builds everything in one pass. Root rows become groups
 * built recursively by AdicionarNodes. When IrPara is set, every root group except "Ajuda" goes
 * under an "Ir Para" item that AtribuiIrPara creates first. Password maintenance, start page and
 * exit items come last, in that order.
 */
using System;
using System.Xml.XPath;
using System.Data;
using System.Web.UI.WebControls;

namespace ControleAcesso.Classes.Menu
{
    public class MENU
    {
        /// <summary>
        /// Page URLs default to empty. CarregarMenu skips the start page and password items when
        /// theirs are null or empty, but always adds the exit item.
        /// </summary>
        private string _paginaInicial = "";
        private string _paginaLogin = "";
        private string _paginaManSenha = "";
        private string _nomeIframe = "";

        /// <summary>
        /// The control being filled. IrPara decides whether root groups nest under "Ir Para" or sit
        /// at the top level.
        /// </summary>
        private System.Web.UI.WebControls.Menu _menu;
        private bool _irPara;

        public bool IrPara
        {
            get { return _irPara; }
            set { _irPara = value; }
        }

        public string PaginaLogin
        {
            get { return _paginaLogin; }
            set { _paginaLogin = value; }
        }

        public string PaginaInicial
        {
            get { return _paginaInicial; }
            set { _paginaInicial = value; }
        }

        public string PaginaManSenha
        {
            get { return _paginaManSenha; }
            set { _paginaManSenha = value; }
        }


        public string NomeIframePrincipal
        {
            get { return _nomeIframe; }
            set { _nomeIframe = value; }
        }

        /// <summary>
        /// The menu's Target is copied once here, so leaf items use that value unless
        /// NomeIframePrincipal is changed before CarregarMenu runs.
        /// </summary>
        public MENU(System.Web.UI.WebControls.Menu menu, bool iniciarIrPara, string urlpaginaLogin, string urlpaginaInicial, string urlpaginaManSenha)
        {
            _menu = menu;
            _nomeIframe = menu.Target ;
            _irPara = iniciarIrPara;
            _paginaLogin = urlpaginaLogin;
            _paginaInicial = urlpaginaInicial;
            _paginaManSenha = urlpaginaManSenha;
        }

        /// <summary>
        /// Carregar menu.
        /// </summary>
        /// <param name="menusLiberados">Menus liberados.</param>
        public void CarregarMenu(DsMENU.CarregaMenuDataTable menusLiberados)
        {
            // Must run before the loop, because the FindItem("Ir Para") call below would return
            // null and fail if the group did not exist yet.
            AtribuiIrPara();

            foreach (DsMENU.CarregaMenuRow menuPai in menusLiberados.Rows)
            {
                // Only root rows are handled here: they have EXIBEMENU nonzero and no parent id.
                // Rows with a parent are reached only through the recursion in AdicionarNodes.
                if (menuPai.EXIBEMENU != 0 && menuPai.IsIDPERMISSAOPAINull())
                {
                    if (_irPara == true)
                    {
                        // An exact, case-sensitive match keeps the "Ajuda" group at the top level
                        // even in "Ir Para" mode.
                        if (string.Equals(menuPai.DESCRICAO, "Ajuda"))
                        {
                            _menu.Items.Add(AdicionarNodes(menuPai, menusLiberados));
                        }
                        else
                        {
                            _menu.FindItem("Ir Para").ChildItems.Add(AdicionarNodes(menuPai, menusLiberados));
                        }
                    }
                    else
                    {
                        _menu.Items.Add(AdicionarNodes(menuPai, menusLiberados));
                    }
                }
            }

            if (PaginaManSenha != null && PaginaManSenha != string.Empty)
            {
                AddManSenha();
            }

            if (PaginaInicial != null && PaginaInicial != string.Empty)
            {
                AddPaginaInicial();
            }

            AddSair();
        }

        /// <summary>
        /// Adiciona nodes.
        /// </summary>
        /// <param name="menuPai">Menu pai.</param>
        /// <param name="menusLiberados">Menus liberados.</param>
        /// <returns>Retorna um MenuItem.</returns>
        private MenuItem AdicionarNodes(DsMENU.CarregaMenuRow menuPai, DsMENU.CarregaMenuDataTable menusLiberados)
        {
            // A group item is not selectable, and its Value is its description.
            MenuItem item = new MenuItem();
            item.Text = menuPai.DESCRICAO;
            item.Value = menuPai.DESCRICAO;
            item.Selectable = false;

            // Finds the direct children of this row by matching their parent id to this row's
            // IDITEMACESSO.
            DsMENU.CarregaMenuRow[] menusFilhos = (DsMENU.CarregaMenuRow[])menusLiberados.Select("IDPERMISSAOPAI = " + menuPai.IDITEMACESSO);

            foreach (DsMENU.CarregaMenuRow menuFilho in menusFilhos)
            {
                DataRow[] subNodes = menusLiberados.Select("IDPERMISSAOPAI = " + menuFilho.IDITEMACESSO);

                // A child with no children of its own becomes a leaf, but only when EXIBEMENU is
                // exactly 1; a leaf with 0 is dropped. A child that has children is expanded
                // recursively whatever its EXIBEMENU value, so nesting can go any depth.
                if (subNodes.Length == 0)
                {
                    if (menuFilho.EXIBEMENU == 1)
                    {
                        MenuItem item2 = new MenuItem();
                        item2.Text = menuFilho.DESCRICAO.ToString();
                        // The leaf's Value carries the row URL, and its Target is the captured
                        // iframe name.
                        item2.Value = menuFilho.URL;
                        item2.Target = NomeIframePrincipal;
                        item2.ToolTip = menuFilho.DESCRICAO;
                        item.ChildItems.Add(item2);
                    }
                }
                else
                {
                    item.ChildItems.Add(AdicionarNodes(menuFilho, menusLiberados));
                }

            }
            return item;
        }

        private string GetUrlImage(string nome)
        {
            return _menu.Page.ClientScript.GetWebResourceUrl(this.GetType(), nome);
        }

        /// <summary>
        /// Atribui Ir Para.
        /// </summary>
        private void AtribuiIrPara()
        {
            MenuItem itemIrPara = null;
            // The group is created only when it is absent, so calling this again does not add a
            // second "Ir Para".
            if (_irPara == true)
            {
                itemIrPara = _menu.FindItem("Ir Para");
                if (itemIrPara == null)
                {
                    MenuItem irPara = new MenuItem();
                    irPara.Text = "Ir Para";
                    irPara.Value = "Ir Para";
                    irPara.Selectable = false;
                    _menu.Items.Add(irPara);
                }
            }
        }


        /// <summary>
        /// Adiciona o item pagina inicial.
        /// </summary>
        private void AddPaginaInicial()
        {
            MenuItem item = new MenuItem();
            item.Text = "Página Inicial";
            item.Value = PaginaInicial;
            // Unlike the permission leaves, the fixed items target "_parent", outside the content
            // iframe.
            item.Target = "_parent";
            _menu.Items.Add(item);
        }

        /// <summary>
        /// Adiciona o item de Sair.
        /// </summary>
        private void AddSair()
        {
            MenuItem item = new MenuItem();
            item.Text = "Sair";
            item.Value = PaginaLogin;
 
            item.Target = "_parent";
            _menu.Items.Add(item);
        }

        /// <summary>
        /// Adiciona o item Manutenção de Senha.
        /// </summary>
        private void AddManSenha()
        {
            MenuItem item = new MenuItem();
            item.Text = "Manutenção de Senha";
            item.Value = PaginaManSenha;
            item.Target = "_parent";
            _menu.Items.Add(item);
        }
    }
}
