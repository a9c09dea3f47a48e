// Substituto (stand-in) do menu DevExpress ASPxMenu (layout antigo, DevExpress.Web.ASPxMenu): um
// controle de servidor simples que desenha os itens como links aninhados; um item sem NavigateUrl
// faz o postback e dispara ItemClick. Os itens ficam no ViewState (a página só os monta no
// primeiro carregamento).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.Internal;

namespace DevExpress.Web.ASPxMenu
{
    public class MenuItem
    {
        private readonly MenuItemCollection _items = new MenuItemCollection();
        public string Text { get; set; }
        public string NavigateUrl { get; set; }
        public string Target { get; set; }
        public string ToolTip { get; set; }
        public bool Selected { get; set; }
        public MenuItemCollection Items { get { return _items; } }
    }

    public class MenuItemCollection : List<MenuItem>
    {
    }

    public class MenuItemEventArgs : EventArgs
    {
        public MenuItemEventArgs(MenuItem item) { Item = item; }
        public MenuItem Item { get; private set; }
    }

    public delegate void MenuItemEventHandler(object source, MenuItemEventArgs e);

    public class ASPxMenu : WebControl, IPostBackEventHandler
    {
        private static readonly object EventoItemClick = new object();
        private readonly MenuItemCollection _items = new MenuItemCollection();
        public MenuItemCollection Items { get { return _items; } }
        public string Target { get; set; }

        public ASPxMenu() : base(HtmlTextWriterTag.Div) { }

        public event MenuItemEventHandler ItemClick
        {
            add { Events.AddHandler(EventoItemClick, value); }
            remove { Events.RemoveHandler(EventoItemClick, value); }
        }

        protected override object SaveViewState()
        {
            return new Pair(base.SaveViewState(), Salvar(_items));
        }

        protected override void LoadViewState(object savedState)
        {
            Pair p = savedState as Pair;
            if (p == null)
            {
                base.LoadViewState(savedState);
                return;
            }
            base.LoadViewState(p.First);
            _items.Clear();
            Carregar(_items, p.Second as object[]);
        }

        private static object[] Salvar(MenuItemCollection itens)
        {
            object[] r = new object[itens.Count];
            for (int i = 0; i < itens.Count; i++)
            {
                MenuItem m = itens[i];
                r[i] = new object[] { m.Text, m.NavigateUrl, m.Target, m.ToolTip, m.Selected, Salvar(m.Items) };
            }
            return r;
        }

        private static void Carregar(MenuItemCollection itens, object[] estado)
        {
            if (estado == null)
                return;
            foreach (object[] e in estado)
            {
                MenuItem m = new MenuItem { Text = (string)e[0], NavigateUrl = (string)e[1], Target = (string)e[2], ToolTip = (string)e[3], Selected = (bool)e[4] };
                Carregar(m.Items, e[5] as object[]);
                itens.Add(m);
            }
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            // O argumento é o caminho de índices do item, como "2_0".
            MenuItemCollection itens = _items;
            MenuItem item = null;
            foreach (string parte in (eventArgument ?? "").Split('_'))
            {
                int i;
                if (!int.TryParse(parte, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) || i < 0 || i >= itens.Count)
                    return;
                item = itens[i];
                itens = item.Items;
            }
            MenuItemEventHandler h = (MenuItemEventHandler)Events[EventoItemClick];
            if (item != null && h != null)
                h(this, new MenuItemEventArgs(item));
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            // Renders only plain nested links with no client-side menu object or script, unlike
            // DevExpress, whose menu also builds a client object in the browser.
            RenderItens(writer, _items, "");
        }

        private void RenderItens(HtmlTextWriter writer, MenuItemCollection itens, string caminho)
        {
            // Subitems are written as nested lists that are always shown in place, unlike
            // DevExpress, which opens them as popup submenus.
            writer.RenderBeginTag(HtmlTextWriterTag.Ul);
            for (int i = 0; i < itens.Count; i++)
            {
                MenuItem item = itens[i];
                string meuCaminho = caminho + i.ToString(CultureInfo.InvariantCulture);
                writer.RenderBeginTag(HtmlTextWriterTag.Li);
                if (!string.IsNullOrEmpty(item.NavigateUrl))
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Href,
                        item.NavigateUrl.StartsWith("~", StringComparison.Ordinal) && Page != null ? ResolveUrl(item.NavigateUrl) : item.NavigateUrl);
                    string alvo = string.IsNullOrEmpty(item.Target) ? Target : item.Target;
                    if (!string.IsNullOrEmpty(alvo))
                        writer.AddAttribute(HtmlTextWriterAttribute.Target, alvo);
                }
                else if (item.Items.Count == 0)
                    writer.AddAttribute(HtmlTextWriterAttribute.Href, "javascript:" + DxUtil.PostBack(this, meuCaminho));
                if (!string.IsNullOrEmpty(item.ToolTip))
                    writer.AddAttribute(HtmlTextWriterAttribute.Title, item.ToolTip);
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                writer.WriteEncodedText(item.Text ?? "");
                writer.RenderEndTag();
                if (item.Items.Count > 0)
                    RenderItens(writer, item.Items, meuCaminho + "_");
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }
    }
}
