/*
 * Keeps a grid's row selection in step with a shared selected stack id, and handles keyboard
 * shortcuts for the panel. Grid selection changes arrive as View events and are stored for later
 * replay. The view model triggers a replay through the action set on DataContext change, which
 * reselects the rows matching the shared id. During each rewrite the handler and the action are
 * detached, then reattached. Key handlers toggle row hit testing while Ctrl or Alt is held.
 */
using ActiproSoftware.Windows.Controls.DataGrid;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Privizo.Pages.Stack.ClassificationTypeForConstructionPackage.View;
using static Privizo.Pages.Stack.ClassificationTypeForConstructionPackage.View.ClassificationTypeForConstructionPackageView;
using Privizo.Pages.Stack.ClassificationType.ViewModel;
using System.Windows.Input;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Pages.Stack.Common.Behaviors;
namespace Privizo.Pages.Stack.ClassificationType.View
{
	public partial class ClassificationTypeView : UserControl
	{
		/// <summary>
		/// Per instance, so each view keeps its own last sender and args of a View-origin selection
		/// change.
		/// </summary>
		private object tempSender;
		private SelectionChangedEventArgs selectionChangedEventArgs;

		public ClassificationTypeView()
		{
			// Hands the replay callback to each view model that becomes the DataContext.
			this.DataContextChanged += (s, e) =>
			{
				if (e.NewValue is ClassificationTypeViewModel)
				{
					(e.NewValue as ClassificationTypeViewModel).CtlDataGridItemList_SelectionChangedAction = CtlDataGridItemList_SelectionChangedAction;
					(e.NewValue as ClassificationTypeViewModel).CtlDataGridItemList_SelectedItems = () => CtlDataGridItemList?.SelectedItems;
				}
			};

			InitializeComponent();
			// Captured once, from whatever DataContext holds at construction.
			this.ViewModel = this.DataContext as ClassificationTypeViewModel;
		}


		private void CtlDataGridItemList_SelectionChangedAction()
		{
			// Replays the last View event as a ViewModel event. If no View event has occurred yet,
			// the sender is null and nothing happens.
			CtlDataGridItemList_SelectionChanged(tempSender, selectionChangedEventArgs, EventType.ViewModel);
		}


		internal ClassificationTypeViewModel ViewModel { get; }

		public void FocusThemedDataGrid()
		{
			this.CtlDataGridItemList.Focus();
		}

		private void ClassificationTypeView_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Rechecked on both key down and key up, so releasing Ctrl or Alt restores row hit
			// testing.
			SetModifingState((ClassificationTypeView)sender);
			if (e.Key == Key.Delete)
			{
				// If the check fails, Delete is not handled and passes on to the grid.
				if (StackCommonUtility.IsDeleteStack())
				{
					ShortcutCommandSingleton.Instance.Execute(ShortcutCommandType.Remove);
					e.Handled = true;
				}
			}
		}

		private void ClassificationTypeView_PreviewKeyUp(object sender, KeyEventArgs e)
		{
			SetModifingState((ClassificationTypeView)sender);
			if (e.Key == Key.Enter)
			{
				(this.FindName("CtlDataGridItemList") as DataGrid).CommitEdit();
			}
		}

		private static void SetModifingState(ClassificationTypeView view)
		{
			var vm = (ClassificationTypeViewModel)view.DataContext;
			// Holding Ctrl turns off row hits. Releasing it raises a key up, which sets them back
			// to true.
			if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control) || Keyboard.Modifiers.HasFlag(ModifierKeys.Alt))
			{
				vm.RpIsHitTestVisibleRow.Value = false;
			}
			else
			{
				vm.RpIsHitTestVisibleRow.Value = true;
			}
		}

		private void CtlDataGridItemList_SelectionChanged(object sender, SelectionChangedEventArgs args)
		{
			CtlDataGridItemList_SelectionChanged(sender, args, EventType.View);
		}

		private void CtlDataGridItemList_SelectionChanged(object sender, SelectionChangedEventArgs args, EventType eventType)
		{
			switch (eventType)
			{
				case EventType.View:
					/*
					event発生順番がstack node→stack item→viewの順番に対して
					viewが選択しているstack itemをviewmoelのelementで取得できっていないため
					ここでstack nodeのselectionを無視せしめ、上書きしている
					 */
					var selectDatas = new List<StackIdElement>();

					// Only a selection of more than one row is rebuilt. A single selection is just
					// stored below.
					if (((ThemedDataGrid)sender).SelectedItems != null && ((ThemedDataGrid)sender).SelectedItems.Count > 1)
					{
						((ThemedDataGrid)sender).SelectionChanged -= CtlDataGridItemList_SelectionChanged;
						// Unhooking the handler and the action stops the selection rewrite below
						// from re-entering this method.
						this.ViewModel.CtlDataGridItemList_SelectionChangedAction = null;
						// Collects the StackId of each selected row by index. For example, if rows
						// 0 and 2 are selected, two ids are collected.
						for (int i = 0; i < ((ThemedDataGrid)args.OriginalSource).Items.Count; i++)
						{
							if (((ThemedDataGrid)sender).GetRow(i).IsSelected)
							{
								selectDatas.Add(((BaseStackNodeViewModel)((ThemedDataGrid)sender).GetRow(i).Item).StackId);
							}
						}

						// Every item whose StackId is in the list gets selected, including any
						// items that share one of those ids.
						var rows = ((ThemedDataGrid)args.OriginalSource).Items.OfType<BaseStackNodeViewModel>().Where(vm => selectDatas.Contains(vm.StackId));
						((ThemedDataGrid)sender).SelectedItems.Clear();
						foreach (var row in rows)
						{
							((ThemedDataGrid)sender).SelectedItems.Add(row);
						}
						((ThemedDataGrid)sender).SelectionChanged += CtlDataGridItemList_SelectionChanged;
						this.ViewModel.CtlDataGridItemList_SelectionChangedAction = CtlDataGridItemList_SelectionChangedAction;
					}
					// Kept so a later ViewModel replay can reuse this grid and its items.
					tempSender = sender;
					selectionChangedEventArgs = args;
					break;

				case EventType.ViewModel:
					if (sender != null) {
						((ThemedDataGrid)sender).SelectionChanged -= CtlDataGridItemList_SelectionChanged;
						this.ViewModel.CtlDataGridItemList_SelectionChangedAction = null;
						// Selects the items matching the shared selected stack id. If none match,
						// the grid ends with no selection.
						var rows =
							((ThemedDataGrid)args.OriginalSource).Items.OfType<BaseStackNodeViewModel>()
								.Where(vm => vm.StackId == CoreContext.Construction.RpSelectedStackId.Value);
						((ThemedDataGrid)sender).SelectedItems.Clear();
						foreach (var row in rows)
						{
							((ThemedDataGrid)sender).SelectedItems.Add(row);
						}
						((ThemedDataGrid)sender).SelectionChanged += CtlDataGridItemList_SelectionChanged;
						this.ViewModel.CtlDataGridItemList_SelectionChangedAction = CtlDataGridItemList_SelectionChangedAction;
					}
					break;
			}
		}
	}
}
