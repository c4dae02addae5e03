/*
 * Hosts a rate item whose code-behind only forwards settings to the view model created in its XAML
 * and watches for Tab. The write-only properties push the detail, popup flag and first-border flag
 * into ViewModelObj, and IsChanged reads back from it. These members work only after construction,
 * because ViewModelObj exists once InitializeComponent has run.
 */
using Privizo.Function.Popup.Correction.ViewModel;
using Privizo.Function.Popup.Correction.ViewModel.Items;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Privizo.Function.Popup.Correction.View.Items
{
    /// <summary>
    /// CorrectionItemAdditionRateView.xaml の相互作用ロジック
    /// </summary>
    public partial class CorrectionItemAdditionRateView : UserControl
    , ICorrectionItemView, IDisposable
    {
        public CorrectionDetailViewModel Correction
        {
            set
            {
                ViewModelObj.RpContent.Value = value;
            }
        }

        public bool IsPopup
        {
            set
            {
                ViewModelObj.IsPopup = value;
            }
        }

        public bool IsChanged
        {
            get
            {
                return ViewModelObj.IsChanged;
            }
        }

        public bool IsFirstBorderFocusable
        {
            set
            {
                ViewModelObj.RpFirstBorderFocusable.Value = value;
            }
        }

        public CorrectionItemAdditionRateView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Wired to PreviewKeyDown on the root Grid, so it sees Tab before child controls do, and
        /// Shift+Tab too, since only Key is checked. e.Handled stays false, so focus still moves.
        /// </summary>
        private void CorrectionItem_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                ViewModelObj.RpFirstBorderFocusable.Value = false;
            }
        }

        #region IDisposable Support
        /// <summary>
        /// Nothing is subscribed in this control, so there is nothing to release here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            // このコードを変更しないでください。クリーンアップ コードを上の Dispose(bool disposing) に記述します。
            Dispose(true);
        }
        #endregion
    }
}
