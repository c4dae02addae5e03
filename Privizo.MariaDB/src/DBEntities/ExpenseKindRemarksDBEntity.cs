/*
 * Holds one free-text remark for an expense kind. The key is the expense-kind year, month,
 * revision, category code and code, plus a sequence number.
 */
using Privizo.MariaDB.DBEntities.Bases;
using System;

namespace Privizo.MariaDB.DBEntities
{
    public class ExpenseKindRemarksDBEntity : CommonColumnDBEntity
    {
        public String ExpenseKindYear { get; set; }
        public String ExpenseKindMonth { get; set; }
        public Int16 ExpenseKindRevision { get; set; }
        public String ExpenseKindCategoryCode { get; set; }
        public String ExpenseKindCode { get; set; }
        /// <summary>
        /// A 16-bit sequence that keeps several remarks under the same expense-kind key apart; it
        /// cannot exceed 32767.
        /// </summary>
        public Int16 ExpenseKindRemarksSequence { get; set; }
        public String Remarks { get; set; }

        public ExpenseKindRemarksDBEntity() : base() { }
    }
}
