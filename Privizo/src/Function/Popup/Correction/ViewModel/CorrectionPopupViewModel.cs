/*
 * Builds and serves the popup's list of adjustment items for the selected item or level, and
 * writes user changes back into the item tree. ConstructPopupView resolves the target from the
 * selected id and keeps its plain adjustments plus any selected site-closing ones. It wraps each
 * one in a detail view model that calls back into ApplyValues. ApplyValues changes the target,
 * pushes the same change down every descendant and records undo steps that also recalculate
 * totals. A change of selection or either notifier rebuilds the whole list, and Dispose must run
 * to detach those static and notifier subscriptions.
 */
namespace Privizo.Function.Popup.Correction.ViewModel
{
    using Reactive.Bindings;
    using Privizo.Common;
    using Privizo.Core;
    using Privizo.Core.Entities.Stack;
    using Privizo.Core.Inheritences;
    using Privizo.Core.Interfaces.Stack;
    using Privizo.Core.UndoRedo;
    using Privizo.Function.Popup.Bases.ViewModel;
    using Privizo.Model.Notifiers;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Privizo.Types;
    using Privizo.Core.Entities;

    internal class CorrectionPopupViewModel : PopupViewModelBase, IDisposable
    {
        /// <summary>
        /// Set only by ConstructPopupView, and null when the selection has no usable item;
        /// ApplyValues reads it later, so it must not be cleared between a rebuild and an edit.
        /// </summary>
        public StackEntity TargetStack { get; set; }

        public ReactiveProperty<bool> RpIsNothingGuide { get; } = new ReactiveProperty<bool>(false);

        /// <summary>
        /// The view sets these three hooks; Dispose sets them to null, which is why every call site
        /// uses ?.Invoke.
        /// </summary>
        public Action DisposeUpperItems { get; set; } = () => { };
        public Action<IEnumerable<CorrectionDetailViewModel>> CreateUpperItems { get; set; } = (x) => { };
        public Action UpdateUndo { get; set; } = () => { };

        private CorrectionNotifier CorrectionNotifier { get; } = new CorrectionNotifier();
        private SiteClosingCorrectionSettingNotifier SiteClosingCorrectionSettingNotifier { get; } = new SiteClosingCorrectionSettingNotifier();

        public CorrectionPopupViewModel()
        {
            // The designer has no running construction, so the static CoreContext subscription and
            // notifier hooks are skipped there.
            if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                this.CorrectionNotifier.Received += this.CorrectionNotifier_Received;
                this.SiteClosingCorrectionSettingNotifier.Received += this.SiteClosingCorrectionSettingNotifier_Received;

                CoreContext.Construction.RpSelectedStackId.PropertyChanged += this.RpSelectedStackId_PropertyChanged;
            }
        }

        private void RpSelectedStackId_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Runs before the rebuild because ConstructPopupView disposes the current items first,
            // so this still sees the items of the previous selection.
            this.UpdateUndo?.Invoke();

