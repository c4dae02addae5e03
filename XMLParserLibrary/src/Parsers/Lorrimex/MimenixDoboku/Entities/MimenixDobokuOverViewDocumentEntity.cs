/*
 * Holds the fields read from one construction overview page, keyed by its page number. The fields
 * are year, filing data, period, name, site, summary, reason and two ordering-party strings. Every
 * value except the page number is text stored as the constructor received it, and private setters
 * keep it fixed afterwards.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities
{
    /// <summary>
    /// 横浜市土木一式工事：工事概要書用エンティティ
    /// </summary>
    class MimenixDobokuOverViewDocumentEntity
    {
        /// <summary>
        /// ページ
        /// </summary>
        internal int Page { get; private set; }

        /// <summary>
        /// （工事概要書の）年度
        /// </summary>
        internal string Year { get; private set; }

        /// <summary>
        /// 種類&受付年月日&受付番号
        /// </summary>
        internal string FilingDate { get; private set; }

        /// <summary>
        /// 工事期間
        /// </summary>
        internal string ConstructionPeriod { get; private set; }

        /// <summary>
        /// 工事名
        /// </summary>
        internal string ConstructionName { get; private set; }

        /// <summary>
        /// 工事場所
        /// </summary>
        internal string ConstructionSite { get; private set; }

        /// <summary>
        /// 工事概要
        /// </summary>
        internal string ConstructionSummary { get; private set; }

        /// <summary>
        /// 工事理由
        /// </summary>
        internal string ReasonForConstruction { get; private set; }

        /// <summary>
        /// 発注元１
        /// </summary>
        internal string Hatyumoto1 { get; private set; }

        /// <summary>
        /// 発注元２
        /// </summary>
        internal string Hatyumoto2 { get; private set; }

        /// <summary>
        /// Nine string parameters follow the page number in the same order as the properties, so
        /// callers passing them positionally must keep that order. Swapped strings compile and land
        /// in the wrong field.
        /// </summary>
        internal MimenixDobokuOverViewDocumentEntity(
            int page,
            string year,
            string filingDate,
            string constructionPeriod,
            string constructionName,
            string constructionSite,
            string constructionSummary,
            string reasonForConstruction,
            string hatyumoto1,
            string hatyumoto2
        )
        {
            this.Page = page;
            this.Year = year;
            // FilingDate is a single string, which by its summary combines kind, receipt date and
            // receipt number; nothing here splits it.
            this.FilingDate = filingDate;
            this.ConstructionPeriod = constructionPeriod;
            this.ConstructionName = constructionName;
            this.ConstructionSite = constructionSite;
            this.ConstructionSummary = constructionSummary;
            this.ReasonForConstruction = reasonForConstruction;
            this.Hatyumoto1 = hatyumoto1;
            this.Hatyumoto2 = hatyumoto2;
        }
    }
}
