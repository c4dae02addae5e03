/*
 * Keeps a list of item view models in step with the corrections on one sheet, and derives from it
 * the list of items shown as selected. The constructor builds the items once from the sheet's
 * filtered corrections. After that, the sheet's collection changes drive adds, removes and resets.
 * Every item receives two callbacks. ApplySelectedItems rebuilds SelectedItems whenever an item's
 * selected or invalid flag changes. GetIconFileName resolves an item's icon from the correction
 * master data of the report context or the normal context. Dispose unsubscribes from the sheet and
 * disposes every item.
 */
using Prism.Mvvm;
using Privizo.Core;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Correction;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Privizo.Pages.Stack.Common.ViewModels.Corrections
{
    public class CorrectionViewModel : BindableBase, IDisposable
    {
        public StackEntity StackEntity { get; }

        protected bool IsReport { get; set; }

        /// <summary>
        /// A plain List, so bound views get no change notification from it, unlike SelectedItems.
        /// </summary>
        public IList<CorrectionItemViewModel> Items { get; } = new List<CorrectionItemViewModel>();

        /// <summary>
        /// Rebuilt in full by ApplySelectedItems; it is an ObservableCollection, so bound views see
        /// each clear and each add.
        /// </summary>
        public IList<CorrectionItemViewModel> SelectedItems { get; } = new ObservableCollection<CorrectionItemViewModel>();

        /// <summary>
        /// 補正ビューを生成する。
        /// </summary>
        /// <param name="stack">伝票</param>
        public CorrectionViewModel(IStack stack, bool isReport)
        {
            IsReport = isReport;
            // The sheet must be a StackEntity; any other IStack, or null, throws here before the
            // collection subscription is made.
            StackEntity = stack as StackEntity ?? throw new ArgumentNullException();
            StackEntity.Corrections.CollectionChanged += ModelCorrections_CollectionChanged;
            SetCorrectionItems();
        }

        private void ModelCorrections_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Reset, Remove and Add are handled; Replace and Move leave Items unchanged, and
            // Remove and Add rebuild SelectedItems.
            switch (e.Action)
            {
                // Reset disposes and drops every item without rebuilding Items from the sheet.
                case NotifyCollectionChangedAction.Reset: ClearCorrectionItems(); break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var removeItem in e.OldItems)
                    {
                        var correction = removeItem as CorrectionEntity ?? throw new Exception();
                        // Items are matched to the removed correction by code value, not by
                        // reference; a correction with no item carrying that code is skipped.
                        var item = Items.FirstOrDefault(x => x.Correction.CorrectionCode.Value == correction.CorrectionCode.Value);
                        if (item == null) { continue; }
                        Items.Remove(item);
                        item.Dispose();
                    }
                    ApplySelectedItems();
                    break;
                case NotifyCollectionChangedAction.Add:
                    foreach (var addItem in e.NewItems)
                    {
                        var correction = addItem as CorrectionEntity ?? throw new Exception();
                        if (!GetTargetCorrections().Contains(correction)) { continue; }
                        Items.Add(new CorrectionItemViewModel(correction, ApplySelectedItems, GetIconFileName));
                    }
                    ApplySelectedItems();
                    break;
            }
        }

        private void SetCorrectionItems()
        {
            ClearCorrectionItems();
            // ToArray creates all items before any is added, so the filtering query is not re-run
            // while Items is being filled.
            var targetCorrections = GetTargetCorrections().Select(x => new CorrectionItemViewModel(x, ApplySelectedItems, GetIconFileName)).ToArray();
            foreach (var correction in targetCorrections) { Items.Add(correction); }
            // Called directly once, because items raise this callback only on later flag changes.
            ApplySelectedItems();
        }

        /// <summary>表示対象の補正一覧を取得する。</summary>
        private IEnumerable<CorrectionEntity> GetTargetCorrections()
        {
            // A null or empty correction list yields no items rather than an error.
            if (StackEntity.Corrections == null || !StackEntity.Corrections.Any())
            {
                return Enumerable.Empty<CorrectionEntity>();
            }

            // The origin is tested as bit flags: a correction passes when its origin is exactly
            // Normal, or when it carries the SiteClosingCorrection bit, whatever other bits are
            // also set.
            return StackEntity.Corrections.Where(correction =>
                correction.CorrectionOrigin.Value == CorrectionOriginType.Normal ||
                (correction.CorrectionOrigin.Value & CorrectionOriginType.SiteClosingCorrection) ==
                 CorrectionOriginType.SiteClosingCorrection
                );
        }

        /// <summary>指定されたアイテムのアイコンファイル名を返す。</summary>
        /// <param name="correction">アイテム</param>
        /// <returns>アイコンファイル名</returns>
        private string GetIconFileName(CorrectionEntity correction)
        {
            // Lookups run in this order: the selection-specific icon, then the table-cell icon,
            // then the correction's own icon, then an empty string; a missing master row or an
            // empty file name falls through to the next step.
            var correctionMaster = IsReport ? ReportCoreContext.Construction.DynamicMasterData.CorrectionMasterData : CoreContext.Construction.DynamicMasterData.CorrectionMasterData;
            if (correction is CorrectionSelectionEntity selection)
            {
                // SingleOrDefault throws if the master holds two rows with the same code and
                // sequence, so each code and sequence pair must be unique; the same rule applies
                // to code and cell below.
                var selectionMaster = correctionMaster.CorrectionSelectionValues.SingleOrDefault(x =>
                    x.CorrectionCode.Value == selection.CorrectionCode.Value &&
                    x.SelectionSequence.Value == selection.SelectionSequence.Value);
                if (selectionMaster != null)
                {
                    if (!string.IsNullOrEmpty(selectionMaster.SelectionIconFileName.Value))
                    {
                        return selectionMaster.SelectionIconFileName.Value;
                    }
                }
            }

            if (correction is CorrectionTableSelectionEntity tableSelection)
            {
                var tableSelectionMaster = correctionMaster.CorrectionTableSelectionValues.SingleOrDefault(x =>
                    x.CorrectionCode.Value == tableSelection.CorrectionCode.Value &&
                    x.Cell.Value == tableSelection.Cell.Value);

                if (tableSelectionMaster != null)
                {
                    if (!string.IsNullOrEmpty(tableSelectionMaster.CellIconFileName.Value))
                    {
                        return tableSelectionMaster.CellIconFileName.Value;
                    }
                }
            }

            // When no master row has the code, master is null and the result is an empty string.
            var master = correctionMaster.Corrections.SingleOrDefault(x => x.CorrectionCode.Value == correction.CorrectionCode.Value);

            return master?.CorrectionIconFileName.Value ?? string.Empty;
        }

        /// <summary>
        /// An item counts as selected when it is ticked. An item whose origin is not exactly
        /// SiteClosingCorrection also counts when it is invalid. For example, an invalid but
        /// unticked Normal correction is listed, while an invalid but unticked site-closing one is
        /// not. An origin that combines SiteClosingCorrection with another bit takes the second
        /// rule.
        /// </summary>
        private void ApplySelectedItems()
        {
            // The list is cleared and refilled rather than diffed, so the order of SelectedItems
            // always follows Items.
            SelectedItems.Clear();
            foreach (var item in Items.Where(x =>
                (
                x.Correction.CorrectionOrigin.Value == CorrectionOriginType.SiteClosingCorrection && x.RpIsSelected.Value
                ) ||
                (
                x.Correction.CorrectionOrigin.Value != CorrectionOriginType.SiteClosingCorrection && (x.RpIsSelected.Value || x.RpIsInvalid.Value)
                )))
            {
                SelectedItems.Add(item);
            }
        }

        private void ClearCorrectionItems()
        {
            // Items are disposed before the list is cleared so their handlers on the entities are
            // detached.
            foreach (var item in Items) { item.Dispose(); }
            Items.Clear();
            SelectedItems.Clear();
        }

        /// <summary>注意：イベント購読の解消は必ず呼びましょう。</summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                StackEntity.Corrections.CollectionChanged -= ModelCorrections_CollectionChanged;
                ClearCorrectionItems();
            }
        }

        /// <summary>注意：イベント購読の解消は必ず呼びましょう。</summary>
        public void Dispose()
        {
            Dispose(disposing: true);
        }
    }
}