            this.ConstructPopupView();
        }

        private void CorrectionNotifier_Received(object sender, EventArgs e)
        {
            this.ConstructPopupView();
        }

        private void SiteClosingCorrectionSettingNotifier_Received(object sender, EventArgs e)
        {
            this.ConstructPopupView();
        }

        public override BaseStackEntity GetTargetStack()
        {
            // The selected node may be an item, a construction set shown at detail level, or
            // anything else; only the first two give a target.
            var node = CoreContext.Construction.StackNodes.GetStack(CoreContext.Construction.RpSelectedStackId.Value);

            if (node is StackEntity stack)
            {
                return stack;
            }

            if (node is IConstructionPackageDetailStack)
            {
                //施工セット明細階表示の時、selecedStackは施工セットの為、その子を取得する
                return CoreContext.Construction.StackNodes.GetChildStacks(node.StackId).FirstOrDefault() as StackEntity;
            }

            return null;
        }

        /// <summary>
        /// Always rebuilds from scratch: the old items are disposed before the new target is read,
        /// so a null target leaves an empty list and shows the guide.
        /// </summary>
        public void ConstructPopupView()
        {
            this.DisposeUpperItems?.Invoke();

            this.TargetStack = GetTargetStack() as StackEntity;

            var corrections = this.TargetStack?.Corrections ?? Enumerable.Empty<CorrectionEntity>();

            List<CorrectionEntity> copiedCorrections = new List<CorrectionEntity>();
            // Plain adjustments need an exact Normal origin and always appear, ahead of the
            // site-closing ones.
            copiedCorrections.AddRange(corrections.Where(x => x.CorrectionOrigin.Value == CorrectionOriginType.Normal));
            // Site-closing adjustments are matched by flag and appear only while selected, so an
            // unselected one is hidden instead of shown as off.
            copiedCorrections.AddRange(corrections.Where(x => x.CorrectionOrigin.Value.HasFlag(CorrectionOriginType.SiteClosingCorrection) && x.IsSelected.Value));

            // Each row gets ApplyValues as its callback, so any edit in a row flows back through
            // this view model against the current TargetStack.
            var items = copiedCorrections.Select(x => new CorrectionDetailViewModel(x, ApplyValues)).ToArray();

            if (items.Any())
            {
                this.RpIsNothingGuide.Value = false;
                this.CreateUpperItems?.Invoke(items);
            }
            else
            {
                this.RpIsNothingGuide.Value = true;
            }
        }

        /// <summary>
        /// Requires a target; edits can arrive only from rows built for a non-null target, so a
        /// missing one aborts before any undo entry is written.
        /// </summary>
        private void ApplyValues(CorrectionExtraction extraction)
        {
            if (this.TargetStack == null)
            {
                throw new Exception();
            }

            //Undo追加
            UndoRedo.AddUndo(
                redo: () => { },
                undo: () =>
                {
                    CoreContext.StackManager.CalculateLower(TargetStack.StackId, false);
                    CoreContext.StackManager.CalculateUpper(TargetStack.StackId, false);
                    this.CorrectionNotifier.Notify();
                },
                reason: AddUndoStackReasonType.None,
                view: null);

            var isTargetStackCorrectionChanged = AffectCorrection(this.TargetStack, extraction);

            var isChildCorrectionChanged = false;

            // Only this edit starts the child pass; each child and its descendants get the same
            // extraction marked as coming from above.
            foreach (var targetBaseStack in CoreContext.StackManager.Construction.StackNodes.GetChildStacks(this.TargetStack.StackId))
            {
                if (UpdateCorrectionValuesByUpper(targetBaseStack, extraction))
                {
                    isChildCorrectionChanged = true;
                }
            }

            UndoRedo.AddUndo(
                redo: () =>
                {
                    // Totals are recalculated only when something really changed, but the popup
                    // is always refreshed.
                    if (isTargetStackCorrectionChanged || isChildCorrectionChanged)
                    {
                        CoreContext.StackManager.CalculateLower(TargetStack.StackId, false);
                        CoreContext.StackManager.CalculateUpper(TargetStack.StackId, false);
                    }
                    this.CorrectionNotifier.Notify();
                },
                undo: () => { },
                reason: AddUndoStackReasonType.None,
                view: null);
        }

        /// <summary>
        /// Finds the adjustment with the same code on one item and applies the extraction to it. It
        /// returns false when the item has no such code, so items without that adjustment are
        /// skipped. isEffectedByUpper is true when the change is pushed down from a parent.
        /// </summary>
        private static bool AffectCorrection(StackEntity targetStack, CorrectionExtraction extraction, bool isEffectedByUpper = false)
        {
            var targetCorrection = targetStack.Corrections?.FirstOrDefault(x => x.CorrectionCode.Value == extraction.CorrectionCode);

            if (targetCorrection == null)
            {
                return false;
            }

            // Only a direct edit that makes an invalid, not parent-fixed adjustment valid again
            // re-checks the parent. Example: child invalid, parent has the same code selected;
            // re-validating the child looks at the parent before applying.
            if (!isEffectedByUpper && !targetCorrection.IsFixedByParent.Value && !extraction.IsInvalid && targetCorrection.IsInvalid.Value)
            {
                if (CoreContext.StackManager.Construction.StackNodes.GetParentStack(targetStack.StackId) is StackEntity targetUpperStack)
                {
                    var parentCorrection = targetUpperStack.Corrections.FirstOrDefault(x => x.CorrectionCode.Value == extraction.CorrectionCode);
                    if (parentCorrection != null)
                    {
                        // The value is captured before the undo entry is added, so undo restores
                        // the earlier flag.
                        var beforeIsFixedByParentValue = targetCorrection.Clone().IsFixedByParent.Value;

                        //Undo追加
                        UndoRedo.AddUndo(
                            redo: () =>
                            {
                                targetCorrection.IsFixedByParent.Value = parentCorrection.IsSelected.Value && targetCorrection.IsSelected.Value;
                            },
                            undo: () =>
                            {
                                targetCorrection.IsFixedByParent.Value = beforeIsFixedByParentValue;
                            },
                            reason: AddUndoStackReasonType.None,
                            view: null);

                        // From here the direct edit is treated like a pushed-down one whenever the
                        // adjustment is fixed by its parent.
                        isEffectedByUpper = targetCorrection.IsFixedByParent.Value;
                    }
                }
            }

            return extraction.AffectToCorrection(targetCorrection, isEffectedByUpper);
        }

        private bool UpdateCorrectionValuesByUpper(BaseStackEntity targetBaseStack, CorrectionExtraction source)
        {
            // Nodes that are not StackEntity keep no adjustments here, but their children are
            // still visited.
            var isTargetValueValueChanged = (targetBaseStack is StackEntity targetStack) ? AffectCorrection(targetStack, source, true) : false;

            // ToArray forces the recursion over every child before Any looks at the results;
            // without it Any would stop at the first true and leave later children unchanged.
            bool isChildValueChanged = CoreContext.StackManager.Construction.StackNodes.GetChildStacks(targetBaseStack.StackId)
                    .Select(x => this.UpdateCorrectionValuesByUpper(x, source))
                    .ToArray()
                    .Any(x => x == true);

            return isTargetValueValueChanged || isChildValueChanged;
        }

        /// <summary>
        /// Detaches from the static selection id first, because that source outlives the popup and
        /// would keep this instance alive and rebuilding.
        /// </summary>
        public void Dispose()
        {
            CoreContext.Construction.RpSelectedStackId.PropertyChanged -= this.RpSelectedStackId_PropertyChanged;

            this.CorrectionNotifier.Received -= this.CorrectionNotifier_Received;
            this.CorrectionNotifier.Dispose();

            this.SiteClosingCorrectionSettingNotifier.Received -= this.SiteClosingCorrectionSettingNotifier_Received;
            this.SiteClosingCorrectionSettingNotifier.Dispose();

            this.DisposeUpperItems = null;
            this.CreateUpperItems = null;
            this.UpdateUndo = null;

            DocumentManager.ClearPopupInstance();
        }
    }
}
