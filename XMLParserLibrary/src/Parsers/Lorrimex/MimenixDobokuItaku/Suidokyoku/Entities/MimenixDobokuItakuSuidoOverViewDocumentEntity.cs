/*
 * Holds the fields read from one overview page, all as strings, together with the page number. The
 * constructor sets every property, and private setters keep them fixed afterwards, so the null and
 * default initializers are always overwritten.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Suidokyoku.Entities
{
    class MimenixDobokuItakuSuidoOverViewDocumentEntity
    {
        /// <summary>
        /// The seventeen parameters map one to one and in order onto the properties. Every one
        /// except page is a string, so swapping two positional arguments still compiles and
        /// silently swaps the two fields. Because the parameter names differ from the property
        /// names for subjectNumber, sectionName and siteExplanationContract, the mapping has to be
        /// checked by position.
        /// </summary>
        internal MimenixDobokuItakuSuidoOverViewDocumentEntity(int page, string year, string subjectNumber, string sectionName, string staffs, string telephoneNumber, string constructionName, string constructionSite, string performancePeriodContents, string deadlineContents, string fixedContract, string approximateContract, string otherSpecialProvisions, string unnecessarySiteExplanation, string siteExplanationContract, string constructionSummary, string hatyumoto)
        {
            Page = page;
            Year = year;
            SubjectNumber = subjectNumber;
            SectionName = sectionName;
            Staffs = staffs;
            TelephoneNumber = telephoneNumber;
            ConstructionName = constructionName;
            ConstructionSite = constructionSite;
            PerformancePeriodContents = performancePeriodContents;
            DeadlineContents = deadlineContents;
            // The fixed and approximate texts are kept as two separate fields, and either may be
            // empty when its group was not found.
            FixedContract = fixedContract;
            ApproximateContract = approximateContract;
            OtherSpecialProvisions = otherSpecialProvisions;
            // UnnecessarySiteExplanation holds the line for a briefing that is not needed.
            // SiteExplanationContract holds the line for a briefing that is needed.
            UnnecessarySiteExplanation = unnecessarySiteExplanation;
            SiteExplanationContract = siteExplanationContract;
            ConstructionSummary = constructionSummary;
            // The issuing-party text is stored as given, like every other field here.
            Hatyumoto = hatyumoto;
        }
        /// <summary>
        /// 総括表ページプロパティです。
        /// </summary>
        internal int Page { get; private set; } = default;

        /// <summary>
        /// 年度プロパティです。
        /// </summary>
        internal string Year { get; private set; } = null;

        /// <summary>
        /// 件名番号プロパティです。
        /// </summary>
        internal string SubjectNumber { get; private set; } = null;

        /// <summary>
        /// 積算課プロパティです。
        /// </summary>
        internal string SectionName { get; private set; } = null;

        /// <summary>
        /// 担当プロパティです。
        /// </summary>
        internal string Staffs { get; private set; } = null;

        /// <summary>
        /// 電話プロパティです。
        /// </summary>
        internal string TelephoneNumber { get; private set; } = null;

        /// <summary>
        /// 委託プロパティです。
        /// </summary>
        internal string ConstructionName { get; private set; } = null;

        /// <summary>
        /// 場所プロパティです。
        /// </summary>
        internal string ConstructionSite { get; private set; } = null;

        /// <summary>
        /// 工期プロパティです。
        /// </summary>
        internal string PerformancePeriodContents { get; private set; } = null;

        /// <summary>
        /// 締切プロパティです。
        /// </summary>
        internal string DeadlineContents { get; private set; } = null;

        /// <summary>
        /// 確定プロパティです。
        /// </summary>
        internal string FixedContract { get; private set; } = null;

        /// <summary>
        /// 概算プロパティです。
        /// </summary>
        public string ApproximateContract { get; private set; } = null;

        /// <summary>
        /// その他プロパティです。
        /// </summary>
        internal string OtherSpecialProvisions { get; private set; } = null;

        /// <summary>
        /// 現場説明プロパティです。
        /// </summary>
        internal string UnnecessarySiteExplanation { get; private set; } = null;

        /// <summary>
        /// 現場説明プロパティです。
        /// </summary>
        internal string SiteExplanationContract { get; private set; } = null;

        /// <summary>
        /// 概要プロパティです。
        /// </summary>
        internal string ConstructionSummary { get; private set; } = null;

        /// <summary>
        /// 発注元プロパティです。
        /// </summary>
        internal string Hatyumoto { get; private set; } = null;
    }
}
