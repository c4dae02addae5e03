/*
 * Routes Up, Down and Enter presses from estimate-sheet text boxes so that focus and the selected
 * row move between estimate rows, classification rows, adjustment amounts, overhead rows and
 * construction-package rows. Three attached bool properties each hook one PreviewKeyDown handler:
 * code, name and standard name. Each handler works out where WPF would send focus, or which row
 * the sender is on, and picks a helper by that row's view-model type. The helpers climb the visual
 * tree to the row panel or grid, then walk its text boxes or items by StackId to the row after or
 * before the current one, and focus or select it. When the row changes, the handlers also write
 * CoreContext.Construction.RpSelectedStackId so that the shared selection follows focus.
 */
using ActiproSoftware.Windows.Controls.DataGrid;
using ActiproSoftware.Windows.Controls.Editors;
using ActiproSoftware.Windows.Controls.Grids;
using ActiproSoftware.Windows.Controls.Primitives;
using Privizo.Common;
using Privizo.Core;
using Privizo.Function.Popup.KeywordComplement.View;
using Privizo.Pages.Stack.Common;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Privizo.Pages.Stack.Common.Behaviors
{
	/// <summary>
	/// Holds no static mutable fields. All routing state comes from the visual tree, the grids'
	/// selection and CoreContext at the moment a key is pressed.
	/// </summary>
	public static class StackTextBoxBehavior
	{
		/// <summary>
		/// Setting IsDisplayCode to true subscribes DisplayCode_PreviewKeyDown, and setting it to
		/// false unsubscribes it. WPF calls the change callback only when the value actually
		/// changes, so the handler is never attached twice. The target must be a TextBox, because
		/// the callback dereferences the result of an as-cast.
		/// </summary>
		public static readonly DependencyProperty IsDisplayCodeProperty =
					DependencyProperty.RegisterAttached(
						"IsDisplayCode",
						typeof(bool),
						typeof(StackTextBoxBehavior),
						new UIPropertyMetadata(false, IsDisplayCode_PropertyChangedCallback));

		public static bool GetIsDisplayCode(TextBox element) => (bool)element.GetValue(IsDisplayCodeProperty);

		public static void SetIsDisplayCode(TextBox element, bool value) => element.SetValue(IsDisplayCodeProperty, value);

		private static void IsDisplayCode_PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if ((bool)e.NewValue) { (d as TextBox).PreviewKeyDown += DisplayCode_PreviewKeyDown; }
			else { (d as TextBox).PreviewKeyDown -= DisplayCode_PreviewKeyDown; }
		}

		/// <summary>
		/// Same attach and detach pattern as IsDisplayCode, wiring Name_PreviewKeyDown for name
		/// columns.
		/// </summary>
		public static readonly DependencyProperty IsNameProperty =
				DependencyProperty.RegisterAttached(
					"IsName",
					typeof(bool),
					typeof(StackTextBoxBehavior),
					new UIPropertyMetadata(false, IsName_PropertyChangedCallback));

		public static bool GetIsName(TextBox element) => (bool)element.GetValue(IsNameProperty);

		public static void SetIsName(TextBox element, bool value) => element.SetValue(IsNameProperty, value);

		private static void IsName_PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if ((bool)e.NewValue) { (d as TextBox).PreviewKeyDown += Name_PreviewKeyDown; }
			else { (d as TextBox).PreviewKeyDown -= Name_PreviewKeyDown; }
		}

		/// <summary>
		/// Same attach and detach pattern, wiring StandardName_PreviewKeyDown for standard-name
		/// columns.
		/// </summary>
		public static readonly DependencyProperty IsStandardNameProperty =
				DependencyProperty.RegisterAttached(
					"IsStandardName",
					typeof(bool),
					typeof(StackTextBoxBehavior),
					new UIPropertyMetadata(false, IsStandardName_PropertyChangedCallback));

		public static bool GetIsStandardName(TextBox element) => (bool)element.GetValue(IsStandardNameProperty);

		public static void SetIsStandardName(TextBox element, bool value) => element.SetValue(IsStandardNameProperty, value);

		private static void IsStandardName_PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if ((bool)e.NewValue) { (d as TextBox).PreviewKeyDown += StandardName_PreviewKeyDown; }
			else { (d as TextBox).PreviewKeyDown -= StandardName_PreviewKeyDown; }
		}

		/// <summary>
		/// Has no change callback and is read only when Enter is pressed in a name box. The command
		/// receives the TextBox itself as its parameter. If the property is unset, Enter still
		/// moves focus off the box but creates nothing.
		/// </summary>
		public static readonly DependencyProperty CreateClassificationCommandProperty =
				DependencyProperty.RegisterAttached(
					"CreateClassificationCommand",
					typeof(ICommand),
					typeof(StackTextBoxBehavior),
					new UIPropertyMetadata(null, null));

		public static ICommand GetCreateClassificationCommand(TextBox element) => (ICommand)element.GetValue(CreateClassificationCommandProperty);

		public static void SetCreateClassificationCommand(TextBox element, ICommand value) => element.SetValue(CreateClassificationCommandProperty, value);

		/// <summary>
		/// Handles Up and Down in code boxes. Up predicts the control above and switches on its
		/// exact runtime type, so subclasses of the listed types do not match. Down ignores the
		/// prediction and decides from the sender's row. Every move runs through
		/// CheckPopupKeyFocusAndNextFocus so that an open completion list with entries keeps the
		/// key.
		/// </summary>
		private static void DisplayCode_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			var ctl = sender as TextBox;
			// While TextBoxBehavior reports unconfirmed IME input, the handler returns without
			// marking the key handled, so Up and Down keep their default effect.
			if (TextBoxBehavior.GetIsImeUnconfirmed(ctl))
			{
				return;
			}

			// Focus prediction and the tree walks in the helpers start from the element that holds
			// keyboard focus, not from the sender.
			var elementWithFocus = Keyboard.FocusedElement as UIElement;

			// KeyCodeの上キー押下時
			if (e.Key == Key.Up)
			{
				// 次のフォーカス先コントロール
				var element = elementWithFocus.PredictFocus(FocusNavigationDirection.Up) as Control;
				// No control above, as at the top of the sheet: the key is left unhandled.
				if (element == null) { return; }

				var type = element.GetType();
				if (type == typeof(TreeListViewItem))
				{
					// A true result means the popup is open and has candidates. The handler then
					// returns without setting Handled, so the key stays with the completion list
					// and no focus move happens.
					if (CheckPopupKeyFocusAndNextFocus(() =>
					{
						// 内訳書単価に加算された調整金額へフォーカス移動する場合の特別処理
						if (ctl.DataContext is AdjustmentPriceViewModel || ctl.DataContext is UnknownStackNodeViewModel)
						{
							// 上キー操作なので、上の項目
							GetNextFocusStackMoveUpper(elementWithFocus);
							return;
						}

						// From here on, the decision is made by the predicted row's DataContext.
						// Memo rows get their own name box, adjustment rows the nearest suitable
						// box above them, placeholder rows the row above, and 単価 overhead rows
						// their code box. Anything else goes to FocusStackNodeViewAtStandard.
						var item = (element as TreeListViewItem).DataContext;
						var memoVm = item as MemoStackNodeViewModel;
						if (memoVm != null)
						{
							// 分類項目
							var nextFocusElement = GetNextFocusTextBoxReverseToMemo(element, memoVm);
							if (nextFocusElement != null)
							{
								nextFocusElement.Focus();
							}
							return;
						}

						var adjustmentPriceViewModel = item as AdjustmentPriceViewModel;
						if (adjustmentPriceViewModel != null)
						{
							// 調整金額
							var nextFocusElement = GetNextFocusTextBoxReverseToAdjustmentPrice(element, adjustmentPriceViewModel);
							if (nextFocusElement != null)
							{
								nextFocusElement.Focus();
							}
							return;
						}

						if (item is UnknownStackNodeViewModel)
						{
							// ダミー項目
							GetNextFocusStackMoveUpper(elementWithFocus);
							return;
						}

						var sundryExpenseStackNode = item as SundryExpenseStackNodeViewModel;
						if (sundryExpenseStackNode != null
							&& sundryExpenseStackNode.RpSundryExpenseProcessType.Value == SundryExpenseProcessType.単価)
						{
							// 諸経費計算
							var nextFocusElement = GetNextFocusTextBoxReverseToSundryExpenseRound(element, sundryExpenseStackNode);
							if (nextFocusElement != null)
							{
								nextFocusElement.Focus();
							}
							return;
						}

						// 上キー操作なので、上の項目
						ScrollAndFocusAction.FocusStackNodeViewAtStandard((StackNodeViewModel)element.DataContext);
					}))
					{
						return;
					}
				}
				else if (type == typeof(TextBox))
				{
					// TextBox target: unlike the tree-item branch, these paths also publish the
					// destination's StackId to RpSelectedStackId.
					if (CheckPopupKeyFocusAndNextFocus(() =>
					{
						var item = (element as TextBox).DataContext;
						var vm = item as StackNodeViewModel;
						if (vm != null)
						{
							// 内訳書単価に加算された調整金額へフォーカス移動する場合の特別処理
							if (ctl.DataContext is AdjustmentPriceViewModel)
							{
								// 上キー操作なので、上の項目
								var newSelectedStackNode = GetNextFocusStackMoveUpper(elementWithFocus);
								// In the tree-panel case GetNextFocusStackMoveUpper selects and
								// focuses the row itself and returns null, so the id is written
								// only for a grid move.
								if (newSelectedStackNode != null)
								{
									CoreContext.Construction.RpSelectedStackId.Value = newSelectedStackNode.StackId;
								}
								return;
							}

							var item2 = (element as TextBox).DataContext;
							var adjustmentPriceViewModel = item2 as AdjustmentPriceViewModel;
							if (adjustmentPriceViewModel != null)
							{
								// 調整金額
								var nextFocusElement = GetNextFocusTextBoxReverseToAdjustmentPrice(element, adjustmentPriceViewModel);
								if (nextFocusElement != null)
								{
									nextFocusElement.Focus();
									// The found box's DataContext is as-cast to StackNodeViewModel
									// and dereferenced, so the box must be bound to one.
									CoreContext.Construction.RpSelectedStackId.Value = (nextFocusElement.DataContext as StackNodeViewModel).StackId;
								}
								return;
							}

							if (item2 is UnknownStackNodeViewModel)
							{
								// ダミー項目
								var newSelectedStackNode = GetNextFocusStackMoveUpper(elementWithFocus);
								if (newSelectedStackNode != null)
								{
									CoreContext.Construction.RpSelectedStackId.Value = newSelectedStackNode.StackId;
								}
								return;
							}

							ScrollAndFocusAction.FocusStackNodeViewAtStandard(vm);

							// ForceNotify republishes the id even when it equals the current
							// value, so subscribers still react when focus stays on the same node.
							CoreContext.Construction.RpSelectedStackId.Value = vm.StackId;
							CoreContext.Construction.RpSelectedStackId.ForceNotify();
							return;
						}

						// Package detail rows: when FocusActionBehavior accepts the category, the
						// grid selection steps to the previous item; otherwise the predicted row
						// itself is focused. The category is read from the sender's DataContext,
						// which must therefore also be a
						// ConstructionPackageDetailStackNodeViewModel.
						var constructionPackageDetailStackNodeViewModel = (element as TextBox).DataContext as ConstructionPackageDetailStackNodeViewModel;
						if (constructionPackageDetailStackNodeViewModel != null)
						{
							if (FocusActionBehavior.IsConstructionPackageStackMove((ctl.DataContext as ConstructionPackageDetailStackNodeViewModel).RpMachineLaborMaterialCategory.Value))
							{
								// 労務費、組立費の選択時、合計行であれば次の選択対象へフォーカス移動
								GetNextFocusStackMoveUpperConstructionPackage(elementWithFocus);
							}
							else
							{
								// 自身へフォーカス移動
								ScrollAndFocusAction.FocusStackNodeViewAtStandard(constructionPackageDetailStackNodeViewModel);
							}
							return;
						}
						new NotSupportedException("上キー操作で想定していないフォーカス処理");
					}))
					{
						return;
					}
				}
				else if (type == typeof(DataGridCell))
				{
					// DataGridCell target: same order of checks as the tree-item branch. The memo
					// and overhead moves also set RpSelectedStackId to the target row's id, not to
					// the id of the focused box.
					if (CheckPopupKeyFocusAndNextFocus(() =>
					{
						// 内訳書単価に加算された調整金額へフォーカス移動する場合の特別処理
						if (ctl.DataContext is AdjustmentPriceViewModel || ctl.DataContext is UnknownStackNodeViewModel)
						{
							// 上キー操作なので、上の項目
							GetNextFocusStackMoveUpper(elementWithFocus);
							return;
						}

						var item = (element as DataGridCell).DataContext;
						var memoVm = item as MemoStackNodeViewModel;
						if (memoVm != null)
						{
							// 分類項目
							var nextFocusElement = GetNextFocusTextBoxReverseToMemo(element, memoVm);
							if (nextFocusElement != null)
							{
								nextFocusElement.Focus();
								CoreContext.Construction.RpSelectedStackId.Value = memoVm.StackId;
							}
							return;
						}

						var sundryExpenseStackNode = item as SundryExpenseStackNodeViewModel;
						if (sundryExpenseStackNode != null
							&& sundryExpenseStackNode.RpSundryExpenseProcessType.Value == SundryExpenseProcessType.単価)
						{
							// 諸経費計算
							var nextFocusElement = GetNextFocusTextBoxReverseToSundryExpenseRound(element, sundryExpenseStackNode);
							if (nextFocusElement != null)
							{
								nextFocusElement.Focus();
								CoreContext.Construction.RpSelectedStackId.Value = sundryExpenseStackNode.StackId;
							}
							return;
						}

						if (item is UnknownStackNodeViewModel)
						{
							// A placeholder row in a grid returns the previous item, whose id
							// becomes the shared selection. A null result leaves the selection
							// unchanged.
							var newSelectedStackNode = GetNextFocusStackMoveUpper(elementWithFocus);
							if (newSelectedStackNode != null)
							{
								CoreContext.Construction.RpSelectedStackId.Value = newSelectedStackNode.StackId;
							}
							return;
						}

						// 上キー操作なので、上の項目
						ScrollAndFocusAction.FocusStackNodeViewAtStandard((StackNodeViewModel)element.DataContext);
					}))
					{
						return;
					}
				}
				else if (type == typeof(EmbeddedTextBox))
				{
					// EmbeddedTextBox target: an overhead row above goes to its rate DoubleEditBox
					// found by GetNextFocusTextBoxReverseToSundryExpense.
					if (CheckPopupKeyFocusAndNextFocus(() =>
					{
						// 内訳書単価に加算された調整金額へフォーカス移動する場合の特別処理
						if (ctl.DataContext is AdjustmentPriceViewModel || ctl.DataContext is UnknownStackNodeViewModel)
						{
							// 上キー操作なので、上の項目
							GetNextFocusStackMoveUpper(elementWithFocus);
							return;
						}

						var item = (element as EmbeddedTextBox).DataContext;
						var sundryExpenseVm = item as SundryExpenseStackNodeViewModel;
						if (sundryExpenseVm != null)
						{
							// 率
							var nextFocusElement = GetNextFocusTextBoxReverseToSundryExpense(element, sundryExpenseVm);
							if (nextFocusElement != null)
							{
								nextFocusElement.Focus();
								CoreContext.Construction.RpSelectedStackId.Value = sundryExpenseVm.StackId;
							}
							return;
						}

						if (item is UnknownStackNodeViewModel)
						{
							var newSelectedStackNode = GetNextFocusStackMoveUpper(elementWithFocus);
							if (newSelectedStackNode != null)
							{
								CoreContext.Construction.RpSelectedStackId.Value = newSelectedStackNode.StackId;
							}
							return;
						}

						// 上キー操作なので、上の項目
						ScrollAndFocusAction.FocusStackNodeViewAtStandard((StackNodeViewModel)element.DataContext);
						// The predicted row is both focused and published as selected.
						CoreContext.Construction.RpSelectedStackId.Value = ((StackNodeViewModel)element.DataContext).StackId;
					}))
					{
						return;
					}
				}
			}
			// KeyCodeの下キー押下時
			else if (e.Key == Key.Down)
			{
				// Down does not predict focus. It looks at the sender's row and the focused
				// element, and like Up it yields to a non-empty completion list.
				if (CheckPopupKeyFocusAndNextFocus(() =>
				{
					var type = elementWithFocus.GetType();
					// Adjustment or placeholder sender: move to the row after it. In a grid the
					// selection and current item change; in the tree panel the next
					// TreeListViewItem is selected and focused.
					if (ctl.DataContext is AdjustmentPriceViewModel || ctl.DataContext is UnknownStackNodeViewModel)
					{
						GetNextFocusStackMoveUnderForAdjustmentPrice(elementWithFocus);
						return;
					}

					// Only the short type names are compared, so any focused class named TextBox
					// passes this test.
					if (type.Name == typeof(TextBox).Name)
					{
						var memoVm = (elementWithFocus as TextBox).DataContext as SundryExpenseStackNodeViewModel;
						// A 単価 overhead row in its code column jumps to the code box of the next
						// adjustment-price row below. If there is none, nothing moves, but the key
						// is still marked handled.
						if (memoVm != null
							&& memoVm.RpSundryExpenseProcessType.Value == SundryExpenseProcessType.単価
							&& ctl.Name == "DetailDisplayCodeTextBox")
						{
							var element = GetNextFocusTextBoxMoveUnder(elementWithFocus, memoVm, NextFocusTextBoxMoveUndeType.TextBox);
							if (element != null)
							{
								element.Focus();
								CoreContext.Construction.RpSelectedStackId.Value = (element.DataContext as BaseStackNodeViewModel).StackId;
							}
							return;
						}
					}

					// The focused element must be a TextBox here, because the as-cast result is
					// dereferenced. Qualifying package rows step the grid selection down; every
					// other row moves focus to the next tab stop.
					var constructionPackageDetailStackNodeViewModel = (elementWithFocus as TextBox).DataContext as ConstructionPackageDetailStackNodeViewModel;
					if (constructionPackageDetailStackNodeViewModel != null
						&& FocusActionBehavior.IsConstructionPackageStackMove(constructionPackageDetailStackNodeViewModel.RpMachineLaborMaterialCategory.Value))
					{
						GetNextFocusStackMoveUnder(elementWithFocus);
					}
					else
					{
						ctl.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
					}
				}))
				{
					return;
				}
			}
			else
			{
				// Keys other than Up and Down pass through untouched.
				return;
			}

			// Reached after a move, or after an empty popup was closed. Marking the key handled
			// keeps the TextBox from also acting on it.
			e.Handled = true;
		}

		/// <summary>
		/// Attached double with default 0.0, read and written only through the private accessors
		/// GetScrollViewerVerticalOffset and SetScrollViewerVerticalOffset.
		/// </summary>
		private static readonly DependencyProperty ScrollViewerVerticalOffsetProperty =
			DependencyProperty.RegisterAttached("ScrollViewerVerticalOffsetForStackTextBoxBehavior", typeof(double), typeof(TreeListViewBehavior), new PropertyMetadata(0.0));

		/// <summary>
		/// Selects the fallback in GetNextFocusTextBoxMoveUnder. TextBox mode yields only an
		/// adjustment-price code box below, or null. Memo mode falls back to the next standard-name
		/// box and advances the tree selection.
		/// </summary>
		private enum NextFocusTextBoxMoveUndeType
		{
			TextBox,
			Memo,
		}

		/// <summary>
		/// Returns true only when the completion popup is open and its grid lists at least one
		/// item; focusAction is then skipped. An open but empty popup is closed and the action
		/// runs; a closed popup just runs the action. Both of those cases return false, so the
		/// caller marks the key handled. The popup's Child must be a KeywordComplementPopupView.
		/// </summary>
		private static bool CheckPopupKeyFocusAndNextFocus(Action focusAction)
		{
			var result = false;

			if (DocumentManager.KeywordPopup.Popup.IsOpen)
			{
				var popupView = DocumentManager.KeywordPopup.Popup.Child as KeywordComplementPopupView;
				if (popupView.CtlDataGrid.Items.Count == 0)
				{
					DocumentManager.KeywordPopup.Popup.IsOpen = false;
					// ポップアップが表示されていると、要素にフォーカスしない
					focusAction();
				}
				else
				{
					result = true;
				}
			}
			else
			{
				focusAction();
			}

			return result;
		}

		/// <summary>
		/// Handles keys in name boxes. Enter may create a classification, and Up and Down step
		/// backward or forward with special cases for adjustment, placeholder, package and memo
		/// rows. Unlike the code-box handler, it does not check the completion popup.
		/// </summary>
		private static void Name_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			var ctl = sender as TextBox;
			if (TextBoxBehavior.GetIsImeUnconfirmed(ctl))
			{
				return;
			}

			var elementWithFocus = Keyboard.FocusedElement as UIElement;

			// True when the sender is on a classification row and the predicted neighbour below is
			// absent, is not a Control, or is a TreeListViewItem rather than another editor. If
			// there is no neighbour below, the neighbour above is tested instead. Example: a lone
			// classification row with nothing above or below predicts null both ways, so the
			// result is true.
			bool IsCreateNewClassificationOnEnterKey()
			{
				if (!(ctl.DataContext is ClassificationStackNodeViewModel))
				{
					return false;
				}

				var predictedElement = elementWithFocus.PredictFocus(FocusNavigationDirection.Down) as Control;
				if (predictedElement == null)
				{
					predictedElement = elementWithFocus.PredictFocus(FocusNavigationDirection.Up) as Control;
				}

				var predictedType = predictedElement?.GetType();
				return predictedType == null || predictedType == typeof(TreeListViewItem);
			}

			// Enterキー押下時
			if (e.Key == Key.Enter)
			{
				// Enter on any other row does nothing, but it is still marked handled at the end.
				if (IsCreateNewClassificationOnEnterKey())
				{
					ctl.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous)); // フォーカスが外れた際にフォーカス入力者確認を行うため、フォーカスを外す
					// The null-conditional call means that with no command bound, focus has
					// already moved off the box but no classification is created.
					GetCreateClassificationCommand(ctl)?.Execute(ctl);
				}
			}
			// KeyCodeの上キー押下時
			else if (e.Key == Key.Up)
			{
				// Up on an adjustment or placeholder row selects the row above. Only a grid move
				// returns an item whose id is published; the tree-panel case selects and focuses
				// the item itself.
				if (ctl.DataContext is AdjustmentPriceViewModel || ctl.DataContext is UnknownStackNodeViewModel)
				{
					// 内訳書単価に加算された調整金額へフォーカス移動する場合の特別処理
					// 上キー操作なので、上の項目
					var newSelectedStackNode = GetNextFocusStackMoveUpper(elementWithFocus);
					if (newSelectedStackNode != null)
					{
						CoreContext.Construction.RpSelectedStackId.Value = newSelectedStackNode.StackId;
					}
				}
				else
				{
					// The focused element must be a TextBox. Qualifying package rows step the grid
					// selection up; other rows go to the previous tab stop.
					var constructionPackageDetailStackNodeViewModel = (elementWithFocus as TextBox).DataContext as ConstructionPackageDetailStackNodeViewModel;
					if (constructionPackageDetailStackNodeViewModel != null
						&& FocusActionBehavior.IsConstructionPackageStackMove(constructionPackageDetailStackNodeViewModel.RpMachineLaborMaterialCategory.Value))
					{
						// 労務費、組立費の選択時、合計行であれば次の選択対象へフォーカス移動
						GetNextFocusStackMoveUpperConstructionPackage(elementWithFocus);
					}
					else
					{
						ctl.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
					}
				}
			}
			// KeyCodeの下キー押下時
			else if (e.Key == Key.Down)
			{
				var type = elementWithFocus.GetType();
				if (ctl.DataContext is AdjustmentPriceViewModel || ctl.DataContext is UnknownStackNodeViewModel)
				{
					// 内訳書単価に加算された調整金額へフォーカス移動する場合の特別処理
					var newSelectedStackNode = GetNextFocusStackMoveUnderForAdjustmentPrice(elementWithFocus);
					if (newSelectedStackNode != null)
					{
						CoreContext.Construction.RpSelectedStackId.Value = newSelectedStackNode.StackId;
					}
				}
				else
				{
					if (type.Name == typeof(TextBox).Name)
					{
						// 分類項目
						var memoVm = (elementWithFocus as TextBox).DataContext as MemoStackNodeViewModel;
						if (memoVm != null)
						{
							// Down from a memo row's name column uses Memo mode. That mode first
							// focuses the next standard-name box and advances the tree selection,
							// then returns the new row's code box, which is focused and published.
							// The key is handled even when nothing is found, so the caret stays
							// put.
							if (ctl.Name == "DetailNameTextBox"
							|| ctl.Name == "DetailSystemUnitPriceNameTextBox")
							{
								var element = GetNextFocusTextBoxMoveUnder(elementWithFocus, memoVm, NextFocusTextBoxMoveUndeType.Memo);
								if (element != null)
								{
									element.Focus();
									CoreContext.Construction.RpSelectedStackId.Value = (element.DataContext as StackNodeViewModel).StackId;
									CoreContext.Construction.RpSelectedStackId.ForceNotify();
								}
								e.Handled = true;
								return;
							}
						}
					}

					// Other columns of memo rows, and all other rows, fall through to the package
					// check or the generic next-tab-stop move.
					var constructionPackageDetailStackNodeViewModel = (elementWithFocus as TextBox).DataContext as ConstructionPackageDetailStackNodeViewModel;
					if (constructionPackageDetailStackNodeViewModel != null
						&& FocusActionBehavior.IsConstructionPackageStackMove(constructionPackageDetailStackNodeViewModel.RpMachineLaborMaterialCategory.Value))
					{
						GetNextFocusStackMoveUnder(elementWithFocus);
					}
					else
					{
						ctl.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
					}
				}
			}
			else
			{
				return;
			}

			e.Handled = true;
		}

		/// <summary>
		/// Handles keys in standard-name boxes. Up matches the name handler. Down predicts the
		/// control below and switches on its exact type: adjustment rows are entered at their code
		/// box, and other rows are handed to FocusStackNodeViewAtCode.
		/// </summary>
		private static void StandardName_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			var ctl = sender as TextBox;
			if (TextBoxBehavior.GetIsImeUnconfirmed(ctl))
			{
				return;
			}

			var elementWithFocus = Keyboard.FocusedElement as UIElement;

			// KeyCodeの上キー押下時
			if (e.Key == Key.Up)
			{
				if (ctl.DataContext is AdjustmentPriceViewModel || ctl.DataContext is UnknownStackNodeViewModel)
				{
					// 内訳書単価に加算された調整金額へフォーカス移動する場合の特別処理
					// 上キー操作なので、上の項目
					var newSelectedStackNode = GetNextFocusStackMoveUpper(elementWithFocus);
					if (newSelectedStackNode != null)
					{
						CoreContext.Construction.RpSelectedStackId.Value = newSelectedStackNode.StackId;
					}
				}
				else
				{
					var constructionPackageDetailStackNodeViewModel = (elementWithFocus as TextBox).DataContext as ConstructionPackageDetailStackNodeViewModel;
					if (constructionPackageDetailStackNodeViewModel != null
						&& FocusActionBehavior.IsConstructionPackageStackMove(constructionPackageDetailStackNodeViewModel.RpMachineLaborMaterialCategory.Value))
					{
						// 労務費、組立費の選択時、合計行であれば次の選択対象へフォーカス移動
						GetNextFocusStackMoveUpperConstructionPackage(elementWithFocus);
					}
					else
					{
						ctl.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
					}
				}
			}
			// KeyCodeの下キー押下時
			else if (e.Key == Key.Down)
			{
				var nextFocusElement = elementWithFocus.PredictFocus(FocusNavigationDirection.Down) as Control;
				// Nothing below: the key is left unhandled.
				if (nextFocusElement == null) { return; }

				var type = nextFocusElement.GetType();
				if (type == typeof(TreeListViewItem))
				{
					if (ctl.DataContext is AdjustmentPriceViewModel || ctl.DataContext is UnknownStackNodeViewModel)
					{
						// 内訳書単価に加算された調整金額へフォーカス移動する場合の特別処理
						var newSelectedStackNode = GetNextFocusStackMoveUnderForAdjustmentPrice(elementWithFocus);
						if (newSelectedStackNode != null)
						{
							CoreContext.Construction.RpSelectedStackId.Value = newSelectedStackNode.StackId;
						}
					}
					else
					{
						// Below is an adjustment row: jump to its code box, found by scanning past
						// the current row, and publish that box's StackNodeViewModel id.
						var adjustmentPriceViewModel = (nextFocusElement as TreeListViewItem).DataContext as AdjustmentPriceViewModel;
						if (adjustmentPriceViewModel != null)
						{
							// 調整金額
							var element = GetNextFocusTextBoxMoveUnder(nextFocusElement, ctl.DataContext as BaseStackNodeViewModel, NextFocusTextBoxMoveUndeType.TextBox);
							if (element != null)
							{
								element.Focus();
								CoreContext.Construction.RpSelectedStackId.Value = (element.DataContext as StackNodeViewModel).StackId;
							}
						}
						else
						{
							// This tree path does not write RpSelectedStackId, whereas the grid
							// path below does.
							ScrollAndFocusAction.FocusStackNodeViewAtCode((StackNodeViewModel)nextFocusElement.DataContext);
						}
					}
				}
				else if (type == typeof(DataGridCell))
				{
					var item = (nextFocusElement as DataGridCell).DataContext;
					var vm = item as StackNodeViewModel;
					if (vm != null)
					{
						// 内訳書単価に加算された調整金額へフォーカス移動する場合の特別処理
						if (ctl.DataContext is AdjustmentPriceViewModel || ctl.DataContext is UnknownStackNodeViewModel)
						{
							var newSelectedStackNode = GetNextFocusStackMoveUnderForAdjustmentPrice(elementWithFocus);
							if (newSelectedStackNode != null)
							{
								CoreContext.Construction.RpSelectedStackId.Value = newSelectedStackNode.StackId;
							}
						}
						else
						{
							var adjustmentPriceViewModel = item as AdjustmentPriceViewModel;
							if (adjustmentPriceViewModel != null)
							{
								// 調整金額
								var element = GetNextFocusTextBoxMoveUnder(nextFocusElement, ctl.DataContext as BaseStackNodeViewModel, NextFocusTextBoxMoveUndeType.TextBox);
								if (element != null)
								{
									element.Focus();
									CoreContext.Construction.RpSelectedStackId.Value = (element.DataContext as StackNodeViewModel).StackId;
								}
							}
							else
							{
								// The selection id is set and force-notified so that a move onto
								// the same node still reaches subscribers.
								ScrollAndFocusAction.FocusStackNodeViewAtCode(vm);
								CoreContext.Construction.RpSelectedStackId.Value = vm.StackId;
								CoreContext.Construction.RpSelectedStackId.ForceNotify();
							}
						}
					}
					else
					{
						// The cell is not bound to a StackNodeViewModel, so package detail rows
						// are checked. As in the Up case, the category comes from the sender's
						// DataContext.
						var constructionPackageDetailStackNodeViewModel = (nextFocusElement as DataGridCell).DataContext as ConstructionPackageDetailStackNodeViewModel;
						if (constructionPackageDetailStackNodeViewModel != null)
						{
							if (FocusActionBehavior.IsConstructionPackageStackMove((ctl.DataContext as ConstructionPackageDetailStackNodeViewModel).RpMachineLaborMaterialCategory.Value))
							{
								// 労務費、組立費の選択時、合計行であれば次の選択対象へフォーカス移動
								GetNextFocusStackMoveUnder(elementWithFocus);
							}
							else
							{
								ScrollAndFocusAction.FocusStackNodeViewAtCode(constructionPackageDetailStackNodeViewModel);
							}
						}
						else
						{
							new NotSupportedException("下キー操作で想定していないフォーカス処理");
						}
					}
				}
			}
			else
			{
				// Other keys pass through. A predicted control that is neither a TreeListViewItem
				// nor a DataGridCell also ends up handled with no move.
				return;
			}

			e.Handled = true;
		}

		private static double GetScrollViewerVerticalOffset(DependencyObject obj) => (double)obj.GetValue(ScrollViewerVerticalOffsetProperty);

		private static void SetScrollViewerVerticalOffset(DependencyObject obj, double value) => obj.SetValue(ScrollViewerVerticalOffsetProperty, value);

		/// <summary>
		/// Entry point for other classes, fixed to TextBox mode. It returns the code box of the
		/// first adjustment-price row after vm's row, or null.
		/// </summary>
		public static TextBox PublicGetNextFocusTextBoxMoveUnder(UIElement element, BaseStackNodeViewModel vm)
		{
			return GetNextFocusTextBoxMoveUnder(element, vm, NextFocusTextBoxMoveUndeType.TextBox);
		}

		/// <summary>
		/// Climbs to the nearest VirtualizingStackPanel or DataGridRowsPresenter. The element must
		/// be inside one, because reaching the root passes null back into the loop. Every text box
		/// under that container must be bound to a BaseStackNodeViewModel for the StackId lambdas
		/// to work.
		/// </summary>
		private static TextBox GetNextFocusTextBoxMoveUnder(UIElement element, BaseStackNodeViewModel vm, NextFocusTextBoxMoveUndeType moveType)
		{
			var view = element as DependencyObject;
			while (true)
			{
				var type = view.GetType();
				if (type == typeof(VirtualizingStackPanel)
					|| type == typeof(System.Windows.Controls.Primitives.DataGridRowsPresenter))
				{
					break;
				}
				view = VisualTreeHelper.GetParent(view);
			}

			// 見積項目
			var textBox = UIHelpers.TryFindChilds<TextBox>((Visual)view)
							.SkipWhile(t => (t.DataContext as BaseStackNodeViewModel).StackId.Value != vm.StackId.Value)
							.SkipWhile(t => (t.DataContext as BaseStackNodeViewModel).StackId.Value == vm.StackId.Value)
							.Where(t => t.DataContext is AdjustmentPriceViewModel)
							.Where(t => t.Name == "DetailDisplayCodeTextBox" || t.Name == "DetailSystemUnitPriceDisplayCodeTextBox")
							.FirstOrDefault();
			if (textBox != null)
			{
				return textBox;
			}

			// 分類項目
			switch (moveType)
			{
				case NextFocusTextBoxMoveUndeType.TextBox:
					// textBox is null at this point, so TextBox mode returns null.
					return textBox;

				case NextFocusTextBoxMoveUndeType.Memo:
					{
						// Memo mode: the first standard-name box after vm's row is focused before
						// the tree selection is moved. If no such box exists, null is returned and
						// nothing changes.
						var firstTargetTextBox = UIHelpers.TryFindChilds<TextBox>((Visual)view)
									.SkipWhile(t => (t.DataContext as BaseStackNodeViewModel).StackId.Value != vm.StackId.Value)
									.SkipWhile(t => (t.DataContext as BaseStackNodeViewModel).StackId.Value == vm.StackId.Value)
									.Where(t => t.Name == "DetailStandardNameTextBox")
									.FirstOrDefault();
						if (firstTargetTextBox == null) { return null; }

						// 分類項目は現在選択中のアイテムに影響する（見積明細行でエンターを押すとエラーになるため）、分類の選択項目を変更して影響を啓する
						firstTargetTextBox.Focus();

						// The element must have a TreeListView ancestor, with the exact type.
						var parent = element as DependencyObject;
						while (true)
						{
							if (parent.GetType() == typeof(TreeListView))
							{
								break;
							}
							parent = VisualTreeHelper.GetParent(parent);
						}

						var treeListView = parent as TreeListView;
						var selectedItem = treeListView.SelectedItem;
						// StackId objects are compared by reference, not by Value, so only the
						// selected node's own StackId instance matches. If the selection is last
						// in the list, or is not in ItemsSource, the result is null.
						var nextSelectedItem = (treeListView.ItemsSource as IEnumerable)
													.Cast<BaseStackNodeViewModel>()
													.SkipWhile(a => !ReferenceEquals(a.StackId, (selectedItem as BaseStackNodeViewModel).StackId))
													.SkipWhile(e => ReferenceEquals(e.StackId, (selectedItem as BaseStackNodeViewModel).StackId))
													.FirstOrDefault();
						if (nextSelectedItem != null)
						{
							treeListView.SelectedItem = nextSelectedItem;
							ScrollAndFocusAction.ScrollTreeListView(treeListView);

							// There is no second SkipWhile here, so the first code box found is
							// normally the new row's own one, or the first code box in a later row
							// if that row has none.
							return UIHelpers.TryFindChilds<TextBox>(treeListView)
								.SkipWhile(t => (t.DataContext as BaseStackNodeViewModel).StackId.Value != nextSelectedItem.StackId.Value)
								.Where(t => t.Name == "DetailDisplayCodeTextBox" || t.Name == "DetailSystemUnitPriceDisplayCodeTextBox")
								.FirstOrDefault();
						}
						return null;
					}
			}

			// Reached only for a moveType outside the two enum members.
			throw new NotSupportedException("想定していないフォーカス処理");
		}

		/// <summary>
		/// Moves both SelectedItem and CurrentItem of the enclosing ThemedDataGrid, matched by
		/// exact type, to the item after the selected one. The grid must have a selected
		/// BaseStackNodeViewModel, and the last item leaves the grid unchanged.
		/// </summary>
		private static void GetNextFocusStackMoveUnder(UIElement element)
		{
			var parent = element as DependencyObject;
			while (true)
			{
				if (parent.GetType() == typeof(ThemedDataGrid))
				{
					break;
				}
				parent = VisualTreeHelper.GetParent(parent);
			}

			var dataGrid = parent as ThemedDataGrid;
			var selectedItem = dataGrid.SelectedItem;
			var nextSelectedItem = (dataGrid.ItemsSource as IEnumerable)
										.Cast<BaseStackNodeViewModel>()
										.SkipWhile(vm => !ReferenceEquals(vm.StackId, (selectedItem as BaseStackNodeViewModel).StackId))
										.SkipWhile(vm => ReferenceEquals(vm.StackId, (selectedItem as BaseStackNodeViewModel).StackId))
										.FirstOrDefault();
			if (nextSelectedItem != null)
			{
				dataGrid.SelectedItem = nextSelectedItem;
				dataGrid.CurrentItem = nextSelectedItem;
			}
		}

		/// <summary>
		/// Steps down from an adjustment or placeholder row. The walk stops at the first
		/// VirtualizingStackPanel or ThemedDataGrid ancestor, and which one it meets first picks
		/// the strategy. The element must be a TextBox bound to a BaseStackNodeViewModel.
		/// </summary>
		private static BaseStackNodeViewModel GetNextFocusStackMoveUnderForAdjustmentPrice(UIElement element)
		{
			var parent = element as DependencyObject;
			while (true)
			{
				if (parent.GetType() == typeof(VirtualizingStackPanel)
					|| parent.GetType() == typeof(ThemedDataGrid))
				{
					break;
				}
				parent = VisualTreeHelper.GetParent(parent);
			}

			// Tree panel: find the TreeListViewItem after the element's row, clear the selection
			// on the element's own item, then select and focus the next one. The return is always
			// null, so callers publish no id for this path.
			if (parent.GetType() == typeof(VirtualizingStackPanel))
			{
				// 見積シート用
				var treeListView = UIHelpers.TryFindChilds<TreeListViewItem>((Visual)parent)
													.SkipWhile(t => (t.DataContext as BaseStackNodeViewModel).StackId.Value != ((element as TextBox).DataContext as BaseStackNodeViewModel).StackId.Value)
													.SkipWhile(t => (t.DataContext as BaseStackNodeViewModel).StackId.Value == ((element as TextBox).DataContext as BaseStackNodeViewModel).StackId.Value)
													.FirstOrDefault();
				if (treeListView != null)
				{
					var selectedTreeListViewItem = UIHelpers.TryFindChilds<TreeListViewItem>((Visual)parent)
														.SkipWhile(t => (t.DataContext as BaseStackNodeViewModel).StackId.Value != ((element as TextBox).DataContext as BaseStackNodeViewModel).StackId.Value)
														.FirstOrDefault();
					if (selectedTreeListViewItem != null)
					{
						selectedTreeListViewItem.IsSelected = false;
					}
					treeListView.IsSelected = true;
					treeListView.Focus();
				}
				return null;
			}
			else if (parent.GetType() == typeof(ThemedDataGrid))
			{
				// Grid: same StackId-reference walk as GetNextFocusStackMoveUnder, but the next
				// item is returned so the caller can publish its id.
				var dataGrid = parent as ThemedDataGrid;
				var selectedItem = dataGrid.SelectedItem;
				var nextSelectedItem = (dataGrid.ItemsSource as IEnumerable)
											.Cast<BaseStackNodeViewModel>()
											.SkipWhile(vm => !ReferenceEquals(vm.StackId, (selectedItem as BaseStackNodeViewModel).StackId))
											.SkipWhile(vm => ReferenceEquals(vm.StackId, (selectedItem as BaseStackNodeViewModel).StackId))
											.FirstOrDefault();
				if (nextSelectedItem != null)
				{
					dataGrid.SelectedItem = nextSelectedItem;
					dataGrid.CurrentItem = nextSelectedItem;

					return nextSelectedItem;
				}
			}
			return null;
		}

		/// <summary>
		/// Walks the boxes in reverse, skipping until the last box of vm's row. The first name box
		/// from there, which is vm's own if its row has one, is returned. Because vm's row is not
		/// skipped, the target row itself is eligible.
		/// </summary>
		private static TextBox GetNextFocusTextBoxReverseToMemo(UIElement element, BaseStackNodeViewModel vm)
		{
			// 見積書用
			var view = element as DependencyObject;
			while (true)
			{
				var type = view.GetType();
				if (type == typeof(VirtualizingStackPanel)
					|| type == typeof(System.Windows.Controls.Primitives.DataGridRowsPresenter))
				{
					break;
				}
				view = VisualTreeHelper.GetParent(view);
			}

			return UIHelpers.TryFindChilds<TextBox>((Visual)view)
							.Reverse()
							.SkipWhile(t => (t.DataContext as BaseStackNodeViewModel).StackId.Value != vm.StackId.Value)
							.Where(t => t.Name == "DetailNameTextBox" || t.Name == "DetailSystemUnitPriceNameTextBox")
							.FirstOrDefault();
		}

		/// <summary>
		/// Walks in reverse and skips vm's row entirely, so the result is the nearest qualifying
		/// box above that row. Qualifying boxes are code boxes, standard-name boxes except on 単価
		/// overhead rows, unit-price code boxes, the inner text box of the rate editor, and memo
		/// name boxes.
		/// </summary>
		private static TextBox GetNextFocusTextBoxReverseToAdjustmentPrice(UIElement element, BaseStackNodeViewModel vm)
		{
			// 分類
			var view = element as DependencyObject;
			while (true)
			{
				var type = view.GetType();
				if (type == typeof(VirtualizingStackPanel)
					|| type == typeof(System.Windows.Controls.Primitives.DataGridRowsPresenter))
				{
					break;
				}
				view = VisualTreeHelper.GetParent(view);
			}

			var textBox = UIHelpers.TryFindChilds<TextBox>((Visual)view)
							.Reverse()
							.SkipWhile(t => (t.DataContext as BaseStackNodeViewModel).StackId.Value != vm.StackId.Value)
							.SkipWhile(t => (t.DataContext as BaseStackNodeViewModel).StackId.Value == vm.StackId.Value)
							.Where(t =>
							{
								// コード項目
								if (t.Name == "DetailDisplayCodeTextBox")
								{
									return true;
								}

								// 単価で算出する諸経費以外の規格名称
								var sundryExpenseVm = t.DataContext as SundryExpenseStackNodeViewModel;
								if (!(sundryExpenseVm != null
										&& sundryExpenseVm.RpStackType.Value == StackType.SundryExpense
										&& sundryExpenseVm.RpSundryExpenseProcessType.Value == SundryExpenseProcessType.単価)
									&& t.Name == "DetailStandardNameTextBox")
								{
									return true;
								}

								if (t.Name == "DetailSystemUnitPriceDisplayCodeTextBox")
								{
									return true;
								}

								// 諸経費の率
								var templatedParent = t.TemplatedParent as DoubleEditBox;
								if (templatedParent != null && templatedParent.Name == "DetailSystemUnitPriceSundryExpenseRateDoubleEditBox")
								{
									return true;
								}

								// 分類項目の名称
								return t.DataContext is MemoStackNodeViewModel && (t.Name == "DetailNameTextBox" || t.Name == "DetailSystemUnitPriceNameTextBox");
							})
							.FirstOrDefault();
			return textBox;
		}

		/// <summary>
		/// Climbs only to a DataGridRowsPresenter, so it works only inside a grid. It returns the
		/// nearest rate DoubleEditBox at or above vm's row, scanning in reverse without skipping
		/// that row.
		/// </summary>
		private static DoubleEditBox GetNextFocusTextBoxReverseToSundryExpense(UIElement element, BaseStackNodeViewModel vm)
		{
			// 諸経費用
			var view = element as DependencyObject;
			while (true)
			{
				var type = view.GetType();
				if (type == typeof(System.Windows.Controls.Primitives.DataGridRowsPresenter))
				{
					break;
				}
				view = VisualTreeHelper.GetParent(view);
			}

			return UIHelpers.TryFindChilds<DoubleEditBox>((Visual)view)
							.Reverse()
							.SkipWhile(t => (t.DataContext as BaseStackNodeViewModel).StackId.Value != vm.StackId.Value)
							.Where(t => t.Name == "DetailSystemUnitPriceSundryExpenseRateDoubleEditBox" || (t.DataContext is MemoStackNodeViewModel && t.Name == "DetailNameTextBox"))
							.FirstOrDefault();
		}

		/// <summary>
		/// Returns the code box at or above vm's row; the reverse scan without a second skip makes
		/// vm's own code box eligible.
		/// </summary>
		private static TextBox GetNextFocusTextBoxReverseToSundryExpenseRound(UIElement element, BaseStackNodeViewModel vm)
		{
			// 諸経費（計算方法）用
			var view = element as DependencyObject;
			while (true)
			{
				var type = view.GetType();
				if (type == typeof(VirtualizingStackPanel)
					|| type == typeof(System.Windows.Controls.Primitives.DataGridRowsPresenter))
				{
					break;
				}
				view = VisualTreeHelper.GetParent(view);
			}

			return UIHelpers.TryFindChilds<TextBox>((Visual)view)
							.Reverse()
							.SkipWhile(t => (t.DataContext as BaseStackNodeViewModel).StackId.Value != vm.StackId.Value)
							.Where(t => t.Name == "DetailDisplayCodeTextBox")
							.FirstOrDefault();
		}

		/// <summary>
		/// Reverse counterpart of GetNextFocusStackMoveUnder: it selects the item before the
		/// current one. It sets only SelectedItem and leaves CurrentItem where it was.
		/// </summary>
		private static void GetNextFocusStackMoveUpperConstructionPackage(UIElement element)
		{
			var parent = element as DependencyObject;
			while (true)
			{
				if (parent.GetType() == typeof(ThemedDataGrid))
				{
					break;
				}
				parent = VisualTreeHelper.GetParent(parent);
			}

			var dataGrid = parent as ThemedDataGrid;
			var selectedItem = dataGrid.SelectedItem;
			var nextSelectedItem = (dataGrid.ItemsSource as IEnumerable)
										.Cast<BaseStackNodeViewModel>()
										.Reverse()
										.SkipWhile(vm => !ReferenceEquals(vm.StackId, (selectedItem as BaseStackNodeViewModel).StackId))
										.SkipWhile(vm => ReferenceEquals(vm.StackId, (selectedItem as BaseStackNodeViewModel).StackId))
										.FirstOrDefault();
			if (nextSelectedItem != null)
			{
				dataGrid.SelectedItem = nextSelectedItem;
			}
		}

		/// <summary>
		/// Reverse counterpart of GetNextFocusStackMoveUnderForAdjustmentPrice. In the tree panel
		/// it selects and focuses the previous TreeListViewItem and returns null. In a grid it
		/// moves SelectedItem and CurrentItem to the previous item and returns that item, or null
		/// at the first row.
		/// </summary>
		private static BaseStackNodeViewModel GetNextFocusStackMoveUpper(UIElement element)
		{
			var parent = element as DependencyObject;
			while (true)
			{
				if (parent.GetType() == typeof(VirtualizingStackPanel)
					|| parent.GetType() == typeof(ThemedDataGrid))
				{
					break;
				}
				parent = VisualTreeHelper.GetParent(parent);
			}

			if (parent.GetType() == typeof(VirtualizingStackPanel))
			{
				var treeListView = UIHelpers.TryFindChilds<TreeListViewItem>((Visual)parent)
													.Reverse()
													.SkipWhile(t => (t.DataContext as BaseStackNodeViewModel).StackId.Value != ((element as TextBox).DataContext as BaseStackNodeViewModel).StackId.Value)
													.SkipWhile(t => (t.DataContext as BaseStackNodeViewModel).StackId.Value == ((element as TextBox).DataContext as BaseStackNodeViewModel).StackId.Value)
													.FirstOrDefault();
				if (treeListView != null)
				{
					// The reverse scan stops at the last item whose StackId matches the element's
					// row, which is the one deselected before the previous row is selected.
					var selectedTreeListViewItem = UIHelpers.TryFindChilds<TreeListViewItem>((Visual)parent)
									 .Reverse()
									 .SkipWhile(t => (t.DataContext as BaseStackNodeViewModel).StackId.Value != ((element as TextBox).DataContext as BaseStackNodeViewModel).StackId.Value)
														.FirstOrDefault();
					if (selectedTreeListViewItem != null)
					{
						selectedTreeListViewItem.IsSelected = false;
					}
					treeListView.IsSelected = true;
					treeListView.Focus();
				}
				return null;
			}
			else
			{
				var dataGrid = parent as ThemedDataGrid;
				var selectedItem = dataGrid.SelectedItem;
				var nextSelectedItem = (dataGrid.ItemsSource as IEnumerable)
											.Cast<BaseStackNodeViewModel>()
											.Reverse()
											.SkipWhile(vm => !ReferenceEquals(vm.StackId, (selectedItem as BaseStackNodeViewModel).StackId))
											.SkipWhile(vm => ReferenceEquals(vm.StackId, (selectedItem as BaseStackNodeViewModel).StackId))
											.FirstOrDefault();
				if (nextSelectedItem != null)
				{
					dataGrid.SelectedItem = nextSelectedItem;
					dataGrid.CurrentItem = nextSelectedItem;
					return nextSelectedItem;
				}
			}
			return null;
		}
	}
}
