/*
 * Screen model for one row of the estimate tree: it copies a stack entity's elements into reactive
 * properties for display and sends user edits back. Each editable property has a handler that
 * passes the model's current value and the new screen value to NodeValueModifier. Each model
 * element has a handler that copies a model change into the property. While it does so it detaches
 * that property's edit handler, so a change coming from the model is not sent back as a user edit.
 * IsReport decides whether StackManager and Construction come from ReportCoreContext or
 * CoreContext. Subclasses override the read-only, database, condition and lower-icon hooks, and
 * Dispose detaches both sets of handlers.
 */
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Managers;
using Privizo.Model.DocumentRegistration;
using Privizo.Model.Notifiers;
using Privizo.Pages.Stack.Common.ViewModels.Corrections;
using Privizo.Pages.Stack.Common.ViewModels.ExpenseKindAggregates;
using Privizo.Types;
using Reactive.Bindings;
using System;
using System.Linq;
using System.Reactive.Linq;

namespace Privizo.Pages.Stack.Common.ViewModels
{
    /// <summary>
    /// Concrete subclasses are chosen by StackNodeViewModelFactory from the stack type, and each
    /// one sets its own icon and read-only state in its constructor.
    /// </summary>
    public abstract class StackNodeViewModel
        : BaseStackNodeViewModel
    {
        #region Properties

        /// <summary>
        /// Subclass constructors set this; for example UnknownStackNodeViewModel sets UnKnown, and
        /// YardstickStackNodeViewModel picks OriginalYardstick or Yardstick.
        /// </summary>
        public ReactivePropertySlim<StackIconType> RpStackIconType { get; }

        #region Element

        public override ReactivePropertySlim<string>
            RpDisplayCode
        { get; }

        public override ReactivePropertySlim<string>
            RpDisplaySubCode
        { get; }

        public override ReactivePropertySlim<string>
            RpNotationCode
        { get; }

        public ReactivePropertySlim<string>
            RpName
        { get; }

        public ReactivePropertySlim<string>
            RpStandardName
        { get; }

        public ReactivePropertySlim<string>
            RpQuantity
        { get; }

        public ReactivePropertySlim<string>
            RpUnit
        { get; }

        public ReactivePropertySlim<string>
            RpUnitPrice
        { get; }

        public ReactivePropertySlim<bool>
            RpIsUserInputUnitPrice
        { get; }

        /// <summary>
        /// Brush for the unit text, exposed for binding next to RpUnitPriceColor.
        /// </summary>
        public ReactivePropertySlim<System.Windows.Media.Brush>
            RpUnitColor
        { get; }

        /// <summary>
        /// Written only through SetUnitPriceColor; IsUserInputUnitPrice_PropertyChanged makes it
        /// green for a user-entered unit price and black otherwise.
        /// </summary>
        public ReactivePropertySlim<System.Windows.Media.Brush>
            RpUnitPriceColor
        { get; }

        public ReactivePropertySlim<string>
            RpPrice
        { get; }

        /// <summary>
        /// Mirrors the model's Summary element; edits go back through RpSummary_PropertyChanged.
        /// </summary>
        public ReactivePropertySlim<string>
            RpSummary
        { get; }

        public ReactivePropertySlim<string>
            RpExpenseTargetAreaName
        { get; }

        public ReactivePropertySlim<string>
            RpStackAreaName1
        { get; }

        public ReactivePropertySlim<string>
            RpStackAreaName2
        { get; }
        #endregion

        #region ExpenseKindAggregate

        public ExpenseKindAggregateViewModel
            ExpenseKindAggregate
        { get; }
        #endregion

        #region Correction

        public CorrectionViewModel
            Correction
        { get; }
        #endregion

        #region SundryExpenseKind

        public ReactivePropertySlim<bool>
            RpSundryExpenseKind1
        { get; }

        public ReactivePropertySlim<bool>
            RpSundryExpenseKind2
        { get; }

        public ReactivePropertySlim<bool>
            RpSundryExpenseKind3
        { get; }

        public ReactivePropertySlim<bool>
            RpSundryExpenseKind4
        { get; }

        public ReactivePropertySlim<bool>
            RpSundryExpenseKind5
        { get; }

        public ReactivePropertySlim<bool>
            RpSundryExpenseKind6
        { get; }
        #endregion

        public ReactivePropertySlim<string>
            RpRemarks
        { get; }

        public ReactivePropertySlim<string>
            RpMemo
        { get; }

        public LocationViewModel
            Location
        { get; }

        public ReactivePropertySlim<string>
            RpPriceTableTypeText
        { get; }

        public ReactivePropertySlim<bool>
            RpIsVisibleLatestUpdateIcon
        { get; }

        public ReactivePropertySlim<bool>
            RpIsVisibleConditionLinkIcon
        { get; protected set; }

        public ReadOnlyReactivePropertySlim<bool>
            RpIsEstimationSuggestion
        { get; protected set; }
        /// <summary>
        /// Evaluated again on every read by asking DocumentRegistrationUtility about the current
        /// Stack, so nothing is cached.
        /// </summary>
        public bool IsCanUnitPriceCorrectionStack
            => DocumentRegistrationUtility
                .IsEnableOpenUnitPriceCorrectionDialog(Stack);

        public ReactivePropertySlim<bool>
            RpIsUnitPriceCorrectionSelected
        { get; protected set; }

        public ReactivePropertySlim<bool>
            RpIsVisibleHierarchicalLowerLevelIcon
        { get; }

        public ReactivePropertySlim<bool>
            RpExistsUnitPriceKindDB
        { get; }

        public ReadOnlyReactivePropertySlim<bool>
            RpIsSuppliedGoods
        { get; }

        /// <summary>
        /// UnknownStackNodeViewModel sets this to true for the whole row, while keeping its unit
        /// price editable through RpUnitPriceIsReadOnly.
        /// </summary>
        public ReactivePropertySlim<bool>
            RpIsReadOnly
        { get; }

        /// <summary>
        /// Virtual so subclasses can supply their own rule; SystemUnitPriceStackNodeViewModel
        /// overrides it.
        /// </summary>
        public virtual ReadOnlyReactivePropertySlim<bool>
            RpCodeIsReadOnly
        { get; }

        /// <summary>
        /// UnknownStackNodeViewModel overrides this with a property that is always false.
        /// </summary>
        public virtual ReadOnlyReactivePropertySlim<bool>
            RpUnitPriceIsReadOnly
        { get; }

        public ReactivePropertySlim<bool>
            RpIsDoFocusCode
        { get; }

        public ReactivePropertySlim<bool>
            RpIsDoFocusName
        { get; }

        public ReactivePropertySlim<bool>
            RpIsDoFocusStandard
        { get; }

        public ReactivePropertySlim<bool>
            RpIsDoFocusQuantity
        { get; }

        public ReactivePropertySlim<int>
            RpLevel
        { get; }

        public ReactivePropertySlim<bool>
            RpIsHitTestVisible
        { get; }

        public ReactivePropertySlim<bool>
            RpIsVisibleLowerIcon
        { get; }

        public ReactivePropertySlim<bool>
            RpIsVisibleConfigureConditionIcon
        { get; }

        /// <summary>
        /// Set by UnknownStackNodeViewModel only when a unit price database exists and candidate
        /// stacks are present.
        /// </summary>
        public ReactivePropertySlim<bool>
            RpHasUnknownCandidate
        { get; }
        #endregion

        #region Constructors

        /// <summary>
        /// Copies the row's elements into the screen properties and then attaches the edit
        /// handlers (screen to model through NodeValueModifier) and, except on the root, the model
        /// handlers (model to screen). The subclasses set the icon, the read-only state and their
        /// own properties afterwards.
        /// </summary>
        protected StackNodeViewModel(IStackNode stackNode, bool isReport = false)
            : base(stackNode, isReport)
        {
            var stack = Stack as IStack;
            var entity = Stack as StackEntity;

            RpStackIconType = new ReactivePropertySlim<StackIconType>(StackIconType.None);
            RpDisplayCode = new ReactivePropertySlim<string>(stack?.DisplayCode.Value ?? string.Empty);
            RpDisplaySubCode = new ReactivePropertySlim<string>(stack?.DisplaySubCode.Value ?? string.Empty);
            RpNotationCode = new ReactivePropertySlim<string>(stack?.NotationCode.Value ?? string.Empty);
            RpName = new ReactivePropertySlim<string>(stack?.Name.Value ?? string.Empty);
            RpStandardName = new ReactivePropertySlim<string>(stack?.StandardName.Value ?? string.Empty);
            RpQuantity = new ReactivePropertySlim<string>(stack?.Quantity.Value ?? string.Empty);
            RpUnit = new ReactivePropertySlim<string>(stack?.Unit.Value ?? string.Empty);
            RpUnitPrice = new ReactivePropertySlim<string>(stack?.UnitPrice.Value ?? string.Empty);
            RpIsUserInputUnitPrice = new ReactivePropertySlim<bool>(stack?.IsUserInputUnitPrice.Value ?? false);
            RpUnitColor = new ReactivePropertySlim<System.Windows.Media.Brush>(System.Windows.Media.Brushes.Black);
            RpUnitPriceColor = new ReactivePropertySlim<System.Windows.Media.Brush>(System.Windows.Media.Brushes.Black);
            RpPrice = new ReactivePropertySlim<string>(stack?.Price.Value ?? string.Empty);
            RpSummary = new ReactivePropertySlim<string>(stack?.Summary.Value ?? string.Empty);
            RpExpenseTargetAreaName = new ReactivePropertySlim<string>(entity == null ? string.Empty
                : Construction.Expense.ExpenseTargetAreas.FirstOrDefault(x => x.ExpenseTargetAreaId == entity.ExpenseTargetArea.ExpenseTargetAreaId.Value)?.ExpenseTargetAreaName ?? string.Empty);
            RpStackAreaName1 = new ReactivePropertySlim<string>(entity?.StackArea1.StackAreaName.Value ?? string.Empty);
            RpStackAreaName2 = new ReactivePropertySlim<string>(entity?.StackArea2.StackAreaName.Value ?? string.Empty);

            ExpenseKindAggregate = new ExpenseKindAggregateViewModel(Stack, isReport);
            Correction = entity == null ? null : new CorrectionViewModel(entity, isReport);

            RpSundryExpenseKind1 = new ReactivePropertySlim<bool>(stack?.IsSundryExpenseTarget1.Value ?? false);
            RpSundryExpenseKind2 = new ReactivePropertySlim<bool>(stack?.IsSundryExpenseTarget2.Value ?? false);
            RpSundryExpenseKind3 = new ReactivePropertySlim<bool>(stack?.IsSundryExpenseTarget3.Value ?? false);
            RpSundryExpenseKind4 = new ReactivePropertySlim<bool>(stack?.IsSundryExpenseTarget4.Value ?? false);
            RpSundryExpenseKind5 = new ReactivePropertySlim<bool>(stack?.IsSundryExpenseTarget5.Value ?? false);
            RpSundryExpenseKind6 = new ReactivePropertySlim<bool>(stack?.IsSundryExpenseTarget6.Value ?? false);
            RpRemarks = new ReactivePropertySlim<string>(stack?.Remarks.Value ?? string.Empty);
            RpMemo = new ReactivePropertySlim<string>(stack?.Memo.Value ?? string.Empty);

            Location = new LocationViewModel();
            Location.CreateItems((Stack as PriceTableStackEntity)?.Locations
                ?? (Core.Entities.Location.BaseLocationEntity)(Stack as BasicUnitPriceBaseStackEntity)?.Locations
                ?? (Stack as SystemUnitPriceStackEntity)?.Locations);

            RpPriceTableTypeText = new ReactivePropertySlim<string>(string.Empty);
            RpIsVisibleLatestUpdateIcon = new ReactivePropertySlim<bool>(stack?.IsVisibleLatestUpdateIcon.Value ?? false);
            RpIsVisibleConditionLinkIcon = new ReactivePropertySlim<bool>(stack?.IsVisibleConditionLinkIcon.Value ?? false);
            RpIsEstimationSuggestion = new ReactivePropertySlim<bool>(false).ToReadOnlyReactivePropertySlim();
            RpIsUnitPriceCorrectionSelected = new ReactivePropertySlim<bool>(false);
            RpExistsUnitPriceKindDB = new ReactivePropertySlim<bool>(Construction.ExistsUnitPriceKindDB.Value);
            // The groupings' text changes with every selection flag, so the supplied-goods state
            // is read again then.
            RpIsSuppliedGoods = ExpenseKindAggregate.RpDisplayStrings.Select(_ => stack?.IsSuppliedGoodsTarget ?? false).ToReadOnlyReactivePropertySlim();
            RpIsReadOnly = new ReactivePropertySlim<bool>(false);
            RpCodeIsReadOnly = RpIsReadOnly.ToReadOnlyReactivePropertySlim();
            RpUnitPriceIsReadOnly = RpIsReadOnly.ToReadOnlyReactivePropertySlim();
            RpIsDoFocusCode = new ReactivePropertySlim<bool>(false);
            RpIsDoFocusName = new ReactivePropertySlim<bool>(false);
            RpIsDoFocusStandard = new ReactivePropertySlim<bool>(false);
            RpIsDoFocusQuantity = new ReactivePropertySlim<bool>(false);
            RpLevel = new ReactivePropertySlim<int>(StackManager.GetLevel(StackId));
            RpIsHitTestVisible = new ReactivePropertySlim<bool>(true);
            RpHasUnknownCandidate = new ReactivePropertySlim<bool>(false);
            RpIsVisibleHierarchicalLowerLevelIcon = new ReactivePropertySlim<bool>(IsEnabledLower());
            RpIsVisibleLowerIcon = new ReactivePropertySlim<bool>(IsVisibleLowerIcon());
            RpIsVisibleConfigureConditionIcon = new ReactivePropertySlim<bool>(IsEnabledConfigureCondition());

            if (RpIsSuppliedGoods.Value)
            {
                RpPrice.Value = string.Empty;
            }
            IsUserInputUnitPrice_PropertyChanged(RpIsUserInputUnitPrice.Value);
            RpIsUserInputUnitPrice.Subscribe(IsUserInputUnitPrice_PropertyChanged);

            RpName.PropertyChanged += RpName_PropertyChanged;
            RpStandardName.PropertyChanged += RpStandardName_PropertyChanged;
            RpQuantity.PropertyChanged += RpQuantity_PropertyChanged;
            RpUnit.PropertyChanged += RpUnit_PropertyChanged;
            RpUnitPrice.PropertyChanged += RpUnitPrice_PropertyChanged;
            RpSummary.PropertyChanged += RpSummary_PropertyChanged;
            RpDisplaySubCode.PropertyChanged += RpDisplaySubCode_PropertyChanged;
            RpMemo.PropertyChanged += RpMemo_PropertyChanged;
            RpIsSuppliedGoods.PropertyChanged += RpIsSuppliedGoods_PropertyChanged;

            if (!(Stack is RootStackEntity))
            {
                StackEntity.Name.PropertyChanged += ModelName_PropertyChanged;
                StackEntity.StandardName.PropertyChanged += ModelStandardName_PropertyChanged;
                StackEntity.Quantity.PropertyChanged += ModelQuantity_PropertyChanged;
                StackEntity.Unit.PropertyChanged += ModelUnit_PropertyChanged;
                StackEntity.UnitPrice.PropertyChanged += ModelUnitPrice_PropertyChanged;
                StackEntity.Price.PropertyChanged += ModelPrice_PropertyChanged;
                StackEntity.Summary.PropertyChanged += ModelSummary_PropertyChanged;
                StackEntity.DisplaySubCode.PropertyChanged += ModelDisplaySubCode_PropertyChanged;
                StackEntity.Memo.PropertyChanged += ModelMemo_PropertyChanged;
            }
            UpdateUIScreenDisplayCode();
        }

        #endregion

        /// <summary>
        /// Typed view of Stack used by all the model-side handlers; it throws for any stack that is
        /// not a StackEntity, so callers must not reach it for other stack kinds.
        /// </summary>
        protected StackEntity
            StackEntity
            => Stack as StackEntity ?? throw new Exception();

        /// <summary>
        /// IsReport picks the report context or the main context, so one row class can serve both
        /// trees; Construction below follows the same switch.
        /// </summary>
        protected virtual Privizo.Core.Managers.StackManager
            StackManager
            => IsReport ? ReportCoreContext.StackManager : CoreContext.StackManager;

        protected virtual Privizo.Core.Entities.Construction.ConstructionEntity
            Construction
            => IsReport ? ReportCoreContext.Construction : CoreContext.Construction;

        #region BorderThicknessType

        public int BorderThicknessType => _borderThicknessType;
        private int _borderThicknessType;

        /// <summary>
        /// Write-only setter: it takes the enum and stores its integer value, which
        /// BorderThicknessType then exposes.
        /// </summary>
        public BorderThicknessKind SetBorderThicknessType { set => _borderThicknessType = (int)value; }
        #endregion

        #region Events<PropertyChanged>

        /// <summary>
        /// The edit handlers all follow one pattern: they pass the stack id, the model's current
        /// value as the old value, the edited screen value and IsReport to NodeValueModifier.
        /// </summary>
        protected virtual void RpDisplaySubCode_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NodeValueModifier.ModifyDisplaySubCode(StackId, StackEntity.DisplaySubCode.Value, RpDisplaySubCode.Value, IsReport);
        }

