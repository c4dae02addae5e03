/*
 * Drives the site closing correction settings page. InitializeInternal copies the construction's
 * SiteClosingCorrectionState into reactive properties and fills the section list from master data.
 * SetAccomplishComboBox and SetDataTable then build the achievement choices and the rate table
 * from the chosen section. Changing the section later resets the achievement to order 1 and
 * rebuilds the table. IsUpdateTarget compares the edited values with the stored state, and Save
 * records one undoable transaction whose two actions apply the new or the prior values,
 * recalculate all expenses and notify listeners.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Master.SiteClosingCorrections;
using Privizo.Core.UndoRedo;
using static Privizo.Core.UndoRedo.UndoRedoHistoryAction;
using Privizo.Model.Notifiers;
using Privizo.Types;

namespace Privizo.Function.StackSetting.ViewModel
{
    public class SiteClosingCorrectionSettingViewModel : AbstractSettingViewModel
    {
        public override string Title => "週休二日補正";

        /// <summary>
        /// Mirrors whether correction master data exists; when false, the checkbox starts
        /// unchecked, the table stays null and IsUpdateTarget returns false.
        /// </summary>
        public ReactivePropertySlim<bool> RpHasSiteClosingCorrectionData { get; }

        public ReactivePropertySlim<bool> RpIsTarget { get; }

        public ReactivePropertySlim<IEnumerable<SiteClosingSectionComboBoxItemViewModel>> RpSiteClosingSections { get; }

        public ReactivePropertySlim<SiteClosingSectionComboBoxItemViewModel> RpSelectedSiteClosingSection { get; }

        public ReadOnlyReactivePropertySlim<bool> RpSiteClosingSectionVisible { get; }

        public ReadOnlyReactivePropertySlim<bool> RpSiteClosingSectionEnabled { get; }

        public ReactivePropertySlim<IEnumerable<SiteClosingCorrectionComboBoxItemViewModel>> RpAccomplishes { get; }

        public ReactivePropertySlim<SiteClosingCorrectionComboBoxItemViewModel> RpSelectedAccomplish { get; }

        public ReadOnlyReactivePropertySlim<bool> RpAccomplishesEnabled { get; }

        /// <summary>
        /// Rows are correction kinds; the columns are a label column plus one per achievement level
        /// of the selected section; the value is null when there is no data or no section.
        /// </summary>
        public ReactivePropertySlim<DataTable> RpCorrectionTable { get; }

        public ReactivePropertySlim<bool> RpEstimateAreaEnabled { get; }

        public SiteClosingCorrectionSettingViewModel()
        {
            this.RpHasSiteClosingCorrectionData = new ReactivePropertySlim<bool>();
            this.RpIsTarget = new ReactivePropertySlim<bool>();
            this.RpSiteClosingSections = new ReactivePropertySlim<IEnumerable<SiteClosingSectionComboBoxItemViewModel>>(Enumerable.Empty<SiteClosingSectionComboBoxItemViewModel>());
            this.RpSelectedSiteClosingSection = new ReactivePropertySlim<SiteClosingSectionComboBoxItemViewModel>();
            // The section is shown when master data exists and can be changed while the correction is on.
            this.RpSiteClosingSectionVisible = this.RpHasSiteClosingCorrectionData.ToReadOnlyReactivePropertySlim();
            this.RpSiteClosingSectionEnabled = this.RpIsTarget.ToReadOnlyReactivePropertySlim();
            this.RpAccomplishes = new ReactivePropertySlim<IEnumerable<SiteClosingCorrectionComboBoxItemViewModel>>(Enumerable.Empty<SiteClosingCorrectionComboBoxItemViewModel>());
            this.RpSelectedAccomplish = new ReactivePropertySlim<SiteClosingCorrectionComboBoxItemViewModel>();
            this.RpAccomplishesEnabled = this.RpIsTarget.CombineLatest(this.RpSelectedSiteClosingSection, (isTarget, section) => isTarget && section != null).ToReadOnlyReactivePropertySlim();
            this.RpCorrectionTable = new ReactivePropertySlim<DataTable>();
            this.RpEstimateAreaEnabled = new ReactivePropertySlim<bool>();
        }

        /// <summary>
        /// Read on every access, so it always reflects the construction CoreContext holds at that
        /// moment.
        /// </summary>
        private ConstructionEntity Construction => CoreContext.Construction;

        protected override void InitializeInternal()
        {
            this.RpHasSiteClosingCorrectionData.Value = this.Construction.SiteClosingCorrectionState.HasSiteClosingCorrectionData.Value;
            // The checkbox starts checked only when the stored flag is on and master data exists.
            this.RpIsTarget.Value = this.Construction.SiteClosingCorrectionState.IsTarget.Value && this.Construction.SiteClosingCorrectionState.HasSiteClosingCorrectionData.Value;
            this.RpSiteClosingSections.Value = this.Construction.DynamicMasterData.SiteClosingCorrectionMasterData.SiteClosingCorrections.Select(x => new SiteClosingSectionComboBoxItemViewModel(x.SiteClosingSection)).ToArray();
            // SingleOrDefault gives null when the stored section is not in the master list and
            // throws if two entries share it.
            this.RpSelectedSiteClosingSection.Value = this.RpSiteClosingSections.Value.SingleOrDefault(x => x.SiteClosingSection == this.Construction.SiteClosingCorrectionState.CurrentSiteClosingSection.Value);
            this.RpEstimateAreaEnabled.Value = this.Construction.SiteClosingCorrectionState.EstimateAreaEnabled.Value;

            this.SetAccomplishComboBox(this.Construction.SiteClosingCorrectionState.CurrentAccomlishOrder.Value);
            this.SetDataTable();
            // Subscribed only after the stored section and achievement are loaded, so
            // initialization keeps the stored achievement rather than the handler's reset to order
            // 1.
            this.RpSelectedSiteClosingSection.PropertyChanged += this.RpSelectedSiteClosingSection_PropertyChanged;
        }

        /// <summary>
        /// Always passes; whether anything needs saving is decided by IsUpdateTarget.
        /// </summary>
        public override bool Validate() => true;

        /// <summary>
        /// Section and achievement differences count only while the correction is on and a
        /// selection exists. Example: stored IsTarget true, section 2, order 3; unchecking returns
        /// true at the second test regardless of the selections.
        /// </summary>
        public override bool IsUpdateTarget()
        {
            if (!this.RpHasSiteClosingCorrectionData.Value)
            {
                return false;
            }

            if (this.RpIsTarget.Value != this.Construction.SiteClosingCorrectionState.IsTarget.Value)
            {
                return true;
            }

            if (this.RpIsTarget.Value && this.RpSelectedSiteClosingSection.Value != null && this.RpSelectedSiteClosingSection.Value.SiteClosingSection != this.Construction.SiteClosingCorrectionState.CurrentSiteClosingSection.Value)
            {
                return true;
            }

            if (this.RpIsTarget.Value && this.RpSelectedAccomplish.Value != null && this.RpSelectedAccomplish.Value.AccomplishOrder != this.Construction.SiteClosingCorrectionState.CurrentAccomlishOrder.Value)
            {
                return true;
            }

            return false;
        }

        public override void Save()
        {
            // The actions added between StartTransactionMode and ExitTransactionMode are grouped
            // under this id.
            var id = UndoRedo.StartTransactionMode();
            // Prior values are cloned now, before the new settings are applied, so the undo action
            // can restore them later.
            var beforeIsTargetValue = this.Construction.SiteClosingCorrectionState.IsTarget.Clone().Value;
            var beforeCurrentSiteClosingSectionValue = this.Construction.SiteClosingCorrectionState.CurrentSiteClosingSection.Clone().Value;
            var beforeCurrentAccomlishOrderValue = this.Construction.SiteClosingCorrectionState.CurrentAccomlishOrder.Clone().Value;
            // The first action reads the view model's properties when it runs, not when Save is
            // called; it throws if no section or achievement is selected, even when RpIsTarget is
            // false.
            UndoRedo.AddUndo(
                new RecordableAction(() => 
                {
                    CoreContext.StackManager.SetAndCalculateSiteClosingCorrection(
                        this.RpIsTarget.Value,
                        this.RpSelectedSiteClosingSection.Value?.SiteClosingSection ?? throw new Exception(),
                        this.RpSelectedAccomplish.Value?.AccomplishOrder ?? throw new Exception());

                    // Both actions keep the same order: apply the correction, recalculate all
                    // expenses, then notify through a notifier disposed right after.
                    App.RpConstructionManager.Value.Construction.Expense.CalculateAll();

                    using (var n = new SiteClosingCorrectionSettingNotifier())
                    {
                        n.Notify();
                    }
                }),
                new RecordableAction (() => 
                {
                    CoreContext.StackManager.SetAndCalculateSiteClosingCorrection(
                        beforeIsTargetValue,
                        beforeCurrentSiteClosingSectionValue,
                        beforeCurrentAccomlishOrderValue);

                    App.RpConstructionManager.Value.Construction.Expense.CalculateAll();

                    using (var n = new SiteClosingCorrectionSettingNotifier())
                    {
                        n.Notify();
                    }
                }));
            // The current document view type is passed for both arguments.
            var viewInfo = new UndoRedoStackView(
                this.Construction.DocumentViewType.DocumentViewType.Value,
                this.Construction.DocumentViewType.DocumentViewType.Value);
            UndoRedo.ExitTransactionMode(
                id,
                AddUndoStackReasonType.SiteClosingCorrection,
                viewInfo);
        }

        /// <summary>
        /// Any change of section discards the previous achievement and preselects order 1; if the
        /// new section has no order 1, the selection becomes null.
        /// </summary>
        private void RpSelectedSiteClosingSection_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.SetAccomplishComboBox(1);
            this.SetDataTable();
        }

        /// <summary>
        /// Lists the selected section's achievements sorted by AccomplishOrder and selects the one
        /// equal to newSelection, or null if none matches; with no section, both the list and the
        /// selection are cleared.
        /// </summary>
        private void SetAccomplishComboBox(short newSelection)
        {
            if (this.RpSelectedSiteClosingSection.Value == null)
            {
                this.RpAccomplishes.Value = Enumerable.Empty<SiteClosingCorrectionComboBoxItemViewModel>();
                this.RpSelectedAccomplish.Value = null;
            }
            else
            {
                this.RpAccomplishes.Value = this.Construction.DynamicMasterData.SiteClosingCorrectionMasterData.SiteClosingCorrectionAccomplishes
                    .Where(x => x.SiteClosingSection == this.RpSelectedSiteClosingSection.Value.SiteClosingSection)
                    .OrderBy(x => x.AccomplishOrder)
                    .Select(x => new SiteClosingCorrectionComboBoxItemViewModel(x.AccomplishOrder, x.AccomplishName, x.LocalAccomplishName))
                    .ToArray();

                this.RpSelectedAccomplish.Value = this.RpAccomplishes.Value.SingleOrDefault(x => x.AccomplishOrder == newSelection);
            }
        }

        private void SetDataTable()
        {
            this.RpCorrectionTable.Value = this.RpHasSiteClosingCorrectionData.Value && this.RpSelectedSiteClosingSection.Value != null
                ? this.CreateDataTable(this.RpSelectedSiteClosingSection.Value.SiteClosingSection)
                : null;
        }

        private DataTable CreateDataTable(short section)
        {
            // Achievements and kinds are sorted so that column order follows AccomplishOrder and
            // row order follows CorrectionKindSequence.
            var accomplishes = this.Construction.DynamicMasterData.SiteClosingCorrectionMasterData.SiteClosingCorrectionAccomplishes.Where(x => x.SiteClosingSection == section).OrderBy(x => x.AccomplishOrder).ToArray();
            var kinds = this.Construction.DynamicMasterData.SiteClosingCorrectionMasterData.SiteClosingCorrectionKinds.Where(x => x.SiteClosingSection == section).OrderBy(x => x.CorrectionKindSequence).ToArray();
            var rates = this.Construction.DynamicMasterData.SiteClosingCorrectionMasterData.SiteClosingCorrectionRates.Where(x => x.SiteClosingSection == section).ToArray();
            var table = new DataTable();
            // The first column holds each kind's name, and its header is a single space.
            table.Columns.Add(" ");

            foreach (var a in accomplishes)
            {
                // The header puts the local name on the first line and the other name below it.
                var s = a.LocalAccomplishName + Environment.NewLine + a.AccomplishName;
                table.Columns.Add(s);
            }

            foreach (var k in kinds)
            {
                var row = new List<string> { k.CorrectionKindName };
                // This kind's rates, taken in AccomplishOrder, fill the cells left to right in the
                // same order as the achievement columns.
                foreach (var r in rates.Where(x => x.CorrectionKindSequence == k.CorrectionKindSequence).OrderBy(x => x.AccomplishOrder))
                {
                    row.Add(Util.DecimalToString(r.CorrectionRate.ToString()));
                }

                table.Rows.Add(row.ToArray());
            }

            // Moves each header text into Caption and renames the columns Columns0, Columns1 and
            // so on; ToArray forces the lazy Select to run. Example: three achievements give
            // Columns0 to Columns3.
            Enumerable.Range(0, table.Columns.Count).Select(i =>
            {
                table.Columns[i].Caption = table.Columns[i].ColumnName;
                table.Columns[i].ColumnName = "Columns" + i;
                return i;
            }).ToArray();

            return table;
        }
    }
}
