/*
 * Gives read-only access to construction package master data as a drill-down. The levels are
 * versions, then the orderer categories of a version, then the standard categories of an orderer
 * category, and finally the packages, PDF conditions, common tables and formula types of one
 * standard category. Each method builds the matching DAO on the connection ModelHelper.Read
 * supplies and returns its list. Each level's query takes the full key of the level above plus one
 * more code, and nothing here writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 施工パッケージのモデル
    /// </summary>
    public class ConstructionPackageModel
    {
        public List<ConstructionPackageYearsDBEntity> GetConstructionPackageYears()
        {
            return ModelHelper.Read(connection => new ConstructionPackageYearsDao(connection).Select());
        }

        public List<ConstructionPackageOrdererCategoryDBEntity> GetConstructionPackageOrdererCategories(string year, string month, short revision)
        {
            return ModelHelper.Read(connection => new ConstructionPackageOrdererCategoryDao(connection).Select(year, month, revision));
        }

        /// <summary>
        /// Besides the version key, this query needs an orderer category code of the kind returned
        /// by the previous level.
        /// </summary>
        public List<ConstructionPackageStandardCategoryDBEntity> GetConstructionPackageStandardCategories(string year, string month, short revision, string ordererCategoryCode)
        {
            return ModelHelper.Read(connection => new ConstructionPackageStandardCategoryDao(connection).Select(year, month, revision, ordererCategoryCode));
        }

        /// <summary>
        /// This query and the next three share the same five-part key: version, orderer category
        /// and standard category. All four therefore describe the same standard category.
        /// </summary>
        public List<ConstructionPackageDBEntity> GetConstructionPackages(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode)
        {
            return ModelHelper.Read(connection => new ConstructionPackageDao(connection).Select(year, month, revision, ordererCategoryCode, standardCategoryCode));
        }

        public List<ConstructionPackagePDFConditionDBEntity> GetConstructionPackagePDFConditions(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode)
        {
            return ModelHelper.Read(connection => new ConstructionPackagePDFConditionDao(connection).Select(year, month, revision, ordererCategoryCode, standardCategoryCode));
        }

        public List<ConstructionPackageCommonTableDBEntity> GetConstructionPackageCommonTables(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode)
        {
            return ModelHelper.Read(connection => new ConstructionPackageCommonTableDao(connection).Select(year, month, revision, ordererCategoryCode, standardCategoryCode));
        }

        public List<ConstructionPackageFormulaTypeDBEntity> GetConstructionPackageFormulaTypes(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode)
        {
            return ModelHelper.Read(connection => new ConstructionPackageFormulaTypeDao(connection).Select(year, month, revision, ordererCategoryCode, standardCategoryCode));
        }
    }
}
