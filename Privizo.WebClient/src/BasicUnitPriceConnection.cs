/*
 * Typed GET calls for basic unit price data. Each method builds an action address with WebApi and
 * passes it to the inherited Get, along with an anonymous object of its arguments when it has any.
 * Get sends the request, rejects any status other than 200 with ApiRequestException, and
 * deserializes the MessagePack body into the requested entity type. Most methods take year, month
 * and revision, and the category-level ones add categoryCode.
 */
using Privizo.WebAPI.Entities.BasicUnitPrices;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Privizo.WebClient
{
    public class BasicUnitPriceConnection : ConnectionBase
    {
        public Task<IList<BasicUnitPriceYearsEntity>> GetAllBasicUnitPriceYears()
        {
            return Get<IList<BasicUnitPriceYearsEntity>>(this.WebApi("BasicUnitPrice/GetAllBasicUnitPriceYears"));
        }
        /// <summary>
        /// The anonymous object's property names come from the parameter names, so renaming a
        /// parameter renames the value handed to PathBuilder.CombineQuery. The arguments are
        /// forwarded without client-side checks.
        /// </summary>
        public Task<IList<BasicUnitPriceCategoryEntity>> GetAllBasicUnitPriceCategories(string year, string month, short revision)
        {
            return Get<IList<BasicUnitPriceCategoryEntity>>(this.WebApi("BasicUnitPrice/GetAllBasicUnitPriceCategories"),
                new
                {
                    year, month, revision
                });
        }
        public Task<BasicUnitPriceYearsEntity> GetBasicUnitPriceYears(string year, string month, short revision)
        {
            return Get<BasicUnitPriceYearsEntity>(this.WebApi("BasicUnitPrice/GetBasicUnitPriceYears"),
                new
                {
                    year, month, revision
                });
        }
        public Task<BasicUnitPriceCategoryEntity> GetBasicUnitPriceCategory(string year, string month, short revision, string categoryCode)
        {
            return Get<BasicUnitPriceCategoryEntity>(this.WebApi("BasicUnitPrice/GetBasicUnitPriceCategory"),
                new
                {
                    year, month, revision, categoryCode
                });
        }
        /// <summary>
        /// Takes the same four arguments as GetBasicUnitPriceCategory but calls a different action
        /// and returns the result entity.
        /// </summary>
        public Task<BasicUnitPriceResultEntity> GetBasicUnitPrice(string year, string month, short revision, string categoryCode)
        {
            return Get<BasicUnitPriceResultEntity>(this.WebApi("BasicUnitPrice/GetBasicUnitPrice"),
                new
                {
                    year, month, revision, categoryCode
                });
        }
        /// <summary>
        /// Takes no arguments, so it goes through the query-less Get overload and the address
        /// carries no query.
        /// </summary>
        public Task<BasicUnitPriceAggregateResultEntity> GetBasicUnitPriceAggregate()
        {
            return Get<BasicUnitPriceAggregateResultEntity>(this.WebApi("BasicUnitPrice/GetBasicUnitPriceAggregate"));
        }
    }
}
