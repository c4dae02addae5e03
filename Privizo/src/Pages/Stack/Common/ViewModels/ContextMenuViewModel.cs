/*
 * Decides which operations the tree-grid context menu offers for the node it was opened on.
 * Clipboard, delete and select-all states are copied from the main window's view model when the
 * menu is created, so they are a snapshot and do not follow later changes. Stack-specific
 * operations default to disabled and are switched on only by the StackNodeViewModel constructor,
 * which asks DocumentRegistrationUtility about the stack and records the stacks an
 * update-to-latest would touch. The location and breakdown-detail constructors leave almost
 * everything off.
 */
using System.Linq;
using Prism.Mvvm;
using Reactive.Bindings;
using System.Collections.Generic;
using Privizo.Types;
using Privizo.Model;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Model.DocumentRegistration;
using Privizo.Core;

namespace Privizo.Pages.Stack.Common.ViewModels
{
    /// <summary>
    /// コンテキストメニュー用モデル
    /// </summary>
    public class ContextMenuViewModel : BindableBase
    {
        /// <summary>
        /// 場所
        /// </summary>
        public LocationViewModel Location { get; }

        /// <summary>
        /// 現在のスタック
        /// </summary>
        public StackNodeViewModel CurrentStack { get; }

        /// <summary>
        /// 切取ボタン活性状態
        /// </summary>
        public ReactivePropertySlim<bool> RpCutEnabled { get; } = new ReactivePropertySlim<bool>(App.PrivizoMainWindowViewModel.RpCutEnabled.Value);

        /// <summary>
        /// コピーボタン活性状態
        /// </summary>
        public ReactivePropertySlim<bool> RpCopyEnabled { get; } = new ReactivePropertySlim<bool>(App.PrivizoMainWindowViewModel.RpCopyEnabled.Value);

        /// <summary>
        /// 貼り付けボタン活性状態
        /// </summary>
        public ReactivePropertySlim<bool> RpPasteEnabled { get; } = new ReactivePropertySlim<bool>(App.PrivizoMainWindowViewModel.RpPasteEnabled.Value);

        /// <summary>
        /// 条件リンク専用貼り付け
        /// </summary>
        public ReactivePropertySlim<bool> RpConditionLinkPastePasteEnabled { get; } = new ReactivePropertySlim<bool>(App.PrivizoMainWindowViewModel.RpConditionLinkPasteEnabled.Value);

        /// <summary>
        /// 削除ボタン活性状態
        /// </summary>
        public ReactivePropertySlim<bool> RpRemoveEnabled { get; } = new ReactivePropertySlim<bool>(App.PrivizoMainWindowViewModel.RpRemoveEnabled.Value);

        /// <summary>
        /// 全選択ボタン活性状態
        /// </summary>
        public ReactivePropertySlim<bool> RpSelectAllEnabled { get; } = new ReactivePropertySlim<bool>(App.PrivizoMainWindowViewModel.RpSelectAllEnabled.Value);

        /// <summary>
        /// Set from DocumentRegistrationUtility.IsRestorableSpecialStack against the working
        /// construction, never the report one.
        /// </summary>
        public ReactivePropertySlim<bool> RpReturnStackEnabled { get; } = new ReactivePropertySlim<bool>(false);

        /// <summary>
        /// Enabled together with RpUpdateTargetStackIds, which receives the stacks found by the
        /// same check.
        /// </summary>
        public ReactivePropertySlim<bool> RpUpdateLatestEnabled { get; } = new ReactivePropertySlim<bool>(false);

        public ReactivePropertySlim<bool> RpUpdateAnotherCandidateEnabled { get; } = new ReactivePropertySlim<bool>(false);

        public ReactivePropertySlim<bool> RpAddDatabaseEnabled { get; } = new ReactivePropertySlim<bool>(false);

        public ReactivePropertySlim<bool> RpReconfigureConditionEnabled { get; } = new ReactivePropertySlim<bool>(false);

        public ReactivePropertySlim<bool> RpEnableOpenConditionLinkDialog { get; } = new ReactivePropertySlim<bool>(false);

        public ReactivePropertySlim<bool> RpEnableOpenNotationCodeDialog { get; } = new ReactivePropertySlim<bool>(false);

        public ReactivePropertySlim<bool> RpSetClassificationToSummaryEnabled { get; } = new ReactivePropertySlim<bool>(false);

        public ReactivePropertySlim<bool> RpConvertSpecialUnitPriceEnabled { get; } = new ReactivePropertySlim<bool>(false);

        public ReactivePropertySlim<bool> RpUnitPriceCorrectionEnabled { get; } = new ReactivePropertySlim<bool>(false);

        /// <summary>
        /// Stays null when the menu is built from a location or from a null node.
        /// </summary>
        public ReactiveProperty<StackIdElement> RpSelectedStackId { get; } = new ReactiveProperty<StackIdElement>();

        /// <summary>
        /// The location and detail constructors, and the path with no stack, set this to an empty
        /// sequence rather than null. Only the stack path can assign whatever the update-to-latest
        /// check returned.
        /// </summary>
        public ReactiveProperty<IEnumerable<BaseStackEntity>> RpUpdateTargetStackIds { get; } = new ReactiveProperty<IEnumerable<BaseStackEntity>>();


        #region Constructor

