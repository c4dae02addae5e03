/*
 * Carries one response holding the basic-unit-price aggregate categories and the links from
 * original basic unit prices to those categories.
 */
using System.Collections.Generic;

namespace Privizo.WebAPI.Entities.BasicUnitPrices
{
    /// <summary>
    /// 基礎単価集計分類の関連一覧エンティティ
    /// </summary>
    public class BasicUnitPriceAggregateResultEntity
    {
        public IList<BasicUnitPriceAggregateEntity> BasicUnitPriceAggregates { get; set; }

        public IList<OriginalBasicUnitPriceToAggregateEntity> OriginalBasicUnitPricesToAggregates { get; set; }
    }
}
