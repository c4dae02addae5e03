/*
 * Holds one row of a file-import error list: the line number as text and the error message, each
 * in a ReactiveProperty for binding.
 */
using Reactive.Bindings;
using Prism.Mvvm;

namespace Privizo.Function.Common.ViewModel
{
    /// <summary>
    /// ファイル取込エラーのエラー箇所情報用アイテムビューモデル
    /// </summary>
    internal class FileImportErrorItemViewModel : BindableBase
    {
        /// <summary>
        /// Formats the integer line number with ToString and delegates, so both constructors end up
        /// storing text.
        /// </summary>
        public FileImportErrorItemViewModel(int lineNum, string erroeMessage)
            : this(lineNum.ToString(), erroeMessage)
        { }

        /// <summary>
        /// Stores the line label as given, which lets a row show text that is not a plain number.
        /// </summary>
        public FileImportErrorItemViewModel(string lineNumStr, string erroeMessage)
        {
            this.RpLineNum.Value = lineNumStr;
            this.RpErroeMessage.Value = erroeMessage;
        }

        /// <summary>
        /// 行番号 ReactiveProperty
        /// </summary>
        public ReactiveProperty<string> RpLineNum { get; } = new ReactiveProperty<string>(string.Empty);

        /// <summary>
        /// エラーメッセージ ReactiveProperty
        /// </summary>
        public ReactiveProperty<string> RpErroeMessage { get; } = new ReactiveProperty<string>(string.Empty);
    }
}
