/*
 * Holds the values read from one title page of a cost-estimate document as raw text, together with
 * that page's number. Nothing is parsed, trimmed or checked here.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Entities
{
    class RentarixDobokuTitleDocumentEntity
    {
        /// <summary>
        /// Twelve strings follow page in a fixed order with no type difference between them, so the
        /// caller's argument order alone decides which field each value lands in.
        /// </summary>
        internal RentarixDobokuTitleDocumentEntity(int page, string businessYear, string designDate, string businessType, string expenditureItemLevel01,
            string expenditureItemLevel02, string expenditureItemLevel03, string expenditureItemLevel04 , string constructionPlace,  string constructionPlaceDetail,
            string titlePageConstructionName, string performancePeriod, string hatyumoto)
        {
            Page = page;
            BusinessYear = businessYear;
            DesignDate = designDate;
            BusinessType = businessType;
            // The four expenditure levels are independent fields. No link between them is kept or
            // checked here, and nothing stops a level from being empty or null.
            ExpenditureItemLevel01 = expenditureItemLevel01;
            ExpenditureItemLevel02 = expenditureItemLevel02;
            ExpenditureItemLevel03 = expenditureItemLevel03;
            ExpenditureItemLevel04 = expenditureItemLevel04;
            ConstructionPlace = constructionPlace;
            ConstructionPlaceDetail = constructionPlaceDetail;
            TitlePageConstructionName = titlePageConstructionName;
            PerformancePeriod = performancePeriod;
            Hatyumoto = hatyumoto;
        }

        internal int Page { get; private set; }

        /// <summary>
        /// [金抜設計書]【表題】〔年度〕の金額を入れる箇所
        /// </summary>
        internal string BusinessYear { get; private set; }

        /// <summary>
        /// [金抜設計書]【表題】作成年月日の金額を入れる箇所
        /// </summary>
        internal string DesignDate { get; private set; }

        /// <summary>
        /// [金抜設計書]【表題】[事業区分]の金額を入れる箇所
        /// </summary>
        internal string BusinessType { get; private set; }

        /// <summary>
        /// [金抜設計書]【表題】[支出項目1級]の金額を入れる箇所
        /// </summary>
        internal string ExpenditureItemLevel01 { get; private set; }

        /// <summary>
        /// [金抜設計書]【表題】[支出項目2級]の金額を入れる箇所
        /// </summary>
        internal string ExpenditureItemLevel02 { get; private set; }

        /// <summary>
        /// [金抜設計書]【表題】[支出項目3級]の金額を入れる箇所
        /// </summary>
        internal string ExpenditureItemLevel03 { get; private set; }

        /// <summary>
        /// [金抜設計書]【表題】[支出項目4級]の金額を入れる箇所
        /// </summary>
        internal string ExpenditureItemLevel04 { get; private set; }

        /// <summary>
        /// ConstructionPlace, ConstructionPlaceDetail and PerformancePeriod are public while the
        /// rest are internal. The class itself is internal, so all of them are reachable only
        /// within the assembly.
        /// </summary>
        public string ConstructionPlace { get; private set; }

        public string ConstructionPlaceDetail { get; private set; }

        /// <summary>
        /// [金抜設計書]【表題】[事業名]の金額を入れる箇所
        /// </summary>
        internal string TitlePageConstructionName { get; private set; }

        /// <summary>
        /// [金抜設計書]【表題】工事場所・施工工期の工期の金額を入れる箇所
        /// </summary>
        public string PerformancePeriod { get; private set; }

        /// <summary>
        /// [金抜設計書]【表題】発注者の金額を入れる箇所
        /// </summary>
        internal string Hatyumoto { get; private set; }
    }
}
