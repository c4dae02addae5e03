/*
 * Shows a keyword completion list beside a line item's code text box. When the popup closes with
 * an entry chosen, it replaces that item's node with a stack built from the entry, all inside one
 * undo transaction. Key presses in the text box open the popup and steer focus between box and
 * grid. Committing copies the selected entry into the view model's double-clicked slot, which the
 * Closed handler reads to decide what to do. The text box, view model and stack id captured around
 * Open are shared state that the Closed handler consumes. When no entry was chosen, the displayed
 * code is refreshed instead.
 */
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Managers;
using Privizo.Core.UndoRedo;
using static Privizo.Core.UndoRedo.UndoRedoHistoryAction;
using Privizo.Function.Popup.KeywordComplement.View;
using Privizo.Function.Popup.KeywordComplement.ViewModel;
using Privizo.Function.Popup.Wrapper.Bases;
using Privizo.Model.DocumentRegistration;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Privizo.Function.Popup.Wrapper
{
	public class KeywordComplementPopup
		: BasePopup
	{
		/// <summary>
		/// Set from the key event sender in ProcessTextBoxKeyDown. It anchors the popup, takes
		/// focus back from the grid and gets its code reset on close. It is set back to null at the
		/// end of Popup_ClosedEvent.
		/// </summary>
		private TextBox? SelectedTextBox { get; set; }
		/// <summary>
		/// The node view model passed to Open, kept so ResetDisplayCode can refresh its code after
		/// the popup closes.
		/// </summary>
		private object? SelectedViewModel { get; set; }
		/// <summary>
		/// Id of the node opened most recently; Popup_ClosedEvent finds the node to replace by
		/// comparing stack ids against this value.
		/// </summary>
		public StackIdElement CurrentNodeStackId { get; private set; }

		/// <summary>
		/// Throws unless the popup's child is a KeywordComplementPopupView, so use it only while a
		/// view installed by Open(view) is present.
		/// </summary>
		private KeywordComplementPopupView PopupView => (this.Popup.Child as KeywordComplementPopupView) ?? throw new Exception();

		public KeywordComplementPopup(System.Windows.Controls.Primitives.Popup popup)
			: base(popup)
		{
			CurrentNodeStackId = new StackIdElement(Guid.Empty);
		}

		/// <summary>
		/// Null nodes and an already open popup are ignored, so further printable keys while the
		/// list is showing do not rebuild the view.
		/// </summary>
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

			SelectedViewModel = node;

			var stackId = new StackIdElement(node.StackId.Value);
			CurrentNodeStackId = new StackIdElement(stackId.Value);

			var child = new KeywordComplementPopupView(this)
			{
				MeisaiData = node,
			};

			Open(child);
		}
		/// <summary>
		/// Same steps as the line-item overload, except that package detail nodes whose icon type
		/// is UnKnown get no popup.
		/// </summary>
		public override void Open(ConstructionPackageDetailStackNodeViewModel node)
		{
			if (node == null)
			{
				return;
			}
			if (this.Popup.IsOpen)
			{
				return;
			}

			if (node.RpStackIconType.Value == StackIconType.UnKnown)
			{
				return;
			}

			SelectedViewModel = node;

			var stackId = new StackIdElement(node.StackId.Value);
			CurrentNodeStackId = new StackIdElement(stackId.Value);

			var child = new KeywordComplementPopupView(this)
			{
				MeisaiData = node,
			};

			Open(child);
		}

		public override void Close()
		{
			ClosePopup();
		}

		/// <summary>
		/// Installs the view with StaysOpen off and hooks the close paths: a mouse-up on the main
		/// window or a press outside the captured element runs Popup_PreviewMouseUpEvent, and the
		/// window source hook is added.
		/// </summary>
		private void Open(KeywordComplementPopupView view)
		{
			this.Popup.StaysOpen = false;
			this.Popup.Child = view;

			// 完了押下時・ポップアップ外クリック時の閉じるイベント
			MainWindow.PreviewMouseUp += Popup_PreviewMouseUpEvent;
			MouseButtonEventHandler = Popup_PreviewMouseUpEvent;
			Popup.AddHandler(Mouse.PreviewMouseDownOutsideCapturedElementEvent, MouseButtonEventHandler);
			_HwndSource.AddHook(_HwndSourceHook);

			// ポップアップ内キー押下時
			Popup.KeyDown -= Popup_KeyDown;
			Popup.KeyDown += Popup_KeyDown;

			this.Popup.Closed -= Popup_ClosedEvent;
			this.Popup.Closed += Popup_ClosedEvent;
			this.Popup.Placement = PlacementMode.Right;
			// The horizontal offset equals the text box's actual width, or 0 when no text box has
			// been captured yet.
			this.Popup.HorizontalOffset = SelectedTextBox?.ActualWidth ?? 0;
			this.Popup.PlacementTarget = SelectedTextBox;

			// Both base behaviours are turned off; Escape is handled by Popup_KeyDown and by
			// ProcessTextBoxKeyDown instead.
			IsSetClosePopupOnEscapeKeyDown = false;
			IsSetFocusOnLoad = false;

			this.Popup.IsOpen = true;
		}


		/// <summary>
		/// Acts only when the replaced node held a sundry expense that is not the rounding kind and
		/// its replacement is the rounding kind. In that case, every StackEntity under the new
		/// node's parent gets its target flag for that sundry-expense number set to false,
		/// registered through UndoRedo.AddUndo.
		/// </summary>
		private void ChangedRoundSundryExpenseAction(StackNodeEntity oldNode, StackIdElement newStackId)
		{
			if (oldNode.Stack is not SundryExpenseStackEntity sundryExpense || sundryExpense.SundryExpenseProcessType.Value == SundryExpenseProcessType.Round)
			{
				// 変更したのが丸め単価ならば何もしない。
				return;
			}
			var con = App.RpConstructionManager.Value.StackManager;
			var newNode = con.Construction.StackNodes.GetStackNode(newStackId);
			if (newNode.Stack is SundryExpenseStackEntity sundry && sundry.SundryExpenseProcessType.Value == SundryExpenseProcessType.Round)
			{
				// 置き換わったのが丸め単価だった場合は
				// 内訳内の全ての項目の数値丸め対象フラグをFalseにする
				foreach (var stack in con.Construction.StackNodes.GetChildStacks(newNode.ParentStackId).OfType<StackEntity>())
				{
					// Captured per sibling before the change, so the undo action restores each
					// stack's own earlier value.
					var beforeValue = stack.IsSundryExpenseTargets[sundry.SundryExpenseNumber.Value].Value;
					UndoRedo.AddUndo(
						() =>
						{
							stack.IsSundryExpenseTargets[sundry.SundryExpenseNumber.Value].Value = false;
						},
						() =>
						{
							stack.IsSundryExpenseTargets[sundry.SundryExpenseNumber.Value].Value = beforeValue;
						});
				}
			}
		}

		public void CtlDataGridFocus()
		{

			this.PopupView.CtlDataGridFocus();
		}
		/// <summary>
		/// Null box or model does nothing. A line item always gets its code refreshed; a package
		/// detail node is refreshed only when its first child is a StackEntity. Either way, the
		/// caret ends up after the last character.
		/// </summary>
		public static void ResetDisplayCode(TextBox codeTextBox, object? o)
		{
			if (codeTextBox == null || o == null)
			{
				return;
			}
			if (o is StackNodeViewModel s)
			{
				s.UpdateUIScreenDisplayCode();
			}
			else if (o is ConstructionPackageDetailStackNodeViewModel c)
			{
				if (CoreContext.Construction.StackNodes.GetChildStacks(c.StackId).FirstOrDefault() is StackEntity childStack)
				{
					c.UpdateUIScreenDisplayCode();
				}
			}
			codeTextBox.Select(codeTextBox.Text.Length, 0);
		}

		/// <summary>
		/// Escape closes the popup directly. The Closed handler then finds a chosen entry only if
		/// SelectItem ran earlier.
		/// </summary>
		private void Popup_KeyDown(object? sender, System.Windows.Input.KeyEventArgs e)
		{
			if (this.Popup.IsOpen && this.Popup.Child != null)
			{
				if (e.Key == System.Windows.Input.Key.Escape)
				{
					e.Handled = true;
					this.Popup.IsOpen = false;
				}
			}
		}

		/// <summary>
		/// With rows in the grid, Enter or Tab commits the selected row and the arrows move within
		/// the grid. Any other key sends focus back to the text box. With no rows, Enter, Tab and
		/// the arrows close the popup, and focus returns to the box in every case.
		/// </summary>
		public void ProcessPopupDataGridKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			//値下入力補完ウィンドウDataGridキー入力時

			if (PopupView.CtlDataGrid.Items.Count > 0)
			{
				if (e.Key == System.Windows.Input.Key.Enter || e.Key == System.Windows.Input.Key.Tab)
				{
					//値下入力補完DataGridでEnterキー・タブキー 選択項目確定
					SelectItem();
				}
				else if (e.Key == System.Windows.Input.Key.Up || e.Key == System.Windows.Input.Key.Down)
				{
					//値下入力補完DataGridで上下矢印キー
				}
				else
				{
					// 上矢印or下矢印キー 以外
					this.SelectedTextBox?.Focus();
				}
			}
			else
			{
				if (e.Key == System.Windows.Input.Key.Enter || e.Key == System.Windows.Input.Key.Tab || e.Key == System.Windows.Input.Key.Up || e.Key == System.Windows.Input.Key.Down)
				{
					Close();
				}
				this.SelectedTextBox?.Focus();
			}
		}

		/// <summary>
		/// While open, the arrows move into the grid if it has rows and close the popup otherwise.
		/// Enter commits the selection and is marked handled; Tab and Escape close without
		/// choosing. While closed, an unmodified typing key opens the popup for the box's data
		/// context and is left unhandled.
		/// </summary>
		public void ProcessTextBoxKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			//値下テキストボックスキー入力時
			if ((sender as TextBox) == null) { throw new Exception(); }
			this.SelectedTextBox = sender as TextBox;

			if (this.Popup.IsOpen)
			{
				if (e.Key == System.Windows.Input.Key.Up || e.Key == System.Windows.Input.Key.Down)
				{
					if (PopupView.CtlDataGrid.Items.Count > 0)
					{
						CtlDataGridFocus();
					}
					else
					{
						Close();
					}
				}
				else if (e.Key == System.Windows.Input.Key.Enter)
				{
					SelectItem();
					e.Handled = true;
				}
				else if (e.Key == System.Windows.Input.Key.Tab || e.Key == System.Windows.Input.Key.Escape)
				{
					Close();
				}
			}
			else
			{
				if (IsPopupOpenKey(e.Key, Keyboard.Modifiers))
				{
					var dataContext = SelectedTextBox?.DataContext;
					if (dataContext is StackNodeViewModel s)
					{
						Open(s);
					}
					else if (dataContext is ConstructionPackageDetailStackNodeViewModel d)
					{
						Open(d);
					}
					else
					{
						// Only the two node view model types can open the list; any other data
						// context throws.
						throw new NotSupportedException();
					}
				}
			}
		}


		/// <summary>
		/// The copy must come before Close, because Popup_ClosedEvent reads the double-clicked item
		/// as the chosen entry.
		/// </summary>
		public void SelectItem()
		{
			var r = PopupView.ViewModelObj;
			r.RpDoubleClickedItem.Value = r.RpSelectedItem.Value;
			this.Close();
		}

		/// <summary>
		/// True only with no modifier held, for numpad keys from NumPad0 to Divide, D0 to Z, Oem1
		/// to Oem102, Back, Space and Delete. The range checks follow the Key enum order; for
		/// example, A returns true while Shift+A returns false.
		/// </summary>
		private static bool IsPopupOpenKey(Key key, ModifierKeys modifierKeys)
		{
			if (modifierKeys == ModifierKeys.None)
			{
				// テンキー0～Divide
				if (Key.NumPad0 <= key && key <= Key.Divide)
				{
					return true;
				}
				// D0～Z
				if (Key.D0 <= key && key <= Key.Z)
				{
					return true;
				}
				// Oem1～Oem102
				if (Key.Oem1 <= key && key <= Key.Oem102)
				{
					return true;
				}
				// Back
				if (key == Key.Back)
				{
					return true;
				}
				// Space
				if (key == Key.Space)
				{
					return true;
				}
				// Delete
				if (key == Key.Delete)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A hit test at the pointer, relative to the selected text box, counts as a hit when any
		/// visual hit shares the box's data context. A hit sets StaysOpen, so clicks inside the box
		/// keep the list showing. A click that is neither over the popup nor a hit closes it and
		/// marks the event handled.
		/// </summary>
		protected override void Popup_PreviewMouseUpEvent(object? sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			bool overPopup = this.Popup.IsMouseOver;
			bool isHit = false;
			if (this.SelectedTextBox != null)
			{
				PointHitTestParameters parameters = new PointHitTestParameters(e.GetPosition(this.SelectedTextBox));
				VisualTreeHelper.HitTest(
					SelectedTextBox,
					element =>
					{
						return System.Windows.Media.HitTestFilterBehavior.Continue;
					},
					result =>
					{
						object? visualHitDataContext = (result.VisualHit as FrameworkElement)?.DataContext;
						if (visualHitDataContext != null)
						{
							var dataContext = SelectedTextBox?.DataContext;
							if (dataContext != null)
							{
								if (visualHitDataContext == dataContext)
								{
									isHit = true;
								}
							}
						}
						return System.Windows.Media.HitTestResultBehavior.Continue;
					},
					parameters);
			}
			if (isHit)
			{
				this.Popup.StaysOpen = true;
			}
			else
			{
				this.Popup.StaysOpen = false;
			}

			if (this.Popup.IsOpen && !overPopup && !isHit)
			{
				this.Popup.StaysOpen = false;
				this.Popup.IsOpen = false;
				e.Handled = true;
			}
		}

		/// <summary>
		/// The replacement happens on close. In a package or special package display, a
		/// basic-unit-price entry chosen while a different item is selected is built under that
		/// item only when it is a machine, labour or material detail; other package cases just
		/// refresh the code. Outside packages, the entry is built under the selected stack.
		/// </summary>
		protected override void Popup_ClosedEvent(object? sender, EventArgs e)
		{
			if (!(sender is System.Windows.Controls.Primitives.Popup popup))
			{
				throw new Exception();
			}
			// The Child check avoids the exception in PopupView when the child has already been
			// removed; the value is null when nothing was chosen.
			var vm = this.Popup.Child is not null ? PopupView.ViewModelObj.RpDoubleClickedItem.Value : null;

			//施設基礎のコードなどが対象
			var con = App.RpConstructionManager.Value?.StackManager;
			var currentNode = (con != null) ? con.Construction.StackNodes.Where(x => x.Stack.StackId.Value == CurrentNodeStackId.Value).FirstOrDefault() : null;
			if (con != null && currentNode != null && vm != null)
			{
				var displayStackId = con.Construction.RpDisplayStackId.Value;
				var displayStackNode = con.Construction.StackNodes.GetStackNode(displayStackId);
				if (displayStackNode.Stack.StackType.Value == StackType.ConstructionPackage || displayStackNode.Stack.StackType.Value == StackType.SpecialConstructionPackage)
				{
					// 外部パッケージ内の処理
					var selectedStackId = con.Construction.RpSelectedStackId.Value;
					if (selectedStackId != displayStackId // 別の内訳に基本料金を設定を防ぐ
						&& vm.RpKind.Value.IsBasicUnitPrice()
					)
					{
						// 基本料金を設定する時は、
						// 選択された中から機労材の明細が選択されていたら、
						// その明細の子に基本料金を設定する
						var parentNode = con.Construction.StackNodes.GetStackNode(selectedStackId);
						var s = con.Construction.StackNodes.GetStack(selectedStackId);
						if (s is IConstructionPackageDetailStack det && det.ConstructionPackageDetailType.Value.IsMachineLaborMaterialItem())
						{
							// The display and selected ids are cloned before any change, so the
							// recorded undo view can return to the earlier screen position.
							Guid? transactionId = UndoRedo.StartTransactionMode();
							var beforeDisplayStackId = con.Construction.RpDisplayStackId.Clone().Value;
							var beforeSelectedStackId = con.Construction.RpSelectedStackId.Clone().Value;
							var stack = vm.Source.CreateStackByKeywordComplement(con, PriceTableStandardPriorityType.SpecificStandard, s.StackId);
							var exchanger = new NodeExchanger(currentNode);
							var newStackId = exchanger.Exchange(stack);
							// Called inside the open transaction, so the sibling flag changes
							// belong to the same undo step as the replacement.
							ChangedRoundSundryExpenseAction(currentNode, newStackId);
							// The selection moves to the new node before the transaction ends, so
							// the recorded after-state points at it.
							con.Construction.RpSelectedStackId.Value = newStackId;
							App.PrivizoMainWindowViewModel.KeywordComplementRecentStackOrderer.AddRecent(stack);
							UndoRedo.ExitTransactionMode(transactionId, AddUndoStackReasonType.ReplaceStack, new UndoRedoStackView(
								con.Construction.DocumentViewType.DocumentViewType.Value,
									DocumentViewType.Stack,
									beforeDisplayStackId,
									beforeSelectedStackId,
									con.Construction.RpDisplayStackId.Value,
									con.Construction.RpSelectedStackId.Value));
						}
						else
						{
							// 機械作業や仮設材の明細以外を選択している時
							ResetDisplayCode(this.SelectedTextBox, SelectedViewModel);
						}
					}
					else
					{
						// 内訳明細で摘要登録項目を選択した時
						ResetDisplayCode(this.SelectedTextBox, SelectedViewModel);
					}
				}
				else
				{
					Guid? transactionId = UndoRedo.StartTransactionMode();
					var beforeDisplayStackId = con.Construction.RpDisplayStackId.Clone().Value;
					var beforeSelectedStackId = con.Construction.RpSelectedStackId.Clone().Value;

					var stack = vm.Source.CreateStackByKeywordComplement(con, PriceTableStandardPriorityType.SpecificStandard, con.Construction.RpSelectedStackId.Value);
					var exchanger = new NodeExchanger(currentNode);
					var newStackId = exchanger.Exchange(stack);
					ChangedRoundSundryExpenseAction(currentNode, newStackId);
					con.Construction.RpSelectedStackId.Value = newStackId;
					App.PrivizoMainWindowViewModel.KeywordComplementRecentStackOrderer.AddRecent(stack);
					UndoRedo.ExitTransactionMode(transactionId, AddUndoStackReasonType.ReplaceStack, new UndoRedoStackView(
						con.Construction.DocumentViewType.DocumentViewType.Value,
							DocumentViewType.Stack,
							beforeDisplayStackId,
							beforeSelectedStackId,
							con.Construction.RpDisplayStackId.Value,
							con.Construction.RpSelectedStackId.Value));
				}
			}
			else if (this.SelectedTextBox != null && !this.SelectedTextBox.IsFocused)
			{
				ResetDisplayCode(SelectedTextBox, SelectedViewModel);
			}

			// State is cleared and handlers are removed before the base close, so the next Open
			// starts without a stale text box and hooks each handler once.
			this.SelectedTextBox = null;
			Popup.KeyDown -= Popup_KeyDown;
			this.Popup.Closed -= Popup_ClosedEvent;
			base.Popup_ClosedEvent(sender, e);
		}
	}
}
