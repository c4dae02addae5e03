/*
 * Mirrors one breakdown-detail entry of an estimate package into bindable properties and keeps
 * them in step with the underlying stack entity in both directions. When EstimateAreaStack is set,
 * edits to the sub code, name, specification, unit price and memo are passed to NodeValueModifier
 * together with the entity's current value, the new value and the report flag. Changes raised by
 * the entity's elements are copied back with the matching forwarding handler detached for the
 * write. Child nodes are built lazily, only once and only in the classification view, and the
 * row-creation path is then followed into the chosen child. Dispose releases subscriptions and
 * detaches every entity handler.
 */
using Prism.Events;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.Client.Hardware;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.PDFSource;
using Privizo.Core.Interfaces.Stack;
using Privizo.Model;
using Privizo.Pages.Stack.Common.ViewModels.ExpenseKindAggregates;
using Privizo.Types;
using Privizo.WebAPI.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Media;
using MessageBox = System.Windows.MessageBox;
using Privizo.Common.Utility;

namespace Privizo.Pages.Stack.Common.ViewModels
{
    /// <summary>
    /// 内訳書明細ノードモデル
    /// </summary>
    public class ConstructionPackageDetailStackNodeViewModel : BaseStackNodeViewModel, IConstructionPackageViewModel
    {
        #region PDFView

        /// <summary>
        /// Null when the wrapped stack is not an IConstructionPackageDetailStack, so bindings must
        /// tolerate a missing source.
        /// </summary>
        public IPDFSource PDFSource => (Stack as IConstructionPackageDetailStack)?.PDFSource;

        #endregion

        /// <summary>
        /// アイコンタイプ
        /// </summary>
        public ReactivePropertySlim<StackIconType> RpStackIconType { get; }

        /// <summary>
        /// コード
        /// </summary>
        public override ReactivePropertySlim<string> RpDisplayCode { get; }

        /// <summary>
        /// サブコード
        /// </summary>
        public override ReactivePropertySlim<string> RpDisplaySubCode { get; }

        /// <summary>
        /// 記号
        /// </summary>
        public override ReactivePropertySlim<string> RpNotationCode { get; }

        /// <summary>
        /// 名称
        /// </summary>
        public ReactivePropertySlim<string> RpName { get; }

        /// <summary>
        /// 規格
        /// </summary>
        public ReactivePropertySlim<string> RpStandardName { get; }

        /// <summary>
        /// 見積/予定等の単価
        /// </summary>
        public ReactivePropertySlim<string> RpStandardAreaStackUnitPrice { get; }

        /// <summary>
        /// 単価
        /// </summary>
        public ReactivePropertySlim<string> RpUnitPrice { get; }

        /// <summary>
        /// When true, SetColor paints the unit price green whatever RpUserInputUnitPrice holds.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsUserInputUnitPrice { get; }

        /// <summary>
        /// Only SetColor writes this, so it is refreshed when the entity's InputUnitPrice element
        /// reports a change.
        /// </summary>
        public ReactivePropertySlim<System.Windows.Media.Brush> RpUnitPriceColor { get; }

        /// <summary>
        /// 構成比
        /// </summary>
        public ReactivePropertySlim<string> RpConstitutionRate { get; }

        /// <summary>
        /// 機械/労務/材料区分
        /// </summary>
        public ReactivePropertySlim<string> RpMachineLaborMaterialCategory { get; }


        /// <summary>
        /// 修正集約タブの表示用ViewModel
        /// </summary>
        public ExpenseKindAggregateViewModel ExpenseKindAggregate { get; }

        /// <summary>
        /// 修正集約タブの表示用ViewModel
        /// </summary>
        public Corrections.CorrectionViewModel Correction { get; }

        /// <summary>
        /// 備考
        /// </summary>
        public ReactivePropertySlim<string> RpRemarks { get; }

        /// <summary>
        /// Memo
        /// </summary>
        public ReactivePropertySlim<string> RpMemo { get; }

        /// <summary>
        /// ロケーション
        /// </summary>
        public LocationViewModel Location { get; }

        public ReactivePropertySlim<bool> RpIsVisibleLowerIcon { get; }

        public ReactivePropertySlim<bool> RpExistsUnitPriceKindDB { get; }

        public ReadOnlyReactivePropertySlim<bool> RpCodeIsReadOnly { get; }

        public bool HasStandardUnitPrice { get; private set; }

        /// <summary>
        /// 下位ノードのチェック用
        /// </summary>
        public ReactivePropertySlim<bool> RpHasEstimateAreaNode { get; }

