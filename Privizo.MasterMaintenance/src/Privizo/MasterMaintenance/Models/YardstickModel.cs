/*
 * Read-only access to the yardstick master, one level at a time. It starts with the versions
 * (year, month, revision) and goes on to the orderer categories of a version and the standard
 * categories of an orderer category. The yardsticks, PDF conditions and common tables need all
 * five keys. The yardstick version rows themselves are created and removed by
 * PriceTableYearsModel, along with the price table version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 歩掛のモデル
    /// </summary>
    public class YardstickModel
    {
        public List<YardstickYearsDBEntity> GetYardstickYears()
        {
            return ModelHelper.Read(connection => new YardstickYearsDao(connection).Select());
        }

        /// <summary>
        /// The year, month and revision come from a row returned by GetYardstickYears.
        /// </summary>
        public List<YardstickOrdererCategoryDBEntity> GetYardstickOrdererCategories(string year, string month, short revision)
        {
            return ModelHelper.Read(connection => new YardstickOrdererCategoryDao(connection).Select(year, month, revision));
        }

        /// <summary>
        /// Narrows the previous level by the orderer category code.
        /// </summary>
        public List<YardstickStandardCategoryDBEntity> GetYardstickStandardCategories(string year, string month, short revision, string ordererCategoryCode)
        {
            return ModelHelper.Read(connection => new YardstickStandardCategoryDao(connection).Select(year, month, revision, ordererCategoryCode));
        }

        /// <summary>
        /// This and the next two getters filter on the same five keys, so one selected standard
        /// category loads all three.
        /// </summary>
        public List<YardstickDBEntity> GetYardsticks(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode)
        {
            return ModelHelper.Read(connection => new YardstickDao(connection).Select(year, month, revision, ordererCategoryCode, standardCategoryCode));
        }

        public List<YardstickPDFConditionDBEntity> GetYardstickPDFConditions(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode)
        {
            return ModelHelper.Read(connection => new YardstickPDFConditionDao(connection).Select(year, month, revision, ordererCategoryCode, standardCategoryCode));
        }

        public List<YardstickCommonTableDBEntity> GetYardstickCommonTables(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode)
        {
            return ModelHelper.Read(connection => new YardstickCommonTableDao(connection).Select(year, month, revision, ordererCategoryCode, standardCategoryCode));
        }
    }
}
