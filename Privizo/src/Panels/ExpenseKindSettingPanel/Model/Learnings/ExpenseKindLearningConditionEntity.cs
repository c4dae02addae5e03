/*
 * Read-only copy of one stored learned-condition row: the five-part expense kind key (year, month,
 * revision, category, code), plus the condition code, node and typed text.
 * GetExpenseKindLearningConditions builds these from database rows before the context is disposed,
 * so callers never hold tracked database entities.
 */
using Privizo.Panels.ExpenseKindSettingPanel.Entities;
using Privizo.SQLite.CodeFirst.DBEntities;

namespace Privizo.Panels.ExpenseKindSettingPanel.Model.Learnings
{
    public class ExpenseKindLearningConditionEntity
    {
        /// <summary>
        /// 経費種別年度
        /// </summary>
        public string ExpenseKindYear { get; private set; }

        /// <summary>
        /// 経費種別月
        /// </summary>
        public string ExpenseKindMonth { get; private set; }

        /// <summary>
        /// 経費種別履歴
        /// </summary>
        public short ExpenseKindRevision { get; private set; }

        /// <summary>
        /// 経費種別カテゴリーコード
        /// </summary>
        public string ExpenseKindCategoryCode { get; private set; }

        /// <summary>
        /// 経費種別コード
        /// </summary>
        public string ExpenseKindCode { get; private set; }

        /// <summary>
        /// 条件コード
        /// </summary>
        public string ConditionCode { get; private set; }

        /// <summary>
        /// ノード
        /// </summary>
        public long Node { get; private set; }

        /// <summary>
        /// テキスト入力値
        /// </summary>
        public string TextInputValue { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// 【MEMO】
        /// 本クラスを直接listとして流す事もできますが、
        /// 冗長なので変換lookupを一つ噛ませています。
        /// </summary>
        /// <param name="learningCondition"></param>
        public ExpenseKindLearningConditionEntity(ExpenseKindLearningConditionDBEntity learningCondition)
        {
            // A null row throws at once instead of failing later on the first property read.
            if (learningCondition == null)
                throw new System.ArgumentNullException();

            ExpenseKindYear = learningCondition.ExpenseKindYear;
            ExpenseKindMonth = learningCondition.ExpenseKindMonth;
            ExpenseKindRevision = learningCondition.ExpenseKindRevision;
            ExpenseKindCategoryCode = learningCondition.ExpenseKindCategoryCode;
            ExpenseKindCode = learningCondition.ExpenseKindCode;
            ConditionCode = learningCondition.ConditionCode;
            Node = learningCondition.Node;
            // May be null. When saving, ToConditionDBEntities stores null in place of an empty or
            // missing typed value.
            TextInputValue = learningCondition.TextInputValue;

        }
    }
}
