/*
 * Drives the property panel for a breakdown stack item. It mirrors the item's overall-quantity
 * flag into RpIsSoukatuSuuryo and turns user edits of that flag into undoable transactions. It
 * also toggles the item between normal and lower classification through the stack manager, and
 * works out which of the two switch options the panel may offer. InitializeRounding must load the
 * flag before edits are tracked, because the change handler is attached only there. Every entity
 * change runs between UndoRedo.StartTransactionMode and ExitTransactionMode so that it lands as
 * one undo step.
 */
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities.ClassificationSummary;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.UndoRedo;
using Privizo.Function.PropertyPanel.Common.ViewModel;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive;
using System.Windows.Controls;

namespace Privizo.Function.PropertyPanel.Uchiwake.ViewModel
{
    /// <summary>
    /// 内訳プロパティのビュー モデル
    /// </summary>
    internal class UchiwakePropetyViewModel : BaseCommonBranchViewModel
    {
        #region -- Public Propperty ---

        public ReactiveCommand RcChangeLowerClassificationStack { get; }

        /// <summary>
        /// UpdateVisibleLowerClassificationStack sets this true only for a normal item whose parent
        /// is neither the root nor a lower classification.
        /// </summary>
        protected ReactivePropertySlim<bool> RpIsChangeLowerClassificationStack { get; }

        public ReactiveCommand RcChangeClassificationStack { get; }

        /// <summary>
        /// The opposite case: this is true only when the selected item is itself a lower
        /// classification under a normal parent.
        /// </summary>
        protected ReactivePropertySlim<bool> RpIsChangeClassificationStack { get; }

        /// <summary>
        /// Raised after ChangeClassificationStackKind has closed its transaction, so subscribers
        /// see the switched item and a finished undo step.
        /// </summary>
        public event EventHandler<EventArgs> ChangeLowerClassificationAfterEvent;

        /// <summary>
        /// <para>階層が「下位階層以外」を表示する</para>
        /// </summary>
        public ReactivePropertySlim<bool> RpIsVisibleLowerClassification { get; }

        /// <summary>
        /// <para>階層が「下位階層」なら表示する</para>
        /// </summary>
        public ReactivePropertySlim<bool> RpIsVisibleClassification { get; }

        /// <summary>
        /// Mirrors the selected item's IsOverallQuantity. InitializeRounding fills it with the
        /// handler detached, so only user changes reach RpIsSoukatuSuuryo_PropertyChanged.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsSoukatuSuuryo { get; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UchiwakePropetyViewModel()
        {
            RpIsChangeLowerClassificationStack = new ReactivePropertySlim<bool>().AddTo(Disposable);
            RpIsChangeClassificationStack = new ReactivePropertySlim<bool>().AddTo(Disposable);
            RpIsVisibleLowerClassification = new ReactivePropertySlim<bool>().AddTo(Disposable);
            RpIsVisibleClassification = new ReactivePropertySlim<bool>().AddTo(Disposable);
            RpIsSoukatuSuuryo = new ReactivePropertySlim<bool>().AddTo(Disposable);

            // Each switch can run only while the panel offers it.
            RcChangeLowerClassificationStack = RpIsChangeLowerClassificationStack.ToReactiveCommand().AddTo(Disposable);
            RcChangeLowerClassificationStack.Subscribe(_ => ChangeClassificationStackKind()).AddTo(Disposable);
            RcChangeClassificationStack = RpIsChangeClassificationStack.ToReactiveCommand().AddTo(Disposable);
            RcChangeClassificationStack.Subscribe(_ => ChangeClassificationStackKind()).AddTo(Disposable);

            StackNodeVM = new Privizo.Pages.Stack.Common.ViewModels.ClassificationStackNodeViewModel(SelectedBaseStackNode, false);

            InitializeRounding();

            RoundSettingNotifier.Received += RoundSettingNotifier_Received;
        }

