/*
 * Carries the learning mode and recommend mode saved for one expense kind, together with its
 * five-part key and update date. It is built either from a stored row or, when no row exists, from
 * default modes alone.
 */
using Privizo.Panels.ExpenseKindSettingPanel.Entities;
using Privizo.Panels.ExpenseKindSettingPanel.Types;
using Privizo.SQLite.CodeFirst.DBEntities;

namespace Privizo.Panels.ExpenseKindSettingPanel.Model.Learnings
{
    /// <summary>
    /// Expense kind optimize settings.
    /// </summary>
    public class ExpenseKindLearningModeEntity
    {
        /// <summary>
        /// 経費種別年度
        /// </summary>
        public string ExpenseKindYear { get; private set; }

        /// <summary>
        /// 経費種別月
        /// </summary>
        public string ExpenseKindMonth { get; }

        /// <summary>
        /// 経費種別履歴
        /// </summary>
        public short ExpenseKindRevision { get; }

        /// <summary>
        /// 経費種別カテゴリーコード
        /// </summary>
        public string ExpenseKindCategoryCode { get; }

        /// <summary>
        /// 経費種別コード
        /// </summary>
        public string ExpenseKindCode { get; }

        /// <summary>
        /// 経費種別学習モード 
        /// </summary>
        public ExpenseKindLearningType Mode { get; }

        /// <summary>
        /// 経費種別学習モード 
        /// </summary>
        public ExpenseKindRecommendLearningType RecommendMode { get; }

        /// <summary>
        /// Text in the "yyyy/MM/dd" pattern written by InsertExpenseKindLearningModeRow. It stays
        /// null when built from the mode-only constructor.
        /// </summary>
        public string UpdateDate { get; }

        /// <summary>
        /// コンストラクタ
        /// 【MEMO】
        /// 本クラスを直接listとして流す事もできますが、
        /// 冗長なので変換lookupを一つ噛ませています。
        /// </summary>
        /// <param name="learningMode"></param>
        public ExpenseKindLearningModeEntity(ExpenseKindLearningModeDBEntity learningMode)
        {
            if (learningMode == null)
                throw new System.ArgumentNullException();

            ExpenseKindYear = learningMode.ExpenseKindYear;
            ExpenseKindMonth = learningMode.ExpenseKindMonth;
            ExpenseKindRevision = learningMode.ExpenseKindRevision;
            ExpenseKindCategoryCode = learningMode.ExpenseKindCategoryCode;
            ExpenseKindCode = learningMode.ExpenseKindCode;
            // Plain casts from the stored ints. A number outside the enum range yields an unnamed
            // enum value rather than an exception.
            Mode = (ExpenseKindLearningType)learningMode.Mode;
            RecommendMode = (ExpenseKindRecommendLearningType)learningMode.RecommendMode;
            UpdateDate = learningMode.UpdateDate;
        }

        /// <summary>
        /// Used by GetExpenseKindLearningMode when no row matches. The key fields remain null or 0,
        /// and only the two modes are set.
        /// </summary>
        public ExpenseKindLearningModeEntity(ExpenseKindLearningType expenseKindLearningType, ExpenseKindRecommendLearningType expenseKindRecommendLearningType)
        {
            Mode = expenseKindLearningType;
            RecommendMode = expenseKindRecommendLearningType;
        }
    }
}
