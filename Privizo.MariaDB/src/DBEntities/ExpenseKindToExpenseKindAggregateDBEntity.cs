using Privizo.MariaDB.DBEntities.Bases;
using System;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 経費項目名称集計コードと経費項目名称コードの紐付<para />
    /// EngineExpenseKindToExpenseKindAggregateデータベースエンティティクラス<para />
    /// 2020/1/7時点<para />
    /// </summary>
    public sealed class ExpenseKindToExpenseKindAggregateDBEntity : BaseDBEntity
    {
        /// <summary>
        /// 経費項目名称年度<para />
        /// 変換後想定型: xs:string
        /// </summary>
        public String ExpenseKindYear { get; set; }
        /// <summary>
        /// 経費項目名称月度<para />
        /// 変換後想定型: xs:string
        /// </summary>
        public String ExpenseKindMonth { get; set; }
        /// <summary>
        /// 経費項目名称改訂<para />
        /// 変換後想定型: xs:nonNegativeInteger
        /// </summary>
        public Int16 ExpenseKindRevision { get; set; }
        /// <summary>
        /// 経費項目名称区分コード<para />
        /// 変換後想定型: xs:string
        /// </summary>
        public String ExpenseKindCategoryCode { get; set; }
        /// <summary>
        /// 経費項目名称コード<para />
        /// 変換後想定型: xs:string
        /// </summary>
        public String ExpenseKindCode { get; set; }
        /// <summary>
        /// 経費項目コード<para />
        /// 変換後想定型: xs:string
        /// </summary>
        public String ExpenseKindAggregateCode { get; set; }
    }
}