        /// <summary>
        /// 全体数量が変更された時の処理
        /// ※Undo/Redoのみ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RpIsSoukatuSuuryo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var trasactionMode = UndoRedo.StartTransactionMode();

            // Throws InvalidCastException when the selected stack is not a
            // ClassificationStackEntity.
            var selectedStack = SelectedStack as ClassificationStackEntity
                ?? throw new InvalidCastException("内訳にキャスト不可");

            // Snapshots the old flag before anything writes to the entity; the second delegate
            // restores this copy, for example false when the user has just ticked the box.
            var beforeIsOverallQuantityValue = selectedStack.IsOverallQuantity.Clone().Value;
            var afterIsOverallQuantityValue = RpIsSoukatuSuuryo.Value;

            UndoRedo.AddUndo(
                () =>
                {
                    // Uses RpIsSoukatuSuuryo.Value as captured when the delegate is
                    // registered. UpdateUpper follows the write in both delegates, so either
                    // direction refreshes the same way.
                    selectedStack.IsOverallQuantity.Value = afterIsOverallQuantityValue;

                    UpdateUpper();
                },
                () =>
                {
                    selectedStack.IsOverallQuantity.Value = beforeIsOverallQuantityValue;

                    UpdateUpper();
                });

            // Records the step under StackRoundSetting with the same document view before and
            // after, so replaying it does not switch views.
            UndoRedo.ExitTransactionMode(trasactionMode,
                   AddUndoStackReasonType.StackRoundSetting,
                   new UndoRedoStackView(
                    before: App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value,
                      current: App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value));

            return;
        }

        protected override void RoundSettingNotifier_Received(object sender, EventArgs e)
        {
            // Reloads the panel's values whenever the round setting notifier fires.
            InitializeRounding();
        }

        protected override void InitializeRounding()
        {
            // Detaching first keeps this programmatic load from being recorded as a user edit; the
            // handler is reattached straight after.
            RpIsSoukatuSuuryo.PropertyChanged -= RpIsSoukatuSuuryo_PropertyChanged;

            RpIsSoukatuSuuryo.Value = (SelectedStack as ClassificationStackEntity ?? throw new InvalidCastException("内訳にキャスト不可"))
                .IsOverallQuantity.Value;

            RpIsSoukatuSuuryo.PropertyChanged += RpIsSoukatuSuuryo_PropertyChanged;

            base.InitializeRounding();

            return;
        }

