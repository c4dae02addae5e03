/*
 * Represents one row of the popup's list, holding an expense-kind aggregate's code, name, remarks,
 * display order, and its checked and enabled state as reactive properties. When the checked-state
 * handler runs, it calls the SelectionChanged callback inside an undo transaction unless the row
 * is in popup mode. Around that transaction it records the displayed and selected stack IDs both
 * before and after, so the undo entry also carries the view change. GetTargetStack resolves the
 * currently selected stack from the construction context.
 */
using Reactive.Bindings;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.Master.ExpenseKindAggregates;
using Privizo.Core.Entities.Stack;
using Privizo.Core.UndoRedo;
using Privizo.Function.Popup.Bases.ViewModel;
using Privizo.Model.Notifiers;
using Privizo.Types;
using System;

namespace Privizo.Function.Popup.ExpenseKindAggregates.ViewModel
{
    /// <summary> 費目集計行 </summary>
    internal class ExpenseKindAggregateItem : PopupViewModelBase, IDisposable
    {
        #region Property

        /// <summary> 費目集計コード </summary>
        public string ExpenseKindAggregateCode { get; }

        /// <summary> 費目集計名称 </summary>
        public string ExpenseKindAggregateName { get; }

        /// <summary> 備考 </summary>
        public string Remarks { get; }

        /// <summary> 表示順 </summary>
        public long DisplayOrder { get; }

        protected bool InitialIsChecked { get; set; }

        /// <summary> ポップアップ </summary>
        public bool IsPopup { get; set; } = false;

        public bool IsChanged { get; protected set; } = false;

        /// <summary>
        /// Holds the ID returned by StartTransactionMode, which is handed back to
        /// ExitTransactionMode. It stays null while IsPopup is true, because then no transaction is
        /// opened.
        /// </summary>
        protected Guid? UndoRedoTransactionId { get; set; } = default(Guid?);

        /// <summary>
        /// These are captured before the callback runs and become the "before" pair of the
        /// UndoRedoStackView built in UpdateExitUndo.
        /// </summary>
        protected StackIdElement UndoRedoBeforeDisplayStackIdValue { get; set; } = null;
        protected StackIdElement UndoRedoBeforeSelectedStackIdValue { get; set; } = null;

        #endregion

        #region ReactiveProperty

        /// <summary>
        /// Holds the entity whose type and IsSelected flag the popup view model reads to enable or
        /// disable the row. DistinctUntilChanged suppresses notification when the same instance is
        /// assigned again.
        /// </summary>
        public ReactivePropertySlim<ExpenseKindAggregateEntity> RpExpenseKindAggregateEntity { get; } = new ReactivePropertySlim<ExpenseKindAggregateEntity>(null, ReactivePropertyMode.DistinctUntilChanged);

        /// <summary> 費目集計 </summary>
        public ReactivePropertySlim<bool> RpIsChecked { get; } = new ReactivePropertySlim<bool>(false, ReactivePropertyMode.DistinctUntilChanged);

        /// <summary> 有効/無効 </summary>
        public ReactivePropertySlim<bool> RpIsEnabled { get; } = new ReactivePropertySlim<bool>(true);


        /// <summary> チェックボックス選択時にする処理 </summary>
        private Action<string, bool> SelectionChanged { get; } = new Action<string, bool>((a, c) => { /* 何もしない */ });

        #endregion

        #region Constructor

        /// <summary>
        /// This five-value form sets no entity and is the one used for the design-time rows.
        /// RpIsChecked is assigned last, after the descriptive fields.
        /// </summary>
        public ExpenseKindAggregateItem(
            string expenseKindAggregateCode
            , string expenseKindAggregateName
            , string remarks
            , long displayOrder
            , bool isChecked
            )
        {
            ExpenseKindAggregateCode = expenseKindAggregateCode;
            ExpenseKindAggregateName = expenseKindAggregateName;
            Remarks = remarks;
            DisplayOrder = displayOrder;
            RpIsChecked.Value = isChecked;
        }


        /// <summary>
        /// A row for one aggregate of the stack: code and check from the stack's entity, name,
        /// remarks and order from the master entry of the same code (none when it is missing).
        /// Each later check change goes to selectionChanged.
        /// </summary>
        public ExpenseKindAggregateItem(ExpenseKindAggregateEntity entity, ExpenseKindAggregate master, Action<string, bool> selectionChanged)
        {
            ExpenseKindAggregateCode = entity.ExpenseKindAggregateCode.Value;
            ExpenseKindAggregateName = master?.ExpenseKindAggregateName.Value;
            Remarks = master?.Remarks.Value;
            DisplayOrder = master?.DisplayOrder.Value ?? 0;
            RpExpenseKindAggregateEntity.Value = entity;
            InitialIsChecked = entity.IsSelected.Value;
            RpIsChecked.Value = InitialIsChecked;
            SelectionChanged = selectionChanged;
            RpIsChecked.Subscribe(RpIsCheckedChanged);
        }
        #endregion

        #region Command

        /// <summary>
        /// Returns null when no stack is selected; otherwise it looks the stack up by ID in
        /// StackNodes.
        /// </summary>
        public override BaseStackEntity GetTargetStack()
        {
            var selectedStackId = CoreContext.Construction.RpSelectedStackId.Value;
            if (selectedStackId == null) return null;

            return CoreContext.Construction.StackNodes.GetStack(selectedStackId);
        }

        /// <summary>
        /// ポップアップじゃなければアンドゥ開始
        /// </summary>
        private void UpdateStartUndo()
        {
            // ポップアップでなければ
            if (!this.IsPopup)
            {
                // Both IDs are read before SelectionChanged runs, so the undo entry can tell
                // whether the callback moved the view to another stack.
                this.UndoRedoTransactionId = UndoRedo.StartTransactionMode();
                // 登録前の表示中段数のスタックをクローン
                this.UndoRedoBeforeDisplayStackIdValue = App.RpConstructionManager.Value.Construction.RpDisplayStackId.Clone().Value;
                this.UndoRedoBeforeSelectedStackIdValue = App.RpConstructionManager.Value.Construction.RpSelectedStackId.Clone().Value;
            }
        }

        /// <summary>
        /// ポップアップじゃなければアンドゥ終了
        /// </summary>
        private void UpdateExitUndo()
        {
            // ポップアップでなければ
            if (!this.IsPopup)
            {
                // The current IDs form the "after" pair. DocumentViewType.Stack is passed together
                // with the view type that is active now.
                UndoRedo.ExitTransactionMode(this.UndoRedoTransactionId, AddUndoStackReasonType.ExpenseKindAggregate
                    , new UndoRedoStackView(
                        App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value
                        , DocumentViewType.Stack
                        , this.UndoRedoBeforeDisplayStackIdValue
                        , this.UndoRedoBeforeSelectedStackIdValue
                        , App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value
                        , App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value
                        )
                    );
            }
        }

        /// <summary>
        /// The steps run in a fixed order: open the transaction, run the callback, then close it.
        /// Undo entries the callback adds in between therefore fall inside this transaction.
        /// </summary>
        private void RpIsCheckedChanged(bool isChecked)
        {
            this.UpdateStartUndo();
            this.SelectionChanged(ExpenseKindAggregateCode, isChecked);
            this.UpdateExitUndo();
        }


        /// <summary>
        /// Disposes RpIsChecked. The popup view model calls this for every row when it rebuilds its
        /// list or is disposed.
        /// </summary>
        public virtual void Dispose()
        {
            this.RpIsChecked.Dispose();
        }

        #endregion
    }
}
