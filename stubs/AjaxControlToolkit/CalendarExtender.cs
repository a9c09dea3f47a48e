// Substituto (stand-in) do CalendarExtender do AjaxControlToolkit: guarda o controle alvo e o
// formato e não desenha nada (a data é digitada na própria caixa de texto, no formato dd/MM/yyyy).
using System.Web.UI;

namespace AjaxControlToolkit
{
    public class CalendarExtender : Control
    {
        public string TargetControlID
        {
            get { return (string)ViewState["TargetControlID"] ?? ""; }
            set { ViewState["TargetControlID"] = value; }
        }

        public string Format
        {
            get { return (string)ViewState["Format"] ?? ""; }
            set { ViewState["Format"] = value; }
        }

        protected override void Render(HtmlTextWriter writer) { }
    }
}
