/*
 * Backs a popup that edits one StackEntity's unit-price correction. The constructor copies the
 * entity's IsSelected and CorrectionValue into two surrogate properties, so edits in the popup
 * touch only those copies. The OK and Cancel commands call Close with true or false.
 * SetUnitPriceCorrection writes the surrogates back to the entity as one undo transaction and
 * recalculates the levels above it. Nothing in this class calls it, so the caller decides whether
 * and when to apply after closing.
 */
using System;

using Prism.Mvvm;

using Real = Reactive.Bindings;
using Reactive = System.Reactive;

using Privizo.Core;
using Privizo.Core.Entities.Stack;
using Privizo.Core.UndoRedo;
using static Privizo.Core.UndoRedo.UndoRedoHistoryAction;


namespace Privizo.Function.Common.ViewModel
{
    /// <summary>
    /// 単価補正の編集 ViewModel
    /// </summary>
    public class UnitPriceCorrectionEditViewModel : BindableBase, IDisposable
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="stackEntity">編集対象のStackEntity</param>
        public UnitPriceCorrectionEditViewModel(StackEntity stackEntity)
        {
            // The constructor reads this entity at once, so it must not be null.
            this.TargetStackEntity = stackEntity;

            // Copied once: later changes on the entity do not reach the surrogates, and surrogate
            // edits do not reach the entity until SetUnitPriceCorrection runs.
            this.RpIsAssignmentUnitPriceCorrection.Value = this.TargetStackEntity.UnitPriceCorrection.IsSelected.Value;
            this.RpAssignmentUnitPriceCorrectionValue.Value = this.TargetStackEntity.UnitPriceCorrection.CorrectionValue.Value;

            this.RcOKButton.Subscribe(this.OnOKButton);
            this.RcCancelButton.Subscribe(this.OnCancelButton);
        }

        /// <summary>
        /// 編集対象の構造数量表に紐づくStackEntity
        /// </summary>
        public StackEntity TargetStackEntity { get; set; }

        /// <summary>
        /// OK ボタンコマンド
        /// </summary>
        public Real.ReactiveCommand RcOKButton { get; } = new Real.ReactiveCommand();

        /// <summary>
        /// Cancelボタンコマンド
        /// </summary>
        public Real.ReactiveCommand RcCancelButton { get; } = new Real.ReactiveCommand();

        /// <summary>
        /// [ Surrogate ReactiveProperty ] 単価補正の設定 = IsSelected
        /// </summary>
        public Real.ReactivePropertySlim<bool> RpIsAssignmentUnitPriceCorrection { get; private set; } = new Real.ReactivePropertySlim<bool>(false);

        /// <summary>
        /// [ Surrogate ReactiveProperty ] 単価補正設定で使用する補正値 = CorrectionValue
        /// </summary>
        public Real.ReactivePropertySlim<decimal> RpAssignmentUnitPriceCorrectionValue { get; private set; } = new Real.ReactivePropertySlim<decimal>(0);

        /// <summary>
        /// 編集ポップアップを閉じる
        /// </summary>
        public Action<bool> Close { get; set; } = (_) => { };

        /// <summary>
        /// OK ボタン押下時
        /// </summary>
        public void OnOKButton() => Close(true);

        /// <summary>
        /// Cancel ボタン押下時
        /// </summary>
        public void OnCancelButton() => Close(false);

        #region メソッド

        /// <summary>
        /// 単価補正を設定する
        /// 対象 StackEntity.UnitPriceCorrection から、設定値を修正する
        /// </summary>
        public void SetUnitPriceCorrection()
        {
            // Every undo entry added until ExitTransactionMode belongs to this group, so one undo
            // reverts the whole edit.
            var groupId = UndoRedo.StartTransactionMode();

            // The snapshot is taken before the change so the undo action can restore the old flag
            // and value, since the surrogates may already hold new ones.
            var beforeValue = this.TargetStackEntity.UnitPriceCorrection.Clone();
            var targetStackEntity = this.TargetStackEntity;

            UndoRedo.AddUndo(
                new RecordableAction(() =>
                {
                    // The entity is written only inside this recorded action, never by a direct
                    // assignment in this method.
                    targetStackEntity.UnitPriceCorrection.IsSelected.Value = this.RpIsAssignmentUnitPriceCorrection.Value;
                    targetStackEntity.UnitPriceCorrection.CorrectionValue.Value = this.RpAssignmentUnitPriceCorrectionValue.Value;

                    // Recalculates after both fields are set, in both directions, so the totals
                    // above this item match the correction in force.
                    CoreContext.StackManager.CalculateUpper(targetStackEntity.StackId, false);
                }),
                new RecordableAction(() =>
                {
                    targetStackEntity.UnitPriceCorrection.IsSelected.Value = beforeValue.IsSelected.Value;
                    targetStackEntity.UnitPriceCorrection.CorrectionValue.Value = beforeValue.CorrectionValue.Value;

                    CoreContext.StackManager.CalculateUpper(targetStackEntity.StackId, false);
                }));

            // Closes the group tagged as a unit-price correction, with the current document view
            // type and the Stack view. All stack IDs are null, so no display or selection is
            // recorded.
            UndoRedo.ExitTransactionMode(groupId,
                                            (Privizo.Types.AddUndoStackReasonType.UnitPriceCorrection),
                                            (new UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, Privizo.Types.DocumentViewType.Stack, null, null, null, null))
                                            );
        }

        #endregion

        /// <summary>
        /// Clears only the entity reference; the commands and reactive properties are not disposed
        /// here.
        /// </summary>
        public void Dispose() => this.TargetStackEntity = null;
    }
}
