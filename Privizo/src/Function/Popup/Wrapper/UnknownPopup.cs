/*
 * Opens the unknown-item list for one stack node and remembers which action the user chose. Each
 * action sets Process and then closes. The Closed event calls UnknownListViewUtility.Replace with
 * the node id, the view and that choice. Closing without a choice passes ProcessingType.None,
 * which Open sets.
 */
using Privizo.Function.Common.Utility;
using Privizo.Function.Popup.UnknownList.View;
using Privizo.Function.Popup.Wrapper.Bases;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Core.Elements;
using Privizo.Types;
using Privizo.Core.Entities.Stack;
using Privizo.Core.UndoRedo;
using System.Windows.Controls;

namespace Privizo.Function.Popup.Wrapper
{
	public class UnknownPopup : BasePopup
	{
		#region プロパティ
		/// <summary>
		/// This reads the current child, so it is null once the base close handler has cleared
		/// Popup.Child.
		/// </summary>
		private UnknownListView UnknownPopupView => this.Popup.Child as UnknownListView;
		private ProcessingType Process { get; set; }
		public StackIdElement CurrentNodeStackId { get; private set; } = new StackIdElement(System.Guid.Empty);
		#endregion

		#region コンストラクタ
		public UnknownPopup(System.Windows.Controls.Primitives.Popup popup) : base(popup)
		{
		}
		#endregion

		#region メソッド
		// Popup表示
		public override void Open(StackNodeViewModel node) => CommonOpen(node);
		// Popup表示
		public override void Open(ConstructionPackageDetailStackNodeViewModel node) => CommonOpen(node);
		public override void Close()
			=> ClosePopup();
		public void ToSelectedItem()
		{
			Process = ProcessingType.Replace;
			Close();
		}

		public void ToClassification()
		{
			Process = ProcessingType.ToClassification;
			Close();
		}
		public void ToSpecialYardstick()
		{
			Process = ProcessingType.ToSpecialYardstick;
			Close();
		}

		public void ToSpecialBasicUnitPrice()
		{
			Process = ProcessingType.ToSpecialBasicUnitPrice;
			Close();
		}
		private void CommonOpen(BaseStackNodeViewModel node)
		{
			if (node == null)
			{
				return;
			}

			if (this.Popup.IsOpen)
			{
				return;
			}

			// The choice is reset on every open, so a choice from an earlier open is not replayed.
			this.Process = ProcessingType.None;
			this.CurrentNodeStackId = new StackIdElement(node.StackId.Value);
			var view = new UnknownListView(this)
			{
				MeisaiData = node,
			};

			this.OpenPopup(view);
		}
		protected override void OpenPopup(UserControl view)
		{
			this.IsSetClosePopupOnEscapeKeyDown = false;
			base.OpenPopup(view);
		}
		/// <summary>
		/// Every action and every plain close end here through Popup_ClosedEvent.
		/// </summary>
		private void Replace()
		{
			UnknownListViewUtility.Replace(
				this.CurrentNodeStackId,
				UnknownListViewType.Popup,
				this.UnknownPopupView,
				Process,
				Popup);

		}
		// ポップアップのIsOpenをtrueにした時のイベント
		protected override void Popup_PreviewMouseUpEvent(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// A click outside closes the pop-up. Unlike the base handler, it does not check
			// ChildPopup or mark the event handled.
			if (this.Popup.IsOpen)
			{
				// ポップアップがマウスオーバーしているか
				var isPopupMouseOver = Popup.IsMouseOver;

				// マウスオーバーしていなかったら、ポップアップを閉じる
				if (!isPopupMouseOver)
					Popup.IsOpen = false;
			}
		}
		// ポップアップが閉じられた時のイベント
		protected override void Popup_ClosedEvent(object sender, System.EventArgs e)
		{
			// Replace must run before the base handler, because the base clears Popup.Child and
			// the view would then be null.
			this.Replace();
			base.Popup_ClosedEvent(sender, e);
		}
		#endregion
	}
}
