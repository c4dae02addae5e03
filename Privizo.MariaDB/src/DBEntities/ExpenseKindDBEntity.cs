/*
 * Describes an expense kind under year, month, revision and category: names in several forms
 * including a pattern, a work period calculation method, document text, an applicable date range,
 * an update date, remarks and display order.
 */
using Privizo.MariaDB.DBEntities.Bases;
using System;

namespace Privizo.MariaDB.DBEntities
{
    public class ExpenseKindDBEntity : CommonColumnDBEntity
    {
        public string ExpenseKindYear { get; set; }

        public string ExpenseKindMonth { get; set; }

        public short ExpenseKindRevision { get; set; }

        public string ExpenseKindCategoryCode { get; set; }

        public string ExpenseKindCode { get; set; }

        public string ExpenseKindName { get; set; }

        public string ExpenseKindNameKana { get; set; }

        public string ExpenseKindNameAlias { get; set; }

        public string ExpenseKindNameRegex { get; set; }

        public string ExpenseKindStandardName { get; set; }
        public short WorkPeriodCalculationMethod { get; set; }
        public string Document { get; set; }
        /// <summary>
        /// Both dates are non-nullable DateTime, so an unset start or end reads as
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime ApplicableYearVersionStartDate { get; set; }
        public DateTime ApplicableYearVersionEndDate { get; set; }
        public DateTime UpdateDate { get; set; }

        public string Remarks { get; set; }

        public string OrderingSourceAncillaryInformation { get; set; }
        public long DisplayOrder { get; set; }
    }
}
