/*
 * Finds and focuses DataGrid cells, either by row and column index or by DataGridCellInfo, going
 * from the item's row container to the cell presenter inside it; only rows that have containers
 * can be reached.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Privizo.Common
{
    public static class DataGridHelper
    {
        public static void SelectCell(DataGrid dg, int row, int column)
        {
            // Out-of-range indexes, e.g. row 10 in a 10-item grid, return without committing or
            // focusing anything.
            if (row < 0 || dg.Items.Count <= row || column < 0 || dg.Columns.Count <= column) { return; }
            var info = new DataGridCellInfo(dg.Items[row], dg.Columns[column]);
            SelectCell(dg, info);
        }
        public static void SelectCell(DataGrid dg, DataGridCellInfo cellInfo)
        {
            // Any pending edit is committed first; if the cell cannot be found, nothing receives
            // focus.
            dg.CommitEdit();
            var cell = TryFindCell(dg, cellInfo);
            cell?.Focus();
        }
        public static DataGridCell TryFindCell(DataGrid dg, DataGridCellInfo cellInfo)
        {
            // ContainerFromItem returns null for rows without a generated container, such as rows
            // virtualized out of view, and the method then returns null.
            var rowContainer = dg.ItemContainerGenerator.ContainerFromItem(cellInfo.Item) as DataGridRow;
            if (rowContainer != null)
            {
                var columnIndex = dg.Columns.IndexOf(cellInfo.Column);
                if (columnIndex > -1)
                {
                    var columnPresenter = UIHelpers.TryFindChild<global::System.Windows.Controls.Primitives.DataGridCellsPresenter>(rowContainer);
                    return columnPresenter.ItemContainerGenerator.ContainerFromIndex(columnIndex) as DataGridCell;
                }
            }
            return null;
        }
    }
}
