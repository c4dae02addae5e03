/*
 * Holds what is read from one design-money page: its page number, the prepayment and
 * partial-payment texts, the business-content lines, and the design amount, business price and
 * consumption tax, with every amount kept as a string.
 */
using System.Collections.Generic;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Entities
{
    internal class MimenixDobokuItakuDesignMoneyDocumentEntity
    {
        internal MimenixDobokuItakuDesignMoneyDocumentEntity(int page, string prepaid, string partialPayment,string partialPaymentCriteria,IEnumerable<GyoumunaiyouDocumentEntity> gyoumunaiyouDocuments, string designMoney, string constructionPrice, string consumptionTax)
        {
            Page = page;
            Prepaid = prepaid;
            PartialPayment = partialPayment;
            PartialPaymentCriteria = partialPaymentCriteria;
            GyoumunaiyouDocuments = gyoumunaiyouDocuments;
            DesignMoney = designMoney;
            ConstructionPrice = constructionPrice;
            ConsumptionTax = consumptionTax;
        }
        internal int Page { get; private set; }
        internal string Prepaid { get; private set; }
        internal string PartialPayment { get; private set; }
        internal string PartialPaymentCriteria { get; private set; }
        /// <summary>
        /// The sequence is stored as given, so if it is a deferred LINQ query it runs again on
        /// every enumeration; passing an array or list fixes the contents.
        /// </summary>
        internal IEnumerable<GyoumunaiyouDocumentEntity> GyoumunaiyouDocuments { get; private set; }
        internal string DesignMoney { get; private set; }
        internal string ConstructionPrice { get; private set; }
        internal string ConsumptionTax { get; private set; }
    }
}
