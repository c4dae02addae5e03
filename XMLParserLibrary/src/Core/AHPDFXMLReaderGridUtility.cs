/*
 * Walks a grid table cell by cell through the inherited move methods and collects each cell's text
 * with GetRowOrCellRun.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace XMLParserLibrary.Core
{
    /// <summary>
    /// 表（グリッド）のセル移動と、行・列のセル文字列の取得
    /// </summary>
    internal class AHPDFXMLReaderGridUtility : AHPDFXMLReaderGridCore
    {
        /// <summary>
        /// 右のセルへ指定回数移動します（途中でセルがなければnull）
        /// </summary>
        public static XElement ManyTimesRightCellMove(XElement nowCell, XElement gridTable, int times)
        {
            var cell = nowCell;
            // The loop stops as soon as a move returns null. With times 3 and no cell two steps to
            // the right, the result is null; with times 0 or less, nowCell itself is returned.
            for (int i = 0; i < times && cell != null; i++)
            {
                cell = RightCellMove(cell, gridTable);
            }
            return cell;
        }

        /// <summary>
        /// 指定セルから右方向のセルの文字列を返します（count が0以下なら表の列数まで）
        /// </summary>
        public static IEnumerable<string> GetRowRightCellsRun(XElement nowCell, XElement gridTable, int count = 0)
        {
            return GetTableRowCells(nowCell, gridTable, count).Select(GetRowOrCellRun).ToList();
        }

        /// <summary>
        /// 指定セルから下方向のセルの文字列を返します
        /// </summary>
        public static IEnumerable<string> GetColumnToBottomCells(XElement nowCell, XElement gridTable)
        {
            var texts = new List<string>();
            // Collects the starting cell's text first, then that of each cell below until
            // BottomCellMove returns null. A null nowCell yields an empty list.
            for (var cell = nowCell; cell != null; cell = BottomCellMove(cell, gridTable))
            {
                texts.Add(GetRowOrCellRun(cell));
            }
            return texts;
        }
    }
}
