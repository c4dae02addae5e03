/*
 * Models one entry of a land-price table selection tree that owns its conditions, location,
 * document fields and condition-link settings, and that can be deep-copied from another entry. The
 * entry finds its own tree node through the selection manager by its stack ID, and the
 * screen-source, child-condition and condition-tree lookups all go through that manager. When
 * turned into a stored price record, the base class resolves the record first, then quantity, unit
 * prices, PDF source and flags are overwritten on it. The standard name is picked from the default
 * name, the name item and the condition manager's text, in a fixed order of precedence.
 */
namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases
{
    using ActiproSoftware.Windows.Controls.Grids;
    using Privizo.Core.Elements;
    using Privizo.Core.Entities;
    using Privizo.Core.Entities.Location;
    using Privizo.Core.Entities.Stack;
    using Privizo.Core.Interfaces.PDFSource;
    using Privizo.Core.Interfaces.Stack;
    using Privizo.Core.Inheritences;
    using Privizo.Core.StackData;
    using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Nodes;
    using Privizo.Function.DaikaHyouSentaku.Model.Entities.ScreenSources;
    using Privizo.Function.DaikaHyouSentaku.Model.Interfaces;
    using Privizo.Function.DaikaHyouSentaku.Model.Managers;
    using Privizo.Function.DaikaHyouSentaku.Model.Managers.Conditions;
    using Privizo.Function.DaikaHyouSentaku.Model.Types;
    using Privizo.Model.Location.Utilities;
    using System.Collections.Generic;
    using System.Linq;
    using System;

    /// <summary>地価表選択テーブル用（拒否設定地価表、削除）のエンティティの基底クラスです。</summary>
    public abstract class PriceTablePriceTableSelectionEntity : BranchPriceTableSelectionEntity, IPriceTableStack
    {
        /// <summary>
        /// <see cref="PriceTablePriceTableSelectionEntity"/>の主キーを取得します。
        /// </summary>
        /// <returns>主キー。</returns>
        public abstract PriceTablePrimaryKeyEntity GetPrimaryKey();

        #region プロパティ
        /// <summary><see cref="PriceTablePriceTableSelectionEntity"/>の<see cref="IsRootPriceTable"/>を取得します。</summary>
        public IsRootPriceTableElement IsRootPriceTable { get; } = new IsRootPriceTableElement(false);

        /// <summary><see cref="PriceTablePriceTableSelectionEntity"/>の<see cref="IPDFSource"/>を取得または設定します。</summary>
        public IPDFSource PDFSource { get; set; }

        /// <summary><see cref="PriceTablePriceTableSelectionEntity"/>の<see cref="IsTemporary"/>を取得します。</summary>
        public Element<bool> IsTemporary { get; } = new Element<bool>(false);

        /// <summary>
        ///  <see cref="PriceTablePriceTableSelectionEntity"/>の<see cref="Condition"/>を取得します。
        /// </summary>
        public ConditionTree Condition { get; protected set; }

        /// <summary><see cref="PriceTablePriceTableSelectionEntity"/>の<see cref="IsDescendantsHasConditions"/>を取得します。</summary>
        public Element<bool> IsDescendantsHasConditions { get; set; } = new Element<bool>(false);

        /// <summary><see cref="PriceTablePriceTableSelectionEntity"/>の<see cref="UpdateDate"/>を取得します。</summary>
        public UpdateDateElement UpdateDate { get; } = new UpdateDateElement();

        /// <summary><see cref="PriceTablePriceTableSelectionEntity"/>の<see cref="StatementYearMonth"/>を取得します。</summary>
        public UpdateDateElement StatementYearMonth { get; } = new UpdateDateElement();

        /// <summary><see cref="PriceTablePriceTableSelectionEntity"/>の<see cref="DocumentElement"/>を取得します。</summary>
        public DocumentElement Document { get; } = new DocumentElement(string.Empty);

        /// <summary><see cref="PriceTablePriceTableSelectionEntity"/>の<see cref="PriceTableCode"/>を取得します。</summary>
        public PriceTableCodeElement PriceTableCode { get; set; } = new PriceTableCodeElement(string.Empty);

        /// <summary>
        /// 計算式。
        /// </summary>
        public string QuantitySurveyFormula { get; protected set; } = string.Empty;

        /// <summary><see cref="PriceTablePriceTableSelectionEntity"/>の<see cref="Locations"/>を取得します。</summary>
        public PriceTableLocationEntity? Locations { get; set; }

        /// <summary><see cref="PriceTablePriceTableSelectionEntity"/>の<see cref="IsConditionLinkSource"/>を取得します。。</summary>
        public IsConditionLinkSourceElement IsConditionLinkSource { get; } = new IsConditionLinkSourceElement(false);

        /// <summary><see cref="ConditionLinkStackId"/>を取得または設定します。</summary>
        public StackIdElement? ConditionLinkStackId { get; set; }

        /// <summary><see cref="PriceTablePriceTableSelectionEntity"/>の<see cref="ConditionManager"/>を取得します。</summary>
        public ConditionManager? ConditionManager { get; protected set; }

        /// <summary><see cref="PriceTablePriceTableSelectionEntity"/>の<see cref="Node"/>を取得します。</summary>
        public long Node { get; protected set; }

        /// <summary>前回の算定理由。</summary>
        public PriceTableCalculationReasonType LatestCalculationReason { get; set; }

        /// <summary>名前アイテム。</summary>
        public PriceTableNameItem NameItem { get; }
        #endregion

        #region コンストラクタ
        /// <summary>PriceTablePriceTableSelectionエンティティの初期化を行います。</summary>
        /// <param name="priceTableSelectionManager">地価表選択マネージャー。</param>
        /// <param name="unitPriceTableConstitutionEntity">単価表構成エンティティ。</param>
        /// <param name="nameItem">名前アイテム。</param>
        /// <param name="node">ノード。</param>
        protected PriceTablePriceTableSelectionEntity(PriceTableSelectionManager priceTableSelectionManager, UnitPriceTableConstitutionEntity unitPriceTableConstitutionEntity, PriceTableNameItem nameItem, long node) : base(priceTableSelectionManager, unitPriceTableConstitutionEntity)
        {
            // The node ID is kept as given; the copy constructor carries it over too, so copies
            // point at the same node number.
            Node = node;
            LatestCalculationReason = PriceTableCalculationReasonType.None;
            NameItem = nameItem;
            // Starts with an empty GUID link ID rather than null, so the copy constructor can read
            // its value without a null check.
            ConditionLinkStackId = new(Guid.Empty);
        }

        /// <summary>
        /// PriceTablePriceTableSelectionエンティティのディープコピーを作成します。
        /// </summary>
        /// <param name="source">コピーの作成元となるエンティティ。</param>
        /// <param name="inheritItem">引継ぎ設定アイテム。</param>
        protected PriceTablePriceTableSelectionEntity(PriceTablePriceTableSelectionEntity source, RegistrationInheritence inheritItem) : base(source, inheritItem)
        {
            // Only the values are copied into this instance's own element objects, so the copy
            // never shares elements with the source.
            IsRootPriceTable.Value = source.IsRootPriceTable.Value;
            IsTemporary.Value = source.IsTemporary.Value;

            // A null condition tree stays null; otherwise a new tree is built from the source's,
            // so changes to the copy's tree don't reach the source.
            Condition = source.Condition is null ? null : new(source.Condition);

            IsDescendantsHasConditions.Value = source.IsDescendantsHasConditions.Value;
            UpdateDate.Value = source.UpdateDate.Value;
            StatementYearMonth.Value = source.StatementYearMonth.Value;
            Document.Value = source.Document.Value;
            // Locations is handled the same way: null stays null, anything else is rebuilt through
            // the location copy constructor.
            Locations = source.Locations is null ? null : new(source.Locations);

            // Remarks, Memo and DisplaySubCode are declared in a base class but are copied here by
            // value as well.
            Remarks.Value = source.Remarks.Value;
            Memo.Value = source.Memo.Value;
            // コピー
            Node = source.Node;
            NameItem = source.NameItem;

            DisplaySubCode.Value = source.DisplaySubCode.Value;

            // PDFファイル情報
            PDFSource = source.PDFSource;

            // 条件リンク
            IsConditionLinkSource.Value = source.IsConditionLinkSource.Value;
            // A new ID element is wrapped around the source's value, so the two entries hold
            // separate elements that start out with the same ID.
            ConditionLinkStackId = new(source.ConditionLinkStackId.Value);
        }
        #endregion

        #region スクリーンソース取得メソッド
        /// <summary>スクリーンソースを取得します。</summary>
        /// <returns>スクリーンソース。</returns>
        public PriceTableDetailNodeScreenSourceEntity GetScreenSourceNode()
        {
            // Throws if the node's stack doesn't implement the screen-source interface, so only
            // entries whose node carries such a stack can be shown.
            var screenSource = GetNode().Stack as IPriceTableSelectionScreenSource ?? throw new Exception();
            // The result pairs this entry's stack ID with its node's screen source.
            return new(StackId, screenSource);
        }
        #endregion

        #region 地価表選択テーブルアクセサ
        /// <summary>地価表選択テーブルから自身のノードのスタックを取得します。</summary>
        /// <returns>地価表詳細ノードエンティティ。</returns>
        /// <exception cref="Exception">ノードが取得できない場合。</exception>
        public PriceTableDetailNodeEntity GetNode()
        {
            // A missing manager and a missing node both give null here, and the next line turns
            // either case into an exception.
            var result = PriceTableSelectionManager?.GetPriceTableDetailNode(StackId);
            return result is null ? throw new Exception() : result;
        }
        #endregion

        #region 合成
        /// <summary>
        /// <see cref="PriceTableStackEntity"/>のディープコピーを作成します。
        /// </summary>
        /// <param name="inheritItem">引継ぎ設定アイテム。</param>
        /// <param name="quantity">数量。</param>
        /// <returns><see cref="PriceTableStackEntity"/>のディープコピー。</returns>
        public PriceTableStackEntity ResolveAsDocumentOfPriceTableRoot(RegistrationInheritence inheritItem, string quantity)
        {
            // The base class builds the record from the inheritance settings first, and every
            // assignment below overwrites fields on that result; a record of another type throws.
            var stackEntity = ResolveAsStackEntity(inheritItem) as PriceTableStackEntity ?? throw new Exception();

            // The same quantity string goes into both the source quantity and the current
            // quantity, so both start out equal.
            stackEntity.SourceQuantity.Value = quantity;
            stackEntity.Quantity.Value = quantity;

            // Unit prices are taken from the survey prices already on the record: source from
            // source survey price, current from survey price.
            stackEntity.SourceUnitPrice.Value = stackEntity.SourceSurveyUnitPrice.Value;
            stackEntity.UnitPrice.Value = stackEntity.SurveyUnitPrice.Value;

            // The PDF source comes from the inheritance settings, not from this entry's own
            // PDFSource.
            stackEntity.PDFSource = inheritItem.PDFSource;

            // The record is marked temporary whenever the manager reports that the lower
            // conditions are not fixed.
            stackEntity.IsTemporary.Value = !PriceTableSelectionManager.IsFixedLowerConditions(this);
            // The search starts at this entry's own stack ID and walks down through all of its
            // descendants.
            stackEntity.IsDescendantsHasConditions.Value = GetRecursiveIsChildrenHasConditions(StackId);

            return stackEntity;
        }

        /// <summary>再帰処理で、下位階層に条件が設定されているか取得する。</summary>
        /// <param name="stackIdElement">スタックID。</param>
        /// <returns>下位階層に条件が設定されている場合、true。</returns>
        private bool GetRecursiveIsChildrenHasConditions(StackIdElement stackIdElement)
        {
            // The recursive calls run on this same instance, so this check always reads this
            // entry's commit flag; when it is false the result is false without looking at any
            // child.
            if (ConditionManager?.IsConditionCommitted.Value == true)
            {
                // Children that are not selection entities are dropped by OfType and never looked
                // at.
                var children = PriceTableSelectionManager.GetPriceTableChildrenNodes(stackIdElement).Select(x => x.Stack).
                    OfType<PriceTablePriceTableSelectionEntity>();
                foreach (var child in children)
                {
                    // A child counts as having conditions only when it has a condition manager and
                    // that manager reports at least one condition.
                    if (child.ConditionManager is not null && child.ConditionManager.HasAnyConditions)
                    {
                        return true;
                    }

                    // A depth-first search: the first grandchild that has conditions ends the
                    // whole walk with true.
                    if (GetRecursiveIsChildrenHasConditions(child.StackId))
                    {
                        return true;
                    }
                }

                return false;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region 標準名称
        /// <summary>標準名称を解決します。</summary>
        /// <returns>標準名称。</returns>
        public string ResolveStandardName()
        {
            // Gives null when there is no condition manager, and that null is handled like an
            // empty string below.
            var conditionStandardName = ConditionManager?.CurrentConditionManager.GetStandardString();
            // Example: condition text "A" and default name "B" return "B"; condition text "A" with
            // an empty default returns "A"; empty condition text returns the name item's standard
            // name, or the default name when NameItem is null.
            if (string.IsNullOrEmpty(conditionStandardName))
            {
                ////文字が存在しない場合は、デフォルトを設定する。
                return NameItem?.StandardName ?? DefaultStandardName;
            }
            else if (string.IsNullOrEmpty(DefaultStandardName) == false)
            {
                ////デフォルト標準名称が存在する場合は、デフォルト標準名称を返す。
                return DefaultStandardName;
            }
            else
            {
                ////デフォルト標準名称が存在しない場合は、条件を返すようにする。
                return conditionStandardName;
            }
        }
        #endregion

        /// <summary>
        /// 条件ツリーを作成します。
        /// </summary>
        /// <returns>条件ツリー。</returns>
        protected ConditionTree GetStackCondition()
        {
            // A root entry builds a tree over all its descendants, while any other entry builds a
            // single node holding only its own conditions.
            if (IsRootPriceTable.Value)
            {
                // The first delegate gives the visible children of a stack ID, and the second
                // gives each stack's conditions, or an empty set when it has no condition manager.
                var conditionTree = PriceTableSelectionManager.CreateConditionTree(
                    stackId =>
                        [.. PriceTableSelectionManager.GetPriceTableChildren(stackId).Where(x => !x.IsHidden.Value)],
                    stack => ((PriceTablePriceTableSelectionEntity)stack).ConditionManager?.ToConditionEntities() ?? [],
                    this);
                // The cast inside the delegate throws InvalidCastException if any visible child is
                // not a selection entity.
                return conditionTree;
            }
            else
            {
                var conditionEntities = ConditionManager?.ToConditionEntities() ?? [];
                // The node key is built from this entry's constitution sequence value, and the
                // third collection passed in is empty.
                return new(new(ConstitutionSequence.Value), conditionEntities, []);
            }
        }

        /// <summary>
        /// 地点情報を作成します。
        /// </summary>
        /// <returns>地点情報。</returns>
        protected PriceTableLocationEntity GetLocation()
        {
            // The location is always worked out fresh by the location utility from this entry; the
            // stored Locations property is not consulted.
            return LocationUtility.GetPriceTableLocation(this);
        }

        /// <summary>指定された値によってアンマネージリソースを解放し、オプションでマネージリソースを解放します。</summary>
        /// <param name="disposing">マネージリソースを解放する場合はtrue。解放しない場合は、false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The condition manager is released only on an explicit dispose, and before the
                // base class cleans up.
                ConditionManager?.Dispose();
            }

            // Base cleanup runs whether or not managed resources are being released.
            base.Dispose(disposing);
        }
    }
}
