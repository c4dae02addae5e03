/*
 * Gives access to the expense kind master, organised by version keyed by year, month and revision.
 * Version rows can be listed, inserted and deleted, and the highest revision for a year and month
 * can be read; everything else is read-only. Each method builds its DAO on the connection supplied
 * by ModelHelper.Read or ModelHelper.Write and returns its list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 経費区分のモデル
    /// </summary>
    public class ExpenseKindModel
    {
        public List<ExpenseKindYearsDBEntity> GetExpenseKindYears()
        {
            return ModelHelper.Read(connection => new ExpenseKindYearsDao(connection).Select());
        }

        public short GetExpenseKindYearsMaxRevision(string year, string month)
        {
            return ModelHelper.Read(connection => new ExpenseKindYearsDao(connection).SelectMaxRevision(year, month));
        }

        public void EntryExpenseKindYears(ExpenseKindYearsDBEntity entity)
        {
            ModelHelper.Write((connection, transaction) =>
            {
                new ExpenseKindYearsDao(connection).Insert(entity);
            });
        }

        public void DeleteExpenseKindYears(string year, string month, short revision)
        {
            ModelHelper.Write((connection, transaction) =>
            {
                new ExpenseKindYearsDao(connection).Delete(year, month, revision);
            });
        }

        public List<ExpenseKindCategoryDBEntity> GetExpenseKindCategories(string year, string month, short revision)
        {
            return ModelHelper.Read(connection => new ExpenseKindCategoryDao(connection).Select(year, month, revision));
        }

        /// <summary>
        /// Categories are read per version. Kinds, hierarchies and common tables add a category
        /// code to the version key, so they need a category code of the kind returned by
        /// GetExpenseKindCategories.
        /// </summary>
        public List<ExpenseKindDBEntity> GetExpenseKinds(string year, string month, short revision, string categoryCode)
        {
            return ModelHelper.Read(connection => new ExpenseKindDao(connection).Select(year, month, revision, categoryCode));
        }

        public List<ExpenseKindHierarchyDBEntity> GetExpenseKindHierarchies(string year, string month, short revision, string categoryCode)
        {
            return ModelHelper.Read(connection => new ExpenseKindHierarchyDao(connection).Select(year, month, revision, categoryCode));
        }

        public List<ExpenseKindCommonTableDBEntity> GetExpenseKindCommonTables(string year, string month, short revision, string categoryCode)
        {
            return ModelHelper.Read(connection => new ExpenseKindCommonTableDao(connection).Select(year, month, revision, categoryCode));
        }
    }
}
