/*
 * Keeps, for each price table, a learning-mode row and a set of learned input-condition rows in a
 * local SQLite store reached through PriceTableLearningDbContext, and compacts that store on
 * request. A price table is identified by six fields: Year, Month, Revision, OrdererCategoryCode,
 * StandardCategoryCode and PriceTableCode. Every read and write matches on all six. Each public
 * method opens its own context and disposes it before returning, so no state is shared between
 * calls. Saves replace data rather than merge it: the private delete helper marks every matching
 * row for removal, new rows are added, and a single SaveChanges commits both steps together.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Privizo.Core.StackData;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Learnings;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.SQLite.CodeFirst.DBContexts;
using Privizo.SQLite.CodeFirst.DBEntities;

namespace Privizo.Function.DaikaHyouSentaku.Model.DbModel
{
    public static class LearningDBUtility
    {
        /// <summary>
        /// Runs SQLite VACUUM to rebuild the database file and reclaim space left by deleted rows.
        /// DoNotEnsureTransaction is required because Entity Framework otherwise wraps the command
        /// in a transaction, and SQLite refuses to VACUUM inside one.
        /// </summary>
        public static void OptimizePriceTableLearning()
        {
            using (var db = new PriceTableLearningDbContext())
            {
                db.Database.ExecuteSqlCommand(TransactionalBehavior.DoNotEnsureTransaction, "VACUUM;");
            }
        }

        #region Learning Mode

        public static PriceTableLearningModeEntity GetPriceTableLearningMode(PriceTablePrimaryKeyEntity primaryKey)
        {
            // The exception carries no parameter name, so callers see only a generic null-argument
            // message.
            if (primaryKey == null) throw new ArgumentNullException();

            using (var db = new PriceTableLearningDbContext())
            {
                // Save removes every matching row before adding one, so at most one row normally
                // exists and FirstOrDefault takes it.
                var row = db.PriceTableLearningModes.Where(x => (x.Year == primaryKey.Year) && (x.Month == primaryKey.Month) && (x.Revision == primaryKey.Revision) && (x.OrdererCategoryCode == primaryKey.OrdererCategoryCode) && (x.StandardCategoryCode == primaryKey.StandardCategoryCode) && (x.PriceTableCode == primaryKey.PriceTableCode)).FirstOrDefault();

                if (row != null) return new PriceTableLearningModeEntity(row);

                // A price table that was never saved reads as Learning with UseRecommend, so
                // callers always get a usable mode and never null.
                return new PriceTableLearningModeEntity(PriceTableLearningType.Learning, PriceTableRecommendLearningType.UseRecommend);
            }
        }

        public static int SavePriceTableLearningMode(PriceTablePrimaryKeyEntity primaryKey, PriceTableLearningType mode, PriceTableRecommendLearningType recommendMode)
        {
            if (primaryKey == null) throw new ArgumentNullException();

            using (var db = new PriceTableLearningDbContext())
            {
                // Deleting before inserting keeps one row per key. Nothing is written until
                // SaveChanges, so a failure leaves the old row in place.
                DeletePriceTableLearningModeRow(db, primaryKey);

                InsertPriceTableLearningModeRow(db, primaryKey, mode, recommendMode);

                // Returns the number of rows written. The first save for a key returns 1 (one
                // insert); a later save returns 2 (one delete plus one insert).
                return db.SaveChanges();
            }
        }

        private static void InsertPriceTableLearningModeRow(PriceTableLearningDbContext db, PriceTablePrimaryKeyEntity primaryKey, PriceTableLearningType mode, PriceTableRecommendLearningType recommendMode)
        {
            // The enums are stored as their int values and read back through the entity
            // constructor. The '/' in the date format is replaced by the current culture's date
            // separator, so the stored text depends on the machine's culture.
            var newEntity = new PriceTableLearningModeDBEntity
            {
                Year = primaryKey.Year,
                Month = primaryKey.Month,
                Revision = primaryKey.Revision,
                OrdererCategoryCode = primaryKey.OrdererCategoryCode,
                StandardCategoryCode = primaryKey.StandardCategoryCode,
                PriceTableCode = primaryKey.PriceTableCode,
                Mode = (int)mode,
                RecommendMode = (int)recommendMode,
                UpdateDate = DateTime.Now.ToString("yyyy/MM/dd")
            };

            db.PriceTableLearningModes.Add(newEntity);
        }

        private static void DeletePriceTableLearningModeRow(PriceTableLearningDbContext db, PriceTablePrimaryKeyEntity primaryKey)
        {
            // The query is materialised first so that RemoveRange receives tracked entities. When
            // no rows match, the helper changes nothing.
            var oldEntities = db.PriceTableLearningModes.Where(x => (x.Year == primaryKey.Year) && (x.Month == primaryKey.Month) && (x.Revision == primaryKey.Revision) && (x.OrdererCategoryCode == primaryKey.OrdererCategoryCode) && (x.StandardCategoryCode == primaryKey.StandardCategoryCode) && (x.PriceTableCode == primaryKey.PriceTableCode)).ToArray();
            if (oldEntities.Count() > 0) db.PriceTableLearningModes.RemoveRange(oldEntities);
        }

        #endregion

        #region Learning Condition

        public static IEnumerable<PriceTableLearningConditionEntity> GetPriceTableLearningConditions(PriceTablePrimaryKeyEntity primaryKey)
        {
            if (primaryKey == null) throw new ArgumentNullException();

            using (var db = new PriceTableLearningDbContext())
            {
                // The first ToArray runs the query in SQL, because the entity constructor cannot
                // be translated by LINQ to Entities. The second builds every result before the
                // context is disposed. A key with no rows yields an empty array.
                return db.PriceTableLearningConditions.Where(x => (x.Year == primaryKey.Year) && (x.Month == primaryKey.Month) && (x.Revision == primaryKey.Revision) && (x.OrdererCategoryCode == primaryKey.OrdererCategoryCode) && (x.StandardCategoryCode == primaryKey.StandardCategoryCode) && (x.PriceTableCode == primaryKey.PriceTableCode)).ToArray().Select(x => { return new PriceTableLearningConditionEntity(x); }).ToArray();
            }
        }

        /// <summary>
        /// 学習データを保存する
        /// </summary>
        /// <param name="primaryKey"></param>
        /// <param name="conditions"></param>
        /// <returns></returns>
        public static int SavePriceTableLearningConditions(PriceTablePrimaryKeyEntity primaryKey, IEnumerable<PriceTableLearningConditionEntity> conditions)
        {
            if (primaryKey == null) throw new ArgumentNullException();
            if (conditions == null) throw new ArgumentNullException();

            using (var db = new PriceTableLearningDbContext())
            {
                // Replace-all semantics: every existing condition for the key is removed, so
                // passing an empty sequence clears the learned conditions.
                DeletePriceTableLearningConditionRows(db, primaryKey);

                var dbEntities = new List<PriceTableLearningConditionDBEntity>();
                foreach (var item in conditions)
                {
                    // Each row takes its six key columns from the item itself, not from
                    // primaryKey. An item with a different key is stored under its own key.
                    var dbEntity = new PriceTableLearningConditionDBEntity
                    {
                        Year = item.Year,
                        Month = item.Month,
                        Revision = item.Revision,
                        OrdererCategoryCode = item.OrdererCategoryCode,
                        StandardCategoryCode = item.StandardCategoryCode,
                        PriceTableCode = item.PriceTableCode,
                        ConditionCode = item.ConditionCode,
                        Node = item.Node,
                        TextInputValue = item.TextInputValue,
                        BasicUnitPriceCode = item.BasicUnitPriceCode,
                        Name = item.Name,
                        StandardName = item.StandardName,
                        Quantity = item.Quantity,
                        Unit = item.Unit,
                        UnitPrice = item.UnitPrice
                    };

                    dbEntities.Add(dbEntity);
                }

                // The guard skips AddRange when conditions is empty, so only the deletions are
                // committed.
                if (dbEntities.Count() > 0) InsertPriceTableLearningConditionRows(db, dbEntities);

                return db.SaveChanges();
            }
        }

        public static int RemovePriceTableLearningConditions(PriceTablePrimaryKeyEntity primaryKey)
        {
            if (primaryKey == null) throw new ArgumentNullException();

            using (var db = new PriceTableLearningDbContext())
            {
                DeletePriceTableLearningConditionRows(db, primaryKey);

                // Returns the number of rows deleted, which is 0 when the key had no conditions.
                return db.SaveChanges();
            }
        }

        private static void InsertPriceTableLearningConditionRows(PriceTableLearningDbContext db, IEnumerable<PriceTableLearningConditionDBEntity> entities)
        {
            db.PriceTableLearningConditions.AddRange(entities);
        }

        private static void DeletePriceTableLearningConditionRows(PriceTableLearningDbContext db, PriceTablePrimaryKeyEntity primaryKey)
        {
            var deleteTargets = db.PriceTableLearningConditions.Where(x => (x.Year == primaryKey.Year) && (x.Month == primaryKey.Month) && (x.Revision == primaryKey.Revision) && (x.OrdererCategoryCode == primaryKey.OrdererCategoryCode) && (x.StandardCategoryCode == primaryKey.StandardCategoryCode) && (x.PriceTableCode == primaryKey.PriceTableCode)).ToArray();
            if (deleteTargets.Count() > 0) db.PriceTableLearningConditions.RemoveRange(deleteTargets);
        }

        #endregion
    }
}
