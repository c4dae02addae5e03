/*
 * Rebuilds the report's DataGrid in combined construction mode and switches the output menu on or
 * off to match the report mode. UpdateCombinedItems keeps the first two columns, queues removal of
 * the rest on the dispatcher, and adds one template column per area whose cells bind to the row's
 * ExpenseItems entry at that column's index. If the grid or its frozen columns are not ready yet,
 * it watches MainContent's ContentTemplate and retries once the template changes. The menu state
 * is set on Loaded and on every mode change. Dispose detaches both handlers.
 */
using ActiproSoftware.Windows.Controls.DataGrid.Cells;
using ActiproSoftware.Windows.Controls.Editors;
using Privizo.Common;
using Privizo.Core.Entities.Expenses;
using Privizo.Function.Common.View;
using Privizo.Pages.ExpenseDetails.ViewModel;
using Privizo.Pages.ReportExpenseDetails.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;

namespace Privizo.Pages.ReportExpenseDetails.View
{
	/// <summary>
	/// ReportExpenseDetailsView.xaml の相互作用ロジック
	/// </summary>
	public partial class ReportExpenseDetailsView : UserControl
	{
		/// <summary>
		/// A single descriptor instance is used to add and to remove the ContentTemplate change
		/// handler, so both calls target the same property on MainContent.
		/// </summary>
		private readonly DependencyPropertyDescriptor PropertyDescriptor = DependencyPropertyDescriptor.FromProperty(ContentControl.ContentTemplateProperty, typeof(ContentControl));

		public ReportExpenseDetailsView()
		{
			// The DataContext must already be a ReportExpenseDetailsViewModel when this returns,
			// because the next statement reads it through the casting ViewModel property and
			// subscribes to the mode; Dispose removes that subscription.
			InitializeComponent();

			// 出力メニューの切替
			ViewModel.RpReportExpenseDetailsOperationMode.PropertyChanged += SetOutputHamburgerButtonMenuIsEnabled;
		}

		/// <summary>
		/// This is a hard cast: a DataContext of any other type throws InvalidCastException, and a
		/// null DataContext yields null, so member access through it then fails.
		/// </summary>
		private ReportExpenseDetailsViewModel ViewModel
		{
			get
			{
				return (ReportExpenseDetailsViewModel)DataContext;
			}
		}

		/// <summary>
		/// Does nothing unless the mode is CombinedConstruction. For example, with three areas the
		/// grid ends up with its two original columns followed by area columns 0, 1 and 2.
		/// </summary>
		public void UpdateCombinedItems()
		{
			if (ViewModel.RpReportExpenseDetailsOperationMode.Value != ReportExpenseDetailsOperationMode.CombinedConstruction) return;

			// 工事費の場合、列数を圧縮する
			DataGrid dataGrid = UIHelpers.TryFindChild<DataGrid>(MainContent);

			// まだ列が作られていない場合はContentTemplateの変更を監視
			if (dataGrid == null || dataGrid.FrozenColumnCount == 0)
			{
				// The handler calls this method again after the template is applied, then removes
				// itself.
				PropertyDescriptor.AddValueChanged(MainContent, MainContent_ContentTemplateChanged);
				return;
			}

			// The columns are snapshotted into an array before the new ones are added, so the
			// deferred removal only ever deletes the old columns and never the area columns added
			// below.
			var removeColumns = dataGrid.Columns.Skip(2).ToArray();

			// Removal is queued on the dispatcher rather than done inline, and focus is then moved
			// back to the grid.
			Dispatcher.BeginInvoke(new Action(() =>
				{
					foreach (var column in removeColumns)
					{
						dataGrid.Columns.Remove(column);
					}
					dataGrid.Focus();
				}
			));

			DataTemplate combined_header = (DataTemplate)FindResource("CombinedHeaderTemplate");

			// Index i ties each area to HeaderItems[i] and to ExpenseItems[i] in the cell
			// bindings, so HeaderItems and every row's ExpenseItems need at least as many entries
			// as AllAreas.
			foreach ((ExpenseTargetAreaEntity area, int i) in ViewModel.AllAreas.Select((area, i) => (area, i)))
			{
				var column = new DataGridTemplateColumn();
				column.HeaderTemplate = combined_header;
				column.Header = ViewModel.HeaderItems[i];
				column.MinWidth = 130;
				// Every area column starts at a fixed width of 130, which is also its minimum.
				column.Width = new DataGridLength(130);
				column.CellTemplate = CreateCellTemplate(i, false);
				// Separate display and editing templates are used. The grid shows the editing one
				// only while a cell is in edit mode.
				column.CellEditingTemplate = CreateCellTemplate(i, true);
				column.CellStyle = CreateCellStyle(i);
				dataGrid.Columns.Add(column);
			}
		}

