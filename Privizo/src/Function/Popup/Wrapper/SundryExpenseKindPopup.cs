/*
 * Toggles a sundry-expense kind popup for a line item. It opens only when the node is neither the
 * root nor a memo type, and when the node's parent has at least one sundry-expense or rate-detail
 * child. Package detail nodes are ignored, and a second Open closes the popup.
 */
using Privizo.Core.Entities.Stack;
using Privizo.Function.Popup.SundryExpenseKind.View;
using Privizo.Function.Popup.Wrapper.Bases;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Privizo.Function.Popup.Wrapper
{
	public class SundryExpenseKindPopup
		: BasePopup
	{
		public SundryExpenseKindPopup(System.Windows.Controls.Primitives.Popup popup)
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
				ClosePopup();
				return;
			}

			if (!IsSundryExpenseKindPopupTarget(node))
			{
				return;
			}

			//雑費系以外のタブなし
			if (!IsApprovalSundryExpensePopupShow(node))
			{
				return;
			}

			var child = new SundryExpenseKindPopupView();

			OpenPopup(child);
		}

		public override void Open(ConstructionPackageDetailStackNodeViewModel? node)
		{
		}

		public override void Close()
		{
			ClosePopup();
		}

		/// <summary>
		/// ポップアップ表示対象かどうかを検査します。
		/// </summary>
		/// <returns>
		/// 対象だった場合 true / 対象外だった場合 false 。
		/// </returns>
		private bool IsSundryExpenseKindPopupTarget(StackNodeViewModel node)
		{
			var t = node.RpStackType.Value;

			// ポップアップ対象除外
			if (t == StackType.Root || StackTypeExtension.IsMemo(t))
			{
				return false;
			}
			return true;

		}

		/// <summary>
		/// 承認雑費の設定のポップアップを表示するかどうか。
		/// </summary>
		private bool IsApprovalSundryExpensePopupShow(StackNodeViewModel node)
		{
			var nodes = App.RpConstructionManager.Value.Construction.StackNodes;
			var orgNode = nodes.GetStackNode(node.StackId);
			var orgStack = nodes.GetStack(orgNode.ParentStackId);
			if (!nodes.GetChildStacks(orgStack.StackId).Any(x => x is SundryExpenseStackEntity || x is RateDetailStackEntity))
			{
				return false;
			}
			return true;
		}
	}
}
