/*
 * Keeps the estimate's line-item tree, held as a flat collection of nodes that each record their
 * parent's id, together with a separate collection for items floated in a PDF. Callers first
 * create the root, then add, remove or replace nodes. Each change is registered with UndoRedo as a
 * pair of delegates, the first applying the change and the second reversing it. Classification
 * summaries are numbered when they are added, and the node's type and its ancestors decide depth,
 * boundary status, where item types may be added and the breadcrumb path. All methods read and
 * write the Construction passed to the constructor.
 */
namespace Privizo.Core.Managers {

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Privizo.Core.Elements;
    using Privizo.Core.Entities.ClassificationSummary;
    using Privizo.Core.Entities.Construction;
    using Privizo.Core.Entities.Expenses;
    using Privizo.Core.Entities.Stack;
    using Privizo.Core.Interfaces.Stack;
    using Privizo.Core.UndoRedo;
    using Privizo.Types;

    public sealed partial class StackManager : BaseManager
    {
        public event EventHandler<CalculatedEventArgs> Calculated;

        public event EventHandler RefreshStackNodeViewModelsEvent;

        #region エンティティ

        /// <summary>
        /// 工事エンティティ
        /// </summary>
        public ConstructionEntity Construction { get; private set; }

        /// <summary>
        /// 入力済み項目グループ（単価コード毎）と、その明細（明細キー毎）. 空で始まる.
        /// </summary>
        public StackData.InputItemGroup.Table InputItemTable { get; } = new StackData.InputItemGroup.Table();

        public IDictionary<string, StackData.BasicUnitPriceDBEntitySet> InputItemDetailTable { get; } = new Dictionary<string, StackData.BasicUnitPriceDBEntitySet>();

        #endregion

        #region 管理者

        /// <summary>
        /// エラー管理者.
        /// </summary>
        private StackErrorManager StackErrorManager
        {
            get;
        }

        /// <summary>
        /// 費目分類・間接費区分毎の集計管理者.
        /// </summary>
        private ExpenseKindAggregateManager ExpenseKindAggregateManager
        {
            get;
        }
        #endregion

        #region コンストラクタ\デストラクタ

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="construction">工事コア（工事エンティティ）.</param>
        public StackManager(ConstructionEntity construction)
        {
            // A null construction is rejected here, before the helper managers are built, so they
            // never receive this manager without a construction.
            this.Construction = construction ?? throw new ArgumentException();

            // Construction is already assigned at this point, so both helpers get a manager whose
            // Construction property is set.
            this.StackErrorManager = new StackErrorManager(this, construction);
            this.ExpenseKindAggregateManager = new ExpenseKindAggregateManager(this);
        }
        #endregion
        #region I/O
        #region スタック
        /// <summary>
        /// ルートノードを設定します.
        /// </summary>
        public void SetRootNode()
        {
            // すでにルートノードが設定されているかチェック.
            if (this.Construction.StackNodes.Where(x => x.Stack.StackType.Value == StackType.Root).Count() >= 1)
            {
                // Only one root may exist in the main collection, so a second call fails rather
                // than adding another root.
                throw new InvalidDataException();
            }

            // ルートノードを作成.
            var rootItem = StackNodeEntity.Create(new StackIdElement(StackNodeCollection.RootParentStackId), new RootStackEntity());

            // 表示させるルートを登録.
            this.Construction.StackNodes.Add(rootItem);

            // 画面保持状態へ初期設定.
            this.Construction.RpDisplayStackId.Value = rootItem.Stack.StackId;
            // The display and selection ids both point at the new root, so the screen starts on
            // the top level.
            this.Construction.RpSelectedStackId.Value = rootItem.Stack.StackId;
        }

