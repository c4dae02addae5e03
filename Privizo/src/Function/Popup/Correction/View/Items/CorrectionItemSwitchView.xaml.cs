/*
 * Exposes a CorrectionItemSwitchViewModel, created in XAML as the DataContext named ViewModelObj,
 * through ICorrectionItemView. The setters forward values into that view model, and IsChanged
 * reads its flag. Apart from that, the only logic is a Tab check on the root grid's
 * PreviewKeyDown.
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
    /// CorrectionItemSwitchView.xaml の相互作用ロジック
    /// </summary>
    public partial class CorrectionItemSwitchView : UserControl, ICorrectionItemView, IDisposable
    {
        public CorrectionDetailViewModel Correction { set => ViewModelObj.RpContent.Value = value; }
        public bool IsPopup { set => ViewModelObj.IsPopup = value; }
        /// <summary>
        /// Read-only pass-through: the view keeps no change state of its own.
        /// </summary>
        public bool IsChanged => ViewModelObj.IsChanged;
        public bool IsFirstBorderFocusable { set => ViewModelObj.RpFirstBorderFocusable.Value = value; }


        public CorrectionItemSwitchView()
        {
            InitializeComponent();
        }

        private void CorrectionItem_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // This runs on the tunnelling pass before child controls and leaves e.Handled unset,
            // so the Tab keystroke still moves focus.
            if (e.Key == Tab) ViewModelObj.RpFirstBorderFocusable.Value = false;
        }
        #region IDisposable Support
        /// <summary>
        /// Has no body, because this view owns nothing beyond the XAML-created view model.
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