        /// <summary>
        /// The entity whose elements this node mirrors; while it is null every view-side handler
        /// below does nothing, so edits are not passed on.
        /// </summary>
        protected StackEntity EstimateAreaStack { get; set; }

        /// <summary>
        /// 単価区分
        /// </summary>
        public ReactivePropertySlim<UnitPriceType> RpUnitPriceType { get; }

        /// <summary>
        /// Consulted by SetColor only when RpIsUserInputUnitPrice is false: empty or null gives
        /// black, any other text gives red.
        /// </summary>
        public ReactivePropertySlim<string> RpUserInputUnitPrice { get; }

        public ReadOnlyReactivePropertySlim<bool> RpEstimateAreaUnitPriceIsReadOnly { get; }

        /// <summary>
        /// Copies the detail line into the screen properties. A line with an estimate area holds
        /// the area's own row (codes, names, unit price, memo) as its first child: that row is
        /// EstimateAreaStack, and its elements and the screen properties follow each other.
        /// </summary>
        public ConstructionPackageDetailStackNodeViewModel(IStackNode stackNode, bool isReport = false)
            : base(stackNode, isReport)
        {
            var detail = (IConstructionPackageDetailStack)Stack;
            var estimateArea = detail as IConstructionPackageDetailEstimateAreaUnitPriceStack;
            var standardUnitPrice = detail as IConstructionPackageDetailStandardUnitPriceStack;

            RpHasEstimateAreaNode = new ReactivePropertySlim<bool>(GetHasChild());
            EstimateAreaStack = estimateArea == null ? null : Construction.StackNodes.GetChildStacks(StackId).FirstOrDefault() as StackEntity;
            var basicUnitPrice = EstimateAreaStack as IBasicUnitPriceCore;

            RpStackIconType = new ReactivePropertySlim<StackIconType>(GetStackIconType(detail));
            RpDisplayCode = new ReactivePropertySlim<string>(EstimateAreaStack?.DisplayCode.Value ?? estimateArea?.DisplayCode.Value ?? string.Empty);
            RpDisplaySubCode = new ReactivePropertySlim<string>(EstimateAreaStack?.DisplaySubCode.Value ?? string.Empty);
            RpNotationCode = new ReactivePropertySlim<string>(EstimateAreaStack?.NotationCode.Value ?? string.Empty);
            RpName = new ReactivePropertySlim<string>(EstimateAreaStack?.Name.Value ?? string.Empty);
            RpStandardName = new ReactivePropertySlim<string>(EstimateAreaStack?.StandardName.Value ?? string.Empty);
            RpStandardAreaStackUnitPrice = new ReactivePropertySlim<string>(estimateArea?.StandardAreaUnitPrice.Value ?? standardUnitPrice?.StandardUnitPrice.Value ?? string.Empty);
            RpUnitPrice = new ReactivePropertySlim<string>(EstimateAreaStack?.UnitPrice.Value ?? estimateArea?.EstimateAreaUnitPrice.Value ?? string.Empty);
            RpIsUserInputUnitPrice = new ReactivePropertySlim<bool>(EstimateAreaStack?.IsUserInputUnitPrice.Value ?? false);
            // Follows the entity's entered price before InputUnitPrice_PropertyChanged recolours.
            RpUserInputUnitPrice = basicUnitPrice?.InputUnitPrice.ToReactivePropertySlimAsSynchronized(x => x.Value).AddTo(Disposable) ?? new ReactivePropertySlim<string>();
            RpUnitPriceColor = new ReactivePropertySlim<Brush>(Brushes.Black);
            RpConstitutionRate = new ReactivePropertySlim<string>(estimateArea?.ConstitutionRate.Value ?? (detail as IConstructionPackageDetailRateStack)?.ConstitutionRate.Value ?? string.Empty);
            RpMachineLaborMaterialCategory = new ReactivePropertySlim<string>(detail.ConstructionPackageDetailType.Value.GetDisplayName());
            RpUnitPriceType = new ReactivePropertySlim<UnitPriceType>(basicUnitPrice?.UnitPriceType.Value ?? UnitPriceType.Invalid);
            HasStandardUnitPrice = standardUnitPrice != null;

            ExpenseKindAggregate = new ExpenseKindAggregateViewModel(Stack, isReport);
            Correction = EstimateAreaStack == null ? null : new Corrections.CorrectionViewModel(EstimateAreaStack, isReport);
            RpRemarks = new ReactivePropertySlim<string>(standardUnitPrice?.Remarks.Value ?? EstimateAreaStack?.Remarks.Value ?? string.Empty);
            RpMemo = new ReactivePropertySlim<string>(EstimateAreaStack?.Memo.Value ?? string.Empty);

            Location = new LocationViewModel();
            Location.CreateItems((EstimateAreaStack as PriceTableStackEntity)?.Locations
                ?? (Core.Entities.Location.BaseLocationEntity)(EstimateAreaStack as BasicUnitPriceBaseStackEntity)?.Locations
                ?? (EstimateAreaStack as SystemUnitPriceStackEntity)?.Locations);

            RpIsVisibleLowerIcon = new ReactivePropertySlim<bool>(false);
            RpExistsUnitPriceKindDB = new ReactivePropertySlim<bool>(Construction.ExistsUnitPriceKindDB.Value);
            // Only a line with its estimate area row can be edited.
            RpCodeIsReadOnly = new ReactivePropertySlim<bool>(isReport || EstimateAreaStack == null).ToReadOnlyReactivePropertySlim();
            RpEstimateAreaUnitPriceIsReadOnly = new ReactivePropertySlim<bool>(isReport || EstimateAreaStack == null).ToReadOnlyReactivePropertySlim();
            RpIsSearchAndFocusedCode = new ReactivePropertySlim<bool>(false);
            RpIsSearchAndFocusedStandard = new ReactivePropertySlim<bool>(false);
            SetColor();

            RpDisplaySubCode.PropertyChanged += RpDisplaySubCode_PropertyChanged;
            RpName.PropertyChanged += RpName_PropertyChanged;
            RpStandardName.PropertyChanged += RpStandardName_PropertyChanged;
            RpUnitPrice.PropertyChanged += RpEstimateAreaStackUnitPrice_PropertyChanged;
            RpMemo.PropertyChanged += RpMemo_PropertyChanged;

            if (EstimateAreaStack != null)
            {
                if (basicUnitPrice != null)
                    basicUnitPrice.InputUnitPrice.PropertyChanged += InputUnitPrice_PropertyChanged;
                EstimateAreaStack.DisplaySubCode.PropertyChanged += ModelDisplaySubCode_PropertyChanged;
                EstimateAreaStack.Name.PropertyChanged += ModelName_PropertyChanged;
                EstimateAreaStack.StandardName.PropertyChanged += ModelStandardName_PropertyChanged;
                EstimateAreaStack.UnitPrice.PropertyChanged += ModelEstimateAreaStackUnitPrice_PropertyChanged;
                EstimateAreaStack.Memo.PropertyChanged += ModelMemo_PropertyChanged;
            }
            UpdateUIScreenDisplayCode();
        }

