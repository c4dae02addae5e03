using Privizo.Core.Interfaces.Stack;

namespace Privizo.Pages.Stack.Common.ViewModels
{
    /// <summary>
    /// 備考用のスタック ノードのビュー モデルを表します。
    /// </summary>
    public class MemoStackNodeViewModel : SystemUnitPriceStackNodeViewModel
    {
        /// <summary>
        /// <see cref="MemoStackNodeViewModel"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="stack">スタック</param>
        /// <param name="isReport">帳票であるか否か</param>
        public MemoStackNodeViewModel(IStackNode stack, bool isReport = false)
            : base(stack, isReport)
        {
        }
    }
}