        protected virtual void RpName_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NodeValueModifier.ModifyName(StackId, StackEntity.Name.Value, RpName.Value, IsReport);
        }

        protected virtual void RpStandardName_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NodeValueModifier.ModifyStandardName(StackId, StackEntity.StandardName.Value, RpStandardName.Value, IsReport);
        }

        protected virtual void RpQuantity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NodeValueModifier.ModifyQuantity(StackId, StackEntity.Quantity.Value, RpQuantity.Value, IsReport);
        }

        protected virtual void RpUnit_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NodeValueModifier.ModifyUnit(StackId, StackEntity.Unit.Value, RpUnit.Value, IsReport);
        }

        /// <summary>
        /// Parses the model's unit price as a double and formats it again before passing it on as
        /// the old value, so the model text must be numeric or double.Parse throws.
        /// </summary>
        protected virtual void RpUnitPrice_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var oldValue = double.Parse(StackEntity.UnitPrice.Value);
            NodeValueModifier.ModifyUnitPrice(StackId, oldValue.ToString(), RpUnitPrice.Value, IsReport);
        }

        protected virtual void RpSummary_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NodeValueModifier.ModifySummary(StackId, StackEntity.Summary.Value, RpSummary.Value, IsReport);
        }

        protected virtual void RpMemo_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NodeValueModifier.ModifyMemo(StackId, StackEntity.Memo.Value, RpMemo.Value, IsReport);
        }

        /// <summary>
        /// Supplied goods show an empty price. Turning the flag off restores the model's current
        /// price.
        /// </summary>
        private void RpIsSuppliedGoods_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RpPrice.Value = RpIsSuppliedGoods.Value ? string.Empty : StackEntity.Price.Value;
        }
        #endregion

        #region Events<ModelPropertyChanged>

        /// <summary>
        /// The model-side handlers detach the matching edit handler, copy the element's value, then
        /// reattach it. Without the detach, each model update would call NodeValueModifier again as
        /// if the user had typed it.
        /// </summary>
        private void ModelName_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The sender must be the element type this handler was attached to; any other sender
            // throws ArgumentException.
            var element = sender as NameElement ?? throw new ArgumentException();
            RpName.PropertyChanged -= RpName_PropertyChanged;
            RpName.Value = element.Value;
            RpName.PropertyChanged += RpName_PropertyChanged;
        }

        private void ModelStandardName_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var element = sender as StandardNameElement ?? throw new ArgumentException();
            RpStandardName.PropertyChanged -= RpStandardName_PropertyChanged;
            RpStandardName.Value = element.Value;
            RpStandardName.PropertyChanged += RpStandardName_PropertyChanged;
        }

        private void ModelQuantity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var element = sender as QuantityElement ?? throw new ArgumentException();
            RpQuantity.PropertyChanged -= RpQuantity_PropertyChanged;
            RpQuantity.Value = element.Value;
            RpQuantity.PropertyChanged += RpQuantity_PropertyChanged;
        }

        private void ModelUnit_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var element = sender as UnitElement ?? throw new ArgumentException();
            RpUnit.PropertyChanged -= RpUnit_PropertyChanged;
            RpUnit.Value = element.Value;
            RpUnit.PropertyChanged += RpUnit_PropertyChanged;
        }

        private void ModelUnitPrice_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var element = sender as UnitPriceElement ?? throw new ArgumentException();
            RpUnitPrice.PropertyChanged -= RpUnitPrice_PropertyChanged;
            RpUnitPrice.Value = element.Value;
            RpUnitPrice.PropertyChanged += RpUnitPrice_PropertyChanged;
        }

        /// <summary>
        /// RpPrice has no edit handler in this class, so nothing needs detaching here; the
        /// supplied-goods flag still blanks the shown price.
        /// </summary>
        private void ModelPrice_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var element = sender as PriceElement ?? throw new ArgumentException();
            RpPrice.Value = RpIsSuppliedGoods.Value ? string.Empty : element.Value;
        }

        private void ModelSummary_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var element = sender as SummaryElement ?? throw new ArgumentException();
            RpSummary.PropertyChanged -= RpSummary_PropertyChanged;
            RpSummary.Value = element.Value;
            RpSummary.PropertyChanged += RpSummary_PropertyChanged;
        }

        private void ModelDisplaySubCode_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var element = sender as DisplayCodeElement ?? throw new ArgumentException();

            // The old text is captured before assignment so that UpdateUIScreenDisplayCode runs
            // only when the sub code really changed; for example, "01" to "01" skips it.
            var oldText = RpDisplaySubCode.Value;
            RpDisplaySubCode.PropertyChanged -= RpDisplaySubCode_PropertyChanged;
            RpDisplaySubCode.Value = element.Value;
            if (oldText != RpDisplaySubCode.Value)
            {
                // Runs while the edit handler is still detached, so any screen refresh this
                // triggers is not sent back as an edit.
                UpdateUIScreenDisplayCode();
            }
            RpDisplaySubCode.PropertyChanged += RpDisplaySubCode_PropertyChanged;
        }

        private void ModelMemo_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var element = sender as MemoElement ?? throw new ArgumentException();
            RpMemo.PropertyChanged -= RpMemo_PropertyChanged;
            RpMemo.Value = element.Value;
            RpMemo.PropertyChanged += RpMemo_PropertyChanged;
        }
        #endregion

        private void IsUserInputUnitPrice_PropertyChanged(bool isUserInputUnitPrice)
        {
            SetUnitPriceColor(isUserInputUnitPrice ? System.Windows.Media.Brushes.Green : System.Windows.Media.Brushes.Black);
        }

        protected void SetUnitPriceColor(System.Windows.Media.SolidColorBrush color)
        {
            RpUnitPriceColor.Value = color;
        }

        public void EvaluateUpperErrors()
        {
            // Asks the active StackManager to re-evaluate errors above this node, passing two
            // false flags.
            StackManager.EvaluateUpperErrors(StackId, false, false);
        }

        /// <summary>
        /// Subclasses that support adding to the database override this, typically on top of
        /// IsEnabledAddDatabaseCommon.
        /// </summary>
        public virtual bool IsEnableAddDatabase() => false;

        /// <summary>
        /// Shared rule: true only for SpecialBasicUnitPrice or RegistrationBasicUnitPrice stacks
        /// that carry no Error status and have a unit price database. Every other stack type
        /// returns false.
        /// </summary>
        protected bool IsEnabledAddDatabaseCommon()
        {
            bool isFilter;

            switch (Stack.StackType.Value)
            {
                case StackType.SpecialBasicUnitPrice:
                case StackType.RegistrationBasicUnitPrice:
                    isFilter = true;
                    break;
                default:
                    isFilter = false;
                    break;
            }

            if (isFilter)
            {
                return !Stack.Status.Any(x => x.StatusType.Value == Types.StatusType.EnumStatusType.Error) && RpExistsUnitPriceKindDB.Value;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 条件再設定が可能か
        /// </summary>
        public virtual bool IsEnabledReconfigureCondition() => false;

        /// <summary>
        /// 条件設定が可能か
        /// </summary>
        protected virtual bool IsEnabledConfigureCondition() => false;

        /// <summary>
        /// 下がメニューが表示可能か
        /// </summary>
        protected virtual bool IsEnabledLower() => false;

        /// <summary>
        /// The dragged rows are reduced to their stack types, and StackManager.IsAddable decides
        /// whether all of them can go under this node's StackId.
        /// </summary>
        public bool IsDropTarget(System.Collections.Generic.IEnumerable<StackNodeViewModel> sources)
        {
            return StackManager.IsAddable(
                StackId,
                sources
                    .Select(x => x.Stack.StackType.Value)
                    .ToArray()
            );
        }

        /// <summary>
        /// Base rows never show the lower icon; subclasses override this.
        /// </summary>
        protected virtual bool IsVisibleLowerIcon()
        {
            return false;
        }
        /// <summary>
        /// Moves the display code into the notation code when the notation code is empty, then
        /// always clears the display code in both the model and the screen. For example, notation
        /// "" and display "A-1" become notation "A-1" and display "". With notation "B", the
        /// notation stays "B" and "A-1" is dropped.
        /// </summary>
        protected override void NotationCodeOnlyUsedSetting()
        {
            if (string.IsNullOrEmpty(StackEntity.NotationCode.Value) && !string.IsNullOrEmpty(StackEntity.DisplayCode.Value))
            {
                StackEntity.NotationCode.Value = StackEntity.DisplayCode.Value;
            }
            StackEntity.DisplayCode.Value = string.Empty;
            RpDisplayCode.Value = string.Empty;
        }

        #region Dispose

        /// <summary>
        /// Each level of the hierarchy keeps its own flag, so this body runs once even though
        /// subclasses call base.Dispose.
        /// </summary>
        private bool disposedValue;
        protected override void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    //自身が持つエンティティのイベントをデタッチ
                    if (!(Stack is RootStackEntity))
                    {
                        StackEntity.Name.PropertyChanged -= ModelName_PropertyChanged;
                        StackEntity.StandardName.PropertyChanged -= ModelStandardName_PropertyChanged;
                        StackEntity.Quantity.PropertyChanged -= ModelQuantity_PropertyChanged;
                        StackEntity.Unit.PropertyChanged -= ModelUnit_PropertyChanged;
                        StackEntity.UnitPrice.PropertyChanged -= ModelUnitPrice_PropertyChanged;
                        StackEntity.Price.PropertyChanged -= ModelPrice_PropertyChanged;
                        StackEntity.Summary.PropertyChanged -= ModelSummary_PropertyChanged;
                        StackEntity.DisplaySubCode.PropertyChanged -= ModelDisplaySubCode_PropertyChanged;
                        StackEntity.Memo.PropertyChanged -= ModelMemo_PropertyChanged;
                        //RpIsSuppliedGoodsはRpPriceを更新する
                        //MEMO:なのでモデルのイベントから行っているわけではない
                        //モデルからのイベント退避は行わない

                        //自身が持つ伝票集計のイベントをデタッチ
                        ExpenseKindAggregate.Dispose();
                    }
                    {
                        RpName.PropertyChanged -= RpName_PropertyChanged;
                        RpStandardName.PropertyChanged -= RpStandardName_PropertyChanged;
                        RpQuantity.PropertyChanged -= RpQuantity_PropertyChanged;
                        RpUnit.PropertyChanged -= RpUnit_PropertyChanged;
                        RpUnitPrice.PropertyChanged -= RpUnitPrice_PropertyChanged;
                        RpSummary.PropertyChanged -= RpSummary_PropertyChanged;
                        RpDisplaySubCode.PropertyChanged -= RpDisplaySubCode_PropertyChanged;
                        RpMemo.PropertyChanged -= RpMemo_PropertyChanged;
                        RpIsSuppliedGoods.PropertyChanged -= RpIsSuppliedGoods_PropertyChanged;
                    }
                }
                // The base is disposed after this level's handlers are gone, and the flag is set
                // last.
                base.Dispose(disposing);
                disposedValue = true;
            }
        }
        #endregion
    }
}
