/*
 * Shows a unit list under a stack line's text box and writes the chosen unit back to that stack
 * with undo. The owner forwards the text box's and the list's key-downs to ProcessTextBoxKeyDown
 * and ProcessListKeyDown. A typing key with no modifier opens the pop-up, and later edits in that
 * text box refresh the list's filter through TextChanged. Enter or Tab picks an item, which goes
 * through SelectItem to UndoRedo and then Close. On close, Popup_ClosedEvent unhooks the text box
 * and the base class removes the window hooks, so every open is paired with one cleanup.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Privizo.Function.Popup.Wrapper.Bases;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Core.Elements;
using Privizo.Function.Popup.Unit.View;
using System;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Stack;
using Privizo.Core.UndoRedo;
using Privizo.Types;

namespace Privizo.Function.Popup.Wrapper
{
	public class UnitSelectPopup : BasePopup
	{
		#region Key
		/// <summary>
		/// In the text box these keys move focus into the list. In the list they leave focus where
		/// it is, so the list handles them itself.
		/// </summary>
		static readonly Key[] ListCursorMoveKeys = new Key[]
		{
			Key.Up, Key.Down, Key.PageUp, Key.PageDown, Key.Home, Key.End,
		};
		#endregion

		#region コンストラクタ
		public UnitSelectPopup(System.Windows.Controls.Primitives.Popup popup) : base(popup)
		{
		}
		#endregion

		#region プロパティ
		private TextBox SelectedTextBox { get; set; }
		public StackIdElement CurrentNodeStackId { get; private set; }
		private UnitSelectView PopupView { get; set; }
		public FrameworkElement PopupPlacementTarget { get; set; }

		#endregion

		#region メソッド
		public override void Open(StackNodeViewModel node) => Open(node.StackId);
		public override void Open(ConstructionPackageDetailStackNodeViewModel node) => Open(node.StackId);
		private void Open(StackIdElement stackId)
		{
			// Placement needs a target. ProcessTextBoxKeyDown sets it to the typing text box
			// before it opens the pop-up.
			if (this.PopupPlacementTarget is null)
				throw new InvalidOperationException("PopupPlacementTargetをOpen前にセットしてください。");

			// A second Open on an open pop-up closes it and returns, so Open acts as a toggle.
			if (this.Popup.IsOpen)
			{
				ClosePopup();
				return;
			}

			this.CurrentNodeStackId = stackId;

			this.PopupView = new UnitSelectView(this);
			this.Popup.StaysOpen = false;
			this.Popup.Child = this.PopupView;
			// Outside clicks reach the same handler on two routes: mouse-up on the main window,
			// and mouse-down outside the pop-up's captured element.
			this.MainWindow.PreviewMouseUp += Popup_PreviewMouseUpEvent;
			this.MouseButtonEventHandler = new MouseButtonEventHandler(Popup_PreviewMouseUpEvent);
			this.Popup.AddHandler(Mouse.PreviewMouseDownOutsideCapturedElementEvent, this.MouseButtonEventHandler);
			// The hook is removed in the base Popup_ClosedEvent, so each open adds it once.
			this._HwndSource.AddHook(this._HwndSourceHook);
			// Each handler is removed before it is added, so opening twice never runs it twice.
			this.Popup.KeyDown -= Popup_KeyDown;
			this.Popup.KeyDown += Popup_KeyDown;
			this.Popup.Closed -= Popup_ClosedEvent;
			this.Popup.Closed += Popup_ClosedEvent;
			this.Popup.Placement = PlacementMode.Bottom;
			this.Popup.PlacementTarget = this.PopupPlacementTarget;
			this.IsSetClosePopupOnEscapeKeyDown = false;
			this.IsSetFocusOnLoad = false;

			this.Popup.IsOpen = true;

		}
		private void Popup_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			// Unitリストの操作
			if (this.Popup.IsOpen && this.Popup.Child != null && e.Key == Key.Escape)
			{
				e.Handled = true;
				this.Popup.IsOpen = false;
			}
		}
		/// <summary>
		/// Enter or Tab picks the item. Any key other than a cursor key sends focus back to the
		/// text box, so the typed character goes into the text and refilters the list.
		/// </summary>
		public void ProcessListKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (e.Key == Key.Enter || e.Key == Key.Tab)
			{
				this.SelectItem();
				return;
			}
			// カーソル移動
			if (ListCursorMoveKeys.Contains(e.Key))
			{
				// そのまま
			}
			else
			{
				// 入力状態に戻す
				this.SelectedTextBox?.Focus();
			}
		}
		public void ProcessTextBoxKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			// The sender becomes the text box that TextChanged and the hit test follow. Its
			// handler is re-subscribed after a removal, so it stays subscribed once.
			this.SelectedTextBox = (TextBox)sender;
			this.SelectedTextBox.TextChanged -= SelectedTextBox_TextChanged;
			this.SelectedTextBox.TextChanged += SelectedTextBox_TextChanged;
			if (this.Popup.IsOpen)
			{
				// カーソル移動
				if (ListCursorMoveKeys.Contains(e.Key))
				{
					this.PopupView?.FocusList();
					return;
				}
				// 選択
				else if (e.Key == Key.Enter)
				{
					// Enter is marked handled so the text box does not also act on it. Tab and
					// Escape are left unhandled, so Tab still moves focus on after the close.
					this.SelectItem();
					e.Handled = true;
					return;
				}
				else if (e.Key == Key.Tab || e.Key == Key.Escape)
				{
					this.Close();
					return;
				}
			}
			// ポップアップを開く
			else if (IsPopupOpenKey(e.Key, Keyboard.Modifiers))
			{
				// The key is not handled, so the character still reaches the text box. TextChanged
				// then passes the new text to the list.
				this.PopupPlacementTarget = this.SelectedTextBox;
				var dataContext = this.SelectedTextBox.DataContext;
				if (dataContext is StackNodeViewModel stackNode)
					this.Open(stackNode);
				else if (dataContext is ConstructionPackageDetailStackNodeViewModel packageNode)
					this.Open(packageNode);
				else
					throw new NotSupportedException();
			}
		}
		/// <summary>
		/// UpdateEditingUnit gets the text only while a view exists. Before the first open, edits
		/// are ignored.
		/// </summary>
		private void SelectedTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (this.PopupView is null)
				return;

			if (this.SelectedTextBox != null)
				this.PopupView.ViewModel.UpdateEditingUnit(this.SelectedTextBox.Text);
		}
		public void SelectItem()
		{
			// SelectItem is valid only after Open has set both the view and the stack id.
			if (this.PopupView is null || this.CurrentNodeStackId is null)
				throw new System.InvalidOperationException();

			this.PopupView.ViewModel.AddSelectedUnitToRecent();
			var construction = App.RpConstructionManager.Value?.Construction;
			var selectedUnit = this.PopupView.ViewModel.RpSelectedUnit.Value?.Name;
			// With no construction, no selected unit, or a stack that is not a StackEntity, no
			// undo entry is added but the pop-up still closes.
			if (construction != null && selectedUnit is not null)
			{
				var stackDistribute = construction.StackNodes.GetStack(this.CurrentNodeStackId);
				if (stackDistribute is StackEntity stack)
				{
					// The old unit is captured before the undo entry is built, so undo restores
					// the value from before this selection.
					var beforeValue = string.Copy(stack.Unit.Value);
					UndoRedo.AddUndo(
						redo: () =>
						{
							stack.Unit.Value = selectedUnit;
						},
						undo: () =>
						{
							stack.Unit.Value = beforeValue;
						},
						AddUndoStackReasonType.Unit,
						new UndoRedoStackView(
							construction.DocumentViewType.DocumentViewType.Value,
							DocumentViewType.Stack,
							construction.RpDisplayStackId.Value,
							construction.RpSelectedStackId.Value,
							construction.RpDisplayStackId.Value,
							construction.RpSelectedStackId.Value
						)
					);
				}
			}
			Close();
		}
		/// <summary>
		/// This relies on the order of the Key enum: digits to letters, numpad digits to Divide,
		/// and the OEM punctuation block. For example, A alone gives true, while Shift+A or Ctrl+C
		/// give false because any modifier fails the check.
		/// </summary>
		private static bool IsPopupOpenKey(Key key, ModifierKeys modifierKeys)
			=>
			modifierKeys == ModifierKeys.None &&
			(
				Key.D0 <= key && key <= Key.Z
				||
				Key.NumPad0 <= key && key <= Key.Divide
				||
				Key.Oem1 <= key && key <= Key.Oem102
				||
				Key.Space == key
				||
				Key.Back == key
				||
				Key.Delete == key
			);
		#endregion

		#region イベント
		// クリックされた時にポップアップを閉じる
		protected override void Popup_PreviewMouseUpEvent(object sender, MouseButtonEventArgs e)
		{

			// ポップアップがマウスオーバーしているか
			var isPopupMouseOver = Popup.IsMouseOver;

			var isHit = false;
			if (SelectedTextBox != null)
			{
				// Any visual under the mouse that shares the text box's DataContext counts as a
				// hit. A click anywhere on that line's text box therefore keeps the list open.
				var htp = new PointHitTestParameters(e.GetPosition(this.SelectedTextBox));
				VisualTreeHelper.HitTest(this.SelectedTextBox, element =>
				{
					return HitTestFilterBehavior.Continue;
				},
				result =>
				{
					if (result.VisualHit is FrameworkElement fe)
					{
						if (fe.DataContext is not null && this.SelectedTextBox.DataContext is not null && fe.DataContext == this.SelectedTextBox.DataContext)
						{
							isHit = true;
						}
					}

					return HitTestResultBehavior.Continue;
				}, htp);

			}

			// ポップアップの場合はtrueにして、クローズしないようにする
			this.Popup.StaysOpen = isHit;

			// The pop-up closes only when the click is neither over the pop-up nor on the text
			// box. The event is marked handled so the click stops there.
			if (this.Popup.IsOpen && !isPopupMouseOver && !isHit)
			{
				this.Popup.StaysOpen = false;
				this.Popup.IsOpen = false;
				e.Handled = true;
			}
		}
		// ポップアップが閉じられた時のイベント
		protected override void Popup_ClosedEvent(object sender, EventArgs e)
		{
			// The text box link is dropped, so the next key press binds whichever text box sent
			// it.
			if (this.SelectedTextBox != null)
				this.SelectedTextBox.TextChanged -= SelectedTextBox_TextChanged;
			this.SelectedTextBox = null;
			this.Popup.KeyDown -= Popup_KeyDown;
			this.Popup.Closed -= Popup_ClosedEvent;

			base.Popup_ClosedEvent(sender, e);
		}
		#endregion
	}
}
