/*
 * Records one year, month and revision combination for expense kinds, with year and month kept as
 * strings and revision as a 16-bit integer.
 */
using Privizo.MariaDB.DBEntities.Bases;
using System;

namespace Privizo.MariaDB.DBEntities
{
    public class ExpenseKindYearsDBEntity : CommonColumnDBEntity
    {
        public String ExpenseKindYear { get; set; }
        public String ExpenseKindMonth { get; set; }
        public Int16 ExpenseKindRevision { get; set; }

        public ExpenseKindYearsDBEntity() : base() { }
    }
}
