/*
 * Holds one design-amount page: its page number, three money values as text, and a sequence of
 * title and value pairs giving expense percentages by construction category.
 * ExpenseGridConditionEntity is the pair type used in that sequence, and both classes are filled
 * once by their constructors.
 */
using System.Collections.Generic;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities
{
    /// <summary>
    /// 横浜市土木一式工事：設計金額表用エンティティ
    /// </summary>
    class MimenixDobokuDesignMoneyDocumentEntity
    {
        /// <summary>
        /// ページ
        /// </summary>
        internal int Page { get; private set; }

        /// <summary>
        /// 設計金額
        /// </summary>
        internal string DesignMoney { get; private set; }

        /// <summary>
        /// 工事価格
        /// </summary>
        internal string ConstructionPrice { get; private set; }

        /// <summary>
        /// 消費税額
        /// </summary>
        internal string ConsumptionTax { get; private set; }

        /// <summary>
        /// 工事区分の経費パーセント情報
        /// </summary>
        internal IEnumerable<ExpenseGridConditionEntity> ExpenseGridConditions { get; private set; }

        /// <summary>
        /// The condition sequence is stored as the IEnumerable passed in. If it is a deferred LINQ
        /// query, it is evaluated again on each enumeration rather than once here.
        /// </summary>
        internal MimenixDobokuDesignMoneyDocumentEntity(
            int page,
            string designMoney,
            string constructionPrice,
            string consumptionTax,
            IEnumerable<ExpenseGridConditionEntity> expenseGridConditions
        )
        {
            this.Page = page;
            this.DesignMoney = designMoney;
            this.ConstructionPrice = constructionPrice;
            this.ConsumptionTax = consumptionTax;
            this.ExpenseGridConditions = expenseGridConditions;
        }
    }

    class ExpenseGridConditionEntity
    {
        /// <summary>
        /// 条件項目名
        /// </summary>
        internal string ConditionTitle { get; private set; }

        /// <summary>
        /// 条件値
        /// </summary>
        internal string ConditionValue { get; private set; }

        /// <summary>
        /// Title and value are both kept as the raw strings given.
        /// </summary>
        internal ExpenseGridConditionEntity(
            string conditionTitle,
            string conditionValue
        )
        {
            this.ConditionTitle = conditionTitle;
            this.ConditionValue = conditionValue;
        }
    }
}