		private void MainContent_ContentTemplateChanged(object sender, EventArgs e)
		{
			// UpdateLayout forces the new template to be applied, so the DataGrid can be found in
			// the visual tree during the retry.
			MainContent.UpdateLayout();
			UpdateCombinedItems();
			PropertyDescriptor.RemoveValueChanged(MainContent, MainContent_ContentTemplateChanged);
		}

		/// <summary>
		/// Builds a cell template for area column index. When several DataTriggers match, the one
		/// added later wins for a shared property. So IsChanged, added last, turns the text green
		/// even if an earlier trigger set it otherwise, and IsEmpty overrides the grey background
		/// set by earlier triggers.
		/// </summary>
		private DataTemplate CreateCellTemplate(int index, bool isEditing)
		{
			var converter = new BrushConverter();
			// This one grey brush is shared by every trigger that marks a cell as locked or not
			// applicable.
			var backgroundOverrideBrush = (Brush)converter.ConvertFromString("#EEEEEE");

			if (isEditing)
			{
				// テキストボックスの場合

				var textBox = new FrameworkElementFactory(typeof(Int64EditBox));
				var baseStyle = (Style)FindResource("CombinedConstructionCellInt64PriceTextBoxStyle");

				var style = new Style { TargetType = typeof(Int64EditBox) };
				style.BasedOn = baseStyle;

				// 控除・割戻の場合（controll_typeが0).
				var trigger_ConstructionRebated = new DataTrigger();
				// Binding paths resolve against the row object, indexing its ExpenseItems
				// collection by this column's index.
				trigger_ConstructionRebated.Binding = new Binding($"ExpenseItems[ {index} ].IsConstructionPriceRebated.Value");
				trigger_ConstructionRebated.Value = true;
				trigger_ConstructionRebated.Setters.Add(new Setter(Int64EditBox.ForegroundProperty, Brushes.Green));
				trigger_ConstructionRebated.Setters.Add(new Setter(Int64EditBox.BackgroundProperty, backgroundOverrideBrush));

				// Locked cells are both read-only and refuse drag-and-drop input.
				trigger_ConstructionRebated.Setters.Add(new Setter(Int64EditBox.IsReadOnlyProperty, true));
				trigger_ConstructionRebated.Setters.Add(new Setter(Int64EditBox.AllowDropProperty, false));

				style.Triggers.Add(trigger_ConstructionRebated);

				// その他の控除・割戻の場合
				var trigger_Rebated = new DataTrigger();
				trigger_Rebated.Binding = new Binding($"ExpenseItems[ {index} ].IsRebated.Value");
				trigger_Rebated.Value = true;
				trigger_Rebated.Setters.Add(new Setter(Int64EditBox.BackgroundProperty, backgroundOverrideBrush));

				trigger_Rebated.Setters.Add(new Setter(Int64EditBox.IsReadOnlyProperty, true));
				trigger_Rebated.Setters.Add(new Setter(Int64EditBox.AllowDropProperty, false));

				style.Triggers.Add(trigger_Rebated);

				// 工事の場合（controll_typeが2).
				var trigger_ReadOnlyCombinedArea = new DataTrigger();
				trigger_ReadOnlyCombinedArea.Binding = new Binding($"ExpenseItems[ {index} ].IsReadOnlyCombinedArea");
				trigger_ReadOnlyCombinedArea.Value = true;
				trigger_ReadOnlyCombinedArea.Setters.Add(new Setter(Int64EditBox.BackgroundProperty, backgroundOverrideBrush));

				trigger_ReadOnlyCombinedArea.Setters.Add(new Setter(Int64EditBox.IsReadOnlyProperty, true));
				trigger_ReadOnlyCombinedArea.Setters.Add(new Setter(Int64EditBox.AllowDropProperty, false));

				style.Triggers.Add(trigger_ReadOnlyCombinedArea);

				// 入力項目一致しない場合
				var trigger_IsEditableTypeMatch = new DataTrigger();
				trigger_IsEditableTypeMatch.Binding = new Binding($"ExpenseItems[ {index} ].IsEditableTypeMatch");
				// This trigger fires on false, so it greys out and locks cells whose editable type
				// does not match.
				trigger_IsEditableTypeMatch.Value = false;
				trigger_IsEditableTypeMatch.Setters.Add(new Setter(Int64EditBox.BackgroundProperty, backgroundOverrideBrush));

				trigger_IsEditableTypeMatch.Setters.Add(new Setter(Int64EditBox.IsReadOnlyProperty, true));
				trigger_IsEditableTypeMatch.Setters.Add(new Setter(Int64EditBox.AllowDropProperty, false));

				style.Triggers.Add(trigger_IsEditableTypeMatch);

				// IsEmptyの場合
				var trigger_IsEmptyItem = new DataTrigger();
				trigger_IsEmptyItem.Binding = new Binding($"ExpenseItems[ {index} ].IsEmpty");
				trigger_IsEmptyItem.Value = true;
				// Empty cells get a transparent background instead of grey, because this trigger
				// comes after the grey ones.
				trigger_IsEmptyItem.Setters.Add(new Setter(Int64EditBox.BackgroundProperty, Brushes.Transparent));

				trigger_IsEmptyItem.Setters.Add(new Setter(Int64EditBox.IsReadOnlyProperty, true));
				trigger_IsEmptyItem.Setters.Add(new Setter(Int64EditBox.AllowDropProperty, false));

				style.Triggers.Add(trigger_IsEmptyItem);

				// 金額が変更されている場合
				var trigger_ExpenseItemIsChanged = new DataTrigger();
				trigger_ExpenseItemIsChanged.Binding = new Binding($"ExpenseItems[ {index} ].IsChanged.Value");
				trigger_ExpenseItemIsChanged.Value = true;
				trigger_ExpenseItemIsChanged.Setters.Add(new Setter(Int64EditBox.ForegroundProperty, Brushes.Green));
				// A changed amount only turns the text green and does not lock the editor.
				style.Triggers.Add(trigger_ExpenseItemIsChanged);


				textBox.SetValue(FrameworkElement.StyleProperty, style);

				// On load the editor takes focus and selects its whole text, so typing replaces
				// the amount as soon as editing starts.
				textBox.AddHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler(
						(sender, e) =>
						{
							DataGrid_EditBox_Loaded_EventArgs(sender, e);
						}
					));


				// This is a two-way binding shown with N0 grouping. The source price is written
				// only when the editor loses focus, not on every keystroke.
				textBox.SetValue(Int64EditBox.ValueProperty, new Binding($"ExpenseItems[ {index} ].Price.Value")
				{
					StringFormat = "N0",
					Mode = BindingMode.TwoWay,
					UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
				});

				return new DataTemplate { VisualTree = textBox };
			}
			else
			{
				// テキスト表示の場合
				var grid = new FrameworkElementFactory(typeof(TextBlock));
				var baseStyle = (Style)FindResource("CombinedConstructionCellPriceTextBlockStyle");

				var style = new Style { TargetType = typeof(TextBlock) };
				style.BasedOn = baseStyle;

				// [計算結果]が「工事の場合」（controll_typeが0).
				var trigger_ConstructionError = new DataTrigger();
				trigger_ConstructionError.Binding = new Binding($"ExpenseItems[ {index} ].IsConstructionPriceAdjustmentError.Value");
				// When an adjustment error and a later trigger both match, the later rebated,
				// read-only or mismatch trigger replaces this background colour.
				trigger_ConstructionError.Value = true;
				trigger_ConstructionError.Setters.Add(new Setter(TextBlock.ForegroundProperty, Brushes.Black));
				trigger_ConstructionError.Setters.Add(new Setter(TextBlock.BackgroundProperty, (Brush)converter.ConvertFromString("#fab1a0")));
				style.Triggers.Add(trigger_ConstructionError);

				// [計算結果]が「控除・割戻の場合」（controll_typeが0 AND computation_resultが0か1か3か4）
				var trigger_ConstructionRebated = new DataTrigger();
				trigger_ConstructionRebated.Binding = new Binding($"ExpenseItems[ {index} ].IsConstructionPriceRebated.Value");
				trigger_ConstructionRebated.Value = true;
				trigger_ConstructionRebated.Setters.Add(new Setter(TextBlock.ForegroundProperty, Brushes.Green));
				trigger_ConstructionRebated.Setters.Add(new Setter(TextBlock.BackgroundProperty, backgroundOverrideBrush));
				style.Triggers.Add(trigger_ConstructionRebated);

				// [計算結果]が「その他の控除・割戻の場合」（controll_typeが1 AND computation_resultが0か1かx）
				var trigger_Rebated = new DataTrigger();
				trigger_Rebated.Binding = new Binding($"ExpenseItems[ {index} ].IsRebated.Value");
				trigger_Rebated.Value = true;
				trigger_Rebated.Setters.Add(new Setter(TextBlock.BackgroundProperty, backgroundOverrideBrush));
				style.Triggers.Add(trigger_Rebated);

				// [計算結果]が「一律工事」の場合（controll_typeが2 AND computation_resultが0か1）
				var trigger_ReadOnlyCombinedArea = new DataTrigger();
				trigger_ReadOnlyCombinedArea.Binding = new Binding($"ExpenseItems[ {index} ].IsReadOnlyCombinedArea");
				trigger_ReadOnlyCombinedArea.Value = true;
				trigger_ReadOnlyCombinedArea.Setters.Add(new Setter(TextBlock.BackgroundProperty, backgroundOverrideBrush));
				style.Triggers.Add(trigger_ReadOnlyCombinedArea);

				// 入力項目一致しない場合
				var trigger_IsEditableTypeMatch = new DataTrigger();
				trigger_IsEditableTypeMatch.Binding = new Binding($"ExpenseItems[ {index} ].IsEditableTypeMatch");
				trigger_IsEditableTypeMatch.Value = false;
				trigger_IsEditableTypeMatch.Setters.Add(new Setter(TextBlock.BackgroundProperty, backgroundOverrideBrush));
				style.Triggers.Add(trigger_IsEditableTypeMatch);

				// 入力項目が空の場合
				var trigger_IsEmptyItem = new DataTrigger();
				trigger_IsEmptyItem.Binding = new Binding($"ExpenseItems[ {index} ].IsEmpty");
				trigger_IsEmptyItem.Value = true;
				// Empty cells hide their value by painting the text transparent. If IsChanged is
				// also true, the later trigger makes the text green again.
				trigger_IsEmptyItem.Setters.Add(new Setter(TextBlock.ForegroundProperty, Brushes.Transparent));
				style.Triggers.Add(trigger_IsEmptyItem);

				// 金額が変更されている場合
				var trigger_ExpenseItemIsChanged = new DataTrigger();
				trigger_ExpenseItemIsChanged.Binding = new Binding($"ExpenseItems[ {index} ].IsChanged.Value");
				trigger_ExpenseItemIsChanged.Value = true;
				trigger_ExpenseItemIsChanged.Setters.Add(new Setter(TextBlock.ForegroundProperty, Brushes.Green));
				style.Triggers.Add(trigger_ExpenseItemIsChanged);

				// The display cell binds the price one-way with N0 formatting, so it only reflects
				// the source and never writes to it.
				grid.SetValue(FrameworkElement.StyleProperty, style);

				// セルのスタイルはCombinedExpenseViewModelの各セルに依存
				grid.SetValue(TextBlock.TextProperty, new Binding($"ExpenseItems[ {index} ].Price.Value")
				{
					StringFormat = "N0",
				});

				return new DataTemplate { VisualTree = grid };
			}

		}

