/*
 * Configures a DevExpress popup in one call: pixel size, modality, dragging, vertical alignment,
 * title and the page shown inside it.
 */
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.ASPxPopupControl;

namespace Lib
{
    /// <summary>Abre o popup modal na página indicada quando a página carregar.</summary>
    public static class PopUpModalDX
    {
        public static void CriarPopupModal(ASPxPopupControl popup, int altura, int largura, bool modal, bool permiteArrastar,
                                           PopupVerticalAlign alinhamentoVertical, string titulo, string url)
        {
            popup.Height = Unit.Pixel(altura);
            popup.Width = Unit.Pixel(largura);
            popup.Modal = modal;
            popup.AllowDragging = permiteArrastar;
            popup.PopupVerticalAlign = alinhamentoVertical;
            popup.HeaderText = titulo;
            popup.ContentUrl = url;
            // ShowOnPageLoad makes the popup open as soon as the rendered page loads in the
            // browser, with no client script call needed.
            popup.ShowOnPageLoad = true;
        }
    }
}
