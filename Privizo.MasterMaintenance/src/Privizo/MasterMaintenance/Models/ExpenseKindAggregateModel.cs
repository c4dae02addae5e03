/*
 * Manages expense kind aggregate versions keyed by year, month and revision. It lists and inserts
 * version rows, reads the highest revision for a year and month, and reads the aggregates of one
 * version. A version is removed through DeleteExpenseKindAggregateRelationData, which clears the
 * version row and three related tables inside a single ModelHelper.Write call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 経費区分集計のモデル
    /// </summary>
    public class ExpenseKindAggregateModel
    {
        public List<ExpenseKindAggregateYearsDBEntity> GetExpenseKindAggregateYears()
        {
            return ModelHelper.Read(connection => new ExpenseKindAggregateYearsDao(connection).Select());
        }

        public short GetExpenseKindAggregateYearsMaxRevision(string year, string month)
        {
            return ModelHelper.Read(connection => new ExpenseKindAggregateYearsDao(connection).SelectMaxRevision(year, month));
        }

        public void EntryExpenseKindAggregateYears(ExpenseKindAggregateYearsDBEntity entity)
        {
            ModelHelper.Write((connection, transaction) =>
            {
                new ExpenseKindAggregateYearsDao(connection).Insert(entity);
            });
        }

        public List<ExpenseKindAggregateDBEntity> GetExpenseKindAggregates(string year, string month, short revision)
        {
            return ModelHelper.Read(connection => new ExpenseKindAggregateDao(connection).Select(year, month, revision));
        }

        /// <summary>
        /// 経費区分集計の年月と、その版の集計・PDF照合正規表現・内訳への付与を削除します。
        /// </summary>
        public void DeleteExpenseKindAggregateRelationData(string year, string month, short revision)
        {
            // All four deletes share one Write delegate and run in the order shown. Only
            // LoadDetailToExpenseKindAggregateDao is given the transaction as well as the
            // connection.
            ModelHelper.Write((connection, transaction) =>
            {
                new ExpenseKindAggregateYearsDao(connection).Delete(year, month, revision);
                new ExpenseKindAggregateDao(connection).Delete(year, month, revision);
                new ExpenseKindAggregatePDFMatchingRegularExpressionDao(connection).Delete(year, month, revision);
                new LoadDetailToExpenseKindAggregateDao(connection, transaction).Delete(year, month, revision);
            });
        }
    }
}
