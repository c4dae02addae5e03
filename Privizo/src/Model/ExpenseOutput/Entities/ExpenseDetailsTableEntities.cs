/*
 * Plain data holders for the expense spreadsheet export. One class carries the text and flags of a
 * single table row. The other pairs an expense item view model with a flag for whether it is
 * exported, keeping that flag beside the view model rather than on it.
 */
using Privizo.Pages.ExpenseDetails.ViewModel;

namespace Privizo.Model.ExpenseOutput.Entities
{
    /// <summary>
    /// エクセル出力用データテーブル情報
    /// </summary>
    public class ExpenseDetailsTableRowEntity
    {
        // テーブルの行は複数のセルで構成されており、
        // Group Count: セルの数
        public int GroupCount { get; set; } = 0;

        // Construction Name: コンストラクション名
        public string ConstructionName { get; set; }

        // Condition： 条件
        public string Condition { get; set; }

        // Condition： 条件：締め戻しの補正確認状態; // 未確認 or 確認済
        public string SiteClosingCorrectionState { get; set; }

        // Combine Type: 結合タイプ: part, group
        public string CombineType { get; set; }

        // Header Name: テーブルのヘッダー名
        public string HeaderName { get; set; }

        // CD Name: 制御データ名
        public string CD_Name { get; set; }
        // CD Money: 制御データ金額
        public string CD_Money { get; set; }

        // Is Main Area Visible: エクセル出力対象かどうか
        public bool IsVisibleMainArea { get; set; } = false;

        /// <summary>
        /// No default is set, so this reads 0 until a caller assigns it, and no range is checked
        /// here.
        /// </summary>
        public int ColunmNumber { get; set; }

        public int RowNumber { get; set; }
    }

    /// <summary>
    /// 動的変換のために拡張した実際支出金コントロールの情報
    /// </summary>
    public class ExtExpenseItemViewModel
    {
        public ExpenseItemViewModel ExpenseItemViewModel { get; set; }

        public bool IsVisibleMainArea { get; set; }

        /// <summary>
        /// Stores both arguments exactly as given, with no null or consistency check.
        /// </summary>
        public ExtExpenseItemViewModel(ExpenseItemViewModel expenseItemViewModel, bool isVisibleMainArea)
        {
            ExpenseItemViewModel = expenseItemViewModel;
            IsVisibleMainArea = isVisibleMainArea;
        }
    }
}
