// Substituto (stand-in) do menu DevExpress ASPxMenu (layout antigo): um controle de servidor
// simples que desenha os itens como links aninhados.
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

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

    public class ASPxMenu : WebControl
    {
        private readonly MenuItemCollection _items = new MenuItemCollection();
        public MenuItemCollection Items { get { return _items; } }
        public string Target { get; set; }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            RenderItens(writer, _items);
        }

        private static void RenderItens(HtmlTextWriter writer, MenuItemCollection itens)
        {
            writer.RenderBeginTag(HtmlTextWriterTag.Ul);
            foreach (MenuItem item in itens)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Li);
                if (!string.IsNullOrEmpty(item.NavigateUrl))
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Href, item.NavigateUrl);
                    if (!string.IsNullOrEmpty(item.Target))
                        writer.AddAttribute(HtmlTextWriterAttribute.Target, item.Target);
                }
                if (!string.IsNullOrEmpty(item.ToolTip))
                    writer.AddAttribute(HtmlTextWriterAttribute.Title, item.ToolTip);
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                writer.WriteEncodedText(item.Text ?? "");
                writer.RenderEndTag();
                if (item.Items.Count > 0)
                    RenderItens(writer, item.Items);
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }
    }
}
