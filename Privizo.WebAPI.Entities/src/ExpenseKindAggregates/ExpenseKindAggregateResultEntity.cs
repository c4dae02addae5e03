using System.Collections.Generic;

namespace Privizo.WebAPI.Entities.ExpenseKindAggregates
{
    /// <summary>
    /// 経費科目集計関連一覧エンティティ
    /// </summary>
    public class ExpenseKindAggregateResultEntity
    {
        // 経費科目集計一覧
        public IList<ExpenseKindAggregateEntity> ExpenseKindAggregates { get; set; }

        // 経費科目集計PDFマッチング正規表現一覧
        public IList<ExpenseKindAggregatePDFMatchingRegularExpressionEntity> ExpenseKindAggregatePDFMatchingRegularExpressions { get; set; }

        // 経費科目集計紐付明細一覧
        public IList<DetailToExpenseKindAggregateEntity> DetailToExpenseKindAggregates { get; set; }

    }
}
