/*
 * Describes one expense condition item and builds the bracketed keys by which formulas refer to
 * it. The identifying values are fixed by the constructor. Update is the only way to change state
 * after that, and it both stores the entered value and marks the item selected.
 */
namespace Privizo.MasterMaintenance.DataStore.Models.Components
{
    public class ExpenseKindConditionModel
    {
        /// <summary>
        /// 経費条件項目コード
        /// </summary>
        public string ExpenseKindConditionCode { get; private set; }

        /// <summary>
        /// 入力可否ノード値
        /// </summary>
        public long Node { get; private set; }

        /// <summary>
        /// 経費条件項目リスト項目コード
        /// </summary>
        public string ExpenseKindConditionItemCode { get; private set; }

        /// <summary>
        /// 経費条件項目名称
        /// </summary>
        public string ExpenseKindCondition { get; private set; }

        /// <summary>
        /// 経費条件項目値
        /// </summary>
        public string InputValue { get; private set; } = "";

        /// <summary>
        /// 経費条件項目の選択状態情報
        /// </summary>
        public bool IsSelected { get; private set; }

        /// <summary>
        /// 選択されたかを判定するための識別子取得プロパティ
        /// </summary>
        public string SelectedReferenceVariable
        {
            get
            {
                // Items without an item code have no key, so both key properties return an empty
                // string for them.
                if (string.IsNullOrEmpty(ExpenseKindConditionItemCode)) { return string.Empty; }

                // Example: condition code A01 and item code 3 give [J.A01.3.1]; the input-value
                // key below differs only in the last segment, 2.
                return string.Format("[{0}.{1}.{2}.{3}]", "J", ExpenseKindConditionCode, ExpenseKindConditionItemCode, "1");
            }
        }

        /// <summary>
        /// 入力値を参照するための識別子取得プロパティ
        /// </summary>
        public string InputValueReferenceVariable
        {
            get
            {
                if (string.IsNullOrEmpty(ExpenseKindConditionItemCode)) { return string.Empty; }

                return string.Format("[{0}.{1}.{2}.{3}]", "J", ExpenseKindConditionCode, ExpenseKindConditionItemCode, "2");
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="expenseKindConditionCode"></param>
        /// <param name="node"></param>
        /// <param name="expenseKindConditionItemCode"></param>
        /// <param name="expenseKindCondition"></param>
        public ExpenseKindConditionModel(string expenseKindConditionCode, long node, string expenseKindConditionItemCode, string expenseKindCondition)
        {
            ExpenseKindConditionCode = expenseKindConditionCode;
            // Node, together with the condition code, is the lookup key that
            // ExpenseKindConditionListModel.Modify matches on.
            Node = node;
            ExpenseKindConditionItemCode = expenseKindConditionItemCode;
            ExpenseKindCondition = expenseKindCondition;
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~ExpenseKindConditionModel() { }

        /// <summary>
        /// 経費条件入力値を更新する。
        /// </summary>
        /// <param name="inputValue"></param>
        public void Update(string inputValue)
        {
            // Selection follows from any update, even with an empty or null value, and no member
            // here sets it back to false.
            this.IsSelected = true;
            this.InputValue = inputValue;
        }
    }
}