        /// <summary>
        /// Subscribed to InputUnitPrice of an entity that implements IBasicUnitPriceCore (Dispose
        /// removes it), so a change there only recolours the unit price.
        /// </summary>
        private void InputUnitPrice_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SetColor();
        }

        /// <summary>
        /// View-to-model direction: the entity's current sub code is sent as the old value and the
        /// edited text as the new one; IsReport selects the report context.
        /// </summary>
        private void RpDisplaySubCode_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (EstimateAreaStack != null)
                NodeValueModifier.ModifyDisplaySubCode(EstimateAreaStack.StackId, EstimateAreaStack.DisplaySubCode.Value, RpDisplaySubCode.Value, IsReport);
        }

        protected virtual void RpName_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (EstimateAreaStack != null)
                NodeValueModifier.ModifyName(EstimateAreaStack.StackId, EstimateAreaStack.Name.Value, RpName.Value, IsReport);
        }

        protected virtual void RpStandardName_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (EstimateAreaStack != null)
                NodeValueModifier.ModifyStandardName(EstimateAreaStack.StackId, EstimateAreaStack.StandardName.Value, RpStandardName.Value, IsReport);
        }

        /// <summary>
        /// Hooked to RpUnitPrice, not RpStandardAreaStackUnitPrice, matching
        /// ModelEstimateAreaStackUnitPrice_PropertyChanged, which detaches and reattaches it around
        /// writes to RpUnitPrice.
        /// </summary>
        protected virtual void RpEstimateAreaStackUnitPrice_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (EstimateAreaStack != null)
                NodeValueModifier.ModifyUnitPrice(EstimateAreaStack.StackId, EstimateAreaStack.UnitPrice.Value, RpUnitPrice.Value, IsReport);
        }

        protected virtual void RpMemo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (EstimateAreaStack != null)
                NodeValueModifier.ModifyMemo(EstimateAreaStack.StackId, EstimateAreaStack.Memo.Value, RpMemo.Value, IsReport);
        }

        /// <summary>
        /// Model-to-view direction; any sender other than a DisplayCodeElement raises
        /// ArgumentException.
        /// </summary>
        private void ModelDisplaySubCode_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var model = sender as DisplayCodeElement;
            if (model == null)
                throw new ArgumentException();

            // The previous value is kept so the screen display code is refreshed only on a real
            // change: model "01" over view "01" skips UpdateUIScreenDisplayCode, "02" over "01"
            // calls it.
            var current = RpDisplaySubCode.Value;

            // Detaching first keeps the write below from raising RpDisplaySubCode_PropertyChanged,
            // which would send the value just read from the model back through NodeValueModifier.
            RpDisplaySubCode.PropertyChanged -= RpDisplaySubCode_PropertyChanged;
            RpDisplaySubCode.Value = model.Value;
            if (current != RpDisplaySubCode.Value)
                UpdateUIScreenDisplayCode();
            RpDisplaySubCode.PropertyChanged += RpDisplaySubCode_PropertyChanged;
        }

        private void ModelName_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var model = sender as NameElement;
            if (model == null)
                throw new ArgumentException();

            // Same detach, write, reattach pattern as the sub code, so a model change to the name
            // is never echoed back as a user edit.
            RpName.PropertyChanged -= RpName_PropertyChanged;
            RpName.Value = model.Value;
            RpName.PropertyChanged += RpName_PropertyChanged;
        }

        private void ModelStandardName_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var model = sender as StandardNameElement;
            if (model == null)
                throw new ArgumentException();

            RpStandardName.PropertyChanged -= RpStandardName_PropertyChanged;
            RpStandardName.Value = model.Value;
            RpStandardName.PropertyChanged += RpStandardName_PropertyChanged;
        }

        private void ModelEstimateAreaStackUnitPrice_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var model = sender as UnitPriceElement;
            if (model == null)
                throw new ArgumentException();

            // The value lands in RpUnitPrice; the forwarding handler is detached for the write so
            // it does not call ModifyUnitPrice with the entity's own value.
            RpUnitPrice.PropertyChanged -= RpEstimateAreaStackUnitPrice_PropertyChanged;
            RpUnitPrice.Value = model.Value;
            RpUnitPrice.PropertyChanged += RpEstimateAreaStackUnitPrice_PropertyChanged;
        }

        private void ModelMemo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var model = sender as MemoElement;
            if (model == null)
                throw new ArgumentException();

            RpMemo.PropertyChanged -= RpMemo_PropertyChanged;
            RpMemo.Value = model.Value;
            RpMemo.PropertyChanged += RpMemo_PropertyChanged;
        }

        /// <summary>
        /// Priority order: user-input flag first, then whether a user-entered price text exists.
        /// For example, flag false with text "1200" gives red, and flag false with an empty string
        /// gives black.
        /// </summary>
        private void SetColor() 
        {
            RpUnitPriceColor.Value = RpIsUserInputUnitPrice.Value ? Brushes.Green :
                 string.IsNullOrEmpty(RpUserInputUnitPrice.Value) ? Brushes.Black : Brushes.Red;
        }

        private bool disposedValue;

        protected override void Dispose(bool disposing)
        {
            // Guards against repeated calls; the second and later calls skip both the detaching
            // and the base dispose.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Subscriptions gathered in Disposable are released before the entity handlers
                    // are removed.
                    Disposable.Dispose();
                    

                    if (EstimateAreaStack != null)
                    {
                        // InputUnitPrice exists only on entities implementing IBasicUnitPriceCore,
                        // so other entities skip this step.
                        var basicUnitPrice = EstimateAreaStack as IBasicUnitPriceCore;
                        if (basicUnitPrice != null)
                            basicUnitPrice.InputUnitPrice.PropertyChanged -= InputUnitPrice_PropertyChanged;

                        // Each handler attached to the entity's elements must be removed here, or
                        // the entity keeps this node alive and keeps writing into its properties
                        // after disposal.
                        EstimateAreaStack.DisplaySubCode.PropertyChanged -= ModelDisplaySubCode_PropertyChanged;
                        EstimateAreaStack.Name.PropertyChanged -= ModelName_PropertyChanged;
                        EstimateAreaStack.StandardName.PropertyChanged -= ModelStandardName_PropertyChanged;
                        EstimateAreaStack.UnitPrice.PropertyChanged -= ModelEstimateAreaStackUnitPrice_PropertyChanged;

                        EstimateAreaStack.Memo.PropertyChanged -= ModelMemo_PropertyChanged;
                    }

                }

                // Runs whether or not disposing is true, so base cleanup also happens on the
                // finaliser path.
                base.Dispose(disposing);

                disposedValue = true;
            }
        }

        /// <summary>
        /// Every lookup of child stacks goes through this, so a report node reads the tree in
        /// ReportCoreContext rather than in CoreContext.
        /// </summary>
        protected ConstructionEntity Construction
        {
            get { return IsReport ? ReportCoreContext.Construction : CoreContext.Construction; }
        }


        public ReactivePropertySlim<bool> RpIsSearchAndFocusedCode { get; }
        public ReactivePropertySlim<bool> RpIsSearchAndFocusedStandard { get; }

        /// <summary>
        /// Unit-price stacks whose first child is an UnknownStackEntity get the unknown icon before
        /// the special-detail check is reached; all other stacks get the special or plain detail
        /// icon by StackType.
        /// </summary>
        private StackIconType GetStackIconType(IConstructionPackageDetailStack stack)
        {
            var unitPriceStack = stack as IConstructionPackageDetailEstimateAreaUnitPriceStack;

            if (unitPriceStack != null && Construction.StackNodes.GetChildStacks(unitPriceStack.StackId).FirstOrDefault() is UnknownStackEntity)
            {
                return StackIconType.UnKnown;
            }

            if (stack.StackType.Value == StackType.SpecialConstructionPackageDetails)
                return StackIconType.SpecialConstructionPackageDetails;

            return StackIconType.ConstructionPackageDetails;
        }

        /// <summary>
        /// Only the first child decides: an estimate, plan or variety area name or unit-price
        /// stack, or an unknown stack, counts as a child; no children or any other type gives
        /// false.
        /// </summary>
        private bool GetHasChild()
        {
            var firstChild = Construction.StackNodes.GetChildStacks(StackId).FirstOrDefault();
            if (firstChild == null)
                return false;

            switch (firstChild.StackType.Value)
            {
                case StackType.EstimateAreaNameStack:
                case StackType.EstimateAreaUnitPriceStack:
                case StackType.SpecialEstimateAreaNameStack:
                case StackType.SpecialPlanAreaUnitPriceStack:
                case StackType.PlanAreaNameStack:
                case StackType.PlanAreaUnitPriceStack:
                case StackType.VarietyEstimateAreaNameStack:
                case StackType.VarietyEstimateAreaUnitPriceStack:
                case StackType.UnknownStack:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// In the early return all three created flags are set, so the node counts as fully built
        /// although no children were added.
        /// </summary>
        public override void CreateChildren(RowCreationInfo rowCreationInfo)
        {
            // 内訳省略モードの場合は子ノードの生成を行わない
            if (!RpHasEstimateAreaNode.Value || rowCreationInfo.TargetViewType != TargetViewType.Classification)
            {
                IsCreatedChildren = true;
                IsCreatedHomeChildren = true;
                IsCreatedHierarchicalChildren = true;
                return;
            }

            // 既に作成されていなければ、子を作成する（1回しか作らない）
            if (!IsCreatedChildren)
            {
                // Children are created once; on later calls this step is skipped and only the path
                // below is followed.
                PhysicalChildren.AddRange(CreateChildStackViewModels());

                IsCreatedChildren = true;
            }

            // 続きの階層を生成するのに必要な情報を取得
            var target = rowCreationInfo.Pop();
            // A null target means the creation path ends at this node. Otherwise Single requires
            // exactly one child with that stack id and throws when none or several match.
            if (target != null)
            {
                var targetNode = PhysicalChildren.Single(x => x.StackId.Value == target.Value);
                targetNode.CreateChildren(rowCreationInfo);
            }
        }

        /// <summary>
        /// Calling this before children exist throws; a child whose stack id is absent is silently
        /// ignored.
        /// </summary>
        public override BaseStackNodeViewModel RemoveChild(RowRemoveInfo rowRemoveInfo)
        {
            if (!IsCreatedChildren)
                throw new Exception("子階層未作成");

            var target = PhysicalChildren.SingleOrDefault(x => x.StackId.Value == rowRemoveInfo.OperationTarget.Stack.StackId.Value);

            // 存在したら削除
            if (target != null)
            {
                // The removed child is disposed as well, which detaches its own model handlers;
                // the parent is returned so the caller can refresh from it.
                PhysicalChildren.Remove(target);
                target.Dispose();
            }

            return this;
        }
    }
}
