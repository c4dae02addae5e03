/*
 * Typed GET calls for expense kind aggregate data: the edition year list, one edition, and its
 * aggregate result. Each method hands a WebApi action address to the inherited Get, plus year,
 * month and revision when it takes them. Get requires a 200 status and deserializes the
 * MessagePack body.
 */
using Privizo.WebAPI.Entities.ExpenseKindAggregates;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Privizo.WebClient
{
    public class ExpenseKindAggregateConnection : ConnectionBase
    {
        /// <summary>
        /// Takes no arguments, so no query is added to the address.
        /// </summary>
        public Task<IList<ExpenseKindAggregateYearsEntity>> GetAllExpenseKindAggregateYears()
        {
            return Get<IList<ExpenseKindAggregateYearsEntity>>(this.WebApi("ExpenseKindAggregate/GetAllExpenseKindAggregateYears"));
        }
        public Task<ExpenseKindAggregateYearsEntity> GetExpenseKindAggregateYears(string year, string month, short revision)
        {
            return Get<ExpenseKindAggregateYearsEntity>(this.WebApi("ExpenseKindAggregate/GetExpenseKindAggregateYears"),
                new
                {
                    year,
                    month,
                    revision,
                });
        }
        /// <summary>
        /// Same arguments as GetExpenseKindAggregateYears, sent to the aggregate action.
        /// </summary>
        public Task<ExpenseKindAggregateResultEntity> GetExpenseKindAggregate(string year, string month, short revision)
        {
            return Get<ExpenseKindAggregateResultEntity>(this.WebApi("ExpenseKindAggregate/GetExpenseKindAggregate"),
                new
                {
                    year,
                    month,
                    revision,
                });
        }
    }
}
