/*
 * Runs the popup that sets which of six numbered sundry-expense or rate lines the selected stack
 * refers to. It also shows a number section for the selected stack. The constructor opens an undo
 * transaction and stores the displayed and selected stack ids. It then builds six kind items, each
 * with its current flag, an enabled state and a display name taken from the neighbouring entries.
 * Every checkbox change records a do/undo pair that recalculates the stacks above. OnClosing
 * compares the flags and the number with their values at opening. On any change it commits the
 * transaction as one step; otherwise it breaks the transaction off.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Stack;
using Privizo.Core.UndoRedo;
using Privizo.Function.Common.Interface;
using Privizo.Function.Popup.Bases.ViewModel;
using Privizo.Model.DocumentRegistration;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Privizo.Function.Popup.SundryExpenseKind.ViewModel
{
    /// <summary>
    /// 諸口種別設定ポップアップビューモデル
    /// </summary>
    public sealed class SundryExpenseKindPopupViewModel : PopupViewModelBase, IDisposable, ISundryExpenseNumberVMObject
    {
        /// <summary>
        /// 初期化時の諸口種別
        /// </summary>
        private int InitialNumber { get; set; } = 0;

        /// <summary>
        /// 対象の積算
        /// </summary>
        public BaseStackEntity TargetStack { get; private set; } = null;

        //===========================================================================
        // 取り消し・やり直し用
        //---------------------------------------------------------------------------

        /// <summary>
        /// 取り消し・やり直し用のトランザクションID
        /// </summary>
        private Guid? UndoRedoTransactionId { get; set; }

        /// <summary>
        /// 取り消し・やり直し用の、表示中の積算ID
        /// </summary>
        private StackIdElement UndoRedoBeforeDisplayStackIdValue { get; set; }

        /// <summary>
        /// 取り消し・やり直し用の、選択中の積算ID
        /// </summary>
        private StackIdElement UndoRedoBeforeSelectedStackIdValue { get; set; }

        //===========================================================================
        // 各種諸口種別設定
        //---------------------------------------------------------------------------

        // 項目
        public ReactivePropertySlim<SundryExpenseKindPopupItemViewModel> RpSundryExpenseKind1
        { get; } = new ReactivePropertySlim<SundryExpenseKindPopupItemViewModel>();
        public ReactivePropertySlim<SundryExpenseKindPopupItemViewModel> RpSundryExpenseKind2
        { get; } = new ReactivePropertySlim<SundryExpenseKindPopupItemViewModel>();
        public ReactivePropertySlim<SundryExpenseKindPopupItemViewModel> RpSundryExpenseKind3
        { get; } = new ReactivePropertySlim<SundryExpenseKindPopupItemViewModel>();
        public ReactivePropertySlim<SundryExpenseKindPopupItemViewModel> RpSundryExpenseKind4
        { get; } = new ReactivePropertySlim<SundryExpenseKindPopupItemViewModel>();
        public ReactivePropertySlim<SundryExpenseKindPopupItemViewModel> RpSundryExpenseKind5
        { get; } = new ReactivePropertySlim<SundryExpenseKindPopupItemViewModel>();
        public ReactivePropertySlim<SundryExpenseKindPopupItemViewModel> RpSundryExpenseKind6
        { get; } = new ReactivePropertySlim<SundryExpenseKindPopupItemViewModel>();

        /// <summary>
        /// 初期化時の選択項目
        /// </summary>
        private IEnumerable<(int, bool)> InitialSelections { get; set; } = Enumerable.Empty<(int, bool)>();


        //===========================================================================
        // 各種諸口番号設定
        //---------------------------------------------------------------------------

        /// <summary>
        /// 諸口番号設定表示・非表示
        /// </summary>
        public ReactivePropertySlim<bool> RpIsSundryExpenseNumbersVisibility { get; } = new ReactivePropertySlim<bool>(false);

        // 項目
        public ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel> RpSundryExpenseNumber1
        { get; } = new ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel>();
        public ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel> RpSundryExpenseNumber2
        { get; } = new ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel>();
        public ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel> RpSundryExpenseNumber3
        { get; } = new ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel>();
        public ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel> RpSundryExpenseNumber4
        { get; } = new ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel>();
        public ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel> RpSundryExpenseNumber5
        { get; } = new ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel>();
        public ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel> RpSundryExpenseNumber6
        { get; } = new ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel>();

        // 項目
        public ReactivePropertySlim<bool> RpTitleTextFocusable { get; set; } = new ReactivePropertySlim<bool>(true);


        //===========================================================================
        // 初期化・実装
        //---------------------------------------------------------------------------

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SundryExpenseKindPopupViewModel()
        {
            // The transaction is opened before any item exists, so every AddUndo made by
            // SundryExpenseItemSelectionChanged falls between this call and OnClosing.
            this.UndoRedoTransactionId = UndoRedo.StartTransactionMode();
            // These before-ids are passed to UndoRedoStackView in OnClosing, together with the ids
            // current at closing.
            this.UndoRedoBeforeDisplayStackIdValue = App.RpConstructionManager.Value.Construction.RpDisplayStackId.Clone().Value;
            this.UndoRedoBeforeSelectedStackIdValue = App.RpConstructionManager.Value.Construction.RpSelectedStackId.Clone().Value;
            // In the XAML designer no stack is read and no items are built, so InitialSelections
            // stays empty and IsChangedSelections returns false.
            if (!DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject()))
            {
                this.TargetStack = this.GetTargetStack();
                this.InitializeItems();
            }
        }

        /// <summary>
        /// 対象の積算を取得
        /// </summary>
        public override BaseStackEntity GetTargetStack()
        {
            // With nothing selected this returns null, and InitializeItems then hides the number
            // section and builds six empty, disabled items.
            var selectedStackId = CoreContext.Construction.RpSelectedStackId.Value;
            if (selectedStackId == null)
            {
                return null;
            }
            return CoreContext.Construction.StackNodes.GetStack(selectedStackId);
        }

        /// <summary>
        /// ポップアップ終了時の動作
        /// </summary>
        public void OnClosing()
        {
            // The selection check comes first because only a change of selections, not a change of
            // number alone, triggers the parent replacement.
            bool isSelectionTargetChanged = this.IsChangedSelections();
            if (isSelectionTargetChanged)
            {
                ReplaceParentToSpecialStack();
            }

            if (isSelectionTargetChanged || IsChangedNumber())
            {
                // Closes the transaction as a single undo step with reason
                // SundryExpenseTargetOrNumber, recording the stack ids from opening and the ids
                // current now.
                UndoRedo.ExitTransactionMode(
                    this.UndoRedoTransactionId, AddUndoStackReasonType.SundryExpenseTargetOrNumber,
                    new UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack,
                    this.UndoRedoBeforeDisplayStackIdValue, this.UndoRedoBeforeSelectedStackIdValue,
                    App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value, App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value));
                return;
            }
            // Nothing changed: the transaction is broken off only if one is still active, and the
            // stored ids are cleared so no later call can reuse them.
            if (UndoRedo.PrivizoUndoRedoHistory.IsTransacting.Value)
            {
                UndoRedo.BreakTransactionMode();
            }
            this.UndoRedoTransactionId = null;
            this.UndoRedoBeforeDisplayStackIdValue = null;
            this.UndoRedoBeforeSelectedStackIdValue = null;
        }

        /// <summary>
        /// 項目初期化
        /// </summary>
        private void InitializeItems()
        {
            // The number section is shown only when the target is a SundryExpense or RateDetail
            // stack.
            this.RpIsSundryExpenseNumbersVisibility.Value =
                this.TargetStack != null &&
                (
                    this.TargetStack.StackType.Value == StackType.SundryExpense ||
                    this.TargetStack.StackType.Value == StackType.RateDetail
                );

            // Items left from an earlier build are disposed before new ones replace them.
            this.DisposeSundryExpenseKindItems();
            this.DisposeSundryExpenseNumberItems();

            var sundryExpense = this.TargetStack as SystemUnitPriceCalculateStackEntity;
            // InitialNumber is 0 unless the target is a SystemUnitPriceCalculateStackEntity.
            // IsChangedNumber compares against this value at closing.
            InitialNumber = sundryExpense != null ? sundryExpense.SundryExpenseNumber.Value : 0;

            this.SetSundryExpenseKindItems();
            this.SetSundryExpenseExpenseNumbersItems();

        }

        /// <summary>
        /// 諸口種別設定項目（ビューモデル）を取得
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        ReactivePropertySlim<SundryExpenseKindPopupItemViewModel> GetSundryExpenseKindItem(int number)
        {
            // Only 1 to 6 map to a property and anything else throws NotSupportedException, which
            // is why every caller loops from 1 to 6.
            switch (number)
            {
                case 1: return this.RpSundryExpenseKind1;
                case 2: return this.RpSundryExpenseKind2;
                case 3: return this.RpSundryExpenseKind3;
                case 4: return this.RpSundryExpenseKind4;
                case 5: return this.RpSundryExpenseKind5;
                case 6: return this.RpSundryExpenseKind6;
                default: throw new NotSupportedException();
            }
        }

        /// <summary>
        /// 項目を設定する
        /// </summary>
        private void SetSundryExpenseKindItems()
        {
            IEnumerable<SystemUnitPriceCalculateStackEntity> systemUnitPrices;
            // The assignment inside the condition runs only after the first two tests pass,
            // because of short-circuiting. A null or empty neighbour list therefore ends in the
            // same empty items as having no target.
            if (this.TargetStack == null || !this.IsSundryExpenseKindPopupTarget(this.TargetStack) || (systemUnitPrices = this.GetNeighborSundryExpenses()) == null || !systemUnitPrices.Any())
            {
                this.SetEmptySundryExpenseKindItems();
                return;
            }

            var initialSelections = new List<(int, bool)>();
            // For each number, the item gets the target's current flag, its enabled state and its
            // name. The same flag is recorded as the opening selection for that number.
            for (int index = 1; index <= 6; index++)
            {
                var sundryExpenseTarget = this.GetSundryExpenseTarget(index).Value;
                var isEnabled = this.GetIsEnabled(index, systemUnitPrices);
                var name = this.GetName(index, systemUnitPrices);
                var item = new SundryExpenseKindPopupItemViewModel(index, sundryExpenseTarget, isEnabled, name, SundryExpenseItemSelectionChanged);
                this.GetSundryExpenseKindItem(index).Value = item;
                initialSelections.Add((index, sundryExpenseTarget));
            }

            // The list is frozen into an array that IsChangedSelections joins against at closing.
            this.InitialSelections = initialSelections.ToArray();
        }

        /// <summary>
        /// 有効・無効の設定を算出
        /// </summary>
        /// <param name="sundryExpenseNumber"></param>
        /// <param name="systemUnitPrices"></param>
        /// <returns></returns>
        bool GetIsEnabled(int sundryExpenseNumber, IEnumerable<SystemUnitPriceCalculateStackEntity> systemUnitPrices)
        {
            // An item is disabled when there is no target, or when no neighbour carries this
            // number. It is also disabled when the neighbour is the target itself, or when the
            // rounding rules below exclude it. Any other neighbour type falls through to enabled.
            if (this.TargetStack == null)
            {
                return false;
            }

            // If several neighbours share a number, only the first one found decides; GetName uses
            // the same lookup.
            var item = systemUnitPrices.FirstOrDefault(x => x.SundryExpenseNumber.Value == sundryExpenseNumber);
            if (item == null)
            {
                return false;
            }
            // A stack cannot be marked as referring to itself.
            if (item.StackId.Value == this.TargetStack.StackId.Value)
            {
                return false;
            }
            if (item is SundryExpenseStackEntity sundryExpense)
            {
                // 参照しない
                if (sundryExpense.SundryExpenseProcessType.Value == SundryExpenseProcessType.None)
                {
                    return false;
                }

                // 端数処理しない（多重端数処理オプションが無効）
                if (this.TargetStack is SundryExpenseStackEntity targetSundryExpense)
                {
                    // The rounding test applies only when the target itself is a
                    // SundryExpenseStackEntity. The applied process type is derived from the
                    // target's own process type through the round settings. For example, with
                    // multi-rounding switched off, an applied type of RateRound disables every
                    // sundry-expense or rate neighbour.
                    var applyType = CoreContext.Construction.RoundSetting.Other.GetApplySundryExpenseProcessType(targetSundryExpense.SundryExpenseProcessType.Value);
                    if (!CoreContext.Construction.RoundSetting.Other.IsEnableMultiSundryExpenseRound.Value)
                    {
                        if (applyType == SundryExpenseProcessType.None)
                        {
                            return false;
                        }
                        if (applyType == SundryExpenseProcessType.RateRound)
                        {
                            return false;
                        }
                    }
                }
            }
            else if (item is RateDetailStackEntity rateDetail)
            {
                // 端数処理しない（多重端数処理オプションが無効）
                if (this.TargetStack is SundryExpenseStackEntity targetSundryExpense)
                {
                    // Same rule as for sundry-expense neighbours, but rate-detail neighbours skip
                    // the process-type None check on the neighbour.
                    var applyType = CoreContext.Construction.RoundSetting.Other.GetApplySundryExpenseProcessType(targetSundryExpense.SundryExpenseProcessType.Value);
                    if (!CoreContext.Construction.RoundSetting.Other.IsEnableMultiSundryExpenseRound.Value)
                    {
                        if (applyType == SundryExpenseProcessType.None)
                        {
                            return false;
                        }
                        if (applyType == SundryExpenseProcessType.RateRound)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 項目名を算出
        /// </summary>
        /// <param name="sundryExpenseNumber"></param>
        /// <param name="systemUnitPrices"></param>
        /// <returns></returns>
        string GetName(int sundryExpenseNumber, IEnumerable<SystemUnitPriceCalculateStackEntity> systemUnitPrices)
        {
            // A number with no neighbour gets an empty name. Otherwise the name text is followed
            // by the SundryExpenseNumber text in square brackets.
            var item = systemUnitPrices.FirstOrDefault(x => x.SundryExpenseNumber.Value == sundryExpenseNumber);
            if (item == null)
            {
                return string.Empty;
            }
            return $"{item.Name} [{item.SundryExpenseNumber.ToString()}]";
        }

        /// <summary>
        /// 項目選択時の動作
        /// </summary>
        /// <param name="sundryExpenseNumber"></param>
        /// <param name="isSelected"></param>
        private void SundryExpenseItemSelectionChanged(int sundryExpenseNumber, bool isSelected)
        {
            // Without a target there is nothing to record, so a checkbox change is ignored.
            if (this.TargetStack == null)
            {
                return;
            }

            var target = this.GetSundryExpenseTarget(sundryExpenseNumber);
            // The flag is read before the change, so the undo action can restore it even after
            // later clicks.
            var beforeIsSelectedValue = target.Value;
            // Both actions look up the target again by number when run, and recalculate upward
            // from the target stack so dependent totals follow the flag.
            var doBehavior = new UndoRedoHistoryAction.RecordableAction(
                () =>
                {
                    this.GetSundryExpenseTarget(sundryExpenseNumber).Value = isSelected;
                    CoreContext.StackManager.CalculateUpper(this.TargetStack.StackId, false);
                });

            var undoBehavior = new UndoRedoHistoryAction.RecordableAction(
                () =>
                {
                    this.GetSundryExpenseTarget(sundryExpenseNumber).Value = beforeIsSelectedValue;
                    CoreContext.StackManager.CalculateUpper(this.TargetStack.StackId, false);
                });
            // The pair is recorded with reason None while the constructor's transaction is active;
            // OnClosing supplies the reason for the whole session.
            UndoRedo.AddUndo(doBehavior, undoBehavior, AddUndoStackReasonType.None, null);
        }

        /// <summary>
        /// 親積算を特殊な積算に置き換える
        /// </summary>
        private void ReplaceParentToSpecialStack()
        {
            if (this.TargetStack == null)
            {
                return;
            }

            // A target without a parent stack leaves nothing to replace.
            var parentStackId = CoreContext.Construction.StackNodes.GetParentStackId(this.TargetStack.StackId);
            if (parentStackId != null)
            {
                var replacer = new SpecialNodeReplacer(parentStackId, false);
            }
        }

        /// <summary>
        /// ポップアップの対象の積算か？
        /// </summary>
        /// <param name="stack"></param>
        /// <returns></returns>
        private bool IsSundryExpenseKindPopupTarget(BaseStackEntity stack)
        {
            // Root, Memo, AdjustmentPrice, ExpenseItem and Unknown stacks are excluded; every
            // other stack type qualifies.
            switch (stack.StackType.Value)
            {
                case StackType.Root:
                case StackType.Memo:
                case StackType.AdjustmentPrice:
                case StackType.ExpenseItem:
                case StackType.Unknown:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 各種諸口種別設定項目の破棄
        /// </summary>
        private void DisposeSundryExpenseKindItems()
        {
            // Before the first build the properties hold null, so null values are skipped.
            for (int index = 1; index <= 6; index++)
            {
                var rpItem = this.GetSundryExpenseKindItem(index);
                if (rpItem != null && rpItem.Value != null)
                {
                    rpItem.Value.Dispose();
                }
            }
        }

        /// <summary>
        /// 各種諸口番号設定項目の破棄
        /// </summary>
        private void DisposeSundryExpenseNumberItems()
        {
            this.RpSundryExpenseNumber1.Value?.Dispose();
            this.RpSundryExpenseNumber2.Value?.Dispose();
            this.RpSundryExpenseNumber3.Value?.Dispose();
            this.RpSundryExpenseNumber4.Value?.Dispose();
            this.RpSundryExpenseNumber5.Value?.Dispose();
            this.RpSundryExpenseNumber6.Value?.Dispose();
        }

        /// <summary>
        /// 空の諸口種別設定スタックを再構築
        /// </summary>
        private void SetEmptySundryExpenseKindItems()
        {
            // All six items are unselected and disabled with empty names, and the opening flags are
            // the target's own (false without a target), which closing compares against.
            var initialSelections = new List<(int, bool)>();
            for (int index = 1; index <= 6; index++)
            {
                this.GetSundryExpenseKindItem(index).Value =
                    new SundryExpenseKindPopupItemViewModel(index, false, false, string.Empty, this.SundryExpenseItemSelectionChanged);
                initialSelections.Add((index, this.TargetStack != null && this.GetSundryExpenseTarget(index).Value));
            }
            this.InitialSelections = initialSelections.ToArray();
        }

        /// <summary>
        /// 変更されているか判定
        /// </summary>
        /// <returns></returns>
        bool IsChangedSelections()
        {
            // Current flags are read from the target at closing, not from the item view models.
            List<(int, bool)> destSelections = new List<(int, bool)>();
            for (int sundryExpenseNumber = 1; sundryExpenseNumber <= 6; sundryExpenseNumber++)
            {
                destSelections.Add((sundryExpenseNumber, this.GetSundryExpenseTarget(sundryExpenseNumber).Value));
            }

            // Opening and current flags are paired by number, and any differing pair counts as a
            // change. For example, opening (2, false) and closing (2, true) returns true. An empty
            // InitialSelections pairs nothing and gives false.
            return InitialSelections
                .Join(
                    destSelections,
                    init => init.Item1,
                    dest => dest.Item1,
                    (init, dest) => (init.Item1, init.Item2, dest.Item2)
                )
                .Any(x => x.Item2 != x.Item3);
        }

        /// <summary>
        /// Only a SystemUnitPriceCalculateStackEntity target can report a number change; any other
        /// target gives false.
        /// </summary>
        bool IsChangedNumber()
        {
            var sundryExpense = this.TargetStack as SystemUnitPriceCalculateStackEntity;
            return sundryExpense != null && sundryExpense.SundryExpenseNumber.Value != this.InitialNumber;
        }

        /// <summary>
        /// リソースを破棄
        /// </summary>
        public void Dispose()
        {
            // Disposes all twelve item view models, then clears the popup instance held by
            // DocumentManager.
            this.DisposeSundryExpenseKindItems();
            this.DisposeSundryExpenseNumberItems();

            DocumentManager.ClearPopupInstance();
        }
    }

    /// <summary>
    /// Holds one line of the number section and passes its checkbox changes, tagged with its own
    /// number, to the callback it was given.
    /// </summary>
    public sealed class SundryExpenseNumberPopupItemViewModel : BindableBase, IDisposable
    {
        public ReactivePropertySlim<int> RpSundryExpenseNumber { get; }
        public ReactivePropertySlim<bool> RpIsSelected { get; }
        public ReactivePropertySlim<bool> RpIsEnabled { get; }
        private Action<int, bool> SelectionChanged { get; set; }

        /// <summary>
        /// カレントノードの選択を変更
        /// </summary>
        /// <param name="isSelected"></param>
        /// <summary>
        /// One sundry-expense number button: selected when it is the stack's own number. The
        /// selection callback hears only later changes of the flag, not its starting value.
        /// </summary>
        public SundryExpenseNumberPopupItemViewModel(int sundryExpenseNumber, int currentSundryExpenseNumber, bool isEnabled, Action<int, bool> selectionChanged)
        {
            RpSundryExpenseNumber = new ReactivePropertySlim<int>(sundryExpenseNumber);
            RpIsSelected = new ReactivePropertySlim<bool>(sundryExpenseNumber == currentSundryExpenseNumber, ReactivePropertyMode.DistinctUntilChanged);
            RpIsEnabled = new ReactivePropertySlim<bool>(isEnabled);
            SelectionChanged = selectionChanged;
            RpIsSelected.Subscribe(RpIsSelectedChanged);
        }

        private void RpIsSelectedChanged(bool isSelected)
        {
            // After Dispose the callback is null, so late changes forward nothing.
            SelectionChanged?.Invoke(RpSundryExpenseNumber.Value, isSelected);
        }

        /// <summary>
        /// Dropping the callback releases the reference to the owner's handler.
        /// </summary>
        public void Dispose()
        {
            this.RpIsSelected.Dispose();
            this.SelectionChanged = null;
        }
    }
}
