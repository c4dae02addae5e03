/*
 * Read-only lookups for machine operation master data, each one ModelHelper read with a single DAO
 * select. The methods narrow step by step. Years come first, then orderer categories for a year,
 * month and revision, then standard categories for an orderer category. Last come operations, PDF
 * conditions and common tables for a standard category, so a caller feeds each level's keys into
 * the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 機械運転のモデル
    /// </summary>
    public class MachineOperationModel
    {
        public List<MachineOperationYearsDBEntity> GetMachineOperationYears()
        {
            return ModelHelper.Read(connection => new MachineOperationYearsDao(connection).Select());
        }

        /// <summary>
        /// Takes a year, month and revision such as one returned by GetMachineOperationYears.
        /// </summary>
        public List<MachineOperationOrdererCategoryDBEntity> GetMachineOperationOrdererCategories(string year, string month, short revision)
        {
            return ModelHelper.Read(connection => new MachineOperationOrdererCategoryDao(connection).Select(year, month, revision));
        }

        /// <summary>
        /// Adds the orderer category to the three version keys.
        /// </summary>
        public List<MachineOperationStandardCategoryDBEntity> GetMachineOperationStandardCategories(string year, string month, short revision, string ordererCategoryCode)
        {
            return ModelHelper.Read(connection => new MachineOperationStandardCategoryDao(connection).Select(year, month, revision, ordererCategoryCode));
        }

        /// <summary>
        /// Operations, PDF conditions and common tables all take the same five keys, so one chosen
        /// standard category serves all three lookups.
        /// </summary>
        public List<MachineOperationDBEntity> GetMachineOperations(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode)
        {
            return ModelHelper.Read(connection => new MachineOperationDao(connection).Select(year, month, revision, ordererCategoryCode, standardCategoryCode));
        }

        public List<MachineOperationPDFConditionDBEntity> GetMachineOperationPDFConditions(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode)
        {
            return ModelHelper.Read(connection => new MachineOperationPDFConditionDao(connection).Select(year, month, revision, ordererCategoryCode, standardCategoryCode));
        }

        public List<MachineOperationCommonTableDBEntity> GetMachineOperationCommonTables(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode)
        {
            return ModelHelper.Read(connection => new MachineOperationCommonTableDao(connection).Select(year, month, revision, ordererCategoryCode, standardCategoryCode));
        }
    }
}
