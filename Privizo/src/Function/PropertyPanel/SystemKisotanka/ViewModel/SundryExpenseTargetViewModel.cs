/*
 * Lists the sibling rows that can count toward this row's sundry expense group and edits each
 * row's inclusion flag with undo support. SundryExpenseTargetViewModel gathers the siblings under
 * the same parent and wraps each one in an item. Each item mirrors the row's flag for the current
 * number into a checkbox, and the list keeps the total of checked prices. A user click records an
 * undo and redo pair in its own transaction, and either side raises an event that makes the list
 * recalculate upper totals and its own total. Handlers are detached whenever flag and checkbox are
 * synced in code, so syncing never records new undo entries.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Stack;
using Privizo.Core.UndoRedo;
using static Privizo.Core.UndoRedo.UndoRedoHistoryAction;
using Privizo.Core.Interfaces.Stack;
using Privizo.Model.DocumentRegistration;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using Privizo.Common.Utility;
using Privizo.Function.Popup.SundryExpenseKind.ViewModel;
using System.Collections.ObjectModel;

namespace Privizo.Function.PropertyPanel.SystemKisotanka.ViewModel
{
    /// <summary>
    /// One selectable sibling row. Its checkbox is linked to the row's IsSundryExpenseTargets entry
    /// for the calculation stack's number, or it stays disabled and unchecked when that number is
    /// outside 1 to 6.
    /// </summary>
    public class SundryExpenseTargetItemViewModel : BindableBase, IDisposable
    {
        /// <summary>
        /// Used only by GetIsEnabled to resolve a sundry expense row's processing type.
        /// </summary>
        private readonly Core.Entities.RoundSetting.RoundSettingEntity roundSetting;

        public ReactivePropertySlim<bool> RpIsChecked { get; } = new ReactivePropertySlim<bool>();
        public ReactivePropertySlim<bool> RpIsEnabled { get; } = new ReactivePropertySlim<bool>();
        public ReadOnlyReactivePropertySlim<string> RpName { get; }
        public ReadOnlyReactivePropertySlim<decimal> RpPrice { get; }

        public StackEntity SourceStack { get; }

        /// <summary>
        /// Owns the RpName and RpPrice subscriptions to the source stack.
        /// </summary>
        private readonly CompositeDisposable disposable = new CompositeDisposable();

        /// <summary>直参で公害防止経費対象フラグ</summary>
        private IsTargetElement isSundryExpenseTarget;

        /// <summary>チェックボックスのチェックを変更したとき</summary>
        public event EventHandler CheckChanged;
        /// <summary>
        /// Raised by the undo side of a recorded click, while CheckChanged is raised by the redo
        /// side.
        /// </summary>
        public event EventHandler CheckChangedUndo;

        public SundryExpenseTargetItemViewModel(StackEntity stack, SystemUnitPriceCalculateStackEntity systemUnitPriceCalculatStack, Core.Entities.RoundSetting.RoundSettingEntity roundSetting)
        {
            // A null stack throws at once, because every binding below reads from it.
            this.SourceStack = stack ?? throw new ArgumentNullException();
            this.roundSetting = roundSetting;

            // Example: number 3 binds to IsSundryExpenseTargets[3], while number 0 or 7 takes the
            // else branch and leaves the flag unbound.
            if (systemUnitPriceCalculatStack.SundryExpenseNumber.Value >= 1 && systemUnitPriceCalculatStack.SundryExpenseNumber.Value <= 6)
            {  // 公害防止経費番号まで行っている場合
                this.isSundryExpenseTarget = this.SourceStack.IsSundryExpenseTargets[systemUnitPriceCalculatStack.SundryExpenseNumber.Value];
                this.RpIsEnabled.Value = this.GetIsEnabled(stack);

                if (this.RpIsEnabled.Value == false)
                {
                    // A disabled row is forced off on the flag itself before any handler is
                    // attached, so this change records no undo entry.
                    this.isSundryExpenseTarget.Value = false;
                }
                this.RpIsChecked.Value = this.isSundryExpenseTarget.Value;

                // From here on, flag changes made elsewhere, such as by undo or redo, flow into
                // the checkbox.
                this.isSundryExpenseTarget.PropertyChanged += this.IsSundryExpenseTarget_PropertyChanged;
            }
            else
            {   // 公害防止経費番号まで行っていない場合
                this.RpIsEnabled.Value = false;
                this.RpIsChecked.Value = false;
            }

            this.RpName = SourceStack.Name.ObserveProperty(x => x.Value).ToReadOnlyReactivePropertySlim().AddTo(this.disposable);
            this.RpPrice = SourceStack.Price.ObserveProperty(x => x.Value).Select(x =>
            {
                // Unparseable price text counts as zero; for example, text 1500 gives 1500 and
                // non-numeric text gives 0. Parsing follows the current culture.
                return decimal.TryParse(x, out decimal d) ? d : decimal.Zero;
            }).ToReadOnlyReactivePropertySlim().AddTo(this.disposable);

            // Attached last so that setting the initial check state above records no undo entry.
            this.RpIsChecked.PropertyChanged += this.RpIsChecked_PropertyChanged;
        }

        private void IsSundryExpenseTarget_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Detached while mirroring so a flag change coming from undo or redo does not look
            // like a user click and record another entry.
            this.RpIsChecked.PropertyChanged -= this.RpIsChecked_PropertyChanged;

            this.RpIsChecked.Value = this.isSundryExpenseTarget.Value;

            this.RpIsChecked.PropertyChanged += this.RpIsChecked_PropertyChanged;

        }

        /// <summary>
        /// Runs for a user click. The checkbox already holds the new value and the flag still holds
        /// the old one, and both are captured into a redo and undo pair. The transaction around
        /// them also stores the before and after view ids.
        /// </summary>
        private void RpIsChecked_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Undo Redo 対応
            var UndoRedoTransactionId = UndoRedo.StartTransactionMode();
            var UndoRedoBeforeDisplayStackIdValue = App.RpConstructionManager.Value.Construction.RpDisplayStackId.Clone().Value;
            var UndoRedoBeforeSelectedStackIdValue = App.RpConstructionManager.Value.Construction.RpSelectedStackId.Clone().Value;

            var AfterValue = RpIsChecked.Value;
            var BeforeValue = isSundryExpenseTarget.Value;
            // Redo sets the flag and raises CheckChanged. Undo restores the old flag and raises
            // CheckChangedUndo, and the flag's handler then brings the checkbox back in line.
            UndoRedo.AddUndo(new RecordableAction(() => { isSundryExpenseTarget.Value = AfterValue; this.CheckChanged?.Invoke(this, EventArgs.Empty); }),
                                            new RecordableAction(() => { isSundryExpenseTarget.Value = BeforeValue; this.CheckChangedUndo?.Invoke(this, EventArgs.Empty); }), AddUndoStackReasonType.None);

            UndoRedo.ExitTransactionMode(UndoRedoTransactionId,
                AddUndoStackReasonType.SundryExpenseTargetOrNumber,
                new UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value,
                DocumentViewType.Stack,
                UndoRedoBeforeDisplayStackIdValue,
                UndoRedoBeforeSelectedStackIdValue,
                App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value,
                App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value));   // Undo Redo 対応
        }

        /// <summary>
        /// イベントを残したまま、公害防止経費対象設定フラグのみを変更
        /// （画面上は公害防止経費対象にチェックが入ったまま非活性に変わるため。変更フラグをたてるため）
        /// 画面表示更新はこの後に走る IBaseStackNodeVMObject.SetBasicUnitPriceElements で行われる。
        /// </summary>
        public void UncheckToSundryExpenseEntity()
        {
            // Null when the constructor saw a number outside 1 to 6, so there is no flag to clear.
            if (this.isSundryExpenseTarget == null)
            {
                return;
            }

            // The mirror handler is off while the pair is recorded, so a flag change made there
            // does not reach RpIsChecked, which would otherwise fire RpIsChecked_PropertyChanged
            // and record a second entry.
            this.isSundryExpenseTarget.PropertyChanged -= this.IsSundryExpenseTarget_PropertyChanged;

            bool beforeIsSundryExpenseTargetValue = isSundryExpenseTarget.Value;

            UndoRedo.AddUndo(new RecordableAction(() => { isSundryExpenseTarget.Value = false; }),
                                            new RecordableAction(() => { isSundryExpenseTarget.Value = beforeIsSundryExpenseTargetValue; }), AddUndoStackReasonType.None);
            this.isSundryExpenseTarget.PropertyChanged += this.IsSundryExpenseTarget_PropertyChanged;
        }

        /// <summary>
        /// Sundry expense rows of type Cost or RateRound are locked when multiple sundry expense
        /// rounding is off. Memo and price-adjustment rows are always locked, and every other row
        /// is enabled.
        /// </summary>
        private bool GetIsEnabled(StackEntity stack)
        {
            if (stack is SundryExpenseStackEntity sundryExpenseStack)
            {
                // The processing type is resolved through this item's round setting, while the
                // enabling flag below is read from CoreContext.
                var sundryExpenseProcessType = this.roundSetting.Other.GetApplySundryExpenseProcessType(sundryExpenseStack.SundryExpenseProcessType.Value);

                // 複数公害防止経費端数処理を有効にしていない場合、料金計算型(経費)は変更不可とする。
                if (CoreContext.Construction.RoundSetting.Other.IsEnableMultiSundryExpenseRound.Value == false)
                {
                    switch (sundryExpenseProcessType)
                    {
                        case SundryExpenseProcessType.Cost:
                        case SundryExpenseProcessType.RateRound:
                            return false;
                    }
                }
            }

            // メモ行、価格調整行はチェック不可（クリックされてもチェックが入らないようにする）
            if (stack is MemoStackEntity || 
                stack is AdjustmentPriceStackEntity)
            {
                return false;
            }

            return true;
        }

        public void Dispose()
        {
            // The flag handler exists only when the number was 1 to 6.
            if (this.isSundryExpenseTarget != null)
            {
                this.isSundryExpenseTarget.PropertyChanged -= this.IsSundryExpenseTarget_PropertyChanged;
            }
            this.RpIsChecked.PropertyChanged -= this.RpIsChecked_PropertyChanged;
            this.disposable.Dispose();
        }
    }

    /// <summary>
    /// Holds the target list for one calculation row and the sum of checked prices, and
    /// recalculates when an item's recorded action runs.
    /// </summary>
    public class SundryExpenseTargetViewModel : BindableBase, IDisposable
    {
        public ReactivePropertySlim<decimal> RpTotalPrice { get; } = new ReactivePropertySlim<decimal>();

        public ObservableCollection<SundryExpenseTargetItemViewModel> Targets { get; private set; } = new ObservableCollection<SundryExpenseTargetItemViewModel>();

        private readonly StackNodeEntity stackNode;

        /// <summary>
        /// Supplies the number every item binds to and the IsChangeSundryExpenseNumber guard
        /// checked by both event handlers.
        /// </summary>
        private SystemUnitPriceCalculateStackEntity SystemUnitPriceCalculatStack;

        public SundryExpenseTargetViewModel(StackNodeEntity stackNode, SystemUnitPriceCalculateStackEntity systemUnitPriceCalculatStackEntity)
        {
            this.stackNode = stackNode;
            this.SystemUnitPriceCalculatStack = systemUnitPriceCalculatStackEntity;
            this.CreateList();
        }

        /// <summary>
        /// リストを作成する
        /// </summary>
        public void CreateList()
        {
            // Existing items are disposed first, so rebuilding leaves no handlers on the old rows'
            // flags.
            this.Clear();   // 一旦クリア

            // 対象となるスタックをイベントを入れながらリストに追加
            foreach (var child in CoreContext.StackManager.Construction.StackNodes.GetChildStacks(stackNode.ParentStackId)
                .Where(x => x.StackId.Value != this.stackNode.Stack.StackId.Value)  // 自身に自身は引用しない
                .OfType<StackEntity>().ToArray())
            {

                // Example: if this row has number 2, a sibling sundry expense row with number 2 is
                // skipped and one with number 3 is listed. If this row's number element is null,
                // the comparison is false and nothing is skipped.
                if (child is ISundryExpenseStack s)
                {
                    if (stackNode.Stack is ISundryExpenseStack ss &&
                        ss.SundryExpenseNumber?.Value == s.SundryExpenseNumber.Value)
                    {
                        continue;
                    }
                }

                // Every item binds to the same calculation stack's number and to the
                // construction's round setting.
                var item = new SundryExpenseTargetItemViewModel(child, this.SystemUnitPriceCalculatStack, App.RpConstructionManager.Value.Construction.RoundSetting);
                this.Targets.Add(item);
                item.CheckChanged += this.TargetListItemCheckChanged;
                item.CheckChangedUndo += this.TargetListItemCheckChangedUndo;
            }

            // The total reflects the initial check states, including flags just forced off on
            // disabled rows.
            this.CalculateTotal();
        }

        /// <summary>
        /// Records one undo pair per item to clear its flag; items without a bound flag are passed
        /// over.
        /// </summary>
        public void UncheckAll()
        {
            foreach (var t in this.Targets)
            {
                t.UncheckToSundryExpenseEntity();
            }
        }

        private void CalculateTotal()
            => this.RpTotalPrice.Value = this.Targets.Where(x => x.RpIsChecked.Value).Select(x => x.SourceStack.Price.ToDecimal()).SumDecimal();

        /// <summary>
        /// Redo path: rebuilds the special nodes under the shared parent, then recalculates upward
        /// from this row, then this list's total, in that order.
        /// </summary>
        private void TargetListItemCheckChanged(object sender, EventArgs e)
        {
            // 公害防止経費番号更新中は処理させない
            if (this.SystemUnitPriceCalculatStack.IsChangeSundryExpenseNumber ==false)
            {
                // 自身の親スタック下の特殊行の置き換え
                new SpecialNodeReplacer(this.stackNode.ParentStackId);

                // 集計結果の再計算
                App.RpConstructionManager.Value.StackManager.CalculateUpper(this.stackNode.Stack.StackId);

                // 合計の計算
                this.CalculateTotal();
            }
        }

        /// <summary>
        /// Undo path: the same as the redo path except that it does not run SpecialNodeReplacer.
        /// </summary>
        private void TargetListItemCheckChangedUndo(object sender, EventArgs e)
        {
            // 公害防止経費番号更新中は処理させない
            if (this.SystemUnitPriceCalculatStack.IsChangeSundryExpenseNumber == false)
            {
                // 集計結果の再計算
                App.RpConstructionManager.Value.StackManager.CalculateUpper(this.stackNode.Stack.StackId);

                // 合計の計算
                this.CalculateTotal();
            }
        }

        private void Clear()
        {
            // Each item is disposed before the collection is emptied, detaching it from its row's
            // flag, name and price.
            foreach (var child in this.Targets)
            {
                child.Dispose();
            }
            this.Targets.Clear();
        }

        /// <summary>
        /// Disposing the list only disposes and removes its items, and RpTotalPrice keeps its last
        /// value.
        /// </summary>
        public void Dispose()
            => this.Clear();
    }
}
