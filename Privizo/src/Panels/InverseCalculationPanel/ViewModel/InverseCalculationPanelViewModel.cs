/*
 * Runs a backward price calculation for the selected expense target area and shows each expense
 * item's low and high prices. Calculate takes the user-fixed item prices, builds constitutions and
 * variables from the core construction context, and awaits an InverseCalculationModel; every
 * result's per-item low and high prices are then copied into the item rows. RpOperationMode is the
 * shared state that the handlers move between Init, ExpenseKindSetting, Calculation, Result and
 * NeedRecalculate before they reload the aggregate tree and the item rows. After a successful run,
 * the site-closing correction state is cloned as a baseline, and a later difference from it clears
 * the prices and requires a new run. Undo/redo notifications detach the core event handlers and
 * then attach them again.
 */
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.Core;
using Privizo.Core.CalculationModels.ExpenseKind;
using Privizo.Core.CalculationModels.InverseCalculation;
using static Privizo.Core.CoreContext;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.SiteClosingCorrections;
using static Privizo.Core.Managers.StackManager;
using Privizo.Model.Notifiers;
using Privizo.Model.Notifiers.Singletons;
using Privizo.Pages.ExpenseDetails.ViewModel;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Privizo.Common.Utility;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Panels.InverseCalculationPanel.ViewModel
{
    internal partial class InverseCalculationPanelViewModel : BindableBase, IDisposable
    {
        /// <summary>
        /// Replaced at the start of each run that passes the validity check; it is null before the
        /// first such run, which is why CancelCalculate uses a null-conditional call.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        /// <summary>
        /// Raised with no content whenever the item rows are rebuilt or results are written into
        /// them, so the view can refresh.
        /// </summary>
        public InteractionRequest<Confirmation> UpdateInverseResultRequest { get; } = new InteractionRequest<Confirmation>();

        public ReactiveCommand<InverseCalculationOperationMode> RcChangeOperationMode { get; }

        public ReactiveCommand RcResetExpenseItems { get; }

        public ReactiveCommand RcDisplayExpenseKindSettingPanel { get; }

        public AsyncReactiveCommand RcCalculate { get; }

        public ReactiveCommand RcCancelCalculate { get; }

        public ReactiveProperty<InverseCalculationOperationMode> RpOperationMode { get; }

        public ReactiveProperty<string> RpMessage { get; }

        public ObservableCollection<ExpenseTargetAreaViewModel> ExpenseTargetAreas { get; }


        public ReactiveProperty<ExpenseTargetAreaViewModel> RpSelectedExpenseTargetArea { get; }

        /// <summary>
        /// Null when no area row is selected.
        /// </summary>
        private ExpenseTargetAreaEntity SelectedExpenseTargetArea => RpSelectedExpenseTargetArea.Value?.Entity;

        public ObservableCollection<ExpenseItemViewModel> ExpenseItems { get; }

        public AggregateTreeViewModel AggregateTree { get; }

        public ReactiveProperty<CombineType> RpCombineType { get; private set; }


        public ReactiveProperty<decimal> RpPlannedPrice { get; }

        /// <summary>
        /// Set when a run starts, before its outcome is known, so it holds the price of the latest
        /// attempt even if that run failed or was cancelled.
        /// </summary>
        public decimal LastCalculatePrice { get; private set; }

        public ReactiveProperty<bool> IsCalculating { get; }

        public InverseCalculationDebuggerViewModel Debugger { get; }

        private SiteClosingCorrectionSettingNotifier SiteClosingCorrectionSettingNotifier { get; }

        /// <summary>
        /// Baseline that CheckSiteClosingCorrectionChanged compares with the live state; it is
        /// assigned only after a run returns results.
        /// </summary>
        private SiteClosingCorrectionStateEntity SiteClosingCorrectionState { get; set; }

        /// <summary>
        /// Set together with the baseline and cleared when a correction change forces
        /// recalculation; in the Result, Detail and Debug modes the comparison runs only while this
        /// is true.
        /// </summary>
        private bool IsCalculationComplete { get; set; }

        /// <summary>
        /// Made by the view once an estimate is open: follows the construction, the site-closing
        /// correction and undo/redo until Dispose, then selects an area, which sets the mode and
        /// loads the tree and the item rows. Reset runs only while a row has a fixed price.
        /// </summary>
        public InverseCalculationPanelViewModel()
        {
            this.RpOperationMode = new ReactiveProperty<InverseCalculationOperationMode>(InverseCalculationOperationMode.Init);
            this.RpMessage = new ReactiveProperty<string>();
            this.ExpenseTargetAreas = new ObservableCollection<ExpenseTargetAreaViewModel>();
            this.RpSelectedExpenseTargetArea = new ReactiveProperty<ExpenseTargetAreaViewModel>();
            this.ExpenseItems = new ObservableCollection<ExpenseItemViewModel>();
            this.AggregateTree = new AggregateTreeViewModel();
            this.RpPlannedPrice = new ReactiveProperty<decimal>();
            this.IsCalculating = new ReactiveProperty<bool>(false);
            this.Debugger = new InverseCalculationDebuggerViewModel();
            this.SiteClosingCorrectionSettingNotifier = new SiteClosingCorrectionSettingNotifier();
            this.RpCombineType = CoreContext.Construction.Expense.CombineType.ToReactivePropertyAsSynchronized(x => x.Value);

            this.RcChangeOperationMode = new ReactiveCommand<InverseCalculationOperationMode>().WithSubscribe(this.ChangeOperationMode);
            this.RcResetExpenseItems = this.ExpenseItems.ObserveElementObservableProperty(x => x.IsChanged).Select(this.HasChangedExpenseItem).ToReactiveCommand(false).WithSubscribe(this.ResetExpenseItems);
            this.RcDisplayExpenseKindSettingPanel = new ReactiveCommand().WithSubscribe(this.DisplayExpenseKindSettingPanel);
            this.RcCalculate = new AsyncReactiveCommand().WithSubscribe(this.Calculate);
            this.RcCancelCalculate = new ReactiveCommand().WithSubscribe(this.CancelCalculate);

            this.RpSelectedExpenseTargetArea.Pairwise().Subscribe(this.SelectedExpenseTargetAreaChanged);
            this.SiteClosingCorrectionSettingNotifier.Received += this.SiteClosingCorrectionSettingNotifier_Received;
            CoreContext.StackManager.Calculated += this.OnStackManagerCalculated;
            CoreContext.Construction.Expense.ExpenseTargetAreasReseted += this.Expense_ExpenseTargetAreasReset;
            UndoRedoNotifierSingleton.Instance.RemoveReferenceRaised += this.UndoRedo_RemoveReferenceRaised;
            UndoRedoNotifierSingleton.Instance.RefreshRaised += this.UndoRedo_RefreshRaised;

            this.InitializeExpenseTargetArea();
        }
        

        /// <summary>
        /// Returns early, with the mode unchanged, when no area is selected or its kind is not
        /// valid; otherwise it switches to Calculation and restores the previous mode on an empty
        /// result, on cancellation or on any exception.
        /// </summary>
        private async Task Calculate()
        {
            // Cleared first so that a failure message from an earlier run does not stay on screen
            // during a new one.
            this.RpMessage.Value = null;

            this.Debugger.Clear();

            var targetArea = this.SelectedExpenseTargetArea?.ExpenseKind;

            // A null targetArea gives a null ConditionState, which is not equal to Valid, so a
            // missing selection also returns here.
            if (targetArea?.ConditionState != ExpenseKindConditionStateType.Valid)
                return;

            // A fresh source for each run means that cancelling an earlier run cannot affect this
            // one.
            this.cancellationTokenSource = new CancellationTokenSource();

            // Remembered so that the failure paths return the panel to the mode the user started
            // from.
            var originalMode = this.RpOperationMode.Value;
            this.RpOperationMode.Value = InverseCalculationOperationMode.Calculation;

            // Only rows whose IsChanged is set are passed, each converted by ToEntity, which
            // substitutes the user's fixed price when one is entered.
            var expenseItemEntities = this.ExpenseItems.Where(x => x.IsChanged.Value).Select(x => x.ToEntity()).ToArray();
            var expenseKindCalculationParameterDataModel = new ExpenseKindCalculationParameterDataModel(targetArea, CoreContext.Construction.UnitPriceKind.BasicUnitPrices);

            var expenseKindConstitutions = expenseKindCalculationParameterDataModel.GetExpenseKindConstitutions(expenseItemEntities);

            // The variables include the live site-closing correction state; the same context
            // object is cloned as the baseline when the run succeeds.
            var valiables = expenseKindCalculationParameterDataModel.GetValiables(
                                targetArea,
                                CoreContext.Construction.Expense.StackAreas,
                                CoreContext.Construction.Expense.StackExpenseKindAggregateItemsSumResult,
                                CoreContext.Construction.SiteClosingCorrectionState,
                                null);

            var model = new InverseCalculationModel();
            // Attached before Execute so the debugger, cleared above, records this run from its
            // start.
            model.CalculationStarting += this.Debugger.OnCalculationModelCalculationStarting;

            try
            {
                this.IsCalculating.Value = true;
                // Recorded before awaiting, so a change to RpPlannedPrice during the run does not
                // alter it.
                this.LastCalculatePrice = this.RpPlannedPrice.Value;

                // Cancellation through the token surfaces as an OperationCanceledException and is
                // caught below.
                var results = await model.Execute(expenseKindConstitutions, valiables, this.RpPlannedPrice.Value, this.cancellationTokenSource.Token);
                // An empty result counts as a failure: the message is shown, the mode is restored,
                // and no baseline is taken.
                if (results.Any())
                {
                    // The mode switches to Result before the rows are filled.
                    this.RpOperationMode.Value = InverseCalculationOperationMode.Result;
                    this.SetInverseCalculationResult(results);
                    this.IsCalculationComplete = true;
                    // This clone becomes the baseline for later comparisons in
                    // CheckSiteClosingCorrectionChanged.
                    this.SiteClosingCorrectionState = CoreContext.Construction.SiteClosingCorrectionState.Clone();
                }
                else
                {
                    this.RpMessage.Value = "この予定価格では正確な金額を計算できませんでした。";
                    this.RpOperationMode.Value = originalMode;
                }
            }
            catch (Exception e)
            {
                this.RpOperationMode.Value = originalMode;
                // Cancellation is silent; any other exception is written to the console and stops
                // here instead of propagating out of the command.
                if (!(e is OperationCanceledException))
                    Console.WriteLine(e);
            }
            finally
            {
                // Runs in every outcome, so the busy flag is always cleared once the try block is
                // entered.
                this.IsCalculating.Value = false;
            }
        }

        private void CancelCalculate()
        {
            // Has no effect before the first run; after a run has finished it cancels a source
            // that is no longer observed.
            this.cancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// Clears only the user-fixed prices; the low and high lists stay, unlike in
        /// ClearExpenseItemsPrice.
        /// </summary>
        private void ResetExpenseItems()
        {
            foreach (var row in this.ExpenseItems)
            {
                row.ResetPrice();
            }
        }

        private void SiteClosingCorrectionSettingNotifier_Received(object sender, EventArgs e)
        {
            this.CheckSiteClosingCorrectionChanged();
        }

        /// <summary>
        /// Init, ExpenseKindSetting and NeedRecalculate hold no result to invalidate, so they
        /// ignore changes. The result-viewing modes check only after a completed run. Calculation
        /// cancels the running job and then goes on to the comparison once a baseline exists.
        /// </summary>
        private void CheckSiteClosingCorrectionChanged()
        {
            switch (this.RpOperationMode.Value)
            {
                case InverseCalculationOperationMode.Init:
                case InverseCalculationOperationMode.ExpenseKindSetting:
                case InverseCalculationOperationMode.NeedRecalculate:
                    return;
                case InverseCalculationOperationMode.Result:
                case InverseCalculationOperationMode.Detail:
                case InverseCalculationOperationMode.Debug:
                    if (!this.IsCalculationComplete)
                        return;
                    break;
                case InverseCalculationOperationMode.Calculation:
                    this.CancelCalculate();
                    if (this.SiteClosingCorrectionState == null)
                        return;
                    break;
                default:
                    break;
            }

            var s = CoreContext.Construction.SiteClosingCorrectionState;

            // Only IsTarget, CurrentSiteClosingSection and CurrentAccomlishOrder are compared; a
            // difference in any other field does not invalidate the results.
            if (s.IsTarget.Value != this.SiteClosingCorrectionState.IsTarget.Value ||
                s.CurrentSiteClosingSection.Value != this.SiteClosingCorrectionState.CurrentSiteClosingSection.Value ||
                s.CurrentAccomlishOrder.Value != this.SiteClosingCorrectionState.CurrentAccomlishOrder.Value)
            {
                this.Debugger.Clear();
                // Passing true rebuilds the rows without carrying over user prices or low/high
                // lists, so the stale results disappear.
                this.LoadExpenseItems(true);
                this.RpOperationMode.Value = InverseCalculationOperationMode.NeedRecalculate;
                // Once this is cleared, further notifications return early until a new run
                // succeeds.
                this.IsCalculationComplete = false;
            }
        }

        private void ChangeOperationMode(InverseCalculationOperationMode mode)
        {
            this.RpOperationMode.Value = mode;
        }

        private void DisplayExpenseKindSettingPanel()
        {
            App.PrivizoMainWindow.SwitchPanelExpenseKindSetting();
        }

        /// <summary>
        /// The area list is rebuilt first. ExpenseKindSetting is then lifted to Init if the
        /// selected kind is now valid, and any invalid kind forces ExpenseKindSetting; the item
        /// rows are reloaded in either case.
        /// </summary>
        private void Expense_ExpenseTargetAreasReset(object sender, EventArgs e)
        {
            this.InitializeExpenseTargetArea();

            if (this.RpOperationMode.Value == InverseCalculationOperationMode.ExpenseKindSetting && this.SelectedExpenseTargetArea?.ExpenseKind.ConditionState == ExpenseKindConditionStateType.Valid)
            {
                this.RpOperationMode.Value = InverseCalculationOperationMode.Init;
            }

            if (this.SelectedExpenseTargetArea?.ExpenseKind.ConditionState != ExpenseKindConditionStateType.Valid)
            {
                this.RpOperationMode.Value = InverseCalculationOperationMode.ExpenseKindSetting;
            }

            this.LoadExpenseItems();
        }

        /// <summary>
        /// Moves the ExpenseKindChanged subscription from the old area entity to the new one, so
        /// only the selected area triggers reloads.
        /// </summary>
        private void SelectedExpenseTargetAreaChanged(OldNewPair<ExpenseTargetAreaViewModel> pair)
        {
            if (pair.OldItem != null)
                pair.OldItem.Entity.ExpenseKindChanged -= this.OnExpenseTargetAreaExpenseKindChanged;

            if (pair.NewItem != null)
                pair.NewItem.Entity.ExpenseKindChanged += this.OnExpenseTargetAreaExpenseKindChanged;

            if (this.SelectedExpenseTargetArea != null)
            {
                this.RpOperationMode.Value = this.SelectedExpenseTargetArea.ExpenseKind.ConditionState == ExpenseKindConditionStateType.Valid
                                                ? InverseCalculationOperationMode.Init
                                                : InverseCalculationOperationMode.ExpenseKindSetting;
                this.LoadAggregateItems();
                this.LoadExpenseItems();
            }
        }

        /// <summary>
        /// Leaves ExpenseKindSetting whenever the kind changes, without checking that the new kind
        /// is valid; every other mode is kept.
        /// </summary>
        private void OnExpenseTargetAreaExpenseKindChanged(object sender, ExpenseKindChangedEventArgs e)
        {
            if (this.RpOperationMode.Value == InverseCalculationOperationMode.ExpenseKindSetting)
            {
                this.RpOperationMode.Value = InverseCalculationOperationMode.Init;
            }

            this.LoadAggregateItems();
            this.LoadExpenseItems();
        }

        /// <summary>
        /// Only Root stack calculations cause a reload, and only while the selected kind is valid.
        /// </summary>
        private void OnStackManagerCalculated(object sender, CalculatedEventArgs e)
        {
            if (e.StackType == StackType.Root)
            {
                if (this.SelectedExpenseTargetArea?.ExpenseKind.ConditionState == ExpenseKindConditionStateType.Valid)
                {
                    this.LoadAggregateItems();
                    this.LoadExpenseItems();
                }
            }
        }

        /// <summary>
        /// The selection is kept by id. If the previous selection had id 3 and a rebuilt row still
        /// has id 3, that new row is selected; if it is gone, the first row is chosen. With no
        /// previous selection, the row wrapping MainArea is used, which First requires to exist.
        /// </summary>
        private void InitializeExpenseTargetArea()
        {
            var selected = this.RpSelectedExpenseTargetArea.Value;

            this.ExpenseTargetAreas.Clear();
            this.ExpenseTargetAreas.AddRange(CoreContext.Construction.Expense.ExpenseTargetAreas.Select(x => new ExpenseTargetAreaViewModel(x)));

            if (selected == null)
                selected = this.ExpenseTargetAreas.First(x => x.Entity == CoreContext.Construction.Expense.MainArea);

            this.RpSelectedExpenseTargetArea.Value = this.ExpenseTargetAreas.FirstOrDefault(x => x.ExpenseTargetAreaId == selected?.ExpenseTargetAreaId) ?? this.ExpenseTargetAreas.First();
        }

        private void LoadExpenseItems(bool isClearPrice = false)
        {
            // Hidden single items get no row.
            var items = this.SelectedExpenseTargetArea.SingleItems.Where(x => !x.IsHidden).Select(x => new ExpenseItemViewModel(x)).ToArray();

            // Copying must happen before the Clear below, because the old rows are the source. For
            // example, an old row with sequence 5, a user price of 1000 and lows [900] gives the
            // new sequence-5 row 1000 and [900]. SingleOrDefault requires the old rows to have
            // distinct sequences.
            foreach (var row in items)
            {
                var s = this.ExpenseItems.SingleOrDefault(x => x.ConstitutionSequence == row.ConstitutionSequence);
                if (s != null && !isClearPrice)
                {
                    row.UserPrice.Value = s.UserPrice.Value;
                    row.LowPrices.AddRange(s.LowPrices);
                    row.HighPrices.AddRange(s.HighPrices);
                }
            }

            this.ExpenseItems.Clear();
            this.ExpenseItems.AddRange(items);

            this.UpdateInverseResultRequest.Raise(null);
        }

        private void ClearExpenseItemsPrice()
        {
            foreach (var row in this.ExpenseItems)
            {
                row.ResetAllPrice();
            }
        }

        /// <summary>
        /// Each result adds exactly one low and one high to every row, in result order, so two
        /// results give each row two lows and two highs. Single requires each result to hold
        /// exactly one entry for every row's ConstitutionSequence.
        /// </summary>
        private void SetInverseCalculationResult(IEnumerable<InverseCalculationModel.InverseCalculateResult> inverses)
        {
            foreach (var item in this.ExpenseItems)
            {
                // Cleared first so that results do not pile up across runs.
                item.LowPrices.Clear();
                item.HighPrices.Clear();

                foreach (var result in inverses)
                {
                    var low = result.Lows.Single(v => v.ConstitutionSequence == item.ConstitutionSequence);
                    var high = result.Highs.Single(v => v.ConstitutionSequence == item.ConstitutionSequence);

                    item.LowPrices.Add(low.Price);
                    item.HighPrices.Add(high.Price);
                }
            }

            this.UpdateInverseResultRequest.Raise(null);
        }

        /// <summary>
        /// The tree is loaded only for a selected area whose kind is valid.
        /// </summary>
        public void LoadAggregateItems()
        {
            if (this.SelectedExpenseTargetArea != null && this.SelectedExpenseTargetArea.ExpenseKind.ConditionState == ExpenseKindConditionStateType.Valid)
                this.AggregateTree.Load(this.SelectedExpenseTargetArea);
        }

        #region IDisposable

        /// <summary>
        /// Paired with UndoRedo_RefreshRaised, which attaches the same handlers again and creates a
        /// new RpCombineType in place of the one disposed here.
        /// </summary>
        private void UndoRedo_RemoveReferenceRaised(object sender, EventArgs e)
        {
            CoreContext.StackManager.Calculated -= this.OnStackManagerCalculated;
            CoreContext.Construction.Expense.ExpenseTargetAreasReseted -= this.Expense_ExpenseTargetAreasReset;
            this.RpCombineType.Dispose();
            this.SelectedExpenseTargetArea.ExpenseKindChanged -= this.OnExpenseTargetAreaExpenseKindChanged;
        }

        private void UndoRedo_RefreshRaised(object sender, AddUndoStackEventArgs e)
        {
            CoreContext.StackManager.Calculated += this.OnStackManagerCalculated;
            CoreContext.Construction.Expense.ExpenseTargetAreasReseted += this.Expense_ExpenseTargetAreasReset;
            // A new property synchronized with the current CombineType takes the place of the
            // disposed one, and bindings are told to move to it.
            this.RpCombineType = CoreContext.Construction.Expense.CombineType.ToReactivePropertyAsSynchronized(x => x.Value);
            this.RaisePropertyChanged(nameof(this.RpCombineType));
            this.SelectedExpenseTargetArea.ExpenseKindChanged += this.OnExpenseTargetAreaExpenseKindChanged;
            
            this.InitializeExpenseTargetArea();

            // An ExpenseKindSetting mode is kept even when the kind is now valid, unlike in
            // Expense_ExpenseTargetAreasReset; rows are reloaded only in the else branch.
            if (this.RpOperationMode.Value == InverseCalculationOperationMode.ExpenseKindSetting ||
                this.SelectedExpenseTargetArea.ExpenseKind.ConditionState != ExpenseKindConditionStateType.Valid)
            {
                this.RpOperationMode.Value = InverseCalculationOperationMode.ExpenseKindSetting;
            }
            else
            {
                this.LoadAggregateItems();
                this.LoadExpenseItems();
            }
        }

        /// <summary>
        /// Cancels any running calculation before detaching, so a run does not finish against a
        /// disposed view model.
        /// </summary>
        public void Dispose()
        {
            this.CancelCalculate();
            CoreContext.StackManager.Calculated -= this.OnStackManagerCalculated;
            CoreContext.Construction.Expense.ExpenseTargetAreasReseted -= this.Expense_ExpenseTargetAreasReset;
            this.SelectedExpenseTargetArea.ExpenseKindChanged -= this.OnExpenseTargetAreaExpenseKindChanged;

            UndoRedoNotifierSingleton.Instance.RemoveReferenceRaised -= this.UndoRedo_RemoveReferenceRaised;
            UndoRedoNotifierSingleton.Instance.RefreshRaised -= this.UndoRedo_RefreshRaised;
        }


        #endregion

        private bool HasChangedExpenseItem(PropertyPack<ExpenseItemViewModel, bool> pack)
        {
            // Returns true while at least one row has IsChanged set, whatever row pack refers to.
            return this.ExpenseItems.Any(y => y.IsChanged.Value);
        }


        public class ExpenseTargetAreaViewModel : BindableBase
        {
            public ExpenseTargetAreaViewModel(ExpenseTargetAreaEntity entity)
            {
                this.Entity = entity;
                // Kept in sync with the entity's status value in both directions.
                this.RpExpenseTargetAreaStatusType = entity.ExpenseTargetAreaStatusType.ToReactivePropertyAsSynchronized(x => x.Value);
            }

            public ExpenseTargetAreaEntity Entity { get; private set; }

            public int ExpenseTargetAreaId => this.Entity.ExpenseTargetAreaId;

            public string ExpenseTargetAreaName => this.Entity.ExpenseTargetAreaName;

            public ReactiveProperty<ExpenseTargetAreaStatusType> RpExpenseTargetAreaStatusType { get; }
        }

        public partial class ExpenseItemViewModel : BindableBase
        {
            private readonly ExpenseItemEntity entity;

            public short ConstitutionSequence => this.entity.ConstitutionSequence;

            public string ExpenseKindItemName => this.entity.GetNameWithLevel();

            public bool IsDummy => this.entity.IsEmpty;

            /// <summary>
            /// A row is editable only when EditableType includes the InverseCalculation flag.
            /// </summary>
            public bool IsReadOnly => !this.entity.EditableType.HasFlag(ExpenseItemEditableType.InverseCalculation);

            public ObservableCollection<decimal> HighPrices { get; }

            public ObservableCollection<decimal> LowPrices { get; }

            public ReactiveProperty<decimal?> UserPrice { get; }

            public ReadOnlyReactiveProperty<bool> IsChanged { get; }

            /// <summary>
            /// A row starts without a user price, so it counts as changed only once one is given.
            /// </summary>
            public ExpenseItemViewModel(ExpenseItemEntity entity)
            {
                this.entity = entity;
                this.HighPrices = new ObservableCollection<decimal>();
                this.LowPrices = new ObservableCollection<decimal>();
                this.UserPrice = new ReactiveProperty<decimal?>();
                this.IsChanged = this.UserPrice.Select(x => x != null).ToReadOnlyReactiveProperty();
            }
            
            public void ResetPrice()
            {
                this.UserPrice.Value = null;
            }

            /// <summary>
            /// Unlike ResetPrice, this also clears the calculated lists; ClearExpenseItemsPrice
            /// calls it for every row.
            /// </summary>
            public void ResetAllPrice()
            {
                this.UserPrice.Value = null;
                this.HighPrices.Clear();
                this.LowPrices.Clear();
            }

            /// <summary>
            /// Without a user price the stored entity itself is returned; with a user price of
            /// 1200, for example, gives a new instance carrying that price and the entity's own
            /// flags.
            /// </summary>
            public ExpenseItemEntity ToEntity()
            {
                return this.UserPrice?.Value == null
                            ? this.entity
                            : this.entity.CreateNewPriceInstance(this.UserPrice.Value.Value, entity.IsCombinedArea, entity.IsChanged, entity.IsConstructionPriceRebated, null);
            }
        }
    }
}