        /// <summary>
        /// The cast selects the StackNodeViewModel overload, so a default menu takes its no-stack
        /// branch: no location, add-database and reconfigure off, and condition-link paste forced
        /// off.
        /// </summary>
        public ContextMenuViewModel() :
            this((StackNodeViewModel)null)
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ContextMenuViewModel(LocationViewModel location)
        {
            // Location-only menu: no current stack, so every stack operation is off and
            // RpSelectedStackId keeps its null default; RpReconfigureConditionEnabled is left at
            // its initial false.
            this.Location = location;
            this.CurrentStack = null;

            this.RpAddDatabaseEnabled.Value = false;
            this.RpReturnStackEnabled.Value = false;
            this.RpUpdateLatestEnabled.Value = false;
            this.RpUpdateAnotherCandidateEnabled.Value = false;
            this.RpEnableOpenConditionLinkDialog.Value = false;
            this.RpEnableOpenNotationCodeDialog.Value = false;
            this.RpSetClassificationToSummaryEnabled.Value = false;
            this.RpConvertSpecialUnitPriceEnabled.Value = false;
            this.RpUnitPriceCorrectionEnabled.Value = false;
            this.RpUpdateTargetStackIds.Value = Enumerable.Empty<BaseStackEntity>();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ContextMenuViewModel(StackNodeViewModel stackNodeViewModel) 
        {
            // A null node falls back to LocationViewModel.NoLocation, and the null-conditional
            // calls below give false instead of throwing.
            this.Location = stackNodeViewModel?.Location ?? LocationViewModel.NoLocation;
            this.CurrentStack = stackNodeViewModel;

            this.RpAddDatabaseEnabled.Value = stackNodeViewModel?.IsEnableAddDatabase() ?? false;
            this.RpReconfigureConditionEnabled.Value = stackNodeViewModel?.IsEnabledReconfigureCondition() ?? false;

            var stack = stackNodeViewModel?.Stack;
            if (stack != null)
            {
                RpReturnStackEnabled.Value = DocumentRegistrationUtility.IsRestorableSpecialStack(CoreContext.Construction, stack);
                List<BaseStackEntity> targetStackIds;
                // targetStackIds is filled by this call and published on RpUpdateTargetStackIds
                // further down, so both always come from the same check.
                RpUpdateLatestEnabled.Value = DocumentRegistrationUtility.IsUpdateLatestStack(stack, out targetStackIds);
                RpUpdateAnotherCandidateEnabled.Value = DocumentRegistrationUtility.IsUpdateAnotherCandidate(stack);
                RpEnableOpenConditionLinkDialog.Value = DocumentRegistrationUtility.IsEnableOpenConditionLinkDialog(stack);
                // Whenever a stack exists, the notation-code dialog and
                // set-classification-to-summary are always offered, whatever the stack type.
                RpEnableOpenNotationCodeDialog.Value = true;
                RpSetClassificationToSummaryEnabled.Value = true;
                // Decided from the node's stack type alone, unlike the neighbouring checks, which
                // look at the stack entity.
                RpConvertSpecialUnitPriceEnabled.Value = DocumentRegistrationUtility.IsConvertSpecialUnitPriceEnabled(stackNodeViewModel.RpStackType.Value);
                RpUnitPriceCorrectionEnabled.Value = DocumentRegistrationUtility.IsEnableOpenUnitPriceCorrectionDialog(stack);

                this.RpSelectedStackId.Value = stack.StackId;
                this.RpUpdateTargetStackIds.Value = targetStackIds;
            }
            else
            {
                // Without a stack, condition-link paste is forced off, overriding the value copied
                // from the main window.
                this.RpConditionLinkPastePasteEnabled.Value = false;
                RpReturnStackEnabled.Value = false;
                RpUpdateLatestEnabled.Value = false;
                RpUpdateAnotherCandidateEnabled.Value = false;

                this.RpSelectedStackId.Value = null;
                this.RpUpdateTargetStackIds.Value = Enumerable.Empty<BaseStackEntity>();
            }

        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ContextMenuViewModel(ConstructionPackageDetailStackNodeViewModel stackNodeViewModel)
        {
            // A breakdown-detail menu never sets CurrentStack, so consumers that act on the
            // current stack see none. Of the stack operations, only the notation-code dialog can
            // be enabled, and only when the node has estimate-area children.
            this.Location = stackNodeViewModel?.Location ?? LocationViewModel.NoLocation;
            this.CurrentStack = null;

            this.RpAddDatabaseEnabled.Value = false;
            this.RpReturnStackEnabled.Value = false;
            this.RpUpdateLatestEnabled.Value = false;
            this.RpUpdateAnotherCandidateEnabled.Value = false;
            this.RpEnableOpenConditionLinkDialog.Value = false;
            this.RpEnableOpenNotationCodeDialog.Value = stackNodeViewModel?.RpHasEstimateAreaNode.Value ?? false;
            this.RpSetClassificationToSummaryEnabled.Value = false;
            this.RpConvertSpecialUnitPriceEnabled.Value = false;
            this.RpUnitPriceCorrectionEnabled.Value = false;

            // Null when the node is null; otherwise the detail node's own stack id, even though
            // CurrentStack stays null.
            this.RpSelectedStackId.Value = stackNodeViewModel?.StackId;
            this.RpUpdateTargetStackIds.Value = Enumerable.Empty<BaseStackEntity>();
        }

        #endregion
    }
}
