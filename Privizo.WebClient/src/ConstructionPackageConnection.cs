/*
 * Typed GET calls for construction package data, whose argument lists nest. The levels are edition
 * years, then orderer categories within an edition, standard categories within an orderer
 * category, and finally the common table and package result for one standard category. Each method
 * passes a WebApi action address to the inherited Get, and every method except the year list also
 * passes an anonymous object of its arguments. Get sends the request, throws ApiRequestException
 * on any non-200 status and deserializes the MessagePack body into the named entity type.
 */
using Privizo.WebAPI.Entities.ConstructionPackages;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Privizo.WebClient
{
    public class ConstructionPackageConnection : ConnectionBase
    {
        /// <summary>
        /// Takes no arguments, so the query-less Get overload is used and the address carries no
        /// query.
        /// </summary>
        public Task<IList<ConstructionPackageYearsEntity>> GetAllConstructionPackageYears()
        {
            return Get<IList<ConstructionPackageYearsEntity>>(this.WebApi("ConstructionPackage/GetAllConstructionPackageYears"));
        }
        /// <summary>
        /// year, month and revision are forwarded as given with no client-side checks, so empty or
        /// out-of-range values reach the server unchanged.
        /// </summary>
        public Task<IList<ConstructionPackageOrdererCategoryEntity>> GetAllConstructionPackageOrdererCategories(string year, string month, short revision)
        {
            return Get<IList<ConstructionPackageOrdererCategoryEntity>>(this.WebApi("ConstructionPackage/GetAllConstructionPackageOrdererCategories"),
                new
                {
                    year, month, revision
                });
        }
        /// <summary>
        /// Also requires the orderer category code, which narrows the returned standard categories
        /// to those under one orderer category.
        /// </summary>
        public Task<IList<ConstructionPackageStandardCategoryEntity>> GetAllConstructionPackageStandardCategories(string year, string month, short revision, string ordererCategoryCode)
        {
            return Get<IList<ConstructionPackageStandardCategoryEntity>>(this.WebApi("ConstructionPackage/GetAllConstructionPackageStandardCategories"),
                new
                {
                    year, month, revision, ordererCategoryCode
                });
        }
        public Task<ConstructionPackageYearsEntity> GetConstructionPackageYears(string year, string month, short revision)
        {
            return Get<ConstructionPackageYearsEntity>(this.WebApi("ConstructionPackage/GetConstructionPackageYears"),
                new
                {
                    year, month, revision
                });
        }
        /// <summary>
        /// The anonymous object's property names come from the parameter names, so renaming a
        /// parameter changes what PathBuilder.CombineQuery receives.
        /// </summary>
        public Task<ConstructionPackageOrdererCategoryEntity> GetConstructionPackageOrdererCategory(string year, string month, short revision, string ordererCategoryCode)
        {
            return Get<ConstructionPackageOrdererCategoryEntity>(this.WebApi("ConstructionPackage/GetConstructionPackageOrdererCategory"),
                new
                {
                    year,
                    month,
                    revision,
                    ordererCategoryCode,
                });
        }
        public Task<ConstructionPackageStandardCategoryEntity> GetConstructionPackageStandardCategory(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode)
        {
            return Get<ConstructionPackageStandardCategoryEntity>(this.WebApi("ConstructionPackage/GetConstructionPackageStandardCategory"),
                new
                {
                    year,
                    month,
                    revision,
                    ordererCategoryCode,
                    standardCategoryCode,
                });
        }
        /// <summary>
        /// Takes the same five arguments as GetConstructionPackage but calls the common-table
        /// action and returns its own result type.
        /// </summary>
        public Task<ConstructionPackageCommonTableResultEntity> GetConstructionPackageCommonTable(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode)
        {
            return Get<ConstructionPackageCommonTableResultEntity>(this.WebApi("ConstructionPackage/GetConstructionPackageCommonTable"),
                new
                {
                    year,
                    month,
                    revision,
                    ordererCategoryCode,
                    standardCategoryCode,
                });
        }
        /// <summary>
        /// Needs the full path of edition, orderer category and standard category. A code that does
        /// not match leads to whatever status or body the server returns.
        /// </summary>
        public Task<ConstructionPackageResultEntity> GetConstructionPackage(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode)
        {
            return Get<ConstructionPackageResultEntity>(this.WebApi("ConstructionPackage/GetConstructionPackage"),
                new
                {
                    year,
                    month,
                    revision,
                    ordererCategoryCode,
                    standardCategoryCode,
                });
        }
    }
}
