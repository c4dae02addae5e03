/*
 * Wraps the selected stack node in a stack node view model that cannot be edited, for the
 * unknown-line panel.
 */
using Prism.Commands;
using Prism.Mvvm;
using Privizo.Pages.Stack.Common.ViewModels;
using System.Windows;

namespace Privizo.Function.PropertyPanel.Unknown.ViewModel
{
    internal class UnknownPropertyViewModel : PropertyPanel.Common.ViewModel.BaseCommonViewModel
    {
        public UnknownPropertyViewModel() : base()
        {
            var stackNodeVM = new UnknownStackNodeViewModel(SelectedBaseStackNode);
            StackNodeVM = stackNodeVM;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