        /// <summary>
        /// PDF内で浮くスタックのルートノードを設定します.
        /// </summary>
        public void SetRootPDFFloatedNode()
        {
            // すでにルートノードが設定されているかチェック.
            if (!this.Construction.PDFFloatedStackNodes.Any(x => x.Stack.StackType.Value == StackType.Root))
            {
                // ルートノードを作成.
                var rootItem = StackNodeEntity.Create(new StackIdElement(StackNodeCollection.RootParentStackId), new RootStackEntity());

                // ルートを登録.
                this.Construction.PDFFloatedStackNodes.Add(rootItem);
            }
        }

        /// <summary>
        /// 指定したスタックエンティティを取得します.
        /// </summary>
        private StackEntity GetStackEntity(StackIdElement stackId, bool isFloatStack)
        {
            // The collection searched depends on isFloatStack. The result must be a StackEntity,
            // otherwise an exception is thrown, so callers never receive null.
            return ((isFloatStack ? this.Construction.PDFFloatedStackNodes : this.Construction.StackNodes).GetStack(stackId) as StackEntity) ?? throw new Exception("BaseStackEntityからStackEntityへのキャスト不可");
        }

        /// <summary>
        /// 指定した区分スタックエンティティを取得します.
        /// </summary>
        private BranchStackEntity GetBranchStackEntity(StackIdElement stackId, bool isFloatStack)
        {
            // Works like GetStackEntity, but the found stack must be a BranchStackEntity.
            return ((isFloatStack ? this.Construction.PDFFloatedStackNodes : this.Construction.StackNodes).GetStack(stackId) as BranchStackEntity) ?? throw new Exception("BaseStackEntityからBranchStackEntityへのキャスト不可");
        }

        /// <summary>
        /// 選択したスタックのレベルを取得します.
        /// </summary>
        /// <param name="stackId">スタックID.</param>
        /// <returns>レベル.</returns>
        public int GetLevel(StackIdElement stackId)
        {
            var item = this.Construction.StackNodes.FirstOrDefault(x => x.Stack.StackId.Value == stackId.Value);
            // An unknown id gives level 0 instead of an exception.
            if (item == null)
            {
                // 指定したスタックが存在しない場合は0
                return 0;
            }

            var rootNode = this.Construction.StackNodes.RootStackId;
            var value = -1;
            // The value starts at -1 and is passed by reference to CalculateLevelRecursive, and
            // whatever it leaves there is returned as the level.
            this.CalculateLevelRecursive(ref value, stackId);
            return value;
        }

