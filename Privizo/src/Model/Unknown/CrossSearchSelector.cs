/*
 * Cross-searches price tables and basic unit prices, then serves the matches in pages. Select runs
 * the search on a background task and caches the raw items in ResultItems. Select, More and
 * ChangeStackType each filter that cache by kind, order it through the recent-stack orderer, and
 * cut it into pages of 100, with Limit recording how many items have been handed out. More and
 * ChangeStackType need a prior Select and throw otherwise. Dispose drops the cache, so they throw
 * again until Select is called.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Privizo.Core.Entities.Construction;
using Privizo.Core.StackData;
using Privizo.Model.DocumentRegistration;
using Privizo.Model.RecentStackOrders;

namespace Privizo.Model.Unknown
{
    public sealed class CrossSearchSelector : IDisposable
    {
        /// <summary>
        /// Page size, which is also the step by which Limit advances.
        /// </summary>
        private const int LimitOffset = 100;

        /// <summary>
        /// Number of items already returned for the current filter. Select and ChangeStackType
        /// reset it, and More advances it.
        /// </summary>
        private int Limit { get; set; }
        private IEnumerable<int> CurrentItemKinds { get; set; } = Enumerable.Empty<int>();

        private ConstructionEntity Construction { get; }
        private CrossSearchRecentStackOrderer CrossSearchRecentStackOrderer { get; }
        private ReadOnlyCollection<ICrossSearchItem> ResultItems { get; set; }

        public CrossSearchSelector(ConstructionEntity construction, CrossSearchRecentStackOrderer crossSearchRecentStackOrderer)
        {
            Construction = construction ?? throw new ArgumentNullException();
            CrossSearchRecentStackOrderer = crossSearchRecentStackOrderer ?? throw new ArgumentNullException();
        }

        public async Task<CrossSearchResult> Select(string searchWord, IEnumerable<int> searchItemKinds, CancellationToken cancellationToken)
        {
            Limit = 0;
            CurrentItemKinds = searchItemKinds ?? throw new ArgumentNullException();

            // An empty word caches an empty list rather than null, so More and ChangeStackType
            // still work afterwards and return empty pages.
            if (string.IsNullOrEmpty(searchWord))
            {
                ResultItems = new List<ICrossSearchItem>().AsReadOnly();
                return CrossSearchResult.Empty;
            }

            // If the token is already cancelled before the task starts, awaiting it throws
            // OperationCanceledException instead of returning.
            ResultItems = await CreateData(Construction, searchWord, cancellationToken);

            if (cancellationToken.IsCancellationRequested)
            {
                return CrossSearchResult.Empty;
            }

            // Null means the background search failed or was cancelled partway. ResultItems then
            // stays null, so a later More throws.
            if (ResultItems == null)
            {
                return CrossSearchResult.Empty;
            }

            var allFilteredItems = GetFilteredItems(ResultItems, CurrentItemKinds, CrossSearchRecentStackOrderer);
            var firstPartItems = GetPartItems(allFilteredItems, 0, LimitOffset);
            // Worked example with 250 filtered items: this page holds 100 and Limit becomes 100.
            // More then returns items 101–200 (Limit 200), then the last 50 (Limit 250), and after
            // that empty pages with Limit unchanged.
            Limit = Math.Min(firstPartItems.Count(), LimitOffset);
            return new CrossSearchResult(firstPartItems, allFilteredItems.Count());
        }

        public CrossSearchResult More()
        {
            if (ResultItems == null)
            {
                throw new Exception("検索未実行のため追加取得不可");
            }

            // The whole cache is re-filtered and re-ordered on every call rather than stored, and
            // the total count is recomputed from that result.
            var allFilteredItems = GetFilteredItems(ResultItems, CurrentItemKinds, CrossSearchRecentStackOrderer);
            var morePartItems = GetPartItems(allFilteredItems, Limit, LimitOffset);
            Limit += Math.Min(morePartItems.Count(), LimitOffset);
            return new CrossSearchResult(morePartItems, allFilteredItems.Count());
        }

        public CrossSearchResult ChangeStackType(IEnumerable<int> searchItemKinds)
        {
            if (ResultItems == null)
            {
                throw new Exception("検索未実行のため種別変更不可");
            }

            // Switching kinds restarts paging from zero but reuses the cached search, so no
            // database is queried again.
            CurrentItemKinds = searchItemKinds ?? throw new ArgumentNullException();

            var allFilteredItems = GetFilteredItems(ResultItems, CurrentItemKinds, CrossSearchRecentStackOrderer);
            var firstPartItems = GetPartItems(allFilteredItems, 0, LimitOffset);
            Limit = Math.Min(firstPartItems.Count(), LimitOffset);
            return new CrossSearchResult(firstPartItems, allFilteredItems.Count());
        }

        private static IEnumerable<CrossSearchItemAdapter> GetFilteredItems(IEnumerable<ICrossSearchItem> totalItems, IEnumerable<int> searchItemKinds, CrossSearchRecentStackOrderer orderer)
        {
            // Keeps only items whose kind number is in the list, so an empty kind list yields no
            // items. ToArray evaluates the filter once before ordering.
            var filteringItems = totalItems
                .Where(x => searchItemKinds.Contains(x.Kind.ToInt()))
                .ToArray();

            return orderer.GetOrderedItems(filteringItems, true);
        }

        private static IEnumerable<CrossSearchItemAdapter> GetPartItems(IEnumerable<CrossSearchItemAdapter> sources, int skip, int take)
        {
            // Materialises the page so that the Count() calls made by the caller and by
            // CrossSearchResult do not enumerate the source again.
            return sources.Skip(skip).Take(take).ToArray();
        }

        private static Task<ReadOnlyCollection<ICrossSearchItem>> CreateData(ConstructionEntity construction, string searchWord, CancellationToken cancellationToken)
        {
            if (string.IsNullOrEmpty(searchWord))
            {
                throw new Exception("検索キーワード無し");
            }

            return Task.Run(() =>
            {
                try
                {
                    var list = new List<ICrossSearchItem>();

                    // Without a selected price-table standard the search cannot run; the thrown
                    // exception is caught below and turns into a null result.
                    var priceTableStandard = construction.UnitPriceKind.SelectedPriceTableStandard;
                    if (priceTableStandard == null)
                    {
                        throw new Exception();
                    }

                    list.AddRange(construction.PriceTableAccessor.GetPriceTableListBySearch(priceTableStandard, searchWord, cancellationToken));

                    // Checked between the two sources so that a cancelled search returns null
                    // instead of a partial list.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return null;
                    }

                    list.AddRange(construction.BasicUnitPriceAccessor.GetBasicUnitPriceListBySearch(searchWord, cancellationToken));

                    if (cancellationToken.IsCancellationRequested)
                    {
                        return null;
                    }

                    return list.AsReadOnly();
                }
                catch (Exception ex)
                {
                    // Every failure returns null. Only errors other than cancellation are written
                    // to the console.
                    if (!(ex is OperationCanceledException))
                    {
                        Console.WriteLine(ex.Message);
                    }

                    return null;
                }
            }, cancellationToken);
        }

        public void Dispose()
        {
            // Releases the cached items. Any later More or ChangeStackType throws until Select
            // runs again.
            ResultItems = null;
        }
    }
}
