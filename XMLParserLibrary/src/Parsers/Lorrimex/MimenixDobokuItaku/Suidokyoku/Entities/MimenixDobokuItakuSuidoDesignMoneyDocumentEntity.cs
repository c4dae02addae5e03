/*
 * Holds what was read from one design-money page: the page number, the partial-payment text, the
 * GyoumunaiyouDocumentEntity rows, and three amounts kept as text. Values are set only by the
 * constructor.
 */
using System.Collections.Generic;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Entities;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Suidokyoku.Entities
{
    class MimenixDobokuItakuSuidoDesignMoneyDocumentEntity
    {
        /// <summary>
        /// The row sequence is stored as passed. If it is a deferred LINQ query, the query runs
        /// again each time GyoumunaiyouDocuments is enumerated.
        /// </summary>
        internal MimenixDobokuItakuSuidoDesignMoneyDocumentEntity(int page, string partialPayment, IEnumerable<GyoumunaiyouDocumentEntity> gyoumunaiyouDocuments, string designMoney, string constructionPrice, string consumptionTax)
        {
            Page = page;
            PartialPayment = partialPayment;
            GyoumunaiyouDocuments = gyoumunaiyouDocuments;
            DesignMoney = designMoney;
            ConstructionPrice = constructionPrice;
            ConsumptionTax = consumptionTax;
        }
        /// <summary>
        /// 積算条件表示業務ページプロパティです。
        /// </summary>
        internal int Page { get; private set; } = default;


        /// <summary>
        /// 部分払プロパティです。
        /// </summary>
        internal string PartialPayment { get; private set; } = null;

        /// <summary>
        /// 積算条件表示業務ページ内容プロパティです。
        /// </summary>
        internal IEnumerable<GyoumunaiyouDocumentEntity> GyoumunaiyouDocuments { get; private set; } = null;

        /// <summary>
        /// 委託代金額プロパティです。
        /// </summary>
        internal string DesignMoney { get; private set; } = null;

        /// <summary>
        /// 内訳業務価格プロパティです。
        /// </summary>
        internal string ConstructionPrice { get; private set; } = null;

        /// <summary>
        /// 消費税及び地方消費税プロパティです。
        /// </summary>
        internal string ConsumptionTax { get; private set; } = null;
    }
}
