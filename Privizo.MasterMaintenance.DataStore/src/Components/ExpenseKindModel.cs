/*
 * Holds the chosen expense classification. Values are set only by the constructor, as given and
 * unchecked; DataManagerModel builds a new one on each Set call.
 */
namespace Privizo.MasterMaintenance.DataStore.Models.Components
{
    /// <summary>
    /// 経費分類モデル
    /// </summary>
    public class ExpenseKindModel
    {
        /// <summary>
        /// 経費分類区分コード
        /// </summary>
        public long ExpenseKindCategoryCode { get; private set; }

        /// <summary>
        /// 経費内訳分類コード
        /// </summary>
        public string ExpenseKindInternalCode { get; private set; }

        /// <summary>
        /// 経費名称
        /// </summary>
        public string ExpenseKindName { get; private set; }

        /// <summary>
        /// 経費標準名称
        /// </summary>
        public string ExpenseKindStandardName { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="expenseKindCategoryCode">経費分類区分コード</param>
        /// <param name="expenseKindInternalCode">経費内訳分類コード</param>
        /// <param name="expenseKindName">経費名称</param>
        /// <param name="expenseKindStandardName">経費標準名称</param>
        public ExpenseKindModel(long expenseKindCategoryCode, string expenseKindInternalCode, string expenseKindName, string expenseKindStandardName)
        {
            this.ExpenseKindCategoryCode = expenseKindCategoryCode;
            this.ExpenseKindInternalCode = expenseKindInternalCode;
            this.ExpenseKindName = expenseKindName;
            this.ExpenseKindStandardName = expenseKindStandardName;
        }
    }
}
