/*
 * Shows the price-table conditions of the PDF source behind a line item. Null nodes, an already
 * open popup and items without a source get no popup. For package detail nodes, Open only closes
 * whatever is open.
 */
using Privizo.Core.Entities.PDFSource;
using Privizo.Function.Popup.PriceTableCondition.View;
using Privizo.Function.Popup.PriceTableCondition.ViewModel;
using Privizo.Function.Popup.Wrapper.Bases;
using Privizo.Pages.Stack.Common.ViewModels;
using System.Windows.Controls.Primitives;

namespace Privizo.Function.Popup.Wrapper
{
	public class PriceTableConditionPopup
		: BasePopup
	{
		public PriceTableConditionPopup(System.Windows.Controls.Primitives.Popup popup)
			: base(popup)
		{
		}

		public override void Open(StackNodeViewModel? node)
		{
			if (node == null)
			{
				return;
			}
			if (this.Popup.IsOpen)
			{
				return;
			}
			// A null source means the item has no price-table PDF behind it, so there is nothing
			// to show.
			PriceTablePDFSourceEntity? source = PriceTableConditionPopupViewModel.GetPriceTablePDFSource(node);
			if (source == null)
			{
				return;
			}

			var child = new PriceTableConditionPopupView(source);

			OpenPopup(child);
		}
		public override void Open(ConstructionPackageDetailStackNodeViewModel node)
		{
			ClosePopup();
		}

		public override void Close()
		{
			ClosePopup();
		}
	}
}
