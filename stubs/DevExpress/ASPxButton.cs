// Substituto (stand-in) do botão DevExpress ASPxButton (layout antigo, DevExpress.Web.ASPxEditors):
// desenha um <input type="submit"> que faz o postback da página e dispara o evento Click.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web.ASPxEditors
{
    public class ASPxButton : WebControl, IPostBackEventHandler
    {
        private static readonly object EventoClick = new object();

        public ASPxButton() : base(HtmlTextWriterTag.Input) { }

        public string Text
        {
            get { return (string)ViewState["Text"] ?? ""; }
            set { ViewState["Text"] = value; }
        }

        public bool CausesValidation
        {
            get { object o = ViewState["CausesValidation"]; return o == null || (bool)o; }
            set { ViewState["CausesValidation"] = value; }
        }

        public event EventHandler Click
        {
            add { Events.AddHandler(EventoClick, value); }
            remove { Events.RemoveHandler(EventoClick, value); }
        }

        protected virtual void OnClick(EventArgs e)
        {
            EventHandler h = (EventHandler)Events[EventoClick];
            if (h != null)
                h(this, e);
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            if (!IsEnabled)
                return;
            if (CausesValidation && Page != null)
                Page.Validate();
            OnClick(EventArgs.Empty);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // Renders a bare submit input with no styling or client-side object, unlike the
            // DevExpress ASPxButton, which renders its own themed markup and client script.
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "submit");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
            base.AddAttributesToRender(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer) { }
    }
}
