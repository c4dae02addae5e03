/*
 * Toggles an item-area view for a line item: calling Open while it is showing closes it, and
 * package detail nodes are ignored. The view is flagged as a popup and given a fixed height of
 * 220.
 */
using Privizo.Function.Popup.StackArea.View;
using Privizo.Function.Popup.Wrapper.Bases;
using Privizo.Pages.Stack.Common.ViewModels;
using System.Windows;

namespace Privizo.Function.Popup.Wrapper
{
	public class StackAreaPopup
		: BasePopup
	{
		public StackAreaPopup(System.Windows.Controls.Primitives.Popup popup)
			: base(popup)
		{
		}

		/// <summary>
		/// 開く。
		/// </summary>
		public override void Open(StackNodeViewModel? node)
		{
			if (node == null)
			{
				return;
			}
			if (this.Popup.IsOpen)
			{
				ClosePopup();
				return;
			}

			var child = new StackAreaPopupView()
			{
				IsPopup = true,
				Height = 220,
			};
			OpenPopup(child);
		}
		public override void Open(ConstructionPackageDetailStackNodeViewModel? node)
		{
		}

		/// <summary>
		/// 閉じる。
		/// </summary>
		public override void Close()
		{
			ClosePopup();
		}
	}
}
