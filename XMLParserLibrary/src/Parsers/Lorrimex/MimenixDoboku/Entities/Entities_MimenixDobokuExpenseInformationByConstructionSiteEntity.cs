/*
 * Groups the rows of the per-construction-site expense table under one applicability string. Each
 * detail row records its page and its line within the page, a location, an expense name, a parent
 * marker and two cost values. All of these are text except the two position numbers.
 */
using System.Collections.Generic;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities
{
    /// <summary>
    /// 横浜市土木一式工事：工事毎の経費金額情報用エンティティ
    /// </summary>
    class MimenixDobokuExpenseInformationByConstructionSiteEntity
    {
        /// <summary>
        /// 適用
        /// </summary>
        internal string ApplicationType { get; private set; }

        /// <summary>
        /// 詳細エンティティ群
        /// </summary>
        internal IEnumerable<ExpenseInformationByConstructionSiteDetailEntity> ExpenseInformationByConstructionSiteDetails { get; private set; }

        /// <summary>
        /// The detail sequence is kept as given, without materialising it, so a lazy query passed
        /// here runs again every time the property is enumerated.
        /// </summary>
        internal MimenixDobokuExpenseInformationByConstructionSiteEntity(
            string applicationType,
            IEnumerable<ExpenseInformationByConstructionSiteDetailEntity> expenseInformationByConstructionSiteDetails
        )
        {
            this.ApplicationType = applicationType;
            this.ExpenseInformationByConstructionSiteDetails = expenseInformationByConstructionSiteDetails;
        }
    }

    class ExpenseInformationByConstructionSiteDetailEntity
    {
        /// <summary>
        /// ページ
        /// </summary>
        internal int Page { get; private set; }

        /// <summary>
        /// ページ内行番号
        /// </summary>
        internal int PageLineNumber { get; private set; }

        /// <summary>
        /// 所在地
        /// </summary>
        internal string Location { get; private set; }

        /// <summary>
        /// 経費情報名
        /// </summary>
        internal string ExpenseInformationName { get; private set; }

        /// <summary>
        /// 親か
        /// </summary>
        internal string IsParent { get; private set; }

        /// <summary>
        /// 工事現場（共通仮設費）
        /// </summary>
        internal string ConstructionSite { get; private set; }

        /// <summary>
        /// 現場環境改善費
        /// </summary>
        internal string OnSiteEnvironmentImprovementCosts { get; private set; }

        internal ExpenseInformationByConstructionSiteDetailEntity(
            int page,
            int pageLineNumber,
            string location,
            string expenseInformationName,
            string isParent,
            string constructionSite,
            string onSiteEnvironmentImprovementCosts
        )
        {
            this.Page = page;
            this.PageLineNumber = pageLineNumber;
            this.Location = location;
            this.ExpenseInformationName = expenseInformationName;
            // IsParent is a string rather than a bool, so whatever text was found is stored
            // without conversion.
            this.IsParent = isParent;
            this.ConstructionSite = constructionSite;
            this.OnSiteEnvironmentImprovementCosts = onSiteEnvironmentImprovementCosts;
        }
    }
}
