// Substituto (stand-in) da grade DevExpress ASPxGridView (layout antigo): controle de servidor
// simples; os membros são acrescentados conforme as telas os chamam.
using System.Web.UI.WebControls;

namespace DevExpress.Web.ASPxGridView
{
    public class ASPxGridView : WebControl
    {
    }
}
