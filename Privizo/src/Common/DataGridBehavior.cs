/*
 * Attached properties that hook a DataGrid's events so that typing, finishing an edit and moving
 * between cells behave differently from the grid's default. Each property's change callback
 * subscribes or unsubscribes static handlers, so the handlers keep no state of their own; the only
 * per-grid state is a private attached property remembering the last current cell. Key presses
 * commit and push focus into the cell's editor, and committed cell edits are widened to whole-row
 * commits. Current-cell moves publish the row's data context, and one grid type takes its column
 * headers from DataTable captions. The callbacks ignore anything that is not a DataGrid.
 */
using Privizo.Pages.Stack.Common.ViewModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Editors;
using ActiproSoftware.Windows.Controls.Primitives;

namespace Privizo.Common
{
    public static class DataGridBehavior
    {
        public static readonly DependencyProperty IsKeyDownBeginEditProperty =
            DependencyProperty.RegisterAttached("IsKeyDownBeginEdit", typeof(bool), typeof(DataGridBehavior)
            , new PropertyMetadata(false, DataGridCellIsKeyDownBeginEdit));
        public static bool GetIsKeyDownBeginEdit(DependencyObject obj) { return (bool)obj.GetValue(IsKeyDownBeginEditProperty); }
        public static void SetIsKeyDownBeginEdit(DependencyObject obj, bool value) { obj.SetValue(IsKeyDownBeginEditProperty, value); }
        private static void DataGridCellIsKeyDownBeginEdit(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dataGrid = d as DataGrid;
            if (dataGrid != null)
            {
                // Removing before adding keeps exactly one subscription; the handler is added
                // only when the new value is true, so a change back to false leaves it removed.
                dataGrid.KeyDown -= IsKeyDownBeginEditDataGridKeyDown;
                if ((bool)e.NewValue)
                {
                    dataGrid.KeyDown += IsKeyDownBeginEditDataGridKeyDown;
                }
            }
        }

