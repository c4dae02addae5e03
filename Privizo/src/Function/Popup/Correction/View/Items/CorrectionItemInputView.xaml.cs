/*
 * Edits a typed value through a TextBox bound to RpHoseiTextValue, which updates on every
 * keystroke. Focus brackets the edit. GotFocus replaces the value with its editing form, remembers
 * it and starts forwarding changes to the view model. LostFocus stops forwarding, rewrites the
 * value to its display form and updates undo when the item is not in the popup. Dispose removes
 * the forwarding handler in case the control goes away while it still has focus.
 */
using Privizo.Function.Popup.Correction.ViewModel;
using Privizo.Function.Popup.Correction.ViewModel.Items;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Privizo.Function.Popup.Correction.View.Items
{
    /// <summary>
    /// CorrectionItemInputView.xaml の相互作用ロジック
    /// </summary>
    public partial class CorrectionItemInputView : UserControl
    , ICorrectionItemView, IDisposable
    {
        /// <summary>
        /// フォーカス移動前のTextプロパティ
        /// </summary>
        private string HoseiTextBeforeChanged { get; set; }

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

        public CorrectionItemInputView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// テキストボックスGotFocus時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HoseiTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // 変更前の値を履歴用に保存
            HoseiTextBeforeChanged = ViewModelObj.CreateTextForGotFocus(ViewModelObj.RpHoseiTextValue.Value);
            // Assigned before the handler is attached, so loading the editing form is not reported
            // to the view model as typing.
            ViewModelObj.RpHoseiTextValue.Value = HoseiTextBeforeChanged;

            // The handler lives only while the TextBox has focus. During that time each keystroke
            // pushed through the binding reaches RpHoseiTextValue_PropertyChanged.
            ViewModelObj.RpHoseiTextValue.PropertyChanged += RpHoseiTextBoxValue_PropertyChanged;
        }

        /// <summary>
        /// テキストボックスLostFocus時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HoseiTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Detached first so the normalising write on the next line is not reported as a user
            // edit.
            ViewModelObj.RpHoseiTextValue.PropertyChanged -= RpHoseiTextBoxValue_PropertyChanged;
            ViewModelObj.RpHoseiTextValue.Value = ViewModelObj.CreateTextForLostFocus(ViewModelObj.RpHoseiTextValue.Value);

            // 履歴の更新
            // ポップアップが無効な場合にのみ値を取り出す
            if (!ViewModelObj.IsPopup && ViewModelObj.RpHoseiTextValue.Value != HoseiTextBeforeChanged)
            {
                // Reached only outside the popup, when the normalised value differs from the text
                // captured on GotFocus.
                ViewModelObj.UpdateExitUndo();
            }
            else
            {
                // An unchanged value outside the popup calls BreakUndo instead. Inside the popup,
                // neither branch runs.
                if (!ViewModelObj.IsPopup && ViewModelObj.RpHoseiTextValue.Value == HoseiTextBeforeChanged)
                {
                    ViewModelObj.BreakUndo();
                }
            }
        }

        private void RpHoseiTextBoxValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ViewModelObj.RpHoseiTextValue_PropertyChanged();
        }

        /// <summary>
        /// behavior側のイベントハンドラではなく単なる入力イベントなので、コードビハインドの記述を許容します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CorrectionItem_KeyDown(object sender, KeyEventArgs e)
        {
            // Runs from PreviewKeyDown on the root Grid before the TextBox sees the key, including
            // Shift+Tab. Focus still moves because the key is not marked handled.
            if (e.Key == Key.Tab)
            {
                ViewModelObj.RpFirstBorderFocusable.Value = false;
            }
        }

        #region IDisposable Support
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removes the handler if focus never left, since otherwise it stays attached to
                // the view model.
                ViewModelObj.RpHoseiTextValue.PropertyChanged -= RpHoseiTextBoxValue_PropertyChanged;
            }
        }

        public void Dispose()
        {
            // このコードを変更しないでください。クリーンアップ コードを上の Dispose(bool disposing) に記述します。
            Dispose(true);
        }
        #endregion
    }
}
