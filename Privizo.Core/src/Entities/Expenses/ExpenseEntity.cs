/*
 * Keeps a set of expense target areas plus one combined area for a construction's expenses, and
 * works out the combined and rebated expense items for them. Constructors create the areas and
 * wire events. SetExpenseTargetAreas swaps the whole area set and copies each area's settings onto
 * the stacks. CalculateAll calculates every area, then builds uniform rows, rebate rates and the
 * combined area's items according to CombineType. UpdateStatus runs after every structural change
 * and rolls each area's state into the combined area and this entity. All of these share
 * ExpenseTargetAreas, CombinedArea, CombineType and StackAreas, and MainArea drives which area's
 * kinds and rows the combined area copies.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Privizo.Common;
using Privizo.Common.Utility;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Entities.UnitPriceKind;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Managers;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries;
using Privizo.Types;
using Privizo.Core.Entities.SiteClosingCorrections;

namespace Privizo.Core.Entities.Expenses
{
    /// <summary>
    /// One construction's expense split across areas; it can also run without a construction, and
    /// in that mode every stack-related step is skipped or throws.
    /// </summary>
    public class ExpenseEntity
    {
        public event EventHandler ExpenseTargetAreasReseted;
        /// <summary>
        /// Raised by Calculate once the combined items are replaced, and on the error path after
        /// the combined area's expense kind is reset.
        /// </summary>
        public event EventHandler ExpenseCalculated;
        [JsonProperty]
        public SiteClosingCorrectionStateEntity SiteClosingCorrectionState { get; private set; } = new SiteClosingCorrectionStateEntity();
        /// <summary>
        /// The collection handler subscribes each added area's ExpenseKindChanged and runs
        /// UpdateStatus.
        /// </summary>
        public ObservableCollection<ExpenseTargetAreaEntity> ExpenseTargetAreas { get; } = new ObservableCollection<ExpenseTargetAreaEntity>();
        /// <summary>
        /// Starts as Error until UpdateStatus runs. UpdateStatus only ever sets Error or Normal
        /// here, never Warn.
        /// </summary>
        public Element<ExpenseTargetAreaStatusType> ExpenseTargetAreaStatusType { get; private set; } = new Element<ExpenseTargetAreaStatusType>(Privizo.Types.ExpenseTargetAreaStatusType.Error);
        /// <summary>
        /// Filled by LoadStackArea and passed to every area built by this entity.
        /// </summary>
        public IList<StackAreaEntity> StackAreas { get; private set; } = new List<StackAreaEntity>();
        /// <summary>
        /// SetExpenseTargetAreas forces this to Normal when only one area remains.
        /// </summary>
        public Element<CombineType> CombineType { get; } = new Element<CombineType>(Privizo.Types.CombineType.Normal);
        public Element<bool> IsAutoSelectMainArea { get; private set; } = new Element<bool>(true);
        /// <summary>
        /// MainArea reads this only when IsAutoSelectMainArea is false. The default 1 matches the
        /// id of the single area made by the construction constructor.
        /// </summary>
        public Element<int> UserSelectMainAreaId { get; set; } = new Element<int>(1);

        /// <summary>
        /// Used by JSON deserialization and chained by the public constructors. It hooks the
        /// collection handler so areas added later get their event subscription and a status
        /// refresh.
        /// </summary>
        [JsonConstructor]
        private ExpenseEntity()
        {
            this.ExpenseTargetAreas.CollectionChanged += this.ExpenseTargetAreas_CollectionChanged;
        }

        /// <summary>
        /// Construction-less mode: it starts with no areas and only the combined area, so the
        /// UpdateStatus below leaves this entity Normal.
        /// </summary>
        public ExpenseEntity(UnitPriceKindEntity unitPriceKind, SiteClosingCorrectionStateEntity siteClosingCorrectionState, string constructionName)
            : this()
        {
            this.UnitPriceKind = unitPriceKind;
            this.SiteClosingCorrectionState = siteClosingCorrectionState;
            // Fills StackAreas, which the combined area on the next line receives.
            this.LoadStackArea(unitPriceKind);
            this.CombinedArea = new ExpenseTargetAreaEntity(0, true, "合算", string.Empty, this.StackAreas, unitPriceKind, siteClosingCorrectionState);
            this.UpdateStatus();
        }

        /// <summary>
        /// Starts with one area, id 1, which is also the default UserSelectMainAreaId. StackAreas
        /// stays empty here until LoadStackArea is called.
        /// </summary>
        public ExpenseEntity(ConstructionEntity construction)
            : this()
        {
            this.Construction = construction;
            this.UnitPriceKind = construction.UnitPriceKind;
            this.SiteClosingCorrectionState = construction.SiteClosingCorrectionState;
            // An area's Warn or Normal state depends on whether any stack points at it, so adding
            // or removing stack nodes re-runs UpdateStatus.
            construction.StackNodes.CollectionChanged += this.StackNodes_CollectionChanged;

            // Adding fires the collection handler, which runs UpdateStatus before CombinedArea is
            // assigned. UpdateStatus allows a null combined area.
            this.ExpenseTargetAreas.Add(new ExpenseTargetAreaEntity(1, false, "単独工事", string.Empty, this.StackAreas, this.UnitPriceKind, this.SiteClosingCorrectionState));
            this.CombinedArea = new ExpenseTargetAreaEntity(0, true, "合算", string.Empty, this.StackAreas, this.UnitPriceKind, this.SiteClosingCorrectionState);
        }

        /// <summary>
        /// Builds the entity for a construction with a new unit price kind. Every old area and the
        /// old combined area are copied under the new unit price kind. The collection handler is
        /// attached before the copies are added.
        /// </summary>
        internal ExpenseEntity(ConstructionEntity newUnitPriceKindConstruction, ExpenseEntity oldExpenseEntity)
        {
            this.Construction = newUnitPriceKindConstruction;
            this.UnitPriceKind = newUnitPriceKindConstruction.UnitPriceKind;
            this.SiteClosingCorrectionState = newUnitPriceKindConstruction.SiteClosingCorrectionState;
            newUnitPriceKindConstruction.StackNodes.CollectionChanged += this.StackNodes_CollectionChanged;

            this.CombineType.Value = oldExpenseEntity.CombineType.Value;
            this.IsAutoSelectMainArea.Value = oldExpenseEntity.IsAutoSelectMainArea.Value;
            this.UserSelectMainAreaId.Value = oldExpenseEntity.UserSelectMainAreaId.Value;

            this.ExpenseTargetAreas = new ObservableCollection<ExpenseTargetAreaEntity>();
            this.ExpenseTargetAreas.CollectionChanged += this.ExpenseTargetAreas_CollectionChanged;
            foreach (var oldArea in oldExpenseEntity.ExpenseTargetAreas)
            {
                this.ExpenseTargetAreas.Add(new ExpenseTargetAreaEntity(this.UnitPriceKind, oldArea));
            }

            this.CombinedArea = new ExpenseTargetAreaEntity(this.UnitPriceKind, oldExpenseEntity.CombinedArea);
            this.UpdateStatus();
            this.ExpenseTargetAreasReseted?.Invoke(this, EventArgs.Empty);
        }

        public UnitPriceKindEntity UnitPriceKind { get; private set; }

        public ExpenseTargetAreaEntity CombinedArea { get; private set; }

        /// <summary>
        /// Totals the aggregate items of all areas per pair of expense kind aggregate code and
        /// stack area code. A manual input price wins over the calculated one. Returns an empty
        /// sequence while this entity is in Error.
        /// </summary>
        public IEnumerable<StackExpenseKindAggregateItemEntity> StackExpenseKindAggregateItemsSumResult
        {
            get
            {
                if (this.ExpenseTargetAreaStatusType.Value == Privizo.Types.ExpenseTargetAreaStatusType.Error)
                {
                    return Enumerable.Empty<StackExpenseKindAggregateItemEntity>();
                }

                // 一部のExpenseKindAggregateを作ってここで取得している
                // あとは取るだけ
                if (this.ExpenseTargetAreas.Any(x => x.AggregateRoot == null))
                {
                    // Areas whose aggregate tree was never built get one first, so Decendants can
                    // be read below.
                    foreach (var area in this.ExpenseTargetAreas.Where(x => x.AggregateRoot == null))
                    {
                        area.CreateStackAggregateTree();
                    }
                }

                // Example: area 1 has code K at stack area S with no input and price 100, and area
                // 2 has K/S with input 50; the result has one K/S item of 150.
                return this.ExpenseTargetAreas.SelectMany(x => x.AggregateRoot.Decendants).GroupBy(x => new
                {
                    x.ExpenseKindAggregateCode,
                    x.StackAreaCode
                }).Select(x =>
                new StackExpenseKindAggregateItemEntity(
                     x.Key.ExpenseKindAggregateCode
                    ,x.Key.StackAreaCode
                    ,x.Select(r => r.InputAggregatePrice.Value ?? r.AggregatePrice).SumDecimal())).Clone();
            }
        }

        /// <summary>
        /// Set by LoadStackArea to the first stack area of type DirectConstruction.
        /// </summary>
        public StackAreaEntity DirectConstructionCostStackArea { get; private set; }

        /// <summary>
        /// In auto mode this picks the area with the largest direct construction cost; on a tie the
        /// earlier area wins, because OrderByDescending is stable. Both branches throw when nothing
        /// matches, including when there are no areas.
        /// </summary>
        public ExpenseTargetAreaEntity MainArea
        {
            get
            {
                if(this.IsAutoSelectMainArea.Value)
                {
                    return this.ExpenseTargetAreas.OrderByDescending(x => x.GetSinglePrice(ConstructionCostConstitutionType.DirectConstructionCost)).First();
                }
                else
                {
                    return this.ExpenseTargetAreas.First(x => x.ExpenseTargetAreaId == this.UserSelectMainAreaId.Value);
                }
            }
        }

        [JsonProperty]
        public ConstructionEntity Construction { get; set; }

        private bool IsConstructionNull => this.Construction == null;

        /// <summary>
        /// Only nodes whose stack is a StackEntity count. Throws in construction-less mode, so each
        /// caller first checks IsConstructionNull.
        /// </summary>
        private IEnumerable<StackEntity> Stacks
        {
            get
            {
                if (!this.IsConstructionNull)
                {
                    return this.Construction.StackNodes.Select(x => x.Stack).OfType<StackEntity>();
                }

                throw new NotSupportedException("Construction無しモードでは動作しません");
            }
        }

        /// <summary>
        /// Subscriptions follow membership: added areas start reporting expense kind changes and
        /// removed areas stop. After that, statuses are refreshed.
        /// </summary>
        private void ExpenseTargetAreas_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var newArea in e.GetNewItems<ExpenseTargetAreaEntity>())
            {
                newArea.ExpenseKindChanged += this.Area_ExpenseKindChanged;
            }
            foreach (var oldArea in e.GetOldItems<ExpenseTargetAreaEntity>())
            {
                oldArea.ExpenseKindChanged -= this.Area_ExpenseKindChanged;
            }

            this.UpdateStatus();
        }

        /// <summary>
        /// An area's expense kind condition decides whether it is in Error, so linked areas take
        /// over the new kind before statuses are recomputed.
        /// </summary>
        private void Area_ExpenseKindChanged(object sender, ExpenseKindChangedEventArgs e)
        {
            ExpenseTargetAreaEntity changedArea = (ExpenseTargetAreaEntity)sender;
            this.LinkExpenseKind(changedArea);
            this.UpdateStatus();
        }

        private void StackNodes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.UpdateStatus();
        }

        /// <summary>
        /// Per area: Error when its expense kind condition is not Normal. Otherwise Normal when
        /// there is no construction or when some stack points at the area's id, and Warn when none
        /// does. Example: stacks use only area 1, so area 2 is Warn and this entity stays Normal,
        /// because Warn never raises it to Error.
        /// </summary>
        public void UpdateStatus()
        {
            foreach (var area in this.ExpenseTargetAreas)
            {
                if (area.ExpenseKind.ConditionState == Privizo.Types.ExpenseKindConditionStateType.Normal)
                {
                    if (this.IsConstructionNull || this.Stacks.Any(x => x.ExpenseTargetArea.ExpenseTargetAreaId.Value == area.ExpenseTargetAreaId))
                    {
                        area.ExpenseTargetAreaStatusType.Value = Privizo.Types.ExpenseTargetAreaStatusType.Normal;
                    }
                    else
                    {
                        area.ExpenseTargetAreaStatusType.Value = Privizo.Types.ExpenseTargetAreaStatusType.Warn;
                    }
                }
                else
                {
                    area.ExpenseTargetAreaStatusType.Value = Privizo.Types.ExpenseTargetAreaStatusType.Error;
                }
            }

            // Evaluated once, after all areas have been updated; it feeds both the combined area
            // and this entity.
            bool existError = this.ExpenseTargetAreas.Select(x => x.ExpenseTargetAreaStatusType.Value).Any(x => x == Privizo.Types.ExpenseTargetAreaStatusType.Error);
            if (this.CombinedArea != null)
            {
                // エラーが1個でもあればエラー
                if (existError)
                {
                    this.CombinedArea.ExpenseTargetAreaStatusType.Value = Privizo.Types.ExpenseTargetAreaStatusType.Error;
                }
                else
                {
                    this.CombinedArea.ExpenseTargetAreaStatusType.Value = Privizo.Types.ExpenseTargetAreaStatusType.Normal;
                }
            }

            if (this.CombinedArea?.ExpenseTargetAreaStatusType.Value == Privizo.Types.ExpenseTargetAreaStatusType.Error || existError)
            {
                this.ExpenseTargetAreaStatusType.Value = Privizo.Types.ExpenseTargetAreaStatusType.Error;
            }
            else
            {
                this.ExpenseTargetAreaStatusType.Value = Privizo.Types.ExpenseTargetAreaStatusType.Normal;
            }
        }

        /// <summary>
        /// Replaces the whole area set. In order, it updates the stacks, swaps the collection,
        /// restores events and links, optionally recalculates stacks, then settles the combine mode
        /// and the main area. Throws when newAreas is empty.
        /// </summary>
        public void SetExpenseTargetAreas(ExpenseTargetAreaEntity combinedArea, IEnumerable<ExpenseTargetAreaEntity> newAreas, bool isAutoSelectMainArea, int userSelectMainAreaId, StackManager stackManager, bool isStackCalculate)
        {
            if (newAreas.Count() < 1)
            {
                throw new InvalidOperationException("経費対象領域は必ず1個は必要です");
            }

            if (!this.IsConstructionNull)
            {
                // The first new area is the fallback for stacks whose area id no longer exists.
                var defaultExpenseArea = newAreas.First();

                // Configurable=falseのStackは対象外とする
                // その後デフォルトの経費区分に合わせて更新する
                // これにより特定の工や種別が常駐する
                foreach (var stack in this.Stacks.Where(x => stackManager.IsStackAreaConfigurable(x, this) && !newAreas.Any(v => v.ExpenseTargetAreaId == x.ExpenseTargetArea.ExpenseTargetAreaId.Value)))
                {
                    // ここでデフォルトを反映しておき下記で必要に応じてさらに更新する
                    stack.ExpenseTargetArea.CopyFrom(defaultExpenseArea);
                }

                // 各スタックに設定する
                foreach (var stackAndArea in this.Stacks.SelectMany(s => newAreas.Where(x => x.ExpenseTargetAreaId == s.ExpenseTargetArea.ExpenseTargetAreaId.Value), (s, a) => (s, a)))
                {
                    var (stackEntity, area) = stackAndArea;
                    stackEntity.ExpenseTargetArea.CopyFrom(area);
                }
            }

            // Every new area shares this entity's closing-correction state.
            foreach (var area in newAreas)
            {
                area.SiteClosingCorrectionState = this.SiteClosingCorrectionState;
            }

            // The handler is detached while the set is swapped. Otherwise every removal and
            // addition would subscribe or unsubscribe and re-run UpdateStatus one item at a time.
            this.ExpenseTargetAreas.CollectionChanged -= this.ExpenseTargetAreas_CollectionChanged;
            foreach (var area in this.ExpenseTargetAreas)
            {
                // Old areas are unsubscribed first so that discarded areas can no longer call back
                // into this entity.
                area.ExpenseKindChanged -= this.Area_ExpenseKindChanged;
            }

            this.ExpenseTargetAreas.RemoveAll();
            this.ExpenseTargetAreas.AddRange(newAreas);

            this.ExpenseTargetAreas.CollectionChanged += this.ExpenseTargetAreas_CollectionChanged;
            foreach (var area in this.ExpenseTargetAreas)
            {
                area.ExpenseKindChanged += this.Area_ExpenseKindChanged;
                // Subscriptions are restored by hand, and each area's expense kind is pushed onto
                // the areas linked to it.
                this.LinkExpenseKind(area);
            }
            // Assigned only after the areas are in place; the calls below read its CombinedItems.
            this.CombinedArea = combinedArea;

            // Stack recalculation runs only for the shared CoreContext.StackManager and only when
            // asked for. Construction-less mode never recalculates here.
            if (!this.IsConstructionNull && stackManager == CoreContext.StackManager && isStackCalculate)
            {
                // 計算を行うなら常駐項目の変更を反映させるべく再計算する
                // ここはあえて内部処理はしない(Construction==null)場合は動かなくて良い、あとで呼び出しもとから呼んでやることにする

                // 選ばれていないデフォルト経費対象区分も更新する必要がでてくるので再計算
                stackManager.CalculateLower(this.Construction.StackNodes.RootStackId, false);
            }

            // A single area always uses Normal. With several areas, Normal becomes WithFixedLine
            // on every branch, and any other mode already set is kept.
            if (this.ExpenseTargetAreas.Count == 1)
            {
                this.CombineType.Value = Privizo.Types.CombineType.Normal;
            }
            else if (this.CombineType.Value == Privizo.Types.CombineType.Normal)
            {
                if (this.CombinedArea.CombinedItems.Any(x => x.IsDeemedAssignLine))
                {
                    this.CombineType.Value = Privizo.Types.CombineType.WithFixedLine;
                }
                else if (this.CombinedArea.CombinedItems.Any(x => x.ExpenseKindItemCombineType == Privizo.Types.ExpenseKindItemCombineType.CombineOnly))
                {
                    this.CombineType.Value = Privizo.Types.CombineType.WithFixedLine;
                }
                else
                {
                    this.CombineType.Value = Privizo.Types.CombineType.WithFixedLine;
                }
            }

            this.IsAutoSelectMainArea.Value = isAutoSelectMainArea;
            // In auto mode the stored id is overwritten with the id of the area chosen now, so it
            // matches the current automatic choice.
            this.UserSelectMainAreaId.Value = this.IsAutoSelectMainArea.Value ? this.MainArea.ExpenseTargetAreaId : userSelectMainAreaId;

            this.UpdateStatus();
            this.ExpenseTargetAreasReseted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Works one level deep: only areas whose link id equals the changed area's id take its
        /// expense kind.
        /// </summary>
        private void LinkExpenseKind(ExpenseTargetAreaEntity changedArea)
        {
            var linkToChangedAreas = this.ExpenseTargetAreas.Where(x => x.LinkExpenseTargetAreaId == changedArea.ExpenseTargetAreaId);

            foreach (var linkArea in linkToChangedAreas)
            {
                linkArea.ExpenseKind = changedArea.ExpenseKind;
            }
        }

        /// <summary>
        /// Gives an area's share of the total direct construction cost. Example: costs of 300 and
        /// 100 give 0.75 and 0.25. When every cost is zero, four areas get 0.25 each.
        /// </summary>
        private decimal CalculateRebateRate(ExpenseTargetAreaEntity area)
        {
            var totalDirectConstructionCost = this.ExpenseTargetAreas.Select(x => x.GetSinglePrice(ConstructionCostConstitutionType.DirectConstructionCost)).SumDecimal();

            if (totalDirectConstructionCost == decimal.Zero)
            {
                return decimal.One.DividDecimal(this.ExpenseTargetAreas.Count);
            }

            return area.GetSinglePrice(ConstructionCostConstitutionType.DirectConstructionCost).DividDecimal(totalDirectConstructionCost);
        }

        /// <summary>
        /// Gives the target area one row for each cost constitution type found in any area,
        /// skipping None, so all areas line up row for row. Groups whose items are all hidden are
        /// dropped.
        /// </summary>
        private IEnumerable<ExpenseItemEntity> CreateUniformExpenseItems(ExpenseTargetAreaEntity targetArea)
        {
            var by = this.ExpenseTargetAreas.SelectMany(area => area.SingleItems, (area, item) => new { area, item })
                                            .Where(a => a.item.ConstructionCostConstitutionType != ConstructionCostConstitutionType.None)
                                            .GroupBy(a => a.item.ConstructionCostConstitutionType, a => (a.area, a.item))
                                            .Select(row => row)
                                            .ToArray();

            var result = new List<ExpenseItemEntity>();
            foreach (var group in by.Where(x => x.Any(y => !y.item.IsHidden)))
            {
                // SingleOrDefault throws if the target area holds two items of the same
                // constitution type.
                var targetTuple = group.SingleOrDefault(x => ReferenceEquals(x.area, targetArea));

                ExpenseItemEntity item;
                // An unmatched SingleOrDefault on a value tuple returns (null, null), so this
                // comparison detects that the target area lacks this type.
                if (targetTuple == (default(ExpenseTargetAreaEntity), null))
                {
                    // The placeholder takes its name from another area's empty item if there is
                    // one, and is named "-" otherwise.
                    item = group.FirstOrDefault(x => x.item.IsEmpty) == (default(ExpenseTargetAreaEntity), null)
                         ? ExpenseItemEntity.CreateEmpty("-", targetArea.IsCombinedArea)
                         : ExpenseItemEntity.CreateEmpty(group.First(x => x.item.IsEmpty).Item2.ExpenseKindItemName, targetArea.IsCombinedArea);
                }
                else
                {
                    item = targetTuple.Item2;
                }
                result.Add(item);
            }

            return result;
        }

        /// <summary>
        /// Adds up the CombinedItems prices per constitution type across all areas, then copies
        /// each of the main area's combined items with the summed price. Example: area 1 has X at
        /// 1000 and area 2 has X at 500, so the main area's X row becomes 1500. Types the main area
        /// lacks produce no row.
        /// </summary>
        public IEnumerable<ExpenseItemEntity> CreateAdditionItems()
        {
            var groups = this.ExpenseTargetAreas.SelectMany(area => area.CombinedItems, (area, item) => new { area, item }).GroupBy(a => new { a.item.ConstructionCostConstitutionType }, a => a.item)
                                            .Select(row => new
                                            {
                                                row.Key.ConstructionCostConstitutionType,
                                                Price = row.Select(x => x.Price).SumDecimal(),
                                                IsCombinedArea = row.Any(x => x.IsCombinedArea)
                                            }).ToArray();

            return this.MainArea.CombinedItems.SelectMany(ei => groups.Where(x => x.ConstructionCostConstitutionType == ei.ConstructionCostConstitutionType), (ei, g) => ei.CreateNewPriceInstance(g.Price, true, false, false, null)).ToArray();
        }

        /// <summary>
        /// For each of an area's combined items it finds the combined row of the same type; First
        /// throws if that type is missing. If that row's target type includes the current
        /// CombineType, the area keeps its own item.
        /// </summary>
        private IEnumerable<ExpenseItemEntity> CreateRebateItems(ExpenseTargetAreaEntity area, IEnumerable<ExpenseItemEntity> combinedItems)
        {
            var result = new List<ExpenseItemEntity>();
            foreach (var item in area.CombinedItems)
            {
                var combinedItem = combinedItems.First(x => x.ConstructionCostConstitutionType == item.ConstructionCostConstitutionType);

                if (combinedItem.CombineAdditionTargetType.HasFlag(this.CombineType.Value))
                {
                    result.Add(item);
                }
                else
                {
                    // 合算時の費目金額から割戻金額を算出する
                    var rebate = Math.Floor(combinedItem.Price.MultiplyDecimal(area.RebateRate));
                    result.Add(item.CreatRebateInstance(rebate));
                }
            }
            return result;
        }

        /// <summary>
        /// The areas are calculated first because Calculate reads their single items and direct
        /// construction costs.
        /// </summary>
        public void CalculateAll()
        {
            foreach (var area in this.ExpenseTargetAreas)
            {
                area.Calculate();
            }

            this.Calculate();
        }

        private void Calculate()
        {
            // When any area is in Error, the combined area gets a blank expense kind and no
            // combining is done.
            if (this.ExpenseTargetAreas.Select(x => x.ExpenseTargetAreaStatusType.Value).Any(x => x == Privizo.Types.ExpenseTargetAreaStatusType.Error))
            {
                this.CombinedArea.ExpenseKind = new ExpenseKindEntity();
                this.ExpenseCalculated?.Invoke(this, EventArgs.Empty);
                this.UpdateStatus();

                return;
            }

            // 正常計算のためのAreaごとの費目とコード化
            foreach (var area in this.ExpenseTargetAreas)
            {
                area.CombinedItems = this.CreateUniformExpenseItems(area);
                area.RebateRate = this.CalculateRebateRate(area);
            }

            // GetPriceをするため、あらかじめ描いておく
            this.CombinedArea.UnitPriceKind = this.MainArea.UnitPriceKind;
            this.CombinedArea.ExpenseKind = this.MainArea.ExpenseKind;
            this.CombinedArea.StackExpenseKindAggregateItems = this.StackExpenseKindAggregateItemsSumResult;
            this.CombinedArea.CreateStackAggregateTree();

            // Fixed-line mode: a temporary copy of the main area, holding the summed aggregates,
            // is calculated. Its deemed-assign lines and the untouched fixed rows then rebuild the
            // combined area.
            if (this.ExpenseTargetAreas.Count() > 1 && this.CombineType.Value == Privizo.Types.CombineType.WithFixedLine)
            {
                var mockFixed = new ExpenseTargetAreaEntity(this.MainArea, this.StackAreas, this.UnitPriceKind, this.SiteClosingCorrectionState);
                mockFixed.StackExpenseKindAggregateItems = this.StackExpenseKindAggregateItemsSumResult;
                mockFixed.CreateStackAggregateTree();
                mockFixed.Calculate();

                var additionItemsFixed = this.CreateAdditionItems();
                // Fixed rows are addition rows whose target type includes WithRatio1 and that
                // carry no manual change and no construction-price rebate.
                var fixedItems = additionItemsFixed.Where(x => x.CombineAdditionTargetType.HasFlag(Privizo.Types.CombineType.WithRatio1) && !x.IsChanged && !x.IsConstructionPriceRebated).ToArray();
                this.CombinedArea.CalculateNewParameter(fixedItems, mockFixed.SingleItems.Where(x => x.IsDeemedAssignLine)); // 合算を作り直す、引数は合算時の固定行の範囲で計算されているの注意

                // 上を再計算するとsingleItemsができるのでこれをコピーして渡す
                var newCombinedItems = new List<ExpenseItemEntity>();
                // Each addition row keeps the price, change flags and formula of the recalculated
                // combined row with the same ConstitutionSequence, and falls back to its own
                // values when there is none.
                foreach (var additionItem in additionItemsFixed)
                {
                    var oldItem = this.CombinedArea.SingleItems.FirstOrDefault(x => x.ConstitutionSequence == additionItem.ConstitutionSequence);
                    var newItem = additionItem.CreateNewPriceInstance(oldItem?.Price ?? additionItem.Price, additionItem.IsCombinedArea, oldItem?.IsChanged ?? false, oldItem?.IsConstructionPriceRebated ?? false, oldItem?.DisplayFormula ?? additionItem.DisplayFormula);
                    newCombinedItems.Add(newItem);
                }

                this.CombinedArea.CombinedItems = newCombinedItems.ToArray();
                this.ExpenseCalculated?.Invoke(this, EventArgs.Empty);
            }
            else if (this.ExpenseTargetAreas.Count() <= 1 || this.CombineType.Value != Privizo.Types.CombineType.WithFull)
            {
                if (this.ExpenseTargetAreas.Count() > 1
                    && (this.CombineType.Value == Privizo.Types.CombineType.WithRatio1
                        || this.CombineType.Value == Privizo.Types.CombineType.WithRatio2
                        || this.CombineType.Value == Privizo.Types.CombineType.WithRatio3))
                {
                    var additionItems1 = this.CreateAdditionItems();
                    // Target types of combined rows that the user changed or rebated; addition
                    // rows with these types are kept out of the recalculation so those edits
                    // stand.
                    var notApplicables = this.CombinedArea.SingleItems.Where(x => x.IsChanged || x.IsConstructionPriceRebated).Select(x => x.CombineAdditionTargetType);

                    // 通常の按分
                    var additionItems1Applicables = additionItems1.Where(x => x.CombineAdditionTargetType.HasFlag(this.CombineType.Value) && !notApplicables.Any(y => y == x.CombineAdditionTargetType)).ToArray();
                    this.CombinedArea.CalculateNewParameter(additionItems1Applicables); // 合算を作り直す、計算のためCombineがRatioの時しか呼んでは行けない。

                    var newCombinedItems = new List<ExpenseItemEntity>();
                    foreach (var additionItem in additionItems1)
                    {
                        var oldItem = this.CombinedArea.SingleItems.FirstOrDefault(x => x.ConstitutionSequence == additionItem.ConstitutionSequence);
                        var newItem = additionItem.CreateNewPriceInstance(oldItem?.Price ?? additionItem.Price, additionItem.IsCombinedArea, oldItem?.IsChanged ?? false, oldItem?.IsConstructionPriceRebated ?? false, oldItem?.DisplayFormula ?? additionItem.DisplayFormula);
                        newCombinedItems.Add(newItem);
                    }

                    this.CombinedArea.CombinedItems = newCombinedItems.ToArray();

                    // 加入額が乗っている状態での再計算した値を基に割戻を決める必要があるので、
                    // 按分箇所を自動計算してから合算以外を再計算
                    if (this.ExpenseTargetAreas.Count() > 1 && this.CombineType.Value != Privizo.Types.CombineType.WithRatio3)
                    {
                        foreach (var area in this.ExpenseTargetAreas)
                        {
                            area.CombinedItems = this.CreateRebateItems(area, newCombinedItems);
                        }
                    }
                    this.ExpenseCalculated?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    // 1個しかない時は計算すると経費種類しか引き継がれず情報が減るので何もしないのが正解
                    // 合算項目は切れない
                    this.CombinedArea.CombinedItems = this.ExpenseTargetAreas.First().CombinedItems;
                    this.ExpenseCalculated?.Invoke(this, EventArgs.Empty);
                }
            }

            this.UpdateStatus();
        }

        /// <summary>
        /// Read from the combined area, so the value is current only after Calculate.
        /// </summary>
        public decimal GetDirectConstructionCost()
        {
            return this.CombinedArea.GetCombinedPrice(ConstructionCostConstitutionType.DirectConstructionCost);
        }

        public decimal GetConstructionPrice()
        {
            return this.CombinedArea.GetCombinedPrice(ConstructionCostConstitutionType.ConstructionPrice);
        }

        /// <summary>
        /// Reads the stack area hierarchy for the unit price kind's year, month, revision and
        /// orderer category. The list's contents are replaced in place, not the list object. First
        /// throws when no DirectConstruction row exists.
        /// </summary>
        public void LoadStackArea(UnitPriceKindEntity unitPriceKind)
        {
            using (var lib = new StackAreaHierarchyExtensionDBLibrary(unitPriceKind.StackArea.StackAreaYear.Value, unitPriceKind.StackArea.StackAreaMonth.Value, unitPriceKind.StackArea.StackAreaRevision.Value, unitPriceKind.StackArea.StackAreaOrdererCategoryCode.Value))
            {
                var rows = lib.Select();

                this.StackAreas.Clear();
                this.StackAreas.AddRange(rows.Select(x => new StackAreaEntity(x.Node, x.ParentNode, x.StackAreaCode, x.StackAreaName, x.StackAreaType)));

                this.DirectConstructionCostStackArea = this.StackAreas.First(x => x.StackAreaType.Value == Privizo.Types.StackAreaType.DirectConstruction);
            }
        }

        /// <summary>
        /// The stack node handler is not serialized, so it is attached again once the construction
        /// is restored.
        /// </summary>
        [OnDeserialized]
        internal void OnDeserialized(StreamingContext context)
        {
            if (this.Construction != null)
            {
                this.Construction.StackNodes.CollectionChanged += this.StackNodes_CollectionChanged;
            }
        }

        /// <summary>
        /// Builds an area but does not add it to the collection. Without other, it gets this
        /// entity's stack areas, unit price kind and correction state; with other, it copies that
        /// area under the new id and name. The link id is set on both paths.
        /// </summary>
        public ExpenseTargetAreaEntity CreateExpenseTargetArea(int id, string name, string nameAlias, int? linkAreaId, ExpenseTargetAreaEntity other = null)
        {
            var newArea = other == null ?
                new ExpenseTargetAreaEntity(id, false, name, nameAlias, this.StackAreas, this.UnitPriceKind, this.SiteClosingCorrectionState)
                : new ExpenseTargetAreaEntity(id, name, other);
            newArea.LinkExpenseTargetAreaId = linkAreaId;

            return newArea;
        }
    }
}
