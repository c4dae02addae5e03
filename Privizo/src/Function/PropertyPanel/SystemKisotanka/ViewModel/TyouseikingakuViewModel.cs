/*
 * Sets the base panel's stack node view model to an adjustment-price view model for the selected
 * node.
 */
using Privizo.Pages.Stack.Common.ViewModels;

namespace Privizo.Function.PropertyPanel.SystemKisotanka.ViewModel
{
	internal class TyouseikingakuViewModel : Common.ViewModel.BaseCommonViewModel
	{
		public TyouseikingakuViewModel() : base()
		{
			StackNodeVM = new AdjustmentPriceViewModel(SelectedBaseStackNode, false);
		}
	}
}
