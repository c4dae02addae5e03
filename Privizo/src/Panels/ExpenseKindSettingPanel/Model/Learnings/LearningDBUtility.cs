/*
 * Reads and writes the per-expense-kind learning data in the local SQLite database through Entity
 * Framework. Each public method opens and disposes its own context, so no state is shared between
 * calls. Rows are always found by the same five-part key: year, month, revision, category code and
 * expense kind code. Saves replace everything for a key by deleting the matching rows, adding the
 * new ones, then calling SaveChanges once, so the removal and the insertion are committed
 * together. Queries are materialised with ToArray before the context closes.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Privizo.Core.Entities.Expenses;
using Privizo.Panels.ExpenseKindSettingPanel.Entities;
using Privizo.Panels.ExpenseKindSettingPanel.Types;
using Privizo.SQLite.CodeFirst.DBContexts;
using Privizo.SQLite.CodeFirst.DBEntities;

namespace Privizo.Panels.ExpenseKindSettingPanel.Model.Learnings
{
    /// <summary>
    /// 経費種別のDB学習データに関するメソッドを汎用化したクラス
    /// </summary>
    static class LearningDBUtility
    {
        /// <summary>
        /// DBの最適化を行う（DBのサイズ縮小）
        /// DBの様々な最適化処理があるが、今回は断片化したデータを再編成する。
        /// メリット：DBのサイズが縮小し、管理画面からのロードスピードが向上することを確認済み。
        /// デメリット：最適化処理をかけるたびにDBにアクセスするので、速度が遅くなる。
        /// </summary>
        public static void OptimizeExpenseKindLearning()
        {
            using (ExpenseKindLearningDbContext db = new ExpenseKindLearningDbContext())
            {
                // SQLite refuses VACUUM inside a transaction, so Entity Framework is told not to
                // wrap the command in one.
                db.Database.ExecuteSqlCommand(TransactionalBehavior.DoNotEnsureTransaction, @"VACUUM;");
            }
        }

        #region ExpenseKindLearningMode

        /// <summary>
        /// 経費種別の学習モードを取得する
        /// </summary>
        /// <param name="expenseKindKey"></param>
        /// <returns></returns>
        public static ExpenseKindLearningModeEntity GetExpenseKindLearningMode(ExpenseKindKeyEntity expenseKindKey)
        {
            if (expenseKindKey == null)
                throw new System.ArgumentNullException();

            using (ExpenseKindLearningDbContext db = new ExpenseKindLearningDbContext())
            {
                // All rows for the key are loaded but only the first is used. With no ordering,
                // which row wins among duplicates is up to the query.
                var entities = db.ExpenseKindLearningModes.GetLearningModes(expenseKindKey);
                var entity = entities.FirstOrDefault();
                if (entity != null)
                {
                    return new ExpenseKindLearningModeEntity(entity);
                }
                else
                {
                    // With no stored row, the default modes are returned instead of null, so
                    // callers need no null check.
                    return new ExpenseKindLearningModeEntity(ExpenseKindLearningType.Default, ExpenseKindRecommendLearningType.Default);
                }
            }
        }

        /// <summary>
        /// 経費種別学習モードを保存する
        /// </summary>
        /// <param name="expenseKindKey"></param>
        /// <param name="mode"></param>
        public static int SaveExpenseKindLearningMode(ExpenseKindKeyEntity expenseKindKey, ExpenseKindLearningType mode, ExpenseKindRecommendLearningType recommendMode)
        {
            if (expenseKindKey == null)
                throw new System.ArgumentNullException();

            using (ExpenseKindLearningDbContext db = new ExpenseKindLearningDbContext())
            {
                // Removal and insertion are only tracked here. Nothing reaches the database until
                // SaveChanges.
                DeleteExpenseKindLearningModeRow(db, expenseKindKey);
                InsertExpenseKindLearningModeRow(db, expenseKindKey, mode, recommendMode);
                // Returns the count of affected rows. Example: the first save for a key gives 1,
                // and replacing one existing row gives 2 (one delete plus one insert).
                return db.SaveChanges();
            }
        }

        static IEnumerable<ExpenseKindLearningModeDBEntity> GetLearningModes(this DbSet<ExpenseKindLearningModeDBEntity> dbset, ExpenseKindKeyEntity expenseKindKey)
        {
            // The Where is translated to SQL. ToArray runs it immediately, so later Count and
            // FirstOrDefault calls work in memory without querying again.
            return dbset
                .Where(x =>
                    x.ExpenseKindYear == expenseKindKey.ExpenseKindYear &&
                    x.ExpenseKindMonth == expenseKindKey.ExpenseKindMonth &&
                    x.ExpenseKindRevision == expenseKindKey.ExpenseKindRevision &&
                    x.ExpenseKindCategoryCode == expenseKindKey.ExpenseKindCategoryCode &&
                    x.ExpenseKindCode == expenseKindKey.ExpenseKindCode
                ).ToArray();
        }

        static void InsertExpenseKindLearningModeRow(ExpenseKindLearningDbContext db, ExpenseKindKeyEntity expenseKindKey, ExpenseKindLearningType mode, ExpenseKindRecommendLearningType recommendMode)
        {
            var entity = new ExpenseKindLearningModeDBEntity
            {
                ExpenseKindYear = expenseKindKey.ExpenseKindYear,
                ExpenseKindMonth = expenseKindKey.ExpenseKindMonth,
                ExpenseKindRevision = expenseKindKey.ExpenseKindRevision,
                ExpenseKindCategoryCode = expenseKindKey.ExpenseKindCategoryCode,
                ExpenseKindCode = expenseKindKey.ExpenseKindCode,
                Mode = (int)mode,
                RecommendMode = (int)recommendMode,
                UpdateDate = System.DateTime.Now.ToString(@"yyyy/MM/dd"),
            };

            db.ExpenseKindLearningModes.Add(entity);
        }

        static void DeleteExpenseKindLearningModeRow(ExpenseKindLearningDbContext db, ExpenseKindKeyEntity expenseKindKey)
        {
            var entities = db.ExpenseKindLearningModes.GetLearningModes(expenseKindKey);

            // Skips RemoveRange when nothing matches for the key.
            if (entities.Count() > 0)
            {
                db.ExpenseKindLearningModes.RemoveRange(entities);
            }
        }

        #endregion ExpenseKindLearningMode

        #region ExpenseKindLearningCondition

        /// <summary>
        /// 経費種別の条件テキスト値を取得する
        /// </summary>
        /// <param name="expenseKindKey"></param>
        /// <returns></returns>
        public static IEnumerable<ExpenseKindLearningConditionEntity> GetExpenseKindLearningConditions(ExpenseKindKeyEntity expenseKindKey)
        {
            if (expenseKindKey == null)
                throw new System.ArgumentNullException();

            using (ExpenseKindLearningDbContext db = new ExpenseKindLearningDbContext())
            {
                var entities = db.ExpenseKindLearningConditions.GetLearningConditions(expenseKindKey);
                // Both the query and the conversion finish before the context is disposed.
                return entities.Select(x => new ExpenseKindLearningConditionEntity(x)).ToArray();
            }
        }

        /// <summary>
        /// 経費種別学習条件エンティティを保存する
        /// </summary>
        /// <param name="expenseKindKey"></param>
        /// <param name="conditions"></param>
        public static int SaveExpenseKindLearningConditions(ExpenseKindKeyEntity expenseKindKey, IEnumerable<ExpenseKindConditionEntity> conditions)
        {
            if (expenseKindKey == null)
                throw new System.ArgumentNullException();

            if (conditions == null)
                throw new System.ArgumentNullException();

            using (ExpenseKindLearningDbContext db = new ExpenseKindLearningDbContext())
            {
                // Old rows go first. An empty conditions list therefore clears every learned
                // condition for the key, and the return value is the number of deleted rows.
                DeleteExpenseKindLearningConditionRows(db, expenseKindKey);
                var entities = ToConditionDBEntities(conditions, expenseKindKey);
                InsertExpenseKindLearningConditionRows(db, entities);
                return db.SaveChanges();
            }
        }

        /// <summary>
        /// Deletes every learned condition for the key and returns the number of rows removed; 0
        /// when none existed.
        /// </summary>
        public static int RemoveExpenseKindLearningConditions(ExpenseKindKeyEntity expenseKindKey)
        {
            if (expenseKindKey == null)
                throw new System.ArgumentNullException();

            using (ExpenseKindLearningDbContext db = new ExpenseKindLearningDbContext())
            {
                DeleteExpenseKindLearningConditionRows(db, expenseKindKey);
                return db.SaveChanges();
            }
        }

        static IEnumerable<ExpenseKindLearningConditionDBEntity> GetLearningConditions(this DbSet<ExpenseKindLearningConditionDBEntity> dbset, ExpenseKindKeyEntity expenseKindKey)
        {
            return dbset
                .Where(x =>
                    x.ExpenseKindYear == expenseKindKey.ExpenseKindYear &&
                    x.ExpenseKindMonth == expenseKindKey.ExpenseKindMonth &&
                    x.ExpenseKindRevision == expenseKindKey.ExpenseKindRevision &&
                    x.ExpenseKindCategoryCode == expenseKindKey.ExpenseKindCategoryCode &&
                    x.ExpenseKindCode == expenseKindKey.ExpenseKindCode
                    )
                .ToArray();
        }

        static void InsertExpenseKindLearningConditionRows(this ExpenseKindLearningDbContext db, IEnumerable<ExpenseKindLearningConditionDBEntity> entities)
        {
            // A null or empty input adds nothing.
            if (entities != null && entities.Count() > 0)
            {
                db.ExpenseKindLearningConditions.AddRange(entities);
            }
        }

        static void DeleteExpenseKindLearningConditionRows(this ExpenseKindLearningDbContext db, ExpenseKindKeyEntity expenseKindKey)
        {
            var entities = db.ExpenseKindLearningConditions.GetLearningConditions(expenseKindKey);
            if (entities.Count() > 0)
            {
                db.ExpenseKindLearningConditions.RemoveRange(entities);
            }
        }

        /// <summary>
        /// ExpenseKindLearningConditionDBConditionに変換
        /// </summary>
        /// <returns></returns>
        static IEnumerable<ExpenseKindLearningConditionDBEntity> ToConditionDBEntities(this IEnumerable<ExpenseKindConditionEntity> conditions, ExpenseKindKeyEntity expenseKindKey)
        {
            // Makes one row per condition. The key comes from expenseKindKey, not from the
            // condition. Example: ConditionItemValue "500" is stored as "500", while "" or null is
            // stored as null.
            return conditions
                .Select(x =>
                    new ExpenseKindLearningConditionDBEntity
                    {
                        ExpenseKindYear = expenseKindKey.ExpenseKindYear,
                        ExpenseKindMonth = expenseKindKey.ExpenseKindMonth,
                        ExpenseKindRevision = expenseKindKey.ExpenseKindRevision,
                        ExpenseKindCategoryCode = expenseKindKey.ExpenseKindCategoryCode,
                        ExpenseKindCode = expenseKindKey.ExpenseKindCode,
                        ConditionCode = x.ConditionCode,
                        Node = x.Node,
                        TextInputValue = string.IsNullOrEmpty(x.ConditionItemValue) ? null : x.ConditionItemValue,
                    }
                ).ToArray();
        }




        #endregion ExpenseKindLearningCondition
    }
}
