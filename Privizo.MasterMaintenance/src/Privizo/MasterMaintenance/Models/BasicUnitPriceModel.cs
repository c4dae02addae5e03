/*
 * Reads and writes basic unit price master data one version at a time, where a version is keyed by
 * year and month strings plus a short revision. Every method builds a DAO on the connection handed
 * in by ModelHelper.Read or ModelHelper.Write and returns or forwards its result unchanged, and
 * the class holds no state of its own. Version rows can be listed, inserted and deleted.
 * Categories of a version, and the prices, hierarchies and aggregate links of one category code in
 * that version, can only be read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 基礎単価のモデル
    /// </summary>
    public class BasicUnitPriceModel
    {
        public List<BasicUnitPriceYearsDBEntity> GetBasicUnitPriceYears()
        {
            return ModelHelper.Read(connection => new BasicUnitPriceYearsDao(connection).Select());
        }

        public short GetBasicUnitPriceYearsMaxRevision(string year, string month)
        {
            return ModelHelper.Read(connection => new BasicUnitPriceYearsDao(connection).SelectMaxRevision(year, month));
        }

        public void EntryBasicUnitPriceYears(BasicUnitPriceYearsDBEntity entity)
        {
            ModelHelper.Write((connection, transaction) =>
            {
                new BasicUnitPriceYearsDao(connection).Insert(entity);
            });
        }

        public void DeleteBasicUnitPriceYears(string year, string month, short revision)
        {
            ModelHelper.Write((connection, transaction) =>
            {
                new BasicUnitPriceYearsDao(connection).Delete(year, month, revision);
            });
        }

        public List<BasicUnitPriceCategoryDBEntity> GetBasicUnitPriceCategories(string year, string month, short revision)
        {
            return ModelHelper.Read(connection => new BasicUnitPriceCategoryDao(connection).Select(year, month, revision));
        }

        public List<BasicUnitPriceDBEntity> GetBasicUnitPrices(string year, string month, short revision, string categoryCode)
        {
            return ModelHelper.Read(connection => new BasicUnitPriceDao(connection).Select(year, month, revision, categoryCode));
        }

        public List<BasicUnitPriceHierarchyDBEntity> GetBasicUnitPriceHierarchies(string year, string month, short revision, string categoryCode)
        {
            return ModelHelper.Read(connection => new BasicUnitPriceHierarchyDao(connection).Select(year, month, revision, categoryCode));
        }

        public List<BasicUnitPriceToAggregateDBEntity> GetBasicUnitPricesToAggregates(string year, string month, short revision, string categoryCode)
        {
            // This DAO's Select result is turned into a List with ToList inside the read delegate,
            // because the return type is List while the other queries here need no conversion.
            return ModelHelper.Read(connection => new BasicUnitPriceToAggregateDao(connection).Select(year, month, revision, categoryCode).ToList());
        }
    }
}