        /// <summary>
        /// 大小区分統一設定時の境界となるスタックかを判定します.
        /// </summary>
        /// <param name="stack">判定対象.</param>
        /// <param name="stackFixLevel">費目分類「間接工事費」の境界階層レベル.</param>
        /// <param name="isSelf">自身が境界となる親かどうか.</param>
        /// <returns>判定結果.</returns>
        public bool IsBoundaryStack(ClassificationStackEntity stack, int stackFixLevel, bool isSelf = true)
        {
            // 自身の親に要約区分があるかチェック.
            var parentClassifications = this.Construction.StackNodes.GetAncestors(
                this.Construction.StackNodes.GetStack(stack.StackId))
                .ToArray()
                .OfType<IBranchStack>()
                .Where(x => !string.IsNullOrEmpty(x.Summary.Value));
            // Any ancestor that is a branch with a non-empty Summary rules the stack out, whatever
            // isSelf says.
            if (parentClassifications.Count() > 0)
            {
                // 自身の親に要約区分があるなら境界になりえない.
                return false;
            }

            // Self mode returns true if the stack's own Summary is filled in, if its level equals
            // stackFixLevel, or if it has no child classifications that are not lower
            // classifications.
            if (isSelf)
            {
                // 自身が要約区分に入力があるか、区分設定が階層レベル内であるかをチェック.
                if (!string.IsNullOrEmpty(stack.Summary.Value)
                    || GetLevel(stack.StackId) == stackFixLevel
                    || this.Construction.StackNodes.GetChildStacks(stack.StackId).OfType<ClassificationStackEntity>().Where(x => x.IsLowerClassification.Value == false).Count() == 0)
                {
                    return true;
                }
            }
            else
            {
                // 子孫が要約区分に入力があるか、区分設定が階層レベル内であるかをチェック.
                if (string.IsNullOrEmpty(stack.Summary.Value) && GetLevel(stack.StackId) == (stackFixLevel - 1))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 親スタックに連結完了していない費目分類のみのブランチを取得.
        /// </summary>
        /// <param name="stackId">最初に連結する分岐点のスタックのID.</param>
        /// <param name="stackFixLevel">間接工事費の境界階層.</param>
        /// <returns>親子自身を含めた連鎖.</returns>
        public IEnumerable<IBaseStack> GetHierarchicalTypeStacks(StackIdElement stackId, int stackFixLevel)
        {
            // スタック.
            var item = this.Construction.StackNodes.FirstOrDefault(x => x.Stack.StackId.Value == stackId.Value);

            // BranchStackならば.
            if (item?.Stack.StackType.Value != StackType.Root
                && item?.Stack.StackType.Value != StackType.ClassificationHierarchical)
            {
                // A missing id also ends here, because item?. yields null, which differs from both
                // allowed types, so the result is empty rather than an exception.
                return Enumerable.Empty<IBaseStack>();
            }

            var result = new List<IBaseStack>();

            // Only classification stacks go through the boundary test. For a root the cast gives
            // null and the recursive search starts straight away.
            var classificationItem = item.Stack as ClassificationStackEntity;
            if (classificationItem != null)
            {
                // 境界チェック.
                if (this.IsBoundaryStack(classificationItem, stackFixLevel))
                {
                    result.Add(classificationItem);
                }
            }

            // 再帰的に探索.
            this.GetHierarchicalTypeStacksRecursion(item, result);

            return result;
        }

        /// <summary>
        /// 与えられたターゲットのスタックに、指定したスタックタイプが追加できるかどうかを検査します.
        /// </summary>
        /// <param name="targetId">ターゲットとなるスタックID.</param>
        /// <param name="stackTypes">追加したいスタックのスタックタイプ.</param>
        /// <returns>追加できる場合は真.</returns>
        public bool IsAddable(StackIdElement targetId, IEnumerable<StackType> stackTypes)
        {
            // A null or empty set of types means nothing is being added, so the answer is false.
            if (stackTypes == null || stackTypes.Any() == false)
            {
                return false;
            }

            // SingleOrDefault throws if two nodes share the target id, and returns false when
            // there is none.
            var stack = this.Construction.StackNodes.SingleOrDefault(x => x.Stack.StackId.Value == targetId.Value)?.Stack;
            if (stack == null)
            {
                return false;
            }

            foreach (var stackType in stackTypes)
            {
                // The target decides the outcome. A root or classification accepts everything at
                // once, a construction package rejects everything, and a branch keeps looping only
                // while IsBranchStackType accepts each type.
                switch (stack)
                {
                    // ルートもしくは区分であれば追加可能.
                    case RootStackEntity _:
                    case IClassificationStack _:
                        return true;
                    // 工事パッケージには追加不可.
                    case IConstructionPackageStackCore _:
                        return false;
                    // 内訳であり、区分・見出し以外のスタックを登録するスタックは表示可能.
                    case IBranchStack branch when this.IsBranchStackType(branch, stackType):
                        break;
                    default:
                        return false;
                }
            }

            // Reached only when every requested type passed the branch check.
            return true;
        }

        /// <summary>
        /// 与えられたターゲットのスタックに、指定したスタックタイプが追加できるかどうかを検査します.
        /// </summary>
        /// <param name="targetId">ターゲットとなるスタックID.</param>
        /// <param name="stackType">追加したいスタックのスタックタイプ.</param>
        /// <returns>追加できる場合は真.</returns>
        public bool IsAddable(StackIdElement targetId, StackType stackType)
        {
            return this.IsAddable(targetId, new[] { stackType });
        }

        /// <summary>
        /// 指定したスタック種別を取得します.
        /// </summary>
        /// <param name="stackId">スタック識別子.</param>
        /// <returns>スタック種別.</returns>
        public StackTypeElement GetStackType(StackIdElement stackId)
        {
            // GetStackNode is used directly on the result, so the id must exist in the main
            // collection.
            return this.Construction.StackNodes.GetStackNode(stackId).Stack.StackType;
        }

        /// <summary>
        /// 指定したスタックの数量を取得します.
        /// </summary>
        /// <param name="stackId">スタック識別子.</param>
        /// <returns>数量.</returns>
        public (StackAreaEntity area1, StackAreaEntity area2) GetStackArea(StackIdElement stackId)
        {
            if (!(this.Construction.StackNodes.GetStack(stackId) is StackEntity stack))
            {
                // Stacks that are not quantity-input stacks get two new empty areas rather than
                // null, so callers can read the tuple without a null check.
                return (new StackAreaEntity(), new StackAreaEntity());
            }

            return (stack.StackArea1, stack.StackArea2);
        }

        /// <summary>
        /// スタックコレクション内における指定したスタックのインデックスを取得します.
        /// </summary>
        /// <param name="stackId">スタック識別子.</param>
        /// <returns>インデックス.</returns>
        public int GetIndex(StackIdElement stackId)
        {
            // The index is the position in the flat collection, not among siblings. First throws
            // if the id is absent.
            return this.Construction.StackNodes
                .Select((c, i) => new { Content = c, Index = i })
                .Where(s => s.Content.Stack.StackId.Value == stackId.Value)
                .Select(s => s.Index).First();
        }

        /// <summary>
        /// スタックのパンくずリスト（取得元スタックの祖先を帰納したスタック群）を取得します.
        /// パンくずリストは、内訳表上部のパンくずリスト表示に利用されます.
        /// </summary>
        /// <param name="stackId">パンくずリストの取得元スタック識別子（パンくずリストの最下位階層に相当します）.</param>
        /// <returns>パンくずリストを構成するスタック節の集合.</returns>
        public IEnumerable<IStackNode> GetBreadcrumbs(StackIdElement stackId)
        {
            var results = new List<IStackNode>();
            this.InsertBreadcrumb(results, stackId);
            return results;
        }

        /// <summary>
        /// Walks from the given node up to the root, inserting each kept node at the front, so the
        /// list runs from just below the root down to the start node.
        /// </summary>
        private void InsertBreadcrumb(List<IStackNode> stackNodes, StackIdElement stackId)
        {
            var stackNode = this.Construction.StackNodes.GetStackNode(stackId);
            switch (stackNode.Stack.StackType.Value)
            {
                case StackType.Root:
                    // ルートは戻れず表示不要
                    return;
                // Summary and WithAssemble nodes are left out, but the walk still continues
                // through them to their parents. For example, Root > A > Summary S > B started at
                // B gives [A, B].
                case StackType.Summary:
                case StackType.WithAssemble:
                    break;
                default:
                    stackNodes.Insert(0, stackNode);
                    break;
            }

            // The recursion ends only at the Root case, so every node on the path must exist and
            // be linked to the root.
            this.InsertBreadcrumb(stackNodes, stackNode.ParentStackId);
        }
        #endregion
        #region スタックに登録
        /// <summary>
        /// スタックを追加します.
        /// </summary>
        /// <param name="parentStackId">親ID.</param>
        /// <param name="stack">追加スタック.</param>
        /// <param name="conditions">適用条件.</param>
        /// <returns>追加されたスタック.</returns>
        public StackNodeEntity Add(StackIdElement parentStackId, IBaseStack stack, ClassificationSummaryConditionsEntity conditions = null)
        {
            // 親スタックの取得.
            var parentStackNode = this.Construction.StackNodes.GetStackNode(parentStackId);

            // 節を作成.
            var stackNode = StackNodeEntity.Create(parentStackId, stack);
            // The inserted stack is taken from the new node, so any changes to its classification
            // flags and summary apply to the object that goes into the tree.
            var insertStack = stackNode.Stack;

            // 追加時の分類ならば
            if (insertStack is ClassificationStackEntity classificationStack)
            {
                // 下位分類であるチェック.
                if (classificationStack.IsLowerClassification.Value == false
                    && this.GetIsParentClassificationLower(parentStackId))
                {
                    // 親が下位であるなら自身を下位に
                    classificationStack.IsLowerClassification.Value = true;

                    // 要約に値を登録.
                    if (conditions != null)
                    {
                        // The earlier summary is captured before the forward delegate runs, so
                        // undo can restore it.
                        var beforeSummaryValue = string.Copy(classificationStack.Summary.Value);

                        // The number is computed inside the forward delegate, so every run counts
                        // the lower classifications present at that moment. Digits are taken from
                        // each existing lower summary, for example "L-12a" gives "12", and
                        // summaries with no digits are ignored.
                        UndoRedo.AddUndo(
                            () => classificationStack.Summary.Value = conditions.LowerClassificationForwardSentence
                                + this.GetMinLowerClassificationSummaryNumber(
                                    conditions,
                                    this.Construction.StackNodes.Select(x => x.Stack).OfType<ClassificationStackEntity>()
                                        .Where(x => x.IsLowerClassification.Value)
                                        .Select(x => Regex.Replace(x.Summary.Value, @"[^0-9]", string.Empty))
                                        .Where(x => !string.IsNullOrEmpty(x)))
                                + conditions.LowerClassificationBackwardSentence,
                            () => classificationStack.Summary.Value = beforeSummaryValue,
                            AddUndoStackReasonType.StackInsert);
                    }
                }
                else
                {
                    // 大小区分統一設定前提に費目分類を新規作成時に境界であれば要約に名称 費目分類自体も下位区分。
                    if (parentStackNode.Stack is ClassificationStackEntity parentClassification
                       && this.IsBoundaryStack(parentClassification, this.Construction.StackFixLevel.Value, false)
                       && conditions != null)
                    {
                        // For a non-lower classification, a summary is assigned only when the
                        // parent classification is a boundary in parent mode and conditions were
                        // supplied. The padding digit comes from conditions.
                        var beforeSummaryValue = string.Copy(classificationStack.Summary.Value);
                        UndoRedo.AddUndo(
                            () => classificationStack.Summary.Value = conditions.ClassificationForwardSentence
                                + this.GetMinClassificationSummaryNumber(conditions.ClassificationPaddingDigit)
                                + conditions.ClassificationBackwardSentence,
                            () => classificationStack.Summary.Value = beforeSummaryValue,
                            AddUndoStackReasonType.StackInsert);
                    }
                }
            }

            // 追加時は「代価調整」が常に最後尾にくるようにポジションを制御する.
            var adjustmentPrice = this.Construction.StackNodes.GetChildStackNodes(parentStackId).FirstOrDefault(x => x.Stack.StackType.Value == StackType.AdjustmentPrice);

            // Undo設定.
            UndoRedo.AddUndo(
                () =>
                {
                    // ブランチ追加.
                    if (adjustmentPrice != null)
                    {
                        // The position is taken by IndexOf when the delegate runs, and the new
                        // node goes just before the adjustment-price node, so that node stays
                        // after it.
                        this.Construction.StackNodes.Insert(this.Construction.StackNodes.IndexOf(adjustmentPrice), stackNode);
                    }
                    else
                    {
                        this.Construction.StackNodes.Add(stackNode);
                    }

                    // 獲得標準を上書きする費目内訳部分追加した際は、独自で存在する獲得標準スタックのバランスを崩さないように割合も更新.
                    this.UpdateUsedRegistrationBasicUnitPrice(true, stackNode);

                    // 数量入力スタックであれば面積継承.
                    if (stack is StackEntity stackEntity)
                    {
                        // Only quantity-input stacks inherit areas from the parent's stack. The
                        // undo delegate does not reverse this.
                        this.InheritStackArea(parentStackNode.Stack, stackEntity);
                    }
                },
                () =>
                {
                    // ブランチ削除.
                    this.Construction.StackNodes.Remove(stackNode);

                    // 獲得標準を上書きする費目内訳部分削除した際は、独自で存在する獲得標準スタックのバランスを崩さないように割合も更新.
                    this.UpdateUsedRegistrationBasicUnitPrice(false, stackNode);
                },
                AddUndoStackReasonType.StackInsert);

            // The node returned is the one registered for insertion, so callers can read its id.
            return stackNode;
        }

        /// <summary>
        /// PDF内で浮くスタックを追加します.
        /// </summary>
        /// <param name="parentStackId">親ID.</param>
        /// <param name="stack">追加スタック.</param>
        /// <returns>浮くスタック.</returns>
        public StackNodeEntity AddPDFFloatedStackNodes(StackIdElement parentStackId, IBaseStack stack)
        {
            // 節を作成.
            var stackNode = StackNodeEntity.Create(parentStackId, stack);

            // Undo設定.
            UndoRedo.AddUndo(
                () =>
                {
                    // ブランチ追加.
                    this.Construction.PDFFloatedStackNodes.Add(stackNode);
                },
                () =>
                {
                    // ブランチ削除.
                    this.Construction.PDFFloatedStackNodes.Remove(stackNode);
                },
                AddUndoStackReasonType.StackInsert);

            // Floated nodes get none of the classification numbering, adjustment-price ordering or
            // area inheritance that Add performs. They are only added to or removed from
            // PDFFloatedStackNodes.
            return stackNode;
        }

        #endregion
        #region スタックから削除
        /// <summary>
        /// スタックを削除アクション（Undo/Redoを考慮しています）.
        /// </summary>
        public Action RemoveAction { get; set; }

        /// <summary>
        /// スタックの削除.
        /// </summary>
        /// <param name="selectedStackId">削除ターゲットのスタック.</param>
        /// <param name="actRemoveLink">リンク削除処理.</param>
        /// <param name="actRemoveSundryExpenseKindSelection">その他対象一部削除処理.</param>
        public void Remove(
            StackIdElement selectedStackId,
            Action<StackNodeEntity> actRemoveLink = null,
            Action<ConstructionEntity, BaseStackEntity> actRemoveSundryExpenseKindSelection = null)
        {
            if (this.IsExists(selectedStackId) == false)
            {
                // An unknown id is ignored, which also lets the recursion below skip nodes already
                // gone.
                return;
            }

            // 削除対象の節を取得.
            var stackNode = this.Construction.StackNodes.GetStackNode(selectedStackId);

            // 代価調整の場合は独自に設定した代価設定モードを解除.
            if (stackNode.Stack is AdjustmentPriceStackEntity)
            {
                // When an adjustment price is removed, its parent's manual unit-price flag is
                // cleared, and the old value is kept so undo can put it back. A parent that is not
                // a StackEntity is left alone.
                var parent = this.Construction.StackNodes.GetStack(stackNode.ParentStackId) as StackEntity;
                if (parent != null)
                {
                    var beforeIsUserInputUnitPriceValue = parent.IsUserInputUnitPrice.Value;

                    UndoRedo.AddUndo(
                        () => parent.IsUserInputUnitPrice.Value = false,
                        () => parent.IsUserInputUnitPrice.Value = beforeIsUserInputUnitPriceValue,
                        AddUndoStackReasonType.StackRemove);
                }
            }

            // 子の節を再帰的に探索して削除.
            foreach (var childStackNode in this.Construction.StackNodes.GetChildStackNodes(selectedStackId).ToArray())
            {
                // Children are removed depth-first before their parent, each registering its own
                // undo entry with the same callbacks. ToArray takes a copy first because removals
                // change the collection being enumerated.
                this.Remove(childStackNode.Stack.StackId, actRemoveLink, actRemoveSundryExpenseKindSelection);
            }

            // The index is read after the children's entries have been registered, and the undo
            // delegate reinserts the node at that position.
            var beforeStackNodeIndex = this.Construction.StackNodes.IndexOf(stackNode);

            // スタック削除(Undo設定.)
            UndoRedo.AddUndo(() =>
            {
                // リンク削除.
                actRemoveLink?.Invoke(stackNode);

                // その他削除.
                actRemoveSundryExpenseKindSelection?.Invoke(this.Construction, (BaseStackEntity)stackNode.Stack);

                // The link and sundry callbacks run before the node leaves the collection, so they
                // still see it in the tree.
                this.Construction.StackNodes.Remove(stackNode);

                // 獲得標準を上書きする費目内訳部分が削除される際は、独自で存在する獲得標準スタックのバランスを崩さないように割合も更新.
                this.UpdateUsedRegistrationBasicUnitPrice(false, stackNode);
            },
            () =>
            {
                // Reinsertion is followed by the addition-side update, which mirrors the
                // removal-side update in the forward delegate.
                this.Construction.StackNodes.Insert(beforeStackNodeIndex, stackNode);

                // 獲得標準を上書きする費目内訳部分が復元する際は、独自で存在する獲得標準スタックのバランスを崩さないように割合も更新.
                this.UpdateUsedRegistrationBasicUnitPrice(true, stackNode);
            },
            AddUndoStackReasonType.StackRemove);
        }

        /// <summary>
        /// スタックの置き換えをします.
        /// </summary>
        /// <param name="removeTargetStackId">削除ターゲットのStackId</param>
        /// <param name="newStack">新規のスタック.</param>
        /// <param name="actRemoveLink">リンク削除処理.</param>
        /// <param name="conditions">適用条件.</param>
        /// <returns>再度追加されたStackのStackId.</returns>
        public StackIdElement Replace(
            StackIdElement removeTargetStackId,
            IBaseStack newStack,
            Action<StackNodeEntity> actRemoveLink = null,
            ClassificationSummaryConditionsEntity conditions = null)
        {
            // 数量入力スタックであれば面積継承.
            var insertStack = this.Construction.StackNodes.GetStack(removeTargetStackId);
            // The area is inherited from the stack being replaced, not from its parent, and this
            // happens before that stack is removed.
            if (newStack is StackEntity stackEntity)
            {
                this.InheritStackArea(insertStack, stackEntity);
            }

            // Only the root has no parent, so replacing it throws.
            var parentStackId = this.Construction.StackNodes.GetParentStackId(removeTargetStackId) ?? throw new Exception("ルートの置換不可");

            // 費目分類は親が下位ならば自身も下位に.
            if (newStack is ClassificationStackEntity newClassificationStack
                && newClassificationStack.IsLowerClassification.Value == false
                && this.GetIsParentClassificationLower(parentStackId))
            {
                // 子孫に対下位区分を指定して保存する. 
                newClassificationStack.IsLowerClassification.Value = true;
                // Unlike in Add, the new lower status is also pushed down to the descendants of
                // the new stack's id.
                this.SetIsLowerClassificationToChildren(newClassificationStack.StackId);

                // 要約に値を登録.
                if (conditions != null && string.IsNullOrEmpty(newClassificationStack.Summary.Value))
                {
                    // The summary is numbered only when it is empty, so a summary supplied by the
                    // caller is kept.
                    var beforeSummaryValue = string.Copy(newClassificationStack.Summary.Value);

                    UndoRedo.AddUndo(
                        () => newClassificationStack.Summary.Value = conditions.LowerClassificationForwardSentence
                            + this.GetMinLowerClassificationSummaryNumber(
                                conditions,
                                this.Construction.StackNodes.Select(x => x.Stack).OfType<ClassificationStackEntity>()
                                    .Where(x => x.IsLowerClassification.Value)
                                    .Select(x => Regex.Replace(x.Summary.Value, @"[^0-9]", string.Empty))
                                    .Where(x => !string.IsNullOrEmpty(x)))
                            + conditions.LowerClassificationBackwardSentence,
                        () => newClassificationStack.Summary.Value = beforeSummaryValue,
                        AddUndoStackReasonType.StackInsert);
                }
            }

            var newStackNode = StackNodeEntity.Create(parentStackId, newStack);

            // 挿入位置を確認
            var index = this.GetIndex(removeTargetStackId);
            // Both index and maxIndex are taken before Remove changes the collection. They show
            // whether the old node was the last entry of the flat list.
            var maxIndex = this.Construction.StackNodes.Count() - 1;

            // 旧情報の削除
            this.Remove(removeTargetStackId, actRemoveLink);

            // 最下段にあればRemoveで散っているので追加
            if (index == maxIndex)
            {
                // If the old node was last, the new node is appended. For example, with 5 nodes
                // and the target at index 4, maxIndex is 4 and Add is used.
                UndoRedo.AddUndo(
                    () =>
                    {
                        // ブランチ追加
                        this.Construction.StackNodes.Add(newStackNode);

                        // 獲得標準を上書きする費目内訳部分が復元する際は、独自で存在する獲得標準スタックのバランスを崩さないように割合も更新.
                        this.UpdateUsedRegistrationBasicUnitPrice(true, newStackNode);
                    },
                    () =>
                    {
                        // ブランチ削除
                        this.Construction.StackNodes.Remove(newStackNode);

                        // 獲得標準を上書きする費目内訳部分が削除される際は、独自で存在する獲得標準スタックのバランスを崩さないように割合も更新.
                        this.UpdateUsedRegistrationBasicUnitPrice(false, newStackNode);
                    },
                    AddUndoStackReasonType.Undefined);
            }
            else
            {
                // Otherwise the new node is inserted at the old index. For example, a childless
                // target at index 2 among 5 nodes is removed and its replacement goes back to
                // index 2.
                UndoRedo.AddUndo(
                    () =>
                    {
                        // ブランチ挿入
                        this.Construction.StackNodes.Insert(index, newStackNode);

                        // 獲得標準を上書きする費目内訳部分が復元する際は、独自で存在する獲得標準スタックのバランスを崩さないように割合も更新.
                        this.UpdateUsedRegistrationBasicUnitPrice(true, newStackNode);
                    },
                    () =>
                    {
                        // ブランチ削除
                        this.Construction.StackNodes.Remove(newStackNode);

                        // 獲得標準を上書きする費目内訳部分が削除される際は、独自で存在する獲得標準スタックのバランスを崩さないように割合も更新.
                        this.UpdateUsedRegistrationBasicUnitPrice(false, newStackNode);
                    },
                    AddUndoStackReasonType.Undefined);
            }

            // A new node was created for newStack, so the id returned is the new stack's id, not
            // removeTargetStackId.
            return newStackNode.Stack.StackId;
        }
        #endregion
        #endregion
    
        /// <summary>Counts the levels from a row up to the root into level.</summary>
        private void CalculateLevelRecursive(ref int level, StackIdElement stackId)
        {
            level++;
            var parentId = this.Construction.StackNodes.GetParentStackId(stackId);
            if (parentId == null || parentId.Value == StackNodeCollection.RootParentStackId)
            {
                return;
            }
            this.CalculateLevelRecursive(ref level, parentId);
        }

        /// <summary>Collects the headings (not lower headings) below a node, depth first.</summary>
        private void GetHierarchicalTypeStacksRecursion(StackNodeEntity item, List<IBaseStack> result)
        {
            foreach (var child in this.Construction.StackNodes.GetChildStackNodes(item.Stack.StackId))
            {
                if (child.Stack is ClassificationStackEntity classification && !classification.IsLowerClassification.Value)
                {
                    result.Add(classification);
                    this.GetHierarchicalTypeStacksRecursion(child, result);
                }
            }
        }

        /// <summary>Whether a branch row takes rows of this kind: anything but the root and headings.</summary>
        private bool IsBranchStackType(IBranchStack branch, StackType stackType)
        {
            return stackType != StackType.Root && stackType != StackType.Classification;
        }
}
}
