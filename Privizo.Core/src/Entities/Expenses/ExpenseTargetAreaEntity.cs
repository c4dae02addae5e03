/*
 * Holds one expense target area of an estimate and keeps its calculated unit prices in step with
 * the chosen expense kind. Setting ExpenseKind clears the cached single and combined items,
 * rebuilds the calculation parameter and aggregate model, and rebuilds the aggregate tree. Prices
 * are then computed lazily through SingleItems, or on request through the Calculate and
 * CalculateNewParameter overloads, which all lead into the private Calculate. The aggregate tree
 * is itself an input to that calculation, so it must be current before prices are recalculated.
 * Four constructors cover normal areas, the deemed area with ID 999, plain copies and copies made
 * for a new region.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Common;
using Privizo.Core.Elements;
using Privizo.Core.Entities.SiteClosingCorrections;
using Privizo.Core.Entities.UnitPriceKind;
using Privizo.Types;
using XMLParserLibrary.Entities;

namespace Privizo.Core.Entities.Expenses
{
    /// <summary>
    /// 経費対象エリアEntity
    /// </summary>
    public sealed class ExpenseTargetAreaEntity : Privizo.Common.ICloneable<ExpenseTargetAreaEntity>
    {
        /// <summary>
        /// 経費対象エリアＩＤ Property
        /// </summary>
        public int ExpenseTargetAreaId { get; private set; }

        /// <summary>
        /// 合成エリアか
        /// </summary>
        public bool IsCombinedArea { get; private set; }

        /// <summary>
        /// 経費対象エリア名 Property
        /// </summary>
        public string ExpenseTargetAreaName { get; private set; } = "";

        /// <summary>
        /// 経費対象エリア名別名 Property
        /// </summary>
        public string ExpenseTargetAreaNameAlias { get; private set; } = "";

        /// <summary>
        /// 積上げエリア Property (インスタンス生成後は不変)
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        private readonly IEnumerable<StackAreaEntity> stackAreas;

        /// <summary>
        /// 経費区分ステータス Element 
        /// </summary>
        public Privizo.Core.Elements.Element<ExpenseTargetAreaStatusType> ExpenseTargetAreaStatusType { get; }
            = new Element<ExpenseTargetAreaStatusType>(Types.ExpenseTargetAreaStatusType.Uncertain);

        /// <summary>
        /// 単価区分Entity Property (インスタンス生成後は不変)
        /// </summary>
        public UnitPriceKindEntity UnitPriceKind { get; internal set; }

        /// <summary>
        /// 現場閉所補正状態Entity Entity Property (インスタンス生成後は不変)
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public SiteClosingCorrectionStateEntity SiteClosingCorrectionState { get; internal set; }
            = new SiteClosingCorrectionStateEntity();

        /// <summary>
        /// 単価連動経費対象エリアＩＤ Property
        /// マイナー単価区分は大区分に連動
        /// </summary>
        public int? LinkExpenseTargetAreaId { get; internal set; }

        /// <summary>
        /// 積上げ区分Entity Property
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        private ExpenseKindEntity expenseKind;

        /// <summary>
        /// 計算引数モデル
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        private Core.CalculationModels.ExpenseKind.ExpenseKindCalculationParameterDataModel calculationParameter;

        /// <summary>
        /// 経費区分集計用モデル
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        private ExpenseKindAggregateDataModel aggregateDataModel;

        /// <summary>
        /// 積上げ経費区分集計項目 Property
        /// </summary>
        public IEnumerable<StackExpenseKindAggregateItemEntity> StackExpenseKindAggregateItems { get; internal set; }
            = Enumerable.Empty<StackExpenseKindAggregateItemEntity>();

        /// <summary>
        /// 合成後建値単価リスト Property
        /// </summary>
        public IEnumerable<ExpenseItemEntity> CombinedItems { get; internal set; }
            = Enumerable.Empty<ExpenseItemEntity>();

        /// <summary>
        /// 積上げ区分Entity Property
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ExpenseKindEntity ExpenseKind
        {
            get => this.expenseKind;
            set
            {
                // The value must not be null, since its ConditionState is read first. For the
                // NotIncluded and NotChecked states the reset always runs and the event always
                // fires, even when the same kind is set again. The calculation parameter is
                // cleared here, and CreateStackAggregateTree then sees a state other than
                // Specified and builds only an empty root.
                if (value.ConditionState == ExpenseKindConditionStateType.NotIncluded || value.ConditionState == ExpenseKindConditionStateType.NotChecked)
                {
                    this.expenseKind = value;
                    // 積上げ区分お任せは経費区分を初期化する(積上げ区分はnot nullなので以下3つは再計算を伴う)
                    this.singleItems = null;
                    this.CombinedItems = Enumerable.Empty<ExpenseItemEntity>();
                    this.calculationParameter = null;
                    this.aggregateDataModel = null;
                    CreateStackAggregateTree();
                    ExpenseKindChanged?.Invoke(this, new ExpenseKindChangedEventArgs(this.expenseKind));
                }
                else
                {
                    // Other states act only when the kind really differs according to
                    // EqualsExpenseKindEntity, so assigning an equal kind keeps the cached prices
                    // and raises no event.
                    if (!this.expenseKind.EqualsExpenseKindEntity(value))
                    {
                        this.expenseKind = value;
                        // The deemed area (ID 999, set by the deemed constructor) stores the new
                        // kind but keeps the calculation parameter and aggregate model it took
                        // from the main area, and it raises no event.
                        if (ExpenseTargetAreaId != 999) // みなしは対象外
                        {
                            // The cached prices are cleared before the parameter is rebuilt, so
                            // the next SingleItems read recalculates with the new kind and carries
                            // no user edits over.
                            this.singleItems = null;
                            this.CombinedItems = Enumerable.Empty<ExpenseItemEntity>();
                            // 計算パラメータと集計用構成を再構築
                            this.calculationParameter = ExpenseKind.ConditionState == ExpenseKindConditionStateType.Specified
                                ? new Core.CalculationModels.ExpenseKind.ExpenseKindCalculationParameterDataModel(expenseKind, UnitPriceKind.BasicUnitPrices) : null;
                            // The aggregate model has to be assigned before
                            // CreateStackAggregateTree, because building the tree for a Specified
                            // kind reads it through GetExpenseKindAggregates, which throws while
                            // it is null.
                            this.aggregateDataModel = new ExpenseKindAggregateDataModel(UnitPriceKind.ExpenseKindAggregate);
                            CreateStackAggregateTree();
                            // Raised last, so handlers see the cleared items and the rebuilt tree.
                            ExpenseKindChanged?.Invoke(this, new ExpenseKindChangedEventArgs(this.expenseKind));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 積上げ集計木構造ルート Property
        /// </summary>
        public AggregateTreeListItem AggregateRoot { get; set; }

        /// <summary>
        /// 経費計算後建値単価リスト(表示補正後) Property
        /// (表示上は小数点以下4桁丸めた値が表示される)
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        private IEnumerable<ExpenseItemEntity> singleItems = null;
        /// <summary>
        /// A null backing field means the prices have not been calculated yet. The first read runs
        /// Calculate with no changed items and caches the result, so it can throw when the kind is
        /// Specified but no calculation parameter exists. An empty result is cached too and is not
        /// recomputed on later reads.
        /// </summary>
        public IEnumerable<ExpenseItemEntity> SingleItems
            => this.singleItems ?? (this.singleItems = Calculate(Enumerable.Empty<ExpenseItemEntity>()));

        /// <summary>
        /// 値引額(消費税抜)
        /// </summary>
        public decimal RebateRate { get; internal set; }

        /// <summary>
        /// XML PDF変換元情報 Property
        /// </summary>
        public ExpenseValueEntity PDFSource { get; set; }

        /// <summary>
        /// 経費対象エリア状態変更イベント Event Controller-->View(表示更新)
        /// (ここでは状態を更新しない)
        /// </summary>
        public event EventHandler<ExpenseKindChangedEventArgs> ExpenseKindChanged;

        /// <summary>
        /// コンストラクタ(Json用限定)
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        private ExpenseTargetAreaEntity()
        {
        }

        /// <summary>
        /// 通常コンストラクタ
        /// </summary>
        /// <param name="id">経費対象エリアＩＤ</param>
        /// <param name="isCombinedArea">合成エリアか</param>
        /// <param name="name">経費対象エリア名</param>
        /// <param name="nameAlias">経費対象エリア名別名</param>
        /// <param name="stackAreas">積上げエリア</param>
        /// <param name="unitPriceKind">単価区分Entity</param>
        /// <param name="siteClosingCorrectionState">現場閉所補正状態Entity</param>
        public ExpenseTargetAreaEntity(
            int id,
            bool isCombinedArea,
            string name,
            string nameAlias,
            IEnumerable<StackAreaEntity> stackAreas,
            UnitPriceKindEntity unitPriceKind,
            SiteClosingCorrectionStateEntity siteClosingCorrectionState)
        {
            // The calculation parameter and aggregate model start out null. The ExpenseKind setter
            // builds them when it receives a different kind whose state is neither NotIncluded nor
            // NotChecked, and it builds the parameter only for Specified.
            this.stackAreas = stackAreas;
            this.UnitPriceKind = unitPriceKind;
            SiteClosingCorrectionState = siteClosingCorrectionState;

            ExpenseTargetAreaId = id;
            IsCombinedArea = isCombinedArea;
            ExpenseTargetAreaName = name;
            ExpenseTargetAreaNameAlias = nameAlias;
            // A fresh kind is needed because the setter compares the incoming value against the
            // current kind with EqualsExpenseKindEntity.
            expenseKind = new ExpenseKindEntity();
        }

        /// <summary>
        /// みなしコンストラクタ
        /// </summary>
        /// <param name="mainArea">本体エリア</param>
        /// <param name="stackAreas">積上げエリア</param>
        /// <param name="unitPriceKind">単価区分Entity</param>
        /// <param name="siteClosingCorrectionState">現場閉所補正状態Entity</param>
        public ExpenseTargetAreaEntity(
            ExpenseTargetAreaEntity mainArea,
            IEnumerable<StackAreaEntity> stackAreas,
            UnitPriceKindEntity unitPriceKind,
            SiteClosingCorrectionStateEntity siteClosingCorrectionState)
        {
            // The deemed area takes the main area's kind, calculation parameter and aggregate
            // model by reference, so it calculates with the same formulas. No aggregate tree is
            // built here, so AggregateRoot stays unset until CreateStackAggregateTree is called.
            this.stackAreas = stackAreas;
            this.UnitPriceKind = unitPriceKind;
            SiteClosingCorrectionState = siteClosingCorrectionState;

            // 特別区分
            ExpenseTargetAreaId = 999;
            IsCombinedArea = false;
            ExpenseTargetAreaName = "みなし";
            ExpenseTargetAreaNameAlias = "みなし";
            // Assigned to the field rather than the property, so the setter's reset and
            // recalculation do not run.
            this.expenseKind = mainArea.ExpenseKind;
            this.singleItems = null;
            this.CombinedItems = Enumerable.Empty<ExpenseItemEntity>();

            // 本体エリアと同様に計算可能なら計算できる(同じ計算ならお任せは考慮不要?)
            this.calculationParameter = mainArea.calculationParameter;
            this.aggregateDataModel = mainArea.aggregateDataModel;
        }

        /// <summary>
        /// ディープコピーコンストラクタ
        /// </summary>
        /// <param name="id">経費対象エリアＩＤ</param>
        /// <param name="name">経費対象エリア名</param>
        /// <param name="other">経費対象エリアEntity</param>
        public ExpenseTargetAreaEntity(
            int id,
            string name,
            ExpenseTargetAreaEntity other)
            : this(id, other.IsCombinedArea, name, other.ExpenseTargetAreaNameAlias, other.stackAreas,
                  other.UnitPriceKind, other.SiteClosingCorrectionState)
        {
            // ExpenseKind is set through the property, so the setter compares it with the fresh
            // kind from the chained constructor. When they differ it rebuilds the calculation
            // parameter, aggregate model and tree. No handler can be attached yet, so the event
            // reaches nobody.
            LinkExpenseTargetAreaId = other.LinkExpenseTargetAreaId;
            ExpenseKind = other.ExpenseKind;
            // The cached items, aggregate items and calculation parameter are then taken from
            // other by reference. They overwrite what the setter produced, so the copy shows the
            // source's prices without recalculating.
            this.singleItems = other.singleItems;
            StackExpenseKindAggregateItems = other.StackExpenseKindAggregateItems;
            this.calculationParameter = other.calculationParameter;
            PDFSource = other.PDFSource;
            // Rebuilt after the aggregate items are in place, so the tree carries the source's
            // aggregate prices.
            CreateStackAggregateTree();
        }

        /// <summary>
        /// ディープコピーコンストラクタ(対象地域変更)
        /// </summary>
        /// <param name="newUnitPriceKind">単価区分</param>
        /// <param name="oldExpenseArea">経費対象エリアEntity</param>
        public ExpenseTargetAreaEntity(
            UnitPriceKindEntity newUnitPriceKind,
            ExpenseTargetAreaEntity oldExpenseArea)
            : this(oldExpenseArea.ExpenseTargetAreaId, oldExpenseArea.IsCombinedArea,
                  oldExpenseArea.ExpenseTargetAreaName, oldExpenseArea.ExpenseTargetAreaNameAlias,
                  oldExpenseArea.stackAreas, newUnitPriceKind, oldExpenseArea.SiteClosingCorrectionState)
        {
            // The kind is assigned to the field directly, so unlike the plain copy no reset or
            // recalculation runs and the old area's cached prices are kept.
            LinkExpenseTargetAreaId = oldExpenseArea.LinkExpenseTargetAreaId;
            this.expenseKind = oldExpenseArea.ExpenseKind;
            this.singleItems = oldExpenseArea.singleItems;
            StackExpenseKindAggregateItems = oldExpenseArea.StackExpenseKindAggregateItems;
            this.calculationParameter = oldExpenseArea.calculationParameter;
            PDFSource = oldExpenseArea.PDFSource;
            // Only the aggregate model is rebuilt from the new unit price kind. The tree built
            // next therefore lists the new region's aggregates, while the calculation parameter
            // stays the old area's.
            this.aggregateDataModel = new ExpenseKindAggregateDataModel(newUnitPriceKind.ExpenseKindAggregate);
            CreateStackAggregateTree();
        }

        /// <summary>
        /// 単体単価取得
        /// </summary>
        /// <param name="constitutionType">工事費構成区分</param>
        public decimal GetSinglePrice(ConstructionCostConstitutionType constitutionType)
            => SingleItems.FirstOrDefault(x => x.ConstructionCostConstitutionType == constitutionType)?.Price ?? 0;

        /// <summary>
        /// 合成単価取得
        /// </summary>
        /// <param name="constitutionType">工事費構成区分</param>
        public decimal GetCombinedPrice(ConstructionCostConstitutionType constitutionType)
            => CombinedItems.FirstOrDefault(x => x.ConstructionCostConstitutionType == constitutionType)?.Price ?? 0;

        /// <summary>
        /// 建値単価の変更点を初期化(直接工事費単価対象)
        /// </summary>
        public void ResetUserInputPrice()
        {
            // アンドゥ用に前回の値を取っておく
            var beforeAggregateRootValue = AggregateRoot == null ? null : AggregateRoot.Clone();
            // The method changes nothing by itself; it only hands two actions to UndoRedo.AddUndo.
            // The prior tree is cloned and the prior items are copied into an array, so later
            // recalculations cannot alter this snapshot.
            var beforeSingleItemsValue = this.singleItems?.ToArray() ?? Enumerable.Empty<ExpenseItemEntity>();

            // アンドゥ
            UndoRedo.UndoRedo.AddUndo(() =>
            {
                // This action discards every user edit. The tree is rebuilt first because
                // Calculate reads AggregateRoot, and then prices are recalculated with no changed
                // items.
                CreateStackAggregateTree();
                this.singleItems = Calculate(Enumerable.Empty<ExpenseItemEntity>());
            },
            () =>
            {
                // Puts back the snapshot. When there were no items, the field becomes an empty
                // sequence rather than null, so SingleItems will not recalculate it lazily.
                AggregateRoot = beforeAggregateRootValue;
                this.singleItems = beforeSingleItemsValue;
            });
        }

        /// <summary>
        /// 発注者再計算
        /// </summary>
        public void Calculate()
        {
            // 変更要求項目
            var changedItems = singleItems?.Where(x => x.IsChanged || x.IsConstructionPriceRebated) ?? Enumerable.Empty<ExpenseItemEntity>();
            // 工種単位の請単価を再計算
            this.singleItems = Calculate(changedItems);
            // 合成の場合、手動計算による合成単位の更新は通常行わない

            // 単体なら表示中の単価は単体単価
            if (!IsCombinedArea)
            {
                // Items flagged IsChanged or IsConstructionPriceRebated are fed back in as changed
                // inputs, so edits survive the recalculation. For a single area the displayed
                // combined items become the same sequence as the single items; for a combined area
                // CombinedItems keeps its earlier value.
                CombinedItems = singleItems;
            }
        }

        /// <summary>
        /// パラメータを入力するごとに再計算させる
        /// </summary>
        /// <param name="changedItems">計算時に更新する項目リスト(単位工事売単価に対する特別な変更設定がある場合)</param>
        public void CalculateNewParameter(params ExpenseItemEntity[] changedItems)
        {
            // Earlier edits are kept unless a new item has the same ConstitutionSequence, and the
            // new items are appended after them. Example: stored edits on sequences 3 and 5 plus a
            // new item for 5 give the inputs old 3, then new 5. CombinedItems is not updated here.
            var noneChangedItems = singleItems?
                .Where(x => (x.IsChanged || x.IsConstructionPriceRebated) && !changedItems.Any(y => y.ConstitutionSequence == x.ConstitutionSequence)) ?? Enumerable.Empty<ExpenseItemEntity>();
            // 変更要求項目,未変更の順位で引き上げ計算を行う
            singleItems = Calculate(noneChangedItems.Concat(changedItems));
        }

        /// <summary>
        /// 再計算
        /// </summary>
        /// <param name="changedItems">計算時に更新する項目リスト(単位工事売単価に対する特別な変更設定がある場合)</param>
        public void CalculateNewParameter(IEnumerable<ExpenseItemEntity> changedItems, IEnumerable<ExpenseItemEntity> deemedAssignLines)
        {
            // Uses the same merge as the params overload. The deemed lines are then passed on, so
            // matching constitutions take their prices.
            var noneChangedItems = singleItems?
                .Where(x => (x.IsChanged || x.IsConstructionPriceRebated) && !changedItems.Any(y => y.ConstitutionSequence == x.ConstitutionSequence)) ?? Enumerable.Empty<ExpenseItemEntity>();
            // 変更要求項目,未変更の順位で引き上げ計算を行う
            singleItems = Calculate(noneChangedItems.Concat(changedItems), deemedAssignLines);
        }

        /// <summary>
        /// Recalculates with only plain user edits. Items that are rebated, or whose type is
        /// ConstructionPrice, are dropped, so construction price changes and rebates are not
        /// reapplied.
        /// </summary>
        public void CalculateNewParameterExcludeConstructionPrice()
        {
            var changedItems = singleItems?
                .Where(x => x.IsChanged && !x.IsConstructionPriceRebated && x.ConstructionCostConstitutionType != ConstructionCostConstitutionType.ConstructionPrice) ?? Enumerable.Empty<ExpenseItemEntity>();
            // 変更要求項目
            singleItems = Calculate(changedItems);
        }

        /// <summary>
        /// 建値単価計算を行う
        /// </summary>
        /// <param name="changedItems">計算時に更新する項目リスト(直接工事費単価対象)　引き上げ対象</param>
        /// <returns>経費計算後建値単価の項目リスト</returns>
        private IEnumerable<ExpenseItemEntity> Calculate(IEnumerable<ExpenseItemEntity> changedItems, IEnumerable<ExpenseItemEntity> deemedAssignLines = null)
        {
            // ステータス更新
            if (ExpenseKind.ConditionState != ExpenseKindConditionStateType.Specified)
            {
                // When the kind is not Specified, the area is marked Uncertain and no prices
                // exist; this empty list is also what SingleItems caches in that state.
                ExpenseTargetAreaStatusType.Value = Types.ExpenseTargetAreaStatusType.Uncertain;
                return Enumerable.Empty<ExpenseItemEntity>();
            }

            // A Specified kind needs the calculation parameter; without it the method throws
            // instead of returning an empty list.
            if (calculationParameter == null)
            {
                throw new Exception("計算引数モデル未設定(経費区分未設定)");
            }

            // 計算対象の構成項目															   
            IEnumerable<ExpenseKindConstitutionEntity> constitutions = calculationParameter.GetExpenseKindConstitutions(changedItems);
            // Each constitution whose sequence matches a deemed line is replaced by a copy that
            // carries that line's price as its value text, with a "{0}" format and the same flags.
            // When several lines share a sequence, the first one wins. Other constitutions pass
            // through unchanged, and the order is kept.
            if (deemedAssignLines != null && deemedAssignLines.Any())
            {
                var newconstitutions = new List<ExpenseKindConstitutionEntity>();
                foreach (var constitution in constitutions)
                {
                    if (deemedAssignLines.Any(x => x.ConstitutionSequence == constitution.ConstitutionSequence))
                    {
                        var line = deemedAssignLines.First(x => x.ConstitutionSequence == constitution.ConstitutionSequence);

                        newconstitutions.Add(new ExpenseKindConstitutionEntity(constitution, line.Price.ToString(), "{0}",
                            constitution.IsCombinedArea, constitution.IsChanged, constitution.IsRebated, constitution.IsConstructionPriceRebated));
                    }
                    else
                    {
                        newconstitutions.Add(constitution);
                    }
                }
                constitutions = newconstitutions;
            }

            // 計算用変数リストに積み上げ単価一覧を初期値で入れておく
            var valiables = calculationParameter.GetValiables(ExpenseKind, stackAreas,
                StackExpenseKindAggregateItems, SiteClosingCorrectionState, AggregateRoot);

            // 計算して請単価リストに反映
            var result = ExpenseKindCalculationHelper.Execute(constitutions, valiables, true);
            //工事価格（仕様発注者）があり変動しているか
            if (changedItems.Any(x => x.ConstructionCostConstitutionType == ConstructionCostConstitutionType.ConstructionPrice))
            {
                //工事価格の再計算のため引き下げを無効化
                var constitutions2 = calculationParameter
                    .GetExpenseKindConstitutions(changedItems
                    .Where(x => !x.IsConstructionPriceRebated && x.ConstructionCostConstitutionType != ConstructionCostConstitutionType.ConstructionPrice));
                // The second run uses only edits that are neither rebated nor of type
                // ConstructionPrice, and it reads the same variables as the first run.
                var result2 = ExpenseKindCalculationHelper.Execute(constitutions2, valiables, true);
                //工事価格に関する項目は全て工事価格の計算値にする。
                var newresult = new List<ExpenseItemEntity>();
                // Rows of type TotalConstructionPrice, ExpenseRadio and ConstructionPriceUnit come
                // from the second run, matched by ConstitutionSequence; all other rows keep the
                // first run's values. First throws if the second run has no row with that
                // sequence.
                foreach (var item in result)
                {
                    switch (item.ConstructionCostConstitutionType)
                    {
                        case ConstructionCostConstitutionType.TotalConstructionPrice:
                        case ConstructionCostConstitutionType.ExpenseRadio:
                        case ConstructionCostConstitutionType.ConstructionPriceUnit:
                            newresult.Add(result2.Where(x => x.ConstitutionSequence == item.ConstitutionSequence).First());
                            break;
                        default:
                            newresult.Add(item);
                            break;
                    }
                }
                // Change flags are applied against the full original changedItems, including the
                // construction price edit.
                return ExpenseKindCalculationHelper.ApplyChangeState(newresult, changedItems);
            }
            return ExpenseKindCalculationHelper.ApplyChangeState(result, changedItems);
        }

        /// <summary>
        /// 積上げエリア取得
        /// </summary>
        public IEnumerable<StackAreaEntity> GetStackAreas()
        {
            // 元のリファレンスを参照しない
            var result = new List<StackAreaEntity>();
            // Each entry is copied into a new StackAreaEntity and returned in an array, so callers
            // can edit the results without touching the stored areas. The tree builders call this
            // once per level and get a fresh copy each time.
            foreach (var item in this.stackAreas)
            {
                var tmp = new StackAreaEntity();
                tmp.CopyFrom(item);
                result.Add(tmp);
            }
            return result.ToArray();
        }

        /// <summary>
        /// 経費区分と積上げ集計基準紐付け取得
        /// </summary>
        public IEnumerable<ExpenseKindToExpenseKindAggregateEntity> GetExpenseKindsToExpenseKindAggregates()
        {
            if (calculationParameter == null)
            {
                throw new Exception("計算引数モデル未設定(経費区分未設定)");
            }
            return calculationParameter.ExpenseKindsToExpenseKindAggregates.Clone();
        }

        /// <summary>
        /// 経費区分集計用モデル取得
        /// </summary>
        public IEnumerable<ExpenseKindAggregateDataEntity> GetExpenseKindAggregates()
        {
            // Throws while the model is null, so building the tree for a Specified kind requires
            // the model to be set.
            if (aggregateDataModel == null)
            {
                throw new Exception("経費区分集計用モデル未設定(経費区分未設定)");
            }
            return aggregateDataModel.GetExpenseKindAggregates();
        }

        /// <summary>
        /// 積上げ集計木構造再作成
        /// </summary>
        public void CreateStackAggregateTree()
        {
            // When the kind is not Specified, the root is a node with zero price and no children.
            if (ExpenseKind.ConditionState != ExpenseKindConditionStateType.Specified)
            {
                AggregateRoot = new AggregateTreeListItem("", "", "", "", 0, Enumerable.Empty<AggregateTreeListItem>(), null);
                return;
            }
            var children = new List<AggregateTreeListItem>();
            // The top-level children are the stack areas, built with aggregate count 0 and an
            // empty aggregate code. They are followed by one label node per expense kind
            // aggregate, and each label node holds its own stack area subtree. The construction
            // count is always 1.
            children.AddRange(GetStackAreasLv1(StackExpenseKindAggregateItems, 1, 0, ""));
            children.AddRange(GetExpenseKindAggregates(StackExpenseKindAggregateItems, 1));
            AggregateRoot = new AggregateTreeListItem("", "", "", "", 0, children.ToArray());
        }

        /// <summary>
        /// 積上げエリアLv1取得
        /// </summary>
        private IEnumerable<AggregateTreeListItem> GetStackAreasLv1(IEnumerable<StackExpenseKindAggregateItemEntity> stackExpenseKindAggregateItems,
            int constructionCount, int expenseKindAggregateCount, string expenseKindAggregateCode)
        {
            var aggregate = new List<AggregateTreeListItem>();
            // Top-level areas are those whose ParentNode is 0. The counter starts at 1 on every
            // call and is passed by ref into the level 2 builder, so numbering runs depth first.
            // Example: the first top area gets 1, its two children get 2 and 3, and the next top
            // area gets 4.
            int stackAreaCount = 1;
            var firstStackAreaItems = GetStackAreas().Where(x => x.ParentNode.Value == 0);
            foreach (var firstStackAreaItem in firstStackAreaItems)
            {
                string variable = GetVariable(constructionCount, expenseKindAggregateCount, stackAreaCount++);
                decimal price = GetAggregatePrice(stackExpenseKindAggregateItems, expenseKindAggregateCode, firstStackAreaItem.StackAreaCode.Value);
                var child = new AggregateTreeListItem(variable, expenseKindAggregateCode,
                    firstStackAreaItem.StackAreaCode.Value, firstStackAreaItem.StackAreaName.Value, price,
                    GetStackAreasLv2(stackExpenseKindAggregateItems, constructionCount, expenseKindAggregateCount, ref stackAreaCount,
                        expenseKindAggregateCode, firstStackAreaItem.Node.Value));
                aggregate.Add(child);
            }
            return aggregate;
        }

        /// <summary>
        /// 積上げエリアLv2以下取得
        /// </summary>
        private IEnumerable<AggregateTreeListItem> GetStackAreasLv2(IEnumerable<StackExpenseKindAggregateItemEntity> stackExpenseKindAggregateItems,
            int constructionCount, int expenseKindAggregateCount, ref int stackAreaCount, string expenseKindAggregateCode, long parentNode)
        {
            var aggregate = new List<AggregateTreeListItem>();
            // Children are the areas whose ParentNode equals the parent's Node. Each one is
            // created with an empty child list, so the tree holds at most two stack area levels.
            var stackAreaItems = GetStackAreas().Where(x => x.ParentNode.Value == parentNode);
            foreach (var stackAreaItem in stackAreaItems)
            {
                string variable = GetVariable(constructionCount, expenseKindAggregateCount, stackAreaCount++);
                decimal price = GetAggregatePrice(stackExpenseKindAggregateItems, expenseKindAggregateCode, stackAreaItem.StackAreaCode.Value);
                var child = new AggregateTreeListItem(variable, expenseKindAggregateCode,
                    stackAreaItem.StackAreaCode.Value, stackAreaItem.StackAreaName.Value, price,
                    Enumerable.Empty<AggregateTreeListItem>());
                aggregate.Add(child);
            }
            return aggregate;
        }

        /// <summary>
        /// 経費区分集計取得
        /// </summary>
        private IEnumerable<AggregateTreeListItem> GetExpenseKindAggregates(IEnumerable<StackExpenseKindAggregateItemEntity> stackExpenseKindAggregateItems, int constructionCount)
        {
            var root = new List<AggregateTreeListItem>();
            int expenseKindAggregateCount = 1;
            // Aggregates are numbered from 1 in list order, and each label node uses stack area
            // count 0. A label's price comes from the row with its code and an empty stack area
            // code. Its children repeat the stack area tree, with the counter restarting at 1.
            foreach (var expenseKindAggregate in GetExpenseKindAggregates() ?? Enumerable.Empty<ExpenseKindAggregateDataEntity>())
            {
                // 経費区分集計ラベル
                var node = new AggregateTreeListItem(
                    GetVariable(constructionCount, expenseKindAggregateCount, 0),
                    expenseKindAggregate.ExpenseKindAggregateCode,
                    "",
                    expenseKindAggregate.ExpenseKindAggregateName,
                    GetAggregatePrice(stackExpenseKindAggregateItems, expenseKindAggregate.ExpenseKindAggregateCode, ""),
                    GetStackAreasLv1(stackExpenseKindAggregateItems, constructionCount, expenseKindAggregateCount, expenseKindAggregate.ExpenseKindAggregateCode)
                    );
                root.Add(node);
                expenseKindAggregateCount++;
            }
            return root;
        }

        /// <summary>
        /// 変数取得
        /// </summary>
        private string GetVariable(int constructionCount, int expenseKindAggregateCount, int stackAreaCount)
        {
            // Builds the name from up to three parts. With aggregate count 0 it is the
            // construction part plus the stack area number; with stack area count 0 it is the
            // construction part plus the aggregate part; otherwise it is all three. Example: (1,
            // 0, 3) gives the construction part followed by 3.
            string constructionVariable = Privizo.Common.Converter.FormatConverter.C1ToA1(constructionCount, true);
            if (expenseKindAggregateCount == 0)
            {
                return $"{constructionVariable}{stackAreaCount}";
            }
            var expenseKindAggregateVariable = Privizo.Common.Converter.FormatConverter.C1ToA1(expenseKindAggregateCount, false);
            if (stackAreaCount == 0)
            {
                return constructionVariable + expenseKindAggregateVariable;
            }
            return $"{constructionVariable}{expenseKindAggregateVariable}{stackAreaCount}";
        }

        /// <summary>
        /// 集計用単価取得
        /// </summary>
        private decimal GetAggregatePrice(IEnumerable<StackExpenseKindAggregateItemEntity> stackExpenseKindAggregateItems,
            string expenseKindAggregateCode, string stackAreaCode)
        {
            // Returns the first item that matches both codes, or 0 when none matches; later
            // duplicates are ignored.
            return stackExpenseKindAggregateItems.FirstOrDefault(
                x => x.ExpenseKindAggregateCode == expenseKindAggregateCode && x.StackAreaCode == stackAreaCode)?.AggregatePrice ?? 0;
        }

        /// <summary>
        /// 経費区分調整支援用情報取得
        /// </summary>
        public ExpenseKindAdjustmentSupportEntity GetExpenseKindAdjustmentSupport()
        {
            // Throws both when the calculation parameter is null and when it holds no adjustment
            // support.
            var expenseKindAdjustmentSupport = calculationParameter?.ExpenseKindAdjustmentSupport;
            if (expenseKindAdjustmentSupport == null)
            {
                throw new Exception("計算引数モデル未設定(経費区分未設定)");
            }
            return expenseKindAdjustmentSupport;
        }

        /// <summary>
        /// 文字列取得(デバック用)
        /// </summary>
        public override string ToString()
            => $"{ExpenseTargetAreaId}-{ExpenseTargetAreaName} 状態={ExpenseTargetAreaStatusType.Value.GetDisplayName()}";

        /// <summary>
        /// コピー
        /// </summary>
        public ExpenseTargetAreaEntity Clone()
            => new ExpenseTargetAreaEntity(ExpenseTargetAreaId, ExpenseTargetAreaName, this);
    }
}
