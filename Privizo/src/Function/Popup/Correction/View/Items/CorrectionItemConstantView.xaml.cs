/*
 * Hosts a constant item that has no editing logic of its own. The Correction, IsPopup and
 * IsFirstBorderFocusable setters write straight into the view model declared as the XAML
 * DataContext, and IsChanged reads its flag back. The only event handled here is a Tab key press,
 * which clears the first-border focusable flag. The owner must set these members after
 * construction, because ViewModelObj is created by InitializeComponent.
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
    /// CorrectionItemConstantView.xaml の相互作用ロジック
    /// </summary>
    public partial class CorrectionItemConstantView : UserControl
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

        public CorrectionItemConstantView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// behavior側のイベントハンドラではなく単なる入力イベントなので、コードビハインドの記述を許容します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CorrectionItem_KeyDown(object sender, KeyEventArgs e)
        {
            // Runs from PreviewKeyDown on the root Grid, so it fires before any child handles the
            // key, and also for Shift+Tab. The key is not marked handled, so normal focus movement
            // continues.
            if (e.Key == Key.Tab)
            {
                ViewModelObj.RpFirstBorderFocusable.Value = false;
            }
        }

        #region IDisposable Support
        /// <summary>
        /// No handlers are attached in this control, so there is no cleanup to do.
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
