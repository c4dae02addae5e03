/*
 * Holds the fields read from an overview page: page number, year and subject number, section,
 * contact, staff and telephone, then work name, site, period and deadline. It also holds the
 * contract type, special provisions, site-explanation choice, summary and two Hatyumoto texts. All
 * text is kept exactly as passed, and every property is set once by the constructor.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Entities
{
    internal class MimenixDobokuItakuOverViewDocumentEntity
    {
        /// <summary>
        /// Eighteen of the nineteen parameters are strings taken by position, so swapping two
        /// arguments in a caller still compiles and silently stores values under the wrong
        /// properties.
        /// </summary>
        internal MimenixDobokuItakuOverViewDocumentEntity(
            int page,
            string year,
            string subjectNumber,
            string sectionName,
            string contactName,
            string staffs,
            string telephoneNumber,
            string constructionName,
            string constructionSite,
            string performancePeriodContents,
            string deadlineContents,
            string fixedContract,
            string approximateContract,
            string otherSpecialProvisions,
            string unnecessarySiteExplanation,
            string siteExplanationContract,
            string constructionSummary,
            string hatyumoto1,
            string hatyumoto2)
        {
            Page = page;
            Year = year;
            SubjectNumber = subjectNumber;
            SectionName = sectionName;
            ContactName = contactName;
            Staffs = staffs;
            TelephoneNumber = telephoneNumber;
            ConstructionName = constructionName;
            ConstructionSite = constructionSite;
            PerformancePeriodContents = performancePeriodContents;
            DeadlineContents = deadlineContents;
            FixedContract = fixedContract;
            ApproximateContract = approximateContract;
            OtherSpecialProvisions = otherSpecialProvisions;
            // UnnecessarySiteExplanation and SiteExplanationContract are separate strings, so both
            // can be filled or both empty at once; nothing here enforces a choice between them.
            UnnecessarySiteExplanation = unnecessarySiteExplanation;
            SiteExplanationContract = siteExplanationContract;
            ConstructionSummary = constructionSummary;
            Hatyumoto1 = hatyumoto1;
            Hatyumoto2 = hatyumoto2;
        }
        internal int Page { get; private set; }
        internal string Year { get; private set; }
        internal string SubjectNumber { get; private set; }
        internal string SectionName { get; private set; }
        internal string ContactName { get; private set; }
        internal string Staffs { get; private set; }
        internal string TelephoneNumber { get; private set; }
        internal string ConstructionName { get; private set; }
        internal string ConstructionSite { get; private set; }
        internal string PerformancePeriodContents { get; private set; }
        internal string DeadlineContents { get; private set; }
        internal string FixedContract { get; private set; }
        /// <summary>
        /// Declared public unlike its neighbours, but the class is internal, so it is still
        /// reachable only inside this assembly.
        /// </summary>
        public string ApproximateContract { get; private set; }
        internal string OtherSpecialProvisions { get; private set; }
        internal string UnnecessarySiteExplanation { get; private set; }
        internal string SiteExplanationContract { get; private set; }
        internal string ConstructionSummary { get; private set; }
        internal string Hatyumoto1 { get; private set; }
        internal string Hatyumoto2 { get; private set; }


    }
}
