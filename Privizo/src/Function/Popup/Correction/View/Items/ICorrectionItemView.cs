/*
 * One correction item view inside the correction popup, which hands each the correction it shows.
 */
using Privizo.Function.Popup.Correction.ViewModel;

namespace Privizo.Function.Popup.Correction.View.Items
{
    public interface ICorrectionItemView
    {
        CorrectionDetailViewModel Correction { set; }
        bool IsPopup { set; }
        bool IsChanged { get; }
        bool IsFirstBorderFocusable { set; }
    }
}
