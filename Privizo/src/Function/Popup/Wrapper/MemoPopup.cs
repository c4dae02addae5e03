/*
 * Opens a memo editor for a line item and writes the memo back as one undoable transaction when
 * the popup closes with changed text. Calling Open while the popup is showing only closes it, so
 * the same command toggles it. Only nodes that resolve to a StackEntity get the editor. Enter,
 * Return and Escape all close it, and every close passes through the Closed handler, which
 * compares and saves.
 */
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Stack;
using Privizo.Core.UndoRedo;
using Privizo.Function.Popup.Memo.View;
using Privizo.Function.Popup.Memo.ViewModel;
using Privizo.Function.Popup.Wrapper.Bases;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Privizo.Function.Popup.Wrapper
{
	public class MemoPopup
		: BasePopup
	{
		private MemoPopupView PopupView => (this.Popup.Child as MemoPopupView) ?? throw new Exception();


		public MemoPopup(System.Windows.Controls.Primitives.Popup popup)
			: base(popup)
		{
		}

		/// <summary>
		/// Unlike the package overload, this one turns off the base close-on-Escape setting,
		/// leaving Escape to Popup_KeyDown.
		/// </summary>
		public override void Open(StackNodeViewModel? node)
		{
			if (this.Popup.IsOpen)
			{
				ClosePopup();
				return;
			}
			if (node == null || !IsMemoTarget(node.StackId))
			{
				return;
			}

			var child = new MemoPopupView();

			IsSetClosePopupOnEscapeKeyDown = false;

			OpenPopup(child);
		}
		public override void Open(ConstructionPackageDetailStackNodeViewModel? node)
		{
			if (this.Popup.IsOpen)
			{
				ClosePopup();
				return;
			}
			if (node == null)
			{
				return;
			}
			if (!IsMemoTarget(node.StackId))
			{
				return;
			}

			var child = new MemoPopupView();

			OpenPopup(child);
		}

		public override void Close()
		{
			ClosePopup();
		}

		protected override void OpenPopup(UserControl view)
		{
			base.OpenPopup(view);

			// ポップアップ内キー押下時
			Popup.KeyDown -= Popup_KeyDown;
			Popup.KeyDown += Popup_KeyDown;
		}

		/// <summary>
		/// Saves only when the view model's text differs from the stack's memo, so an unchanged
		/// memo adds no undo entry. The earlier memo is copied for undo, and the recorded view
		/// selects the edited stack.
		/// </summary>
		protected override void Popup_ClosedEvent(object? sender, EventArgs e)
		{
			if (!(sender is System.Windows.Controls.Primitives.Popup popup))
			{
				throw new Exception();
			}

			var vm = this.Popup.Child is not null ? PopupView.ViewModelObj : null;
			if (vm?.TargetStack != null)
			{
				var stack = vm.TargetStack;
				if (stack != null && stack.Memo.Value != vm.RpMemoText.Value)
				{
					Guid? transactionId = UndoRedo.StartTransactionMode();
					var beforeDisplayStackId = App.RpConstructionManager.Value.Construction.RpDisplayStackId.Clone().Value;
					var beforeMemo = string.Copy(stack.Memo.Value);
					UndoRedo.AddUndo(
						() =>
						{
							stack.Memo.Value = vm.RpMemoText.Value;
						},
						() =>
						{
							stack.Memo.Value = beforeMemo;
						});
					UndoRedo.ExitTransactionMode(
						transactionId,
						AddUndoStackReasonType.Memo,
						new UndoRedoStackView(
							App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value,
							DocumentViewType.Stack,
							beforeDisplayStackId,
							vm.TargetStack.StackId,
							App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value,
							App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value));
				}
			}
			Popup.KeyDown -= Popup_KeyDown;
			this.Popup.Closed -= Popup_ClosedEvent;
			base.Popup_ClosedEvent(sender, e);
		}

		private void Popup_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (this.Popup.IsOpen && this.Popup.Child != null)
			{
				// Escape closes the same way as Enter, so edits are kept on Escape too.
				if (e.Key == System.Windows.Input.Key.Escape || e.Key == System.Windows.Input.Key.Enter || e.Key == System.Windows.Input.Key.Return)
				{
					e.Handled = true;
					Close();
				}
			}
		}

		/// <summary>
		/// 備考対象かどうかを検査します。
		/// </summary>
		/// <returns>
		/// 対象だった場合 true 。
		/// </returns>
		private bool IsMemoTarget(StackIdElement stackId)
		{
			var constMng = CoreContext.Construction;
			var orgNode = constMng.StackNodes.GetStack(stackId);
			//施設基礎画面内単価／歩掛詳細ならその子を取得する
			var childNode = (orgNode is ConstructionPackageDetailEstimateAreaUnitPriceStackEntity || orgNode is SpecialConstructionPackageDetailEstimateAreaUnitPriceStackEntity) ? constMng.StackNodes.GetChildStacks(orgNode.StackId).First() : orgNode;

			//備考入力　明細のみ
			if (childNode == null)
			{
				return false;
			}

			return childNode is StackEntity;
		}
	}
}
