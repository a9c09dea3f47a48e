// Substituto (stand-in) do popup DevExpress ASPxPopupControl (layout antigo,
// DevExpress.Web.ASPxPopupControl): uma div de posição fixa com título e um iframe do ContentUrl,
// visível quando ShowOnPageLoad; sempre cria no navegador o objeto window[ID] com Hide(), para que
// a página dentro do iframe possa chamar window.parent.popUp.Hide(). A visibilidade do lado do
// cliente volta no postback (campo oculto).
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.Internal;

namespace DevExpress.Web.ASPxPopupControl
{
    /// <summary>Conteúdo declarado dentro do popup (desenhado abaixo do iframe).</summary>
    public class PopupControlContentControl : ContentControl
    {
    }

    [ParseChildren(true)]
    [PersistChildren(false)]
    public class ASPxPopupControl : WebControl, IPostBackDataHandler
    {
        private readonly ContentControlCollection _conteudo = new ContentControlCollection();

        public ASPxPopupControl() : base(HtmlTextWriterTag.Div)
        {
            _conteudo.Dono = this;
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ContentControlCollection ContentCollection { get { return _conteudo; } }

        public string ContentUrl
        {
            get { return (string)ViewState["ContentUrl"] ?? ""; }
            set { ViewState["ContentUrl"] = value; }
        }

        public string HeaderText
        {
            get { return (string)ViewState["HeaderText"] ?? ""; }
            set { ViewState["HeaderText"] = value; }
        }

        public bool ShowOnPageLoad
        {
            get { object o = ViewState["ShowOnPageLoad"]; return o != null && (bool)o; }
            set { ViewState["ShowOnPageLoad"] = value; }
        }

        public PopupVerticalAlign PopupVerticalAlign
        {
            get { object o = ViewState["PopupVerticalAlign"]; return o == null ? PopupVerticalAlign.NotSet : (PopupVerticalAlign)o; }
            set { ViewState["PopupVerticalAlign"] = value; }
        }

        /// <summary>Com Modal, uma camada semitransparente cobre a página por trás do popup.</summary>
        public bool Modal
        {
            get { object o = ViewState["Modal"]; return o != null && (bool)o; }
            set { ViewState["Modal"] = value; }
        }

        /// <summary>Guardado apenas (o substituto não arrasta).</summary>
        public bool AllowDragging
        {
            get { object o = ViewState["AllowDragging"]; return o != null && (bool)o; }
            set { ViewState["AllowDragging"] = value; }
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string v = postCollection[UniqueID];
            if (v == "0" || v == "1")
                ShowOnPageLoad = v == "1";
            string url = postCollection[UniqueID + "$U"];
            if (url != null)
                ContentUrl = url;
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent() { }

        private static string Css(Unit u, string padrao)
        {
            return u.IsEmpty ? padrao : u.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>Cria window[ID] com Hide.</summary>
        private string ScriptCliente()
        {
            string nome = DxUtil.Js(ID);
            // The browser object built here has only Hide, unlike the DevExpress client popup,
            // which also offers Show, SetContentUrl and more. A page script calling those gets
            // undefined here.
            return "(function(){var d=document,id='" + DxUtil.Js(ClientID) + "';" +
                   "function el(s){return d.getElementById(id+s);}" +
                   "function vis(v){d.getElementById(id).style.display=v?'block':'none';var m=el('_M');if(m)m.style.display=v?'block':'none';el('_V').value=v?'1':'0';}" +
                   "window['" + nome + "']={" +
                   "Hide:function(){vis(false);}};})();";
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Num postback parcial (UpdatePanel) o script embutido não roda: registra-o também.
            DxUtil.ScriptParcial(this, ScriptCliente());
        }

        protected override void Render(HtmlTextWriter w)
        {
            if (!Visible)
                return;
            string cid = ClientID;
            bool mostrar = ShowOnPageLoad;
            string url = ContentUrl;
            if (url.StartsWith("~", StringComparison.Ordinal))
                url = ResolveUrl(url);
            string altura = Css(Height, "300px");

            if (Modal)
            {
                w.Write("<div id=\"" + cid + "_M\" style=\"display:" + (mostrar ? "block" : "none") +
                        ";position:fixed;left:0;top:0;width:100%;height:100%;background:#000;opacity:0.3;z-index:9999\"></div>");
            }
            // WindowCenter and Middle are both centered on the window in this stub, while
            // DevExpress aligns Middle against the PopupElement. Every other value, including
            // NotSet, pins the popup 20px from the top, horizontally centered.
            string topo = PopupVerticalAlign == PopupVerticalAlign.WindowCenter || PopupVerticalAlign == PopupVerticalAlign.Middle
                ? "top:50%;left:50%;transform:translate(-50%,-50%)" : "top:20px;left:50%;transform:translateX(-50%)";
            w.Write("<div id=\"" + cid + "\" style=\"display:" + (mostrar ? "block" : "none") + ";position:fixed;" + topo +
                    ";z-index:10000;width:" + Css(Width, "400px") + ";background:#fff;border:1px solid #666\">");
            w.Write("<input type=\"hidden\" name=\"" + UniqueID + "\" id=\"" + cid + "_V\" value=\"" + (mostrar ? "1" : "0") + "\" />");
            w.Write("<input type=\"hidden\" name=\"" + UniqueID + "$U\" id=\"" + cid + "_U\" value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(url) + "\" />");
            w.Write("<div style=\"background:#ddd;padding:3px\">");
            w.Write("<a href=\"#\" style=\"float:right\" onclick=\"window['" + DxUtil.Js(ID) + "'].Hide();return false;\">X</a>");
            w.WriteEncodedText(HeaderText);
            w.Write("</div>");
            w.Write("<iframe id=\"" + cid + "_F\" name=\"" + cid + "_F\" frameborder=\"0\" style=\"width:100%;height:" + altura +
                    ";border:0;display:" + (url.Length > 0 ? "block" : "none") + "\"");
            if (mostrar && url.Length > 0)
                w.Write(" src=\"" + System.Web.HttpUtility.HtmlAttributeEncode(url) + "\"");
            w.Write("></iframe>");
            foreach (ContentControl c in _conteudo)
                c.RenderControl(w);
            w.Write("</div>");

            w.Write("<script type=\"text/javascript\">" + ScriptCliente() + "</script>");
        }
    }
}
