/*
 * Carries the values read from a bid and contract document: contract details, prices and dates as
 * plain strings, plus a Bidder array holding one name, amount and result per bidder. Both classes
 * take every value through an internal constructor and expose it through properties with private
 * setters, so nothing changes after construction.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities
{
    /// <summary>
    /// 横浜市土木一式工事：入札・契約関係書類用エンティティ
    /// </summary>
    class MimenixDobokuBidDocumentEntity
    {
        /// <summary>
        /// 契約番号
        /// </summary>
        internal string Contractnumber { get; private set; }

        /// <summary>
        /// 発注担当課
        /// </summary>
        internal string OrderingDepartmentInCharge { get; private set; }

        /// <summary>
        /// 件名
        /// </summary>
        internal string Subject { get; private set; }

        /// <summary>
        /// 履行場所
        /// </summary>
        internal string FulfillmentPlace { get; private set; }

        /// <summary>
        /// 概要
        /// </summary>
        internal string OverView { get; private set; }

        /// <summary>
        /// 工種
        /// </summary>
        internal string IndustrialSpecies { get; private set; }

        /// <summary>
        /// 契約日
        /// </summary>
        internal string ContractDate { get; private set; }

        /// <summary>
        /// 履行期限
        /// </summary>
        internal string PerformancePeriod { get; private set; }

        /// <summary>
        /// 契約金額
        /// </summary>
        internal string ContractSum { get; private set; }

        /// <summary>
        /// 相手方
        /// </summary>
        internal string Counterparty { get; private set; }

        /// <summary>
        /// 相手方住所
        /// </summary>
        internal string CounterpartyAddress { get; private set; }

        /// <summary>
        /// 指定見しょ有無
        /// </summary>
        internal string ProspectiveBidders { get; private set; }

        /// <summary>
        /// 予定価格
        /// </summary>
        internal string EstimatedPrice { get; private set; }

        /// <summary>
        /// 調査基準価格
        /// </summary>
        internal string SurveyReferencePrice { get; private set; }

        /// <summary>
        /// 入札日
        /// </summary>
        internal string BidDate { get; private set; }

        /// <summary>
        /// 最低制限価格
        /// </summary>
        internal string LowestLimitPrice { get; private set; }

        /// <summary>
        /// 入札者
        /// </summary>
        internal Bidder[] Bidders { get; private set; }

        /// <summary>
        /// Sixteen of the seventeen parameters are positional strings, so two swapped string
        /// arguments compile and land in the wrong property. Passing them by name, as the form
        /// splitter does for its own entity, avoids this.
        /// </summary>
        internal MimenixDobokuBidDocumentEntity( 
            string contractnumber,
            string orderingDepartmentInCharge,
            string subject,
            string fulfillmentPlace,
            string overView,
            string industrialSpecies,
            string contractDate,
            string performancePeriod,
            string contractSum,
            string counterparty,
            string counterpartyAddress,
            string prospectiveBidders,
            string estimatedPrice,
            string surveyReferencePrice,
            string bidDate,
            string lowestLimitPrice,
            Bidder[] bidders
        )
        {
            // No parsing or trimming happens here. Amounts such as ContractSum and EstimatedPrice,
            // and dates such as ContractDate, stay exactly as the text passed in, and null stays
            // null.
            this.Contractnumber = contractnumber;
            this.OrderingDepartmentInCharge = orderingDepartmentInCharge;
            this.Subject = subject;
            this.FulfillmentPlace = fulfillmentPlace;
            this.OverView = overView;
            this.IndustrialSpecies = industrialSpecies;
            this.ContractDate = contractDate;
            this.PerformancePeriod = performancePeriod;
            this.ContractSum = contractSum;
            this.Counterparty = counterparty;
            this.CounterpartyAddress = counterpartyAddress;
            this.ProspectiveBidders = prospectiveBidders;
            this.EstimatedPrice = estimatedPrice;
            this.SurveyReferencePrice = surveyReferencePrice;
            this.BidDate = bidDate;
            this.LowestLimitPrice = lowestLimitPrice;
            // The array is kept by reference, and an empty array and null are both stored as
            // given, so they stay distinguishable to callers.
            this.Bidders = bidders;
        }
    }

    /// <summary>
    /// One row of the bidder list, holding name, bid amount and result, each as text.
    /// </summary>
    class Bidder
    {
        /// <summary>
        /// 入札者:名称
        /// </summary>
        internal string Name { get; private set; }

        /// <summary>
        /// 入札者:入札金額
        /// </summary>
        internal string BidAmountOfMoney { get; private set; }

        /// <summary>
        /// 入札者:結果
        /// </summary>
        internal string Result { get; private set; }

        /// <summary>
        /// Arguments go in the order name, amount, result. All three are strings, so the compiler
        /// does not check that order.
        /// </summary>
        internal Bidder(
             string name,
             string bidAmountOfMoney,
             string result
        )
        {
            this.Name = name;
            this.BidAmountOfMoney = bidAmountOfMoney;
            this.Result = result;
        }
    }
}