        /// <summary>
        /// 内訳の下位階層の変更
        /// </summary>
        private void ChangeClassificationStackKind()
        {
            var trasactionMode = UndoRedo.StartTransactionMode();

            // Gathers the summary-rewrite settings for both normal and lower classifications from
            // App.SettingsData. Each entry is unboxed with a direct cast, so a stored value of
            // another type throws before the stack changes.
            var classificationSummaryConditions = new ClassificationSummaryConditionsEntity(
                forwardSentence: (string)App.SettingsData["SetClassificationToSummarySetting_ForwardSentence"],
                backwardSentence: (string)App.SettingsData["SetClassificationToSummarySetting_BackwardSentence"],
                selectedDigitIndex: (int)App.SettingsData["SetClassificationToSummarySetting_SelectedDigitIndex"],
                checkBoxIsChecked: (bool)App.SettingsData["SetClassificationToSummarySetting_CheckBoxIsChecked"],
                reWriteSummaryType: (ReWriteSummaryType)App.SettingsData["SetClassificationToSummarySetting_ReWriteSummaryType"],

                lowerClassificationForwardSentence: (string)App.SettingsData["SetLowerClassificationToSummarySetting_ForwardSentence"],
                lowerClassificationBackwardSentence: (string)App.SettingsData["SetLowerClassificationToSummarySetting_BackwardSentence"],
                lowerClassificationSelectedDigitIndex: (int)App.SettingsData["SetLowerClassificationToSummarySetting_SelectedDigitIndex"],
                lowerClassificationCheckBoxIsChecked: (bool)App.SettingsData["SetLowerClassificationToSummarySetting_CheckBoxIsChecked"],
                lowerClassificationReWriteSummaryType: (ReWriteSummaryType)App.SettingsData["SetLowerClassificationToSummarySetting_ReWriteSummaryType"]);

            // Fetches the item by id from the construction's stack nodes and passes the negation
            // of its current IsLowerClassification. Each call therefore flips the item: a lower
            // classification becomes normal, and a normal one becomes lower.
            var changeStack = (ClassificationStackEntity)CoreContext.Construction.StackNodes.GetStack(SelectedBaseStackNode.Stack.StackId);
            CoreContext.StackManager.ChangeClassification(changeStack, !changeStack.IsLowerClassification.Value, classificationSummaryConditions);

            // The undo step targets the Stack document view while keeping the displayed and
            // selected stack ids unchanged.
            UndoRedo.ExitTransactionMode(trasactionMode,
                   AddUndoStackReasonType.LowerClassification,
                   new UndoRedoStackView(
                    before: App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value,
                      current: DocumentViewType.Stack,
                      beforeDisplayStackId: App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value,
                      beforeSelectedStackId: App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value,
                      currentDisplayStackId: App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value,
                      currentSelectedStackId: App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value
                      ));

            ChangeLowerClassificationAfterEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 階層が下位階層なら"下位階層から内訳に階層変更する"を非表示にする
        /// </summary>
        public void UpdateVisibleLowerClassificationStack()
        {
            // Example outcomes: an item under the root sets all four flags false, and so does an
            // item under a lower classification. A lower item under a normal parent sets only the
            // change-to-normal pair true. Any other item sets only the change-to-lower pair true.
            var parentStack = CoreContext.Construction.StackNodes.GetParentStack(SelectedBaseStackNode.Stack.StackId);
            if (parentStack is RootStackEntity)
            {
                RpIsChangeLowerClassificationStack.Value = false;
                RpIsChangeClassificationStack.Value = false;
                RpIsVisibleLowerClassification.Value = false;
                RpIsVisibleClassification.Value = false;

                return;
            }

            if ((parentStack as ClassificationStackEntity)?.IsLowerClassification.Value ?? false)
            {
                RpIsChangeLowerClassificationStack.Value = false;
                RpIsChangeClassificationStack.Value = false;
                RpIsVisibleLowerClassification.Value = false;
                RpIsVisibleClassification.Value = false;

                return;
            }

            // This cast throws InvalidCastException if the selected stack does not implement
            // IClassificationStack.
            if (((IClassificationStack)SelectedBaseStackNode.Stack).IsLowerClassification.Value)
            {
                RpIsChangeLowerClassificationStack.Value = false;
                RpIsChangeClassificationStack.Value = true;
                RpIsVisibleLowerClassification.Value = false;
                RpIsVisibleClassification.Value = true;
            }
            else
            {
                RpIsChangeLowerClassificationStack.Value = true;
                RpIsChangeClassificationStack.Value = false;
                RpIsVisibleLowerClassification.Value = true;
                RpIsVisibleClassification.Value = false;
            }
        }

        #endregion

        #region -- Public Method ---


        /// <summary>
        /// このインスタンスが占有しているリソースを解放します。
        /// </summary>
        /// <param name="disposing">Disposeメソッドからの呼び出しであればtrue、デストラクタからの呼び出しであればfalse。</param>
        protected override void Dispose(bool disposing)
        {
            // Detaches both handlers so a disposed panel no longer reacts to flag changes or
            // round-setting notifications.
            if (disposing)
            {
                RpIsSoukatuSuuryo.PropertyChanged -= RpIsSoukatuSuuryo_PropertyChanged;
                RoundSettingNotifier.Received -= RoundSettingNotifier_Received;
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
