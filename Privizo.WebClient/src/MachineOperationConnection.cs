/*
 * Wraps the machine operation endpoints of the Web API as typed calls that narrow step by step.
 * First come all years, then the orderer categories within a year, month and revision, then the
 * standard categories within an orderer category, and finally the full data sets keyed by all five
 * values. Each method hands a relative action path to WebApi and passes the result, with an
 * anonymous argument object, to Get. It returns that task without awaiting it.
 */
using Privizo.WebAPI.Entities.MachineOperations;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Privizo.WebClient
{
    /// <summary>
    /// WebApi and Get come from ConnectionBase, and this class keeps no state of its own.
    /// </summary>
    public class MachineOperationConnection : ConnectionBase
    {
        public Task<IList<MachineOperationYearsEntity>> GetAllMachineOperationYears()
        {
            return Get<IList<MachineOperationYearsEntity>>(this.WebApi("MachineOperation/GetAllMachineOperationYears"));
        }
        /// <summary>
        /// The anonymous object takes its member names from the parameters, so renaming year, month
        /// or revision here also renames the values sent.
        /// </summary>
        public Task<IList<MachineOperationOrdererCategoryEntity>> GetAllMachineOperationOrdererCategories(string year, string month, short revision)
        {
            return Get<IList<MachineOperationOrdererCategoryEntity>>(this.WebApi("MachineOperation/GetAllMachineOperationOrdererCategories"),
                new
                {
                    year, month, revision
                });
        }
        /// <summary>
        /// Lists the standard categories under one orderer category code for the given year, month
        /// and revision.
        /// </summary>
        public Task<IList<MachineOperationStandardCategoryEntity>> GetAllMachineOperationStandardCategories(string year, string month, short revision, string ordererCategoryCode)
        {
            return Get<IList<MachineOperationStandardCategoryEntity>>(this.WebApi("MachineOperation/GetAllMachineOperationStandardCategories"),
                new
                {
                    year, month, revision, ordererCategoryCode
                });
        }
        /// <summary>
        /// Fetches one years row by year, month and revision instead of the whole list.
        /// </summary>
        public Task<MachineOperationYearsEntity> GetMachineOperationYears(string year, string month, short revision)
        {
            return Get<MachineOperationYearsEntity>(this.WebApi("MachineOperation/GetMachineOperationYears"),
                new
                {
                    year, month, revision
                });
        }
        public Task<MachineOperationOrdererCategoryEntity> GetMachineOperationOrdererCategory(string year, string month, short revision, string ordererCategoryCode)
        {
            return Get<MachineOperationOrdererCategoryEntity>(this.WebApi("MachineOperation/GetMachineOperationOrdererCategory"),
                new
                {
                    year, month, revision, ordererCategoryCode
                });
        }
        public Task<MachineOperationStandardCategoryEntity> GetMachineOperationStandardCategory(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode)
        {
            return Get<MachineOperationStandardCategoryEntity>(this.WebApi("MachineOperation/GetMachineOperationStandardCategory"),
                new
                {
                    year, month, revision, ordererCategoryCode, standardCategoryCode
                });
        }
        /// <summary>
        /// Takes the same five-part key as GetMachineOperation but returns the common table result
        /// type.
        /// </summary>
        public Task<MachineOperationCommonTableResultEntity> GetMachineOperationCommonTable(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode)
        {
            return Get<MachineOperationCommonTableResultEntity>(this.WebApi("MachineOperation/GetMachineOperationCommonTable"),
                new
                {
                    year, month, revision, ordererCategoryCode, standardCategoryCode
                });
        }
        /// <summary>
        /// Fetches the full machine operation data set for one standard category, and all five
        /// arguments go into the request.
        /// </summary>
        public Task<MachineOperationResultEntity> GetMachineOperation(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode)
        {
            return Get<MachineOperationResultEntity>(this.WebApi("MachineOperation/GetMachineOperation"),
                new
                {
                    year, month, revision, ordererCategoryCode, standardCategoryCode
                });
        }
    }
}
