// Substituto (stand-in) do painel DevExpress ASPxRoundPanel (layout antigo,
// DevExpress.Web.ASPxRoundPanel) e do seu conteúdo PanelContent (DevExpress.Web.ASPxPanel):
// uma div com o título (HeaderText) e os controles declarados em <PanelCollection>.
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.ASPxPanel;

namespace DevExpress.Web.ASPxPanel
{
    /// <summary>Conteúdo de um painel.</summary>
    public class PanelContent : ContentControl
    {
    }
}

namespace DevExpress.Web.ASPxRoundPanel
{
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class ASPxRoundPanel : WebControl
    {
        private readonly ContentControlCollection _conteudo = new ContentControlCollection();

        public ASPxRoundPanel() : base(HtmlTextWriterTag.Div)
        {
            _conteudo.Dono = this;
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ContentControlCollection PanelCollection { get { return _conteudo; } }

        public string HeaderText
        {
            get { return (string)ViewState["HeaderText"] ?? ""; }
            set { ViewState["HeaderText"] = value; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // Plain 1px border, unlike the themed rounded frame DevExpress draws.
            writer.AddStyleAttribute(HtmlTextWriterStyle.BorderStyle, "solid");
            writer.AddStyleAttribute(HtmlTextWriterStyle.BorderWidth, "1px");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Padding, "4px");
            base.AddAttributesToRender(writer);
        }

        protected override void RenderContents(HtmlTextWriter w)
        {
            if (HeaderText.Length > 0)
            {
                w.AddStyleAttribute(HtmlTextWriterStyle.FontWeight, "bold");
                w.RenderBeginTag(HtmlTextWriterTag.Div);
                w.WriteEncodedText(HeaderText);
                w.RenderEndTag();
            }
            foreach (ContentControl c in _conteudo)
                c.RenderControl(w);
        }
    }
}
