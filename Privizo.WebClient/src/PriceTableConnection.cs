/*
 * Wraps the price table endpoints as calls that narrow from all years, to orderer categories
 * within a year, month and revision, to standard categories within an orderer category. There is
 * also a price table kind per orderer category and the full price table for the five-part key.
 * Each method hands a relative path to WebApi and passes it to Get with an anonymous object of its
 * arguments, returning the task unawaited.
 */
using Privizo.WebAPI.Entities.PriceTables;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Privizo.WebClient
{
    /// <summary>
    /// Inherits WebApi and Get from ConnectionBase and holds no state.
    /// </summary>
    public class PriceTableConnection : ConnectionBase
    {
        public Task<IList<PriceTableYearsEntity>> GetAllPriceTableYears()
        {
            return Get<IList<PriceTableYearsEntity>>(this.WebApi("PriceTable/GetAllPriceTableYears"));
        }
        /// <summary>
        /// Member names of the anonymous object come from the parameters, so renaming a parameter
        /// renames what is sent.
        /// </summary>
        public Task<IList<PriceTableOrdererCategoryEntity>> GetAllPriceTableOrdererCategories(string year, string month, short revision)
        {
            return Get<IList<PriceTableOrdererCategoryEntity>>(this.WebApi("PriceTable/GetAllPriceTableOrdererCategories"),
                new
                {
                    year, month, revision
                });
        }
        public Task<IList<PriceTableStandardCategoryEntity>> GetAllPriceTableStandardCategories(string year, string month, short revision, string ordererCategoryCode)
        {
            return Get<IList<PriceTableStandardCategoryEntity>>(this.WebApi("PriceTable/GetAllPriceTableStandardCategories"),
                new
                {
                    year, month, revision, ordererCategoryCode
                });
        }
        public Task<PriceTableYearsEntity> GetPriceTableYears(string year, string month, short revision)
        {
            return Get<PriceTableYearsEntity>(this.WebApi("PriceTable/GetPriceTableYears"),
                new
                {
                    year, month, revision
                });
        }
        public Task<PriceTableOrdererCategoryEntity> GetPriceTableOrdererCategory(string year, string month, short revision, string ordererCategoryCode)
        {
            return Get<PriceTableOrdererCategoryEntity>(this.WebApi("PriceTable/GetPriceTableOrdererCategory"),
                new
                {
                    year, month, revision, ordererCategoryCode
                });
        }
        /// <summary>
        /// Takes the same four values as GetPriceTableOrdererCategory but returns the kind for that
        /// orderer category instead of the category row.
        /// </summary>
        public Task<PriceTableKindEntity> GetPriceTableKind(string year, string month, short revision, string ordererCategoryCode)
        {
            return Get<PriceTableKindEntity>(this.WebApi("PriceTable/GetPriceTableKind"),
                new
                {
                    year, month, revision, ordererCategoryCode
                });
        }
        /// <summary>
        /// The full price table also needs the standard category code, so five values are sent.
        /// </summary>
        public Task<PriceTableResultEntity> GetPriceTable(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode)
        {
            return Get<PriceTableResultEntity>(this.WebApi("PriceTable/GetPriceTable"),
                new
                {
                    year, month, revision, ordererCategoryCode, standardCategoryCode
                });
        }
    }
}
