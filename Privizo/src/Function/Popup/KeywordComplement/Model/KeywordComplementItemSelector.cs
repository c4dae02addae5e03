/*
 * Offers keyword-completion suggestions from price table and basic unit price items. The first
 * search loads these items once on a background thread and keeps them in KeywordItems for later
 * searches. Each search keeps the items whose DisplayCode starts with the search word, ignoring
 * case, and whose kind is among the chosen kinds, ranks them through the recent-use orderer and
 * returns a page of at most 100. Select sets the word, the kinds and the match count and returns
 * the first page. SelectMore continues from Limit with that same state, so Select must run first;
 * before it, no item can match. Dispose drops the cache, so a later search loads it again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

using GongSolutions.Wpf.DragDrop;

using Prism.Mvvm;

using ActiproSoftware.Windows.Controls.DataGrid.Models.Scrolling;

using Privizo.Common;
using Privizo.Core.Entities.Construction;
using Privizo.Core.StackData;
using Privizo.Core.UndoRedo;
using Privizo.Function.Popup.KeywordComplement.View;
using Privizo.Model;
using Privizo.Model.DocumentRegistration;
using Privizo.Model.KeywordComplement;
using Privizo.Model.RecentStackOrders;
using Privizo.Types;

namespace Privizo.Function.Popup.KeywordComplement.Model
{
    /// <summary>
    /// キーワード補完の選定で使用するクラス.
    /// </summary>
    public class KeywordComplementItemSelector : IDisposable
    {
        /// <summary>
        /// The construction
        /// </summary>
        private readonly ConstructionEntity construction;

        /// <summary>
        /// 取得上限数初期値.
        /// </summary>
        public static readonly int LimitOffset = 100;

        /// <summary>
        /// To detect redundant calls
        /// </summary>
        private bool disposedValue;

        /// <summary>
        /// 取得上限数.
        /// </summary>
        public int Limit { get; private set; }

        /// <summary>
        /// テーブルの取得件数
        /// </summary>
        public int CurrentTableCount { get; private set; }

        /// <summary>
        /// 最近使用した項目並び替え情報.
        /// </summary>
        private KeywordComplementRecentStackOrderer KeywordComplementRecentStackOrderer { get; }

        /// <summary>
        /// キーワード補完の項目
        /// </summary>
        private ReadOnlyCollection<IKeywordComplementItem> KeywordItems { get; set; }

        /// <summary>
        /// 前方一致ワード.
        /// </summary>
        public string CurrentSearchWord { get; private set; } = string.Empty;

        /// <summary>
        /// 選択された項目の種類.
        /// </summary>
        public IEnumerable<int> CurrentSearchItemKinds { get; private set; } = Enumerable.Empty<int>();

        /// <summary>
        /// Counts the searches that got past the empty-word check, so that one still loading knows
        /// when a newer one has started.
        /// </summary>
        private int selectSequence;

        /// <summary>
        /// Initializes a new instance of the <see cref="KeywordComplementItemSelector"/> class.
        /// </summary>
        /// <param name="construction">施工.</param>
        /// <param name="keywordComplementRecentStackOrderer">キーワード補完の最近使用した項目.</param>
        /// <exception cref="System.ArgumentNullException">construction / keywordComplementRecentStackOrderer</exception>
        public KeywordComplementItemSelector(ConstructionEntity construction, KeywordComplementRecentStackOrderer keywordComplementRecentStackOrderer)
        {
            // Null arguments are rejected, and Limit starts at one page size until the first
            // search sets it.
            this.construction = construction ?? throw new ArgumentNullException(nameof(construction));
            this.KeywordComplementRecentStackOrderer = keywordComplementRecentStackOrderer ?? throw new ArgumentNullException(nameof(keywordComplementRecentStackOrderer));
            this.Limit = LimitOffset;
        }

        /// <summary>
        /// 選択された前方一致ワードに該当する項目を取得する.
        /// </summary>
        /// <param name="searchWordForward">選択された前方一致ワード.</param>
        /// <param name="searchItemKinds">選択された項目の種類.</param>
        /// <param name="cancellationToken">キャンセルトークン.</param>
        /// <returns>
        /// 選択された前方一致ワードに該当する項目.
        /// </returns>
        public async Task<KeywordComplementSearchResult> Select(
                string searchWordForward,
                IEnumerable<int> searchItemKinds,
                CancellationToken cancellationToken)
        {
            // An empty or null word returns an empty result before any loading, and it leaves the
            // previous word, kinds, count and Limit unchanged.
            if (string.IsNullOrEmpty(searchWordForward))
            {
                return KeywordComplementSearchResult.Empty;
            }

            var sequence = ++this.selectSequence;
            // Items load once and are reused by every later search until Dispose clears them.
            if (this.KeywordItems == null)
            {
                this.KeywordItems = await CreateData(this.construction, cancellationToken);
                // CreateData yields null when cancelled mid-load or when loading fails, so the
                // cache stays unset and the next call tries again.
                if (cancellationToken.IsCancellationRequested)
                {
                    return KeywordComplementSearchResult.Empty;
                }
            }

            // A newer search started while this one was loading; its word, kinds and paging stand.
            if (sequence != this.selectSequence)
            {
                return KeywordComplementSearchResult.Empty;
            }

            // Null kinds become an empty array, and the kind filter then matches nothing.
            this.CurrentSearchItemKinds = searchItemKinds ?? new List<int>().ToArray();
            // The word is upper-cased here, and SelectItems and CountItems upper-case DisplayCode,
            // which makes the prefix match case-insensitive.
            this.CurrentSearchWord = searchWordForward.ToUpper();
            // The total counts every match, not just one page, and each result of Select and
            // SelectMore reports it.
            this.CurrentTableCount = CountItems();

            // A new search always starts paging from the first ranked item.
            var answer = this.SelectItems(
                    0,
                    LimitOffset);
            // Limit becomes the number of items handed out so far. With 37 matches it becomes 37;
            // with 250 matches it becomes 100.
            this.Limit = answer.Count() < LimitOffset ? answer.Count() : LimitOffset;
            return new KeywordComplementSearchResult(answer, this.CurrentTableCount);
        }

        /// <summary>
        /// 選択された前方一致ワードに該当する項目をもっと取得する.
        /// </summary>
        /// <param name="cancellationToken">キャンセルトークン.</param>
        /// <returns>
        /// 選択された前方一致ワードに該当する項目.
        /// </returns>
        public async Task<KeywordComplementSearchResult> SelectMore(CancellationToken cancellationToken)
        {
            if (this.KeywordItems == null)
            {
                this.KeywordItems = await CreateData(this.construction, cancellationToken);
                if (cancellationToken.IsCancellationRequested)
                {
                    return KeywordComplementSearchResult.Empty;
                }
            }

            // Paging resumes after the items already returned. With 250 matches, this call gives
            // items 100–199 and then 200–249; later calls return none and leave Limit at 250.
            var skip = this.Limit;
            var answer = this.SelectItems(skip, LimitOffset);
            // Limit grows by the size of the returned page, so it never passes the match count.
            this.Limit += answer.Count() < LimitOffset ? answer.Count() : LimitOffset;
            return new KeywordComplementSearchResult(answer, this.CurrentTableCount);
        }

        /// <summary>
        /// 選択された前方一致ワードに該当する項目を取得する.
        /// </summary>
        /// <param name="skip">先頭から飛ばす件数.</param>
        /// <param name="take">取得する件数.</param>
        /// <returns>
        /// 選択された前方一致ワードに該当する項目.
        /// </returns>
        private IEnumerable<KeywordComplementItemAdapter> SelectItems(int skip, int take)
        {
            // If the cache is still null because loading failed, this becomes an empty sequence
            // instead of throwing.
            var selectedItems = this.KeywordItems
                    ?.Where(x => x.DisplayCode.ToUpper().StartsWith(this.CurrentSearchWord) && this.CurrentSearchItemKinds.Contains(x.Kind.ToInt()))
                    .ToArray()
                    ?? Enumerable.Empty<IKeywordComplementItem>();
            // The full match set is ranked again on every call, and the page is cut from that
            // ranked order rather than from load order.
            var selectedItemRanks = this.KeywordComplementRecentStackOrderer.GetOrderedItems(selectedItems, true);

            return selectedItemRanks
                    .Skip(skip)
                    .Take(take)
                    .ToArray();
        }

        /// <summary>
        /// Counts the items.
        /// </summary>
        /// <returns>前方一致ワードと項目の種類に該当する件数.</returns>
        private int CountItems()
        {
            // This uses the same filter as SelectItems, and the two must stay in step so the
            // reported total agrees with what paging can return.
            var selectedItems = this.KeywordItems;
            if (selectedItems == null)
            {
                // With no loaded items there are no matches.
                return 0;
            }

            var checkedItems = selectedItems.Where(x => x.DisplayCode.ToUpper().StartsWith(this.CurrentSearchWord) && this.CurrentSearchItemKinds.Contains(x.Kind.ToInt())).ToArray();
            return checkedItems.Count();
        }

        /// <summary>
        /// キーワード補完の選択肢を作成する.
        /// </summary>
        /// <param name="construction">施工.</param>
        /// <param name="cancellationToken">キャンセルトークン.</param>
        /// <returns>
        /// キーワード補完の選択肢.
        /// </returns>
        private static Task<ReadOnlyCollection<IKeywordComplementItem>> CreateData(
                ConstructionEntity construction,
                CancellationToken cancellationToken)
        {
            // Task.Run with the token does not start the work if the token is already cancelled.
            // The awaiting caller then gets an OperationCanceledException instead of null.
            return Task.Run<ReadOnlyCollection<IKeywordComplementItem>>(() =>
            {
                try
                {
                    var keywordItems = new List<IKeywordComplementItem>();

                    // 単価表
                    var selectedPriceTableStandard = construction.UnitPriceKind.SelectedPriceTableStandard ?? throw new Exception();
                    // Only price tables for the selected standard are added. A missing standard
                    // throws, and the catch below turns that into null.
                    keywordItems.AddRange(construction.PriceTableAccessor.GetKeywordComplementPriceTables(selectedPriceTableStandard));

                    // Cancellation between the two loads returns null rather than a partial list.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return null;
                    }

                    // 基本単価
                    keywordItems.AddRange(construction.BasicUnitPriceAccessor.GetKeywordComplementBasicUnitPrices());

                    // A second check after the basic unit prices, for the same reason.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return null;
                    }

                    // The read-only wrapper keeps the shared cache from being changed through the
                    // collection.
                    return keywordItems.AsReadOnly();
                }
                catch (Exception e)
                {
                    // Every failure returns null. The message is written to the console, except
                    // for cancellation.
                    if (!(e is OperationCanceledException))
                    {
                        Console.WriteLine(e.Message);
                    }
                    return null;
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Protected implementation of Dispose pattern.
        /// </summary>
        /// <remarks>
        /// このメソッドはDisposePatternとして連携させるためのもの。
        /// Finalizeで他のManagedObject参照を開放することは大抵の場合止めましょう。
        /// そこに親子関係などがあると、親が開放され、子がFinalize待ちという状態になり、
        /// 開放順番の管理が難しくなります。
        /// </remarks>
        /// <param name="disposing">Managedオブジェクトの開放スイッチ.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing, and the finalizer takes the same
            // path.
            if (!this.disposedValue)
            {
                // Only the cache is released. A search after Dispose finds it null and loads it
                // again.
                this.KeywordItems = null;

                this.disposedValue = true;
            }
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="KeywordComplementItemSelector"/> class.
        /// </summary>
        /// <remarks>このコードはデザインパターンの Dispose パターンを正しく実装するために追加されました.</remarks>
        ~KeywordComplementItemSelector()
        {
            // このコードを変更しないでください。クリーンアップ コードを上の Dispose(bool disposing) に記述します。
            Dispose(false);
        }

        /// <summary>
        /// このコードはデザインパターンの Dispose パターンを正しく実装するために追加されました.
        /// </summary>
        /// <remarks>クリーンアップ コードを上の Dispose(bool disposing) に記述します。</remarks>
        public void Dispose()
        {
            // このコードを変更しないでください。クリーンアップ コードを上の Dispose(bool disposing) に記述します。
            Dispose(true);

            // Takes this object off the finalisation queue
            GC.SuppressFinalize(this);
        }
    }
}
