/*
 * Holds one cell of a common table and turns it into a calculator variable named from the table
 * code and cell, so formulas can refer to it as "[C.code.cell]".
 */
using Privizo.Elements;
using Privizo.Entities;

namespace Privizo.Core.Entities.Expenses
{
    /// <summary>
    /// 経費区分共通テーブル
    /// </summary>
    public sealed class ExpenseKindCommonTableEntity
    {
        /// <summary>
        /// 共通テーブルコード
        /// </summary>
        public string CommonTableCode { get; set; }

        /// <summary>
        /// 共通テーブル隅名
        /// </summary>
        public string CommonTableCell { get; set; }

        /// <summary>
        /// 共通テーブル隅名の値
        /// </summary>
        public string CommonTableCellValue { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="commonTableCode">共通テーブルコード</param>
        /// <param name="commonTableCell">共通テーブル隅名</param>
        /// <param name="commonTableCellValue">共通テーブル隅名の値</param>
        public ExpenseKindCommonTableEntity(string commonTableCode, string commonTableCell, string commonTableCellValue)
        {
            CommonTableCode = commonTableCode;
            CommonTableCell = commonTableCell;
            CommonTableCellValue = commonTableCellValue;
        }

        /// <summary>
        /// 変数情報へ変換する
        /// </summary>
        /// <returns></returns>
        public VariableEntity ToVariable()
        {
            decimal temp;
            // Only values that decimal.TryParse accepts under the current culture become
            // variables; anything else returns null, so callers must skip null.
            if (decimal.TryParse(CommonTableCellValue, out temp))
            {
                // Example: code "T1", cell "A" and value "1.50" give name "[C.T1.A]" and value
                // "1.50", since decimal keeps its scale when printed.
                return new VariableEntity(new VariableElement(string.Format("[C.{0}.{1}]", CommonTableCode, CommonTableCell)), new VariableValueElement(temp.ToString()));
            }
            return null;
        }
    }
}