		/// <summary>
		/// Builds the cell style for column index, based on ExpenseDetailsPriceCellStyle, with a
		/// tooltip whose content is the whole ExpenseItems[index] object, so the tooltip style
		/// decides what it shows.
		/// </summary>
		private Style CreateCellStyle(int index)
		{
			var baseStyle = (Style)FindResource("ExpenseDetailsPriceCellStyle");

			// 工事費用内訳書[社内用] -----------------
			var style = new Style(typeof(DataGridCell), baseStyle);

			// ToolTip
			// スタイル
			var toolTipStyle = (Style)FindResource("ExpenseDetailsValueCellToolTip");

			// ToolTip
			var toolTip = new ToolTip() { Style = toolTipStyle };
			toolTip.SetBinding(ContentProperty, new Binding($"ExpenseItems[{index}]"));

			style.Setters.Add(new Setter(ToolTipProperty, toolTip));


			return style;
		}

		/// <summary>
		/// Accepts either the edit box itself or a Grid that holds it. In the Grid case only its
		/// first direct Int64EditBox child is focused. Any other sender is ignored.
		/// </summary>
		private void DataGrid_EditBox_Loaded_EventArgs(object sender, RoutedEventArgs e)
		{
			// the sender argument should be the EditBox
			var textBox = sender as Int64EditBox;
			if (textBox != null)
			{
				textBox.Focus();
				textBox.SelectAll();
				return;
			}

			// sometimes the sender will be the containing grid and the textBox is a child
			var grid = sender as Grid;
			if (grid != null)
			{
				Int64EditBox child = grid.Children.OfType<Int64EditBox>().FirstOrDefault();

				if (child != null)
				{
					child.Focus();
					child.SelectAll();
				}

			}
		}

