// Substituto (stand-in) do controle de abas DevExpress ASPxPageControl (layout antigo,
// DevExpress.Web.ASPxTabControl): desenha os títulos das abas (o clique faz o postback, troca
// ActiveTabIndex e dispara ActiveTabChanged) e o conteúdo de todas as abas, escondendo as
// inativas (assim os campos de todas as abas continuam indo no postback).
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.Internal;

namespace DevExpress.Web.ASPxTabControl
{
    /// <summary>Aba (não é controle): Text e o conteúdo em &lt;ContentCollection&gt;.</summary>
    [ParseChildren(true)]
    public class TabPage
    {
        private readonly ContentControlCollection _conteudo = new ContentControlCollection();
        internal ASPxPageControl Dono;

        public string Text { get; set; }

        public bool Visible
        {
            get { return Dono == null || Dono.EstadoAba(this, "V", true); }
            set { if (Dono != null) Dono.GuardaEstadoAba(this, "V", value); else _visivel = value; }
        }

        public bool Enabled
        {
            get { return Dono == null || Dono.EstadoAba(this, "E", true); }
            set { if (Dono != null) Dono.GuardaEstadoAba(this, "E", value); else _habilitada = value; }
        }

        internal bool _visivel = true, _habilitada = true;

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ContentControlCollection ContentCollection { get { return _conteudo; } }
    }

    public class TabPageCollection : Collection<TabPage>
    {
        private readonly ASPxPageControl _dono;
        internal TabPageCollection(ASPxPageControl dono) { _dono = dono; }

        protected override void InsertItem(int index, TabPage item)
        {
            base.InsertItem(index, item);
            item.Dono = _dono;
            if (!item._visivel) item.Visible = false;
            if (!item._habilitada) item.Enabled = false;
            item.ContentCollection.Dono = _dono;
        }
    }

    public class TabControlEventArgs : EventArgs
    {
        public TabControlEventArgs(TabPage tab) { Tab = tab; }
        public TabPage Tab { get; private set; }
    }

    public delegate void TabControlEventHandler(object source, TabControlEventArgs e);

    [ParseChildren(true)]
    [PersistChildren(false)]
    public class ASPxPageControl : WebControl, IPostBackEventHandler
    {
        private static readonly object EventoActiveTabChanged = new object();
        private readonly TabPageCollection _tabs;

        public ASPxPageControl() : base(HtmlTextWriterTag.Div)
        {
            _tabs = new TabPageCollection(this);
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public TabPageCollection TabPages { get { return _tabs; } }

        public int ActiveTabIndex
        {
            get { object o = ViewState["ActiveTabIndex"]; return o == null ? 0 : (int)o; }
            set { ViewState["ActiveTabIndex"] = value; }
        }

        public event TabControlEventHandler ActiveTabChanged
        {
            add { Events.AddHandler(EventoActiveTabChanged, value); }
            remove { Events.RemoveHandler(EventoActiveTabChanged, value); }
        }

        internal bool EstadoAba(TabPage aba, string prop, bool padrao)
        {
            object o = ViewState["Aba" + prop + _tabs.IndexOf(aba)];
            return o == null ? padrao : (bool)o;
        }

        internal void GuardaEstadoAba(TabPage aba, string prop, bool valor)
        {
            ViewState["Aba" + prop + _tabs.IndexOf(aba)] = valor;
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            int i;
            if (!int.TryParse(eventArgument, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) || i < 0 || i >= _tabs.Count)
                return;
            if (!_tabs[i].Enabled || !_tabs[i].Visible || i == ActiveTabIndex)
                return;
            ActiveTabIndex = i;
            TabControlEventHandler h = (TabControlEventHandler)Events[EventoActiveTabChanged];
            if (h != null)
                h(this, new TabControlEventArgs(_tabs[i]));
        }

        /// <summary>
        /// Only plain markup is written and no client-side tab control object is created, unlike
        /// DevExpress, which builds one in the browser.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter w)
        {
            int ativa = ActiveTabIndex;
            w.AddStyleAttribute(HtmlTextWriterStyle.BorderWidth, "0 0 1px 0");
            w.AddStyleAttribute(HtmlTextWriterStyle.BorderStyle, "solid");
            w.RenderBeginTag(HtmlTextWriterTag.Div);
            for (int i = 0; i < _tabs.Count; i++)
            {
                TabPage aba = _tabs[i];
                if (!aba.Visible)
                    continue;
                w.AddStyleAttribute(HtmlTextWriterStyle.Padding, "2px 8px");
                w.AddStyleAttribute(HtmlTextWriterStyle.Margin, "0 2px");
                w.AddStyleAttribute(HtmlTextWriterStyle.BorderStyle, "solid");
                w.AddStyleAttribute(HtmlTextWriterStyle.BorderWidth, "1px 1px 0 1px");
                if (i == ativa)
                    w.AddStyleAttribute(HtmlTextWriterStyle.FontWeight, "bold");
                // Every tab click here makes a full postback to switch tabs, unlike DevExpress,
                // which switches tabs in the browser unless AutoPostBack is set.
                if (i != ativa && aba.Enabled && IsEnabled)
                    w.AddAttribute(HtmlTextWriterAttribute.Href, "javascript:" + DxUtil.PostBack(this, i.ToString(CultureInfo.InvariantCulture)));
                else if (!aba.Enabled)
                    w.AddStyleAttribute(HtmlTextWriterStyle.Color, "gray");
                w.RenderBeginTag(HtmlTextWriterTag.A);
                w.WriteEncodedText(aba.Text ?? "");
                w.RenderEndTag();
            }
            w.RenderEndTag();
            for (int i = 0; i < _tabs.Count; i++)
            {
                if (i != ativa)
                    w.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
                w.RenderBeginTag(HtmlTextWriterTag.Div);
                if (_tabs[i].Visible)
                    foreach (ContentControl c in _tabs[i].ContentCollection)
                        c.RenderControl(w);
                w.RenderEndTag();
            }
        }
    }
}
