/*
 * Lets the user choose a cost-aggregation category for one item in the construction tree and
 * applies the choice as a single undoable transaction. LoadCategories fills the category list from
 * the item and the dynamic master data, then preselects the item's current code. Changing the
 * selection runs OnSelectedAggregateCategoryChanged, which registers paired apply and restore
 * actions; these rewrite the code, the price type and the adjustment list, then recalculate totals
 * upward. Undo/redo notifier events detach and reattach the master-data change handler and reload
 * the list after this kind of transaction, and Dispose detaches all three handlers.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Util;
using Privizo.Model.Corrections.Utilities;
using Privizo.Model.Notifiers;
using Privizo.Model.Notifiers.Singletons;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;

namespace Privizo.Function.PropertyPanel.Common.ViewModel
{
    public class BasicUnitPriceAggregateCategoryViewModel : BindableBase, IDisposable
    {
        private ConstructionEntity Construction => CoreContext.Construction;
        private Core.Managers.StackManager StackManager => CoreContext.StackManager;

        public ReactiveProperty<IList<Core.Entities.Master.BasicUnitPriceAggregates.BasicUnitPriceAggregateItemEntity>> RpAggregateCategories { get; }
        public ReactivePropertySlim<Core.Entities.Master.BasicUnitPriceAggregates.BasicUnitPriceAggregateItemEntity> RpSelectedAggregateCategory { get; }

        /// <summary>
        /// Identifies the item whose category is shown; every method looks the item up again
        /// through StackNodes rather than holding on to it.
        /// </summary>
        private Core.Elements.StackIdElement TargetStackId { get; }

        /// <summary>
        /// Shows the category of the given item: the list and the preselection are loaded first,
        /// so the selection handler only sees choices made afterwards, then the undo/redo and
        /// master-data handlers are attached until Dispose.
        /// </summary>
        public BasicUnitPriceAggregateCategoryViewModel(IBaseStack stack)
        {
            TargetStackId = stack.StackId;
            RpAggregateCategories = new ReactiveProperty<IList<Core.Entities.Master.BasicUnitPriceAggregates.BasicUnitPriceAggregateItemEntity>>();
            RpSelectedAggregateCategory = new ReactivePropertySlim<Core.Entities.Master.BasicUnitPriceAggregates.BasicUnitPriceAggregateItemEntity>();
            LoadCategories();
            RpSelectedAggregateCategory.Subscribe(OnSelectedAggregateCategoryChanged);
            UndoRedoNotifierSingleton.Instance.RemoveReferenceRaised += UndoRedo_RemoveReferenceRaised;
            UndoRedoNotifierSingleton.Instance.RefreshRaised += UndoRedo_RefreshRaised;
            Construction.UserBasicUnitPriceAggregatesChanged += OnDynamicMasterDataBasicUnitPriceAggregateCategoriesChanged;
        }

        /// <summary>
        /// Rebuilds the list and the selection from current data; an item that is not
        /// IBasicUnitPriceCore gets an empty list and a null selection.
        /// </summary>
        private void LoadCategories()
        {
            var Stack = Construction.StackNodes.GetStack(TargetStackId);
            if (Stack is IBasicUnitPriceCore noConstructionAggregatable)
            {
                RpAggregateCategories.Value = BasicUnitPriceAggregateUtility.GetCategories(noConstructionAggregatable,
                    Construction.DynamicMasterData.BasicUnitPriceAggregateMasterData);
                // Preselects the entry whose code equals the item's stored code; if none matches,
                // FirstOrDefault gives null and nothing is selected.
                var category = RpAggregateCategories.Value.FirstOrDefault(x =>
                    x.BasicUnitPriceAggregateCategoryCode == noConstructionAggregatable.AggregateCategoryCode.Value);
                RpSelectedAggregateCategory.Value = category;
            }
            else
            {
                RpAggregateCategories.Value = new List<Core.Entities.Master.BasicUnitPriceAggregates.BasicUnitPriceAggregateItemEntity>();
                RpSelectedAggregateCategory.Value = null;
            }
        }

        /// <summary>
        /// Turns a new selection into a grouped, undoable change of the item's category.
        /// </summary>
        private void OnSelectedAggregateCategoryChanged(Core.Entities.Master.BasicUnitPriceAggregates.BasicUnitPriceAggregateItemEntity category)
        {
            // Null arrives when LoadCategories clears the selection or finds no match, so it must
            // not change anything.
            if (category == null)
            {
                return;
            }

            var stack = Construction.StackNodes.GetStack(TargetStackId);
            if (!(stack is IBasicUnitPriceCore aggregatableChangeBasicUnitPrice))
            {
                return;
            }

            // Reloading preselects the category the item already has, and this equality check
            // keeps that from recording an empty undo step.
            if (aggregatableChangeBasicUnitPrice.AggregateCategoryCode.Value != category.BasicUnitPriceAggregateCategoryCode)
            {
                // Opens a transaction so that the paired actions registered below are grouped
                // under the BasicUnitPriceAggregateCategory reason given when it is closed.
                var transactionId = Core.UndoRedo.UndoRedo.StartTransactionMode();
                // The display and selection IDs are cloned before the change and later paired with
                // the values read after it, so the undo/redo view can return to either state.
                var beforeDisplayStackId = Construction.RpDisplayStackId.Clone().Value;
                var beforeSelectedStackId = Construction.RpSelectedStackId.Clone().Value;
                var beforeAggregateCategoryCodeValue = aggregatableChangeBasicUnitPrice.AggregateCategoryCode.Clone().Value;
                var beforeBasicUnitPriceTypeValue = aggregatableChangeBasicUnitPrice.BasicUnitPriceType;
                // The whole adjustment list is snapshotted so the restore action can put back the
                // original adjustment objects rather than newly created ones.
                var beforeCorrectionsValue = aggregatableChangeBasicUnitPrice.Corrections.Clone();

                // The first action applies the chosen category and the second restores the
                // captured code and type; both run the same adjustment diff and recalculation and
                // differ only in where added adjustments come from.
                Core.UndoRedo.UndoRedo.AddUndo(() =>
                {
                    aggregatableChangeBasicUnitPrice.AggregateCategoryCode.Value = category.BasicUnitPriceAggregateCategoryCode;
                    aggregatableChangeBasicUnitPrice.BasicUnitPriceType = category.BasicUnitPriceType;

                    // Adjustments are compared by code against those the new price type calls for,
                    // and only Normal-origin entries take part. Example: Normal codes A and B
                    // against new codes B and C removes A (unless it is characteristic), keeps B
                    // and adds C.
                    var newCorrections = CorrectionCreationUtility.GetBasicUnitPriceTypeCorrections(Construction, aggregatableChangeBasicUnitPrice.BasicUnitPriceType);
                    var replacementCandidateCorrections = aggregatableChangeBasicUnitPrice.Corrections.Where(x => x.CorrectionOrigin.Value == CorrectionOriginType.Normal);
                    var willRemoveCorrections = replacementCandidateCorrections.Where(x => !newCorrections.Any(y => y.CorrectionCode.Value == x.CorrectionCode.Value) && !x.IsCharacteristicCorrection.Value);
                    // ToArray materialises the lazy query first, so removing entries does not
                    // change the collection while it is being enumerated.
                    foreach (var willRemoveCorrection in willRemoveCorrections.ToArray())
                    {
                        willRemoveCorrection.IsSelected.Value = false;
                        willRemoveCorrection.IsSelected.Value = false; // 再選択で実行する都合上２度入力
                        aggregatableChangeBasicUnitPrice.Corrections.Remove(willRemoveCorrection);
                    }

                    var willAddCorrections = newCorrections.Where(x => !replacementCandidateCorrections.Any(y => y.CorrectionCode.Value == x.CorrectionCode.Value));
                    foreach (var willAddCorrection in willAddCorrections)
                    {
                        aggregatableChangeBasicUnitPrice.Corrections.Add(willAddCorrection);
                    }

                    // An item without a parent throws here, after its code, type and adjustments
                    // have already been changed.
                    var parentStack = Construction.StackNodes.GetParentStack(aggregatableChangeBasicUnitPrice.StackId) ?? throw new Exception();
                    StackManager.ResolveStackSiteClosingCorrection(aggregatableChangeBasicUnitPrice, parentStack);
                    Core.Inheritences.RegistrationInheritence pushModel = new Core.Inheritences.RegistrationInheritence(Core.Inheritences.RegistrationInheritationReason.Stack, parentStack, StackManager, false);
                    // Parent closing adjustments are resolved and inherited adjustments pushed
                    // before notifying, so the unit-price sync and the upward recalculation see
                    // the final adjustment set.
                    pushModel.InheritCorrections(stack);

                    using (var notifier = new CorrectionNotifier())
                    {
                        notifier.Notify();
                        App.RpConstructionManager.Value.BasicUnitPriceAggregateManager.SyncUnitPrice(aggregatableChangeBasicUnitPrice);
                        StackManager.CalculateUpper(TargetStackId, false);
                    }
                }, () =>
                {
                    aggregatableChangeBasicUnitPrice.AggregateCategoryCode.Value = beforeAggregateCategoryCodeValue;
                    aggregatableChangeBasicUnitPrice.BasicUnitPriceType = beforeBasicUnitPriceTypeValue;

                    var newCorrections = CorrectionCreationUtility.GetBasicUnitPriceTypeCorrections(Construction, aggregatableChangeBasicUnitPrice.BasicUnitPriceType);
                    var replacementCandidateCorrections = aggregatableChangeBasicUnitPrice.Corrections.Where(x => x.CorrectionOrigin.Value == CorrectionOriginType.Normal);
                    var willRemoveCorrections = replacementCandidateCorrections.Where(x => !newCorrections.Any(y => y.CorrectionCode.Value == x.CorrectionCode.Value) && !x.IsCharacteristicCorrection.Value);
                    foreach (var willRemoveCorrection in willRemoveCorrections.ToArray())
                    {
                        willRemoveCorrection.IsSelected.Value = false;
                        aggregatableChangeBasicUnitPrice.Corrections.Remove(willRemoveCorrection);
                    }

                    var willAddCorrections = newCorrections.Where(x => !replacementCandidateCorrections.Any(y => y.CorrectionCode.Value == x.CorrectionCode.Value));
                    foreach (var willAddCorrection in willAddCorrections)
                    {
                        // Restored entries are taken from the snapshot by matching code; First
                        // throws if the snapshot has no adjustment with that code.
                        var addCorrection = beforeCorrectionsValue.First(x => x.CorrectionCode.Value == willAddCorrection.CorrectionCode.Value);
                        aggregatableChangeBasicUnitPrice.Corrections.Add(addCorrection);
                    }

                    var parentStack = Construction.StackNodes.GetParentStack(aggregatableChangeBasicUnitPrice.StackId) ?? throw new Exception();
                    StackManager.ResolveStackSiteClosingCorrection(aggregatableChangeBasicUnitPrice, parentStack);
                    Core.Inheritences.RegistrationInheritence pushModel = new Core.Inheritences.RegistrationInheritence(Core.Inheritences.RegistrationInheritationReason.Stack, parentStack, StackManager, false);
                    pushModel.InheritCorrections(stack);

                    using (var notifier = new CorrectionNotifier())
                    {
                        notifier.Notify();
                        App.RpConstructionManager.Value.BasicUnitPriceAggregateManager.SyncUnitPrice(aggregatableChangeBasicUnitPrice);
                        StackManager.CalculateUpper(TargetStackId, false);
                    }

                }, AddUndoStackReasonType.None);

                // Closes the transaction and records the view type together with the before and
                // after display and selection IDs.
                Core.UndoRedo.UndoRedo.ExitTransactionMode(transactionId, AddUndoStackReasonType.BasicUnitPriceAggregateCategory,
                    new Core.UndoRedo.UndoRedoStackView(Construction.DocumentViewType.DocumentViewType.Value,
                        Types.DocumentViewType.Stack,
                        beforeDisplayStackId,
                        beforeSelectedStackId,
                        Construction.RpDisplayStackId.Value,
                        Construction.RpSelectedStackId.Value));
            }
        }

        /// <summary>
        /// Detaches the master-data handler so that master changes do not reload the list while the
        /// notifier has removed references.
        /// </summary>
        private void UndoRedo_RemoveReferenceRaised(object sender, System.EventArgs e)
        {
            Construction.UserBasicUnitPriceAggregatesChanged -= OnDynamicMasterDataBasicUnitPriceAggregateCategoriesChanged;
        }

        /// <summary>
        /// Reattaches the master-data handler and, for category transactions only, reloads the list
        /// if the item still exists, because undo or redo may have changed its code.
        /// </summary>
        private void UndoRedo_RefreshRaised(object sender, AddUndoStackEventArgs e)
        {
            Construction.UserBasicUnitPriceAggregatesChanged += OnDynamicMasterDataBasicUnitPriceAggregateCategoriesChanged;
            if (e.Reason == AddUndoStackReasonType.BasicUnitPriceAggregateCategory)
            {
                if (StackManager.IsExists(TargetStackId))
                {
                    LoadCategories();
                }
            }
        }

        private void OnDynamicMasterDataBasicUnitPriceAggregateCategoriesChanged(object sender, EventArgs e)
        {
            LoadCategories();
        }

        /// <summary>
        /// Unsubscribes from the notifier singleton and from the construction; while this object is
        /// subscribed, those event sources keep a reference to it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                UndoRedoNotifierSingleton.Instance.RemoveReferenceRaised -= UndoRedo_RemoveReferenceRaised;
                UndoRedoNotifierSingleton.Instance.RefreshRaised -= UndoRedo_RefreshRaised;
                Construction.UserBasicUnitPriceAggregatesChanged -= OnDynamicMasterDataBasicUnitPriceAggregateCategoriesChanged;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
