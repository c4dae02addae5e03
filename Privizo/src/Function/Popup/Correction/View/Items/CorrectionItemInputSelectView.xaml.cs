/*
 * Edits a value that is either typed into an editable ComboBox or picked from a list, depending on
 * whether the view model holds a selection. The ComboBox Text is not bound, so the handlers copy
 * it by hand. KeyUp parses typed text into RpHoseiTextValue. GotFocus swaps in the editing form
 * and remembers it. LostFocus writes back the display form and records undo when the item is
 * outside the popup. A change of RpContent resets the typed value, and Dispose removes the
 * subscription made in the constructor.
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
    /// CorrectionItemInputSelectView.xaml の相互作用ロジック
    /// </summary>
    public partial class CorrectionItemInputSelectView : UserControl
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

        public CorrectionItemInputSelectView()
        {
            InitializeComponent();
            // This subscription lasts for the control's lifetime and is removed in Dispose(true).
            // Assigning a different Correction raises it.
            ViewModelObj.RpContent.PropertyChanged += RpContent_PropertyChanged;

        }

        /// <summary>
        /// 入力状態を取り消す。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RpContent_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var selfItem = ViewModelObj.RpContent.Value;

            // Only input mode is handled. When SelectionSequence is set, the ComboBox text and
            // RpHoseiTextValue are left as they are.
            if (selfItem.SelectionSequence == null)
            {
                ViewModelObj.RpHoseiTextValue.Value = selfItem.InputValue;

                // 選択から入力に戻った場合はInputValueをComboBoxの表示値に反映させる
                this.InputSelectComboBox.Text = ViewModelObj.CreateTextForLostFocus(ViewModelObj.RpHoseiTextValue.Value);
            }
        }

        /// <summary>
        /// コンボボックスのキー操作イベント
        /// PreviewKeyUp等ビヘイビアで対応するイベントはフォーカス遷移処理とぶつかってしまうためテキストボックス化に使用しない
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HoseiComboBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (ViewModelObj.RpSelectionValue.Value != null)
            {
                // 選択肢リストが空ではない場合は入力欄には入力させない
                return;
            }

            //入力が禁止されている罫線属性では入力を開始してもViewModel側に値が引き継がれない
            decimal tempVal = 0;
            // A parse failure clears the value rather than keeping the last number: "12" stores
            // "12" and "abc" stores null. A sender that is not a ComboBox throws
            // ArgumentException.
            if (decimal.TryParse((sender as ComboBox ?? throw new ArgumentException()).Text, out tempVal))
            {
                ViewModelObj.RpHoseiTextValue.Value = tempVal.ToString();
            }
            else
            {
                ViewModelObj.RpHoseiTextValue.Value = null;
            }
            // Called on every path, because the unbound ComboBox gives the view model no change
            // notice of its own.
            ViewModelObj.RpHoseiTextValue_PropertyChanged();
        }

        /// <summary>
        /// コンボボックスGotFocus時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HoseiComboBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // 変更前の値を履歴用に保存
            if (ViewModelObj.RpSelectionValue.Value == null)
            {
                // 選択肢が空であれば入力所に取得する
                HoseiTextBeforeChanged = ViewModelObj.CreateTextForGotFocus(ViewModelObj.RpHoseiTextValue.Value);
                (sender as ComboBox ?? throw new ArgumentException()).Text = HoseiTextBeforeChanged;
            }
        }

        /// <summary>
        /// コンボボックスLostFocus時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HoseiComboBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Mirrors the GotFocus check, so in input mode the comparison below uses the text
            // captured there.
            if (ViewModelObj.RpSelectionValue.Value == null)
            {
                var obj = (sender as ComboBox ?? throw new ArgumentException());
                // Undo is touched only outside the popup. Text that differs from the GotFocus text
                // calls UpdateExitUndo, and equal text calls BreakUndo. Inside the popup, neither
                // is called.
                obj.Text = ViewModelObj.CreateTextForLostFocus(ViewModelObj.RpHoseiTextValue.Value);

                // 履歴の更新
                if (!ViewModelObj.IsPopup && obj.Text != HoseiTextBeforeChanged)
                {
                    ViewModelObj.UpdateExitUndo();
                }
                else
                {
                    if ( !ViewModelObj.IsPopup && obj.Text == HoseiTextBeforeChanged )
                    {
                        ViewModelObj.BreakUndo();
                    }
                }
            }
        }

        /// <summary>
        /// behavior側のイベントハンドラではなく単なる入力イベントなので、コードビハインドの記述を許容します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CorrectionItem_KeyDown(object sender, KeyEventArgs e)
        {
            // Runs from PreviewKeyDown on the root Grid, ahead of the ComboBox, and also for
            // Shift+Tab. The key is not marked handled.
            if (e.Key == Key.Tab)
            {
                ViewModelObj.RpFirstBorderFocusable.Value = false;
            }
        }

        #region IDisposable Support
        protected virtual void Dispose(bool disposing)
        {
            // Only the disposing path unsubscribes the constructor's RpContent handler, after
            // which RpContent changes no longer write to the ComboBox.
            if (disposing)
            {
                ViewModelObj.RpContent.PropertyChanged -= RpContent_PropertyChanged;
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
