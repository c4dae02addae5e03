/*
 * Typed GET calls for machine loss data: edition years, categories within an edition, one
 * category, and the loss result for a category. Each method passes a WebApi action address to the
 * inherited Get, with an anonymous object of year, month, revision and, where present,
 * categoryCode. Get rejects any non-200 status with ApiRequestException and deserializes the
 * MessagePack body into the entity type.
 */
using Privizo.WebAPI.Entities.MachineLosses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Privizo.WebClient
{
    public class MachineLossConnection : ConnectionBase
    {
        /// <summary>
        /// Takes no arguments, so the query-less Get overload is used.
        /// </summary>
        public Task<IList<MachineLossYearsEntity>> GetAllMachineLossYears()
        {
            return Get<IList<MachineLossYearsEntity>>(this.WebApi("MachineLoss/GetAllMachineLossYears"));
        }
        public Task<IList<MachineLossCategoryEntity>> GetAllMachineLossCategories(string year, string month, short revision)
        {
            return Get<IList<MachineLossCategoryEntity>>(this.WebApi("MachineLoss/GetAllMachineLossCategories"),
                new
                {
                    year, month, revision
                });
        }
        public Task<MachineLossYearsEntity> GetMachineLossYears(string year, string month, short revision)
        {
            return Get<MachineLossYearsEntity>(this.WebApi("MachineLoss/GetMachineLossYears"),
                new
                {
                    year, month, revision
                });
        }
        /// <summary>
        /// The anonymous object's property names come from the parameter names, so renaming a
        /// parameter changes the query values passed to PathBuilder.CombineQuery.
        /// </summary>
        public Task<MachineLossCategoryEntity> GetMachineLossCategory(string year, string month, short revision, string categoryCode)
        {
            return Get<MachineLossCategoryEntity>(this.WebApi("MachineLoss/GetMachineLossCategory"),
                new
                {
                    year, month, revision, categoryCode
                });
        }
        public Task<MachineLossResultEntity> GetMachineLoss(string year, string month, short revision, string categoryCode)
        {
            return Get<MachineLossResultEntity>(this.WebApi("MachineLoss/GetMachineLoss"),
                new
                {
                    year, month, revision, categoryCode
                });
        }
    }
}
