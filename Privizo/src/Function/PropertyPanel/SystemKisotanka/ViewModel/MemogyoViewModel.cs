/*
 * Backs the property panel for a memo row, setting only its stack node view model from the
 * selected node without selecting it.
 */
using Privizo.Function.PropertyPanel.Common.ViewModel;
using Privizo.Pages.Stack.Common.ViewModels;

namespace Privizo.Function.PropertyPanel.SystemKisotanka.ViewModel
{
    /// <summary>
    /// メモ行表示のViewModel
    /// </summary>
    internal class MemogyoViewModel : BaseCommonViewModel   // 単価表専用ViewModel
    {
        public MemogyoViewModel()
        {
            this.StackNodeVM = new MemoStackNodeViewModel(this.SelectedBaseStackNode);
        }
    }
}