		/// <summary>
		/// 「PDF出力」「Excel出力」「SDE出力」ボタンメニュー有効の切り替え設定。（印刷といったい）
		/// </summary>
		private void SetOutputHamburgerButtonMenuIsEnabled(object sender, PropertyChangedEventArgs e)
		{
			// The button may not exist yet before the template has loaded. In that case nothing is
			// changed, and the Loaded handler applies the state later.
			var outputHamburgerButton = UIHelpers.TryFindChild<ExpenceOutputHamburgerButton>(this);

			if (outputHamburgerButton == null)
			{
				// outputHamburgerButtonは
				// 現状、テンプレートエラーではUserControlを利用できないことや
				// DataGriの初期化がLoadedに依存するため、
				// このタイミングではNullの可能性がある。
				return;
			}

			// None disables every output menu item, while both report modes enable them. Any other
			// mode value throws NotSupportedException, so a new mode needs a case here.
			switch (ViewModel.RpReportExpenseDetailsOperationMode.Value)
			{
				case ReportExpenseDetailsOperationMode.None:
					outputHamburgerButton.AllMenuItemIsEnabled = false;
					break;
				case ReportExpenseDetailsOperationMode.ConstructionCost:
				case ReportExpenseDetailsOperationMode.CombinedConstruction:
					outputHamburgerButton.AllMenuItemIsEnabled = true;
					break;
				default:
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// View初期化時の処理。
		/// </summary>
		private void ReportExpenseDetailsView_Loaded(object sender, RoutedEventArgs e)
		{
			// Runs once at load, because mode changes raised before the button existed were
			// skipped. The null arguments are not read.
			SetOutputHamburgerButtonMenuIsEnabled(null, null);
		}

		/// <summary>
		/// View解放時の処理。
		/// </summary>
		public void Dispose()
		{
			// イベント登録解除
			PropertyDescriptor.RemoveValueChanged(MainContent, MainContent_ContentTemplateChanged);

			// View解放時に登録したイベントを解除
			ViewModel.RpReportExpenseDetailsOperationMode.PropertyChanged -= SetOutputHamburgerButtonMenuIsEnabled;
		}
	}
}
