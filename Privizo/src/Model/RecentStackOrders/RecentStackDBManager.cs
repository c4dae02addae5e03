/*
 * Reads and writes the recent-stack history and its limit in a SQLite database through an Entity
 * Framework context, with price tables and basic unit prices kept in separate tables. Each
 * instance owns one context and disposes it with itself, so callers wrap it in using. Every method
 * catches all exceptions and writes the message to the console. As a result, a failed read looks
 * like an empty history or an unset limit, and a failed save leaves no error for the caller.
 * Histories are returned oldest first, which is the order RecentStackedItemQueue keeps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Model.DocumentRegistration;
using Privizo.SQLite.CodeFirst.DBContexts;
using Privizo.SQLite.CodeFirst.DBEntities;
using Privizo.Types;

namespace Privizo.Model.RecentStackOrders
{
    public sealed class RecentStackDBManager : IDisposable
    {
        /// <summary>
        /// Created in the constructor and released only by Dispose.
        /// </summary>
        private RecentStackHistoryDbContext Db { get; }

        public RecentStackDBManager()
        {
            Db = new RecentStackHistoryDbContext();
        }

        public void Dispose()
        {
            Db.Dispose();
        }

        public void Optimize()
        {
            try
            {
                // SQLite does not allow VACUUM inside a transaction, and by default
                // ExecuteSqlCommand opens one, so DoNotEnsureTransaction is needed.
                Db.Database.ExecuteSqlCommand(System.Data.Entity.TransactionalBehavior.DoNotEnsureTransaction, "VACUUM;");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// 代価表の近スタック表示最大数を取得する。
        /// </summary>
        /// <returns></returns>
        public int? GetPriceTableMaxItems()
        {
            try
            {
                // Only the first settings row is read, and the save methods always write exactly
                // one row, with Sequence 1.
                var setting = Db.PriceTableRecentStackHistorySettings.FirstOrDefault();
                // Null when no settings row exists yet, and Initialize then keeps the queue's
                // existing limit.
                return setting?.MaxItems;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 代価表の近スタック履歴を取得する。
        /// </summary>
        /// <returns></returns>
        public IEnumerable<RecentStackedItem> GetPriceTableRecentStackedItems()
        {
            try
            {
                // ToArray loads the rows before Select, so the Kind conversion and the constructor
                // run in memory rather than being turned into SQL. A stored row with an empty Code
                // makes RecentStackedItem throw, and the catch then returns an empty history.
                return Db.PriceTableRecentStackedItems
                    .ToArray()
                    .Select(x => new RecentStackedItem(x.Code, x.DisplayCode, x.Kind.ToEnum(KeywordComplementItemKindType.DEFAULT), x.LatestStackedDateTime))
                    .OrderBy(x => x.LatestStackedDateTime)
                    .ToArray();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return Enumerable.Empty<RecentStackedItem>();
            }
        }

        /// <summary>
        /// 代価表の近スタック履歴を保存する
        /// </summary>
        /// <param name="maxItems">最大保存数</param>
        /// <param name="items"></param>
        public void SavePriceTableRecents(int maxItems, IEnumerable<RecentStackedItem> items)
        {
            try
            {
                // The whole history is replaced: all settings rows and item rows are removed, then
                // one settings row and the given items are added, and a single SaveChanges commits
                // it all.
                Db.PriceTableRecentStackHistorySettings.RemoveRange(Db.PriceTableRecentStackHistorySettings);
                Db.PriceTableRecentStackedItems.RemoveRange(Db.PriceTableRecentStackedItems);
                Db.PriceTableRecentStackHistorySettings.Add(new PriceTableRecentStackHistorySettingDBEntity()
                {
                    Sequence = 1,
                    MaxItems = maxItems
                });
                // The items are turned into entities once, before AddRange, so a lazily built
                // sequence is not run twice.
                var entities = items
                    .Select(item => new PriceTableRecentStackedItemDBEntity()
                    {
                        Code = item.Code,
                        DisplayCode = item.DisplayCode,
                        Kind = item.Kind.ToInt(),
                        LatestStackedDateTime = item.LatestStackedDateTime
                    })
                    .ToArray();
                Db.PriceTableRecentStackedItems.AddRange(entities);
                Db.SaveChanges();
            }
            catch (Exception ex)
            {
                // If the save fails, the error is only written to the console, so the caller
                // cannot tell it apart from success.
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// 基礎単価の近スタック表示最大数を取得する。
        /// </summary>
        /// <returns></returns>
        public int? GetBasicUnitPriceMaxItems()
        {
            try
            {
                // Same single-row rule as the price table limit, read from the basic unit price
                // settings table.
                var setting = Db.BasicUnitPriceRecentStackHistorySettings.FirstOrDefault();
                return setting?.MaxItems;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 基礎単価の近スタック履歴を取得する。
        /// </summary>
        /// <returns></returns>
        public IEnumerable<RecentStackedItem> GetBasicUnitPriceRecentStackedItems()
        {
            try
            {
                // Same loading and oldest-first order as the price table history, and one bad row
                // here also empties the whole result.
                return Db.BasicUnitPriceRecentStackedItems
                    .ToArray()
                    .Select(x => new RecentStackedItem(x.Code, x.DisplayCode, x.Kind.ToEnum(KeywordComplementItemKindType.DEFAULT), x.LatestStackedDateTime))
                    .OrderBy(x => x.LatestStackedDateTime)
                    .ToArray();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return Enumerable.Empty<RecentStackedItem>();
            }
        }

        /// <summary>
        /// 基礎単価の近スタック履歴を保存する
        /// </summary>
        /// <param name="maxItems">最大保存数</param>
        /// <param name="items"></param>
        public void SaveBasicUnitPriceRecents(int maxItems, IEnumerable<RecentStackedItem> items)
        {
            try
            {
                // Same replace-everything save as the price table history, applied to the basic
                // unit price tables.
                Db.BasicUnitPriceRecentStackHistorySettings.RemoveRange(Db.BasicUnitPriceRecentStackHistorySettings);
                Db.BasicUnitPriceRecentStackedItems.RemoveRange(Db.BasicUnitPriceRecentStackedItems);
                Db.BasicUnitPriceRecentStackHistorySettings.Add(new BasicUnitPriceRecentStackHistorySettingDBEntity()
                {
                    Sequence = 1,
                    MaxItems = maxItems
                });
                var entities = items
                    .Select(item => new BasicUnitPriceRecentStackedItemDBEntity()
                    {
                        Code = item.Code,
                        DisplayCode = item.DisplayCode,
                        Kind = item.Kind.ToInt(),
                        LatestStackedDateTime = item.LatestStackedDateTime
                    })
                    .ToArray();
                Db.BasicUnitPriceRecentStackedItems.AddRange(entities);
                Db.SaveChanges();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}
