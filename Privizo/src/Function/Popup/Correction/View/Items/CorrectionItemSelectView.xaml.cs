/*
 * Wraps a CorrectionItemSelectViewModel, which the XAML creates as this control's DataContext
 * under the name ViewModelObj, behind the ICorrectionItemView members. The setters write straight
 * into the view model, and IsChanged reads its flag back. The root grid's PreviewKeyDown handler
 * is the only behaviour the view adds.
 */
using Privizo.Function.Popup.Correction.ViewModel;
using Privizo.Function.Popup.Correction.ViewModel.Items;

using System;
using System.Windows.Controls;

using static System.Windows.Input.Key;
using static System.Windows.Input.KeyEventArgs;

namespace Privizo.Function.Popup.Correction.View.Items
{
    /// <summary>
    /// CorrectionItemSelectView.xaml の相互作用ロジック
    /// </summary>
    public partial class CorrectionItemSelectView : UserControl, ICorrectionItemView, IDisposable
    {
        /// <summary>
        /// Write-only: the detail goes into RpContent and is never read back through this view.
        /// </summary>
        public CorrectionDetailViewModel Correction { set => ViewModelObj.RpContent.Value = value; }
        public bool IsPopup { set => ViewModelObj.IsPopup = value; }
        public bool IsChanged => ViewModelObj.IsChanged;
        public bool IsFirstBorderFocusable { set => ViewModelObj.RpFirstBorderFocusable.Value = value; }


        public CorrectionItemSelectView()
        {
            InitializeComponent();
        }

        private void CorrectionItem_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // PreviewKeyDown tunnels, so this runs before any child control sees the key. The
            // event is not marked handled, so Tab still moves focus as usual.
            if (e.Key == Tab) ViewModelObj.RpFirstBorderFocusable.Value = false;
        }
        #region IDisposable Support
        /// <summary>
        /// Empty, so disposing leaves the view model and its reactive properties untouched.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
