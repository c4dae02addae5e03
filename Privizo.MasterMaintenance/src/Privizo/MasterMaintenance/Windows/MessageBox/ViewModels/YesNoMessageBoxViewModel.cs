/*
 * Has the same shape as the one-button dialog model: a reactive title and message, set in the
 * constructor and bound by YesNoMessageBoxView. The yes/no answer is kept on the view, not here.
 */
using Prism.Mvvm;
using Reactive.Bindings;

namespace Privizo.MasterMaintenance.Windows.MessageBox.ViewModels
{
    class YesNoMessageBoxViewModel : BindableBase
    {
        #region プロパティ

        /// <summary>
        /// タイトル
        /// </summary>
        public ReactiveProperty<string> Title { get; set; } = new ReactiveProperty<string>();

        /// <summary>
        /// メッセージ
        /// </summary>
        public ReactiveProperty<string> Message { get; set; } = new ReactiveProperty<string>();

        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        public YesNoMessageBoxViewModel(string title, string message)
        {
            // Set only here. Nothing else in this view model changes them afterward.
            Title.Value = title;
            Message.Value = message;
        }
    }
}
