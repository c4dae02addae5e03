/*
 * Wraps the yardstick routes on the same pattern as the other connections: an inherited WebApi
 * route and an anonymous argument object go to the inherited Get, and its task is returned
 * directly. The keys reach one level deeper than in the stack-area and site-closing connections.
 * Year, month and revision pick a period, an orderer category code narrows it, and a standard
 * category code narrows it further. Only the years list takes no arguments.
 */
using Privizo.WebAPI.Entities.Yardsticks;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Privizo.WebClient
{
    public class YardstickConnection : ConnectionBase
    {
        public Task<IList<YardstickYearsEntity>> GetAllYardstickYears()
        {
            return Get<IList<YardstickYearsEntity>>(this.WebApi("Yardstick/GetAllYardstickYears"));
        }
        /// <summary>
        /// Uses the same three period keys that GetYardstickYears uses, but returns the list of
        /// orderer categories.
        /// </summary>
        public Task<IList<YardstickOrdererCategoryEntity>> GetAllYardstickOrdererCategories(string year, string month, short revision)
        {
            return Get<IList<YardstickOrdererCategoryEntity>>(this.WebApi("Yardstick/GetAllYardstickOrdererCategories"),
                new
                {
                    year, month, revision
                });
        }
        /// <summary>
        /// Returns a list under the four keys that GetYardstickOrdererCategory uses for its single
        /// entity.
        /// </summary>
        public Task<IList<YardstickStandardCategoryEntity>> GetAllYardstickStandardCategories(string year, string month, short revision, string ordererCategoryCode)
        {
            return Get<IList<YardstickStandardCategoryEntity>>(this.WebApi("Yardstick/GetAllYardstickStandardCategories"),
                new
                {
                    year, month, revision, ordererCategoryCode
                });
        }
        public Task<YardstickYearsEntity> GetYardstickYears(string year, string month, short revision)
        {
            return Get<YardstickYearsEntity>(this.WebApi("Yardstick/GetYardstickYears"),
                new
                {
                    year, month, revision
                });
        }
        public Task<YardstickOrdererCategoryEntity> GetYardstickOrdererCategory(string year, string month, short revision, string ordererCategoryCode)
        {
            return Get<YardstickOrdererCategoryEntity>(this.WebApi("Yardstick/GetYardstickOrdererCategory"),
                new
                {
                    year, month, revision, ordererCategoryCode
                });
        }
        /// <summary>
        /// Takes all five keys; the property names Get receives match these parameter names.
        /// </summary>
        public Task<YardstickStandardCategoryEntity> GetYardstickStandardCategory(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode)
        {
            return Get<YardstickStandardCategoryEntity>(this.WebApi("Yardstick/GetYardstickStandardCategory"),
                new
                {
                    year, month, revision, ordererCategoryCode, standardCategoryCode
                });
        }
        /// <summary>
        /// Takes the same five keys as GetYardstickStandardCategory and GetYardstick; the three
        /// differ only in route and result type.
        /// </summary>
        public Task<YardstickCommonTableResultEntity> GetYardstickCommonTable(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode)
        {
            return Get<YardstickCommonTableResultEntity>(this.WebApi("Yardstick/GetYardstickCommonTable"),
                new
                {
                    year, month, revision, ordererCategoryCode, standardCategoryCode
                });
        }
        public Task<YardstickResultEntity> GetYardstick(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode)
        {
            return Get<YardstickResultEntity>(this.WebApi("Yardstick/GetYardstick"),
                new
                {
                    year, month, revision, ordererCategoryCode, standardCategoryCode
                });
        }
    }
}
