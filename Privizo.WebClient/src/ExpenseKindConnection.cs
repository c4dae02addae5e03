/*
 * Typed GET calls for expense kind data. They cover edition years, categories within an edition,
 * one category, and the common table and result for a category. Each method passes a WebApi action
 * address to the inherited Get, along with an anonymous object of year, month, revision and, where
 * present, categoryCode. Get throws ApiRequestException on any non-200 status and deserializes the
 * MessagePack body.
 */
using Privizo.WebAPI.Entities.ExpenseKinds;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Privizo.WebClient
{
    public class ExpenseKindConnection : ConnectionBase
    {
        public Task<IList<ExpenseKindYearsEntity>> GetAllExpenseKindYears()
        {
            return Get<IList<ExpenseKindYearsEntity>>(this.WebApi("ExpenseKind/GetAllExpenseKindYears"));
        }
        /// <summary>
        /// Returns every category of the edition chosen by year, month and revision, with the
        /// values forwarded unchecked.
        /// </summary>
        public Task<IList<ExpenseKindCategoryEntity>> GetAllExpenseKindCategories(string year, string month, short revision)
        {
            return Get<IList<ExpenseKindCategoryEntity>>(this.WebApi("ExpenseKind/GetAllExpenseKindCategories"),
                new
                {
                    year, month, revision
                });
        }
        public Task<ExpenseKindYearsEntity> GetExpenseKindYears(string year, string month, short revision)
        {
            return Get<ExpenseKindYearsEntity>(this.WebApi("ExpenseKind/GetExpenseKindYears"),
                new
                {
                    year, month, revision
                });
        }
        /// <summary>
        /// Adds categoryCode, and the anonymous object's property names come from the parameter
        /// names.
        /// </summary>
        public Task<ExpenseKindCategoryEntity> GetExpenseKindCategory(string year, string month, short revision, string categoryCode)
        {
            return Get<ExpenseKindCategoryEntity>(this.WebApi("ExpenseKind/GetExpenseKindCategory"),
                new
                {
                    year, month, revision, categoryCode
                });
        }
        /// <summary>
        /// Takes the same four arguments as GetExpenseKind but calls the common-table action and
        /// returns its own result type.
        /// </summary>
        public Task<ExpenseKindCommonTableResultEntity> GetExpenseKindCommonTable(string year, string month, short revision, string categoryCode)
        {
            return Get<ExpenseKindCommonTableResultEntity>(this.WebApi("ExpenseKind/GetExpenseKindCommonTable"),
                new
                {
                    year, month, revision, categoryCode
                });
        }
        public Task<ExpenseKindResultEntity> GetExpenseKind(string year, string month, short revision, string categoryCode)
        {
            return Get<ExpenseKindResultEntity>(this.WebApi("ExpenseKind/GetExpenseKind"),
                new
                {
                    year, month, revision, categoryCode
                });
        }
    }
}
