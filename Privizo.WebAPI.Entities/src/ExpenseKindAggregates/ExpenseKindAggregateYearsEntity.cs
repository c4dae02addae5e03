namespace Privizo.WebAPI.Entities.ExpenseKindAggregates
{
    /// <summary>
    /// 経費科目集計年エンティティ
    /// </summary>
    public class ExpenseKindAggregateYearsEntity : CommonColumnEntity
    {
        // 経費科目集計年
        public string ExpenseKindAggregateYear { get; set; }

        // 経費科目集計月
        public string ExpenseKindAggregateMonth { get; set; }

        // 経費科目集計改訂回数
        public short ExpenseKindAggregateRevision { get; set; }

    }
}