        private static void IsKeyDownBeginEditDataGridKeyDown(object sender, KeyEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            if (dataGrid != null)
            {
                var dataGridCell = e.OriginalSource as DataGridCell;
                // Only a key whose original source is the focused cell itself counts; keys typed
                // inside an editor come from that editor rather than the cell, so a read-only grid
                // or an already active editor is left alone.
                if (dataGridCell != null && !dataGrid.IsReadOnly && dataGridCell.IsFocused)
                {
                    // Any pending edit is committed before focus moves into the editor.
                    dataGrid.CommitEdit();
                    // TryFindChild searches the cell's visual tree, so an editor is found only if
                    // the cell already contains one; the caret goes after the last character, e.g.
                    // at position 3 for "120", so typing appends instead of replacing a selection.
                    var textBox = UIHelpers.TryFindChild<TextBox>(dataGridCell);
                    if (textBox != null && !textBox.IsFocused)
                    {
                        textBox.Focus();
                        textBox.Select(textBox.Text.Length, 0);
                    }
                    else
                    {
                        // Reached both when no TextBox exists and when one exists but already has
                        // focus; the DoubleEditBox gets focus without any caret placement.
                        var doubleEditBox = UIHelpers.TryFindChild<DoubleEditBox>(dataGridCell);
                        if (doubleEditBox != null && !doubleEditBox.IsFocused)
                        {
                            doubleEditBox.Focus();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The change callback fires only on a real change, so true and false alternate and each
        /// subscription is made once and removed once.
        /// </summary>
        public static readonly DependencyProperty IsCellEditEndingCommitProperty =
            DependencyProperty.RegisterAttached("IsCellEditEndingCommit", typeof(bool), typeof(DataGridBehavior)
            , new PropertyMetadata(false, IsCellEditEndingCommit));

        public static bool GetIsCellEditEndingCommit(DependencyObject obj) { return (bool)obj.GetValue(IsCellEditEndingCommitProperty); }
        public static void SetIsCellEditEndingCommit(DependencyObject obj, bool value) { obj.SetValue(IsCellEditEndingCommitProperty, value); }
        /// <summary>
        /// Per-grid record of the latest current cell, rewritten on every CurrentCellChanged while
        /// the commit behaviour is on; the commit handler reads it to find the cell most recently
        /// made current.
        /// </summary>
        private static readonly DependencyProperty ManualEditCommitTargetCellProperty =
            DependencyProperty.RegisterAttached("ManualEditCommitTargetCell", typeof(DataGridCellInfo), typeof(DataGridBehavior));
        private static void IsCellEditEndingCommit(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dataGrid = d as DataGrid;
            if (dataGrid != null)
            {
                if ((bool)e.NewValue)
                {
                    dataGrid.CurrentCellChanged += ManualEditCommitTargetCell_Changed;
                    dataGrid.CellEditEnding += IsManualEditCommitCellEditEnding;
                }
                else
                {
                    dataGrid.CurrentCellChanged -= ManualEditCommitTargetCell_Changed;
                    dataGrid.CellEditEnding -= IsManualEditCommitCellEditEnding;
                }
            }
        }
        private static DataGridCellInfo GetManualEditCommitTargetCell(DependencyObject obj) { return (DataGridCellInfo)obj.GetValue(ManualEditCommitTargetCellProperty); }
        private static void SetManualEditCommitTargetCell(DependencyObject obj, DataGridCellInfo value) { obj.SetValue(ManualEditCommitTargetCellProperty, value); }
        private static void ManualEditCommitTargetCell_Changed(object sender, EventArgs e)
        {
            var dataGrid = sender as DataGrid;
            if (dataGrid != null)
            {
                SetManualEditCommitTargetCell(dataGrid, dataGrid.CurrentCell);
            }
        }
        private static void IsManualEditCommitCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Cancelled edits are ignored; only a committed cell edit is widened into a row
            // commit.
            if (e.EditAction == DataGridEditAction.Commit)
            {
                var dataGrid = sender as DataGrid;
                if (dataGrid != null)
                {
                    // Both handlers are detached first because setting CurrentCell raises
                    // CurrentCellChanged and the row commit raises CellEditEnding; without this
                    // the handler would run again inside itself and the recorded cell would be
                    // overwritten.
                    dataGrid.CellEditEnding -= IsManualEditCommitCellEditEnding;
                    dataGrid.CurrentCellChanged -= ManualEditCommitTargetCell_Changed;
                    var editingCell = dataGrid.CurrentCell;
                    var targetCell = GetManualEditCommitTargetCell(dataGrid);
                    // Example: editing a cell in row 2 while the record points at a cell in row 5
                    // sets CurrentCell to the row-5 cell before the commit; an invalid record or
                    // one in the same row leaves CurrentCell untouched.
                    bool restoreCurrentCell = targetCell.IsValid && targetCell.Item != editingCell.Item;
                    if (restoreCurrentCell)
                    {
                        dataGrid.CurrentCell = targetCell;
                    }
                    // Commits the whole row and leaves edit mode, so every cell value in the row
                    // reaches its data item.
                    dataGrid.CommitEdit(DataGridEditingUnit.Row, true);
                    if (restoreCurrentCell)
                    {
                        // The record is swapped to the cell that was being edited, so the next
                        // commit compares against that cell rather than reapplying the same
                        // target.
                        SetManualEditCommitTargetCell(dataGrid, editingCell);
                    }
                    // Resubscribing restores the behaviour for the next edit.
                    dataGrid.CurrentCellChanged += ManualEditCommitTargetCell_Changed;
                    dataGrid.CellEditEnding += IsManualEditCommitCellEditEnding;
                }
            }
        }

        /// <summary>
        /// Output of the behaviour; it has no two-way default, so a binding must say TwoWay or
        /// OneWayToSource for the value to reach a view model.
        /// </summary>
        public static readonly DependencyProperty SelectedCellItemProperty =
            DependencyProperty.RegisterAttached("SelectedCellItem", typeof(object), typeof(DataGridBehavior), new FrameworkPropertyMetadata(null));
        public static object GetSelectedCellItem(DependencyObject obj) { return obj.GetValue(SelectedCellItemProperty); }
        public static void SetSelectedCellItem(DependencyObject obj, object value) { obj.SetValue(SelectedCellItemProperty, value); }

        public static readonly DependencyProperty IsSelectedCellItemEnabledProperty =
            DependencyProperty.RegisterAttached("IsSelectedCellItemEnabled", typeof(bool), typeof(DataGridBehavior)
            , new PropertyMetadata(false, IsSelectedCellItemEnabledChanged));
        public static bool GetIsSelectedCellItemEnabled(DependencyObject obj) { return (bool)obj.GetValue(IsSelectedCellItemEnabledProperty); }
        public static void SetIsSelectedCellItemEnabled(DependencyObject obj, bool value) { obj.SetValue(IsSelectedCellItemEnabledProperty, value); }
        private static void IsSelectedCellItemEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dataGrid = d as DataGrid;
            if (dataGrid != null)
            {
                if ((bool)e.NewValue)
                {
                    dataGrid.CurrentCellChanged += DataGrid_CurrentCellChanged;
                }
                else
                {
                    dataGrid.CurrentCellChanged -= DataGrid_CurrentCellChanged;
                }
            }
        }

        private static void DataGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            var dataGrid = sender as DataGrid;
            if (dataGrid != null)
            {
                // An invalid current cell, such as when nothing is current, leaves
                // SelectedCellItem at its previous value.
                if (dataGrid.CurrentCell.IsValid)
                {
                    // The published value is the DataContext of the cell container found in the
                    // visual tree, not CurrentCell.Item.
                    var cell = DataGridHelper.TryFindCell(dataGrid, dataGrid.CurrentCell);
                    SetSelectedCellItem(dataGrid, cell.DataContext);
                }
            }
        }


        /// <summary>
        /// 数量集計表専用：列ヘッダーにキャプションを表示する。
        /// </summary>
        public static readonly DependencyProperty SwapHeaderAndCaptionProperty =
            DependencyProperty.RegisterAttached("SwapHeaderAndCaption", typeof(bool), typeof(DataGridBehavior)
            , new PropertyMetadata(false, SwapHeaderAndCaptionChanged));
        public static bool GetSwapHeaderAndCaption(DependencyObject obj) { return (bool)obj.GetValue(SwapHeaderAndCaptionProperty); }
        public static void SetSwapHeaderAndCaption(DependencyObject obj, bool value) { obj.SetValue(SwapHeaderAndCaptionProperty, value); }
        private static void SwapHeaderAndCaptionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dataGrid = d as DataGrid;
            if (dataGrid != null)
            {
                if ((bool)e.NewValue)
                {
                    dataGrid.AutoGeneratingColumn += DataGrid_AutoGenerationgColumn;
                }
                else
                {
                    dataGrid.AutoGeneratingColumn -= DataGrid_AutoGenerationgColumn;
                }
            }
        }

        private static void DataGrid_AutoGenerationgColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            DataGridBoundColumn column = (DataGridBoundColumn)e.Column;
            var source = (System.Data.DataView)((DataGrid)sender).ItemsSource;
            // Finds the DataTable column whose name matches the generated property so that its
            // Caption, not its name, becomes the header.
            var index = source.Table.Columns.IndexOf(e.PropertyName);
            // Underscores become full-width ＿ because a single _ in header text is read as an
            // access-key marker and is not shown; a caption "A_1" therefore displays as "A＿1".
            column.Header = source.Table.Columns[index].Caption.Replace("_", "＿");
        }
    }
}
