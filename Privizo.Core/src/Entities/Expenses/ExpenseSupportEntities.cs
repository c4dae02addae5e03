/*
 * What the overhead calculation reads besides the rows: the expense kind aggregates of the unit
 * price kind, and the adjustment support (the random coefficients and the rounding of the lower
 * limit price) of an expense kind.
 */
using Privizo.Core.Entities.UnitPriceKind;
using Privizo.SQLite.DBLibraries;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.Entities.Expenses
{
    public class ExpenseKindAggregateDataEntity
    {
        public string ExpenseKindAggregateCode { get; }
        public string ExpenseKindAggregateName { get; }

        public ExpenseKindAggregateDataEntity(string expenseKindAggregateCode, string expenseKindAggregateName)
        {
            ExpenseKindAggregateCode = expenseKindAggregateCode;
            ExpenseKindAggregateName = expenseKindAggregateName;
        }
    }

    /// <summary>Reads the expense kind aggregates of a unit price kind from its database, once.</summary>
    public class ExpenseKindAggregateDataModel
    {
        private readonly ExpenseKindAggregateUnitPriceKindEntity unitPriceKind;
        private IEnumerable<ExpenseKindAggregateDataEntity> aggregates;

        public ExpenseKindAggregateDataModel(ExpenseKindAggregateUnitPriceKindEntity unitPriceKind)
        {
            this.unitPriceKind = unitPriceKind;
        }

        public IEnumerable<ExpenseKindAggregateDataEntity> GetExpenseKindAggregates()
        {
            if (aggregates == null)
            {
                using (var lib = new ExpenseKindAggregateDBLibrary(unitPriceKind.ExpenseKindAggregateYear.Value, unitPriceKind.ExpenseKindAggregateMonth.Value, unitPriceKind.ExpenseKindAggregateRevision.Value))
                {
                    aggregates = lib.Select().Select(x => new ExpenseKindAggregateDataEntity(x.ExpenseKindAggregateCode, x.ExpenseKindAggregateName)).ToArray();
                }
            }
            return aggregates;
        }
    }

    public class ExpenseKindAdjustmentSupportEntity
    {
        public IEnumerable<decimal> RandomCoefficients { get; }
        public string MinimumLimitPriceRoundFormula { get; }

        public ExpenseKindAdjustmentSupportEntity() : this(Enumerable.Empty<decimal>(), null) { }

        [Newtonsoft.Json.JsonConstructor]
        public ExpenseKindAdjustmentSupportEntity(IEnumerable<decimal> randomCoefficients, string minimumLimitPriceRoundFormula)
        {
            RandomCoefficients = randomCoefficients?.ToArray() ?? new decimal[0];
            MinimumLimitPriceRoundFormula = minimumLimitPriceRoundFormula;
        }
    }
}
