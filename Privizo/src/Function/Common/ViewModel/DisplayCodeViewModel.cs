/*
 * Builds the code text a screen shows for an item, and picks its colour. Derived classes supply
 * the display code, sub-code and notation code properties. The base class attaches handlers for
 * its two flags in the constructor. UpdateUIScreenDisplayCode shows either the display code,
 * optionally joined with the sub-code, in black, or the notation code in green. While the
 * notation-code-only flag is on, the derived hook NotationCodeOnlyUsedSetting runs once when the
 * flag turns on and again on every display-code change, until the flag turns off.
 */
using System.Windows.Media;
using Reactive.Bindings;
using Prism.Mvvm;

namespace Privizo.Function.Common.ViewModel
{
    /// <summary>
    /// 表示コード ビューモデル
    /// </summary>
    public abstract class DisplayCodeViewModel : BindableBase
    {
        /// <summary>
        /// 表示コード
        /// </summary>
        public abstract ReactivePropertySlim<string> RpDisplayCode { get; }

        /// <summary>
        /// 再表示コード
        /// </summary>
        public abstract ReactivePropertySlim<string> RpDisplaySubCode { get; }

        /// <summary>
        /// 表記コード
        /// </summary>
        public abstract ReactivePropertySlim<string> RpNotationCode { get; }

        /// <summary>
        /// IsShowSubCode - 再表示コードを表示するかどうか ReactiveProperty
        /// </summary>
        public virtual ReactivePropertySlim<bool> RpIsShowSubCode { get; protected set; } = new ReactivePropertySlim<bool>(false);

        /// <summary>
        /// IsNotationCodeOnlyUsedSetting - 表記コードのみを使用するかどうか ReactiveProperty
        /// </summary>
        public ReactivePropertySlim<bool> RpIsNotationCodeOnlyUsed { get; } = new ReactivePropertySlim<bool>(false);

        /// <summary>
        /// 画面上で表示する表示コード ReactiveProperty
        /// </summary>
        public ReactivePropertySlim<string> RpUIScreenDisplayCode { get; } = new ReactivePropertySlim<string>(string.Empty);

        /// <summary>
        /// 表示コードの色 ReactiveProperty
        /// </summary>
        public ReactivePropertySlim<Brush> RpDisplayCodeColor { get; } = new ReactivePropertySlim<Brush>(Brushes.Black);

        /// <summary>
        /// std::ctor
        /// </summary>
        protected DisplayCodeViewModel()
        {
            // The screen text is recomputed whenever either flag changes, so the flags can be
            // bound straight to the view.
            this.RpIsShowSubCode.PropertyChanged += RpIsShowSubCode_PropertyChanged;
            this.RpIsNotationCodeOnlyUsed.PropertyChanged += this.RpIsNotationCodeOnlyUsed_PropertyChanged;
        }

        /// <summary>
        /// 表示コード色をデフォルトにする
        /// </summary>
        public void SetDefaultColor()
        {
            this.RpDisplayCodeColor.Value = Brushes.Black;
        }

        /// <summary>
        /// 表示コード色を表記コードの色にする
        /// </summary>
        public void SetNotationCodeColor()
        {
            this.RpDisplayCodeColor.Value = Brushes.Green;
        }

        /// <summary>
        /// Recomputes RpUIScreenDisplayCode and RpDisplayCodeColor from the current codes and
        /// flags, and is virtual so a derived class can change the rule. The base class does not
        /// react to changes of the code values themselves, so after setting codes the caller or
        /// subclass has to invoke this.
        /// </summary>
        public virtual void UpdateUIScreenDisplayCode()
        {
            // A derived class may return null for the abstract code properties; in that case the
            // current text and colour are left untouched.
            if (this.RpDisplayCode == null || this.RpNotationCode == null)
            {
                return;
            }

            // The display code is used only when the notation-code-only flag is off and the
            // notation code is null, empty or whitespace. In every other case the notation code
            // wins, so with the flag on and a blank notation code the result is an empty green
            // text.
            if (this.RpIsNotationCodeOnlyUsed.Value == false && string.IsNullOrWhiteSpace(this.RpNotationCode.Value) == true)
            {
                //表記コード以外を画面上に表示する表示コードにする
                bool isLinkSubCode = this.RpIsShowSubCode.Value == true && !string.IsNullOrEmpty(this.RpDisplaySubCode?.Value);
                // Example: display code "A100", sub-code "2" and show-sub on give "A100 - 2". With
                // show-sub off or an empty sub-code the result is just "A100". A null display code
                // concatenates as empty text.
                this.RpUIScreenDisplayCode.Value = this.RpDisplayCode?.Value + (isLinkSubCode == true ? " - " + this.RpDisplaySubCode?.Value : string.Empty);

                this.SetDefaultColor();
            }
            else
            {
                //表記コードを画面上に表示する表示コードにする
                this.RpUIScreenDisplayCode.Value = this.RpNotationCode.Value ?? string.Empty;

                // Green marks that the text came from the notation code rather than the display
                // code.
                this.SetNotationCodeColor();
            }
        }


        /// <summary>
        /// 再表示コード表示フラグの変更通知を処理します。
        /// </summary>
        /// <param name="sender">送信開始</param>
        /// <param name="e">イベント引数</param>
        private void RpIsShowSubCode_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.UpdateUIScreenDisplayCode();
        }

        /// <summary>
        /// 表記コードのみを使用するかどうかのフラグの変更通知を処理します。
        /// </summary>
        /// <param name="sender">送信開始</param>
        /// <param name="e">イベント引数</param>
        private void RpIsNotationCodeOnlyUsed_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Same guard as in UpdateUIScreenDisplayCode; without it, subscribing to a null
            // RpDisplayCode would throw.
            if (this.RpDisplayCode == null || this.RpNotationCode == null)
            {
                return;
            }

            // Turning the flag on runs the hook immediately and subscribes it to display-code
            // changes. Turning the flag off removes that subscription, so the hook stops following
            // the display code.
            if (this.RpIsNotationCodeOnlyUsed.Value == true) //表記コードのみを使用
            {
                //表記コードのみを使用時のセッティングを行う
                this.NotationCodeOnlyUsedSetting();

                //表記コードに自動で入力するイベントを追加
                this.RpDisplayCode.PropertyChanged += this.RpDisplayCode_NotationCodeOnlyUsed_PropertyChanged;
            }
            else
            {
                //表記コードに自動で入力するイベントを解除
                this.RpDisplayCode.PropertyChanged -= this.RpDisplayCode_NotationCodeOnlyUsed_PropertyChanged;
            }

            //画面に表示するコードを更新する
            this.UpdateUIScreenDisplayCode();
        }

        /// <summary>
        /// 表記コードのみを使用した際の表示コードの変更通知を処理します。
        /// </summary>
        /// <param name="sender">送信開始</param>
        /// <param name="e">イベント引数</param>
        private void RpDisplayCode_NotationCodeOnlyUsed_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            //表記コードのみを使用時のセッティングを行う
            this.NotationCodeOnlyUsedSetting();
        }
        /// <summary>
        /// 表記コードのみを使用時のセッティングを行う
        /// </summary>
        protected virtual void NotationCodeOnlyUsedSetting()
        {
        }
    }
}
