/*
 * Add and remove handlers for the lists of items linked to the selected unit-price district and
 * year in the unit-price kind registration view model. Every add first refuses, with a message
 * box, an entry already present with the same keys. Price table standards live in two parallel
 * collections, the registered list and a full list, and are added with a backup, an optional
 * in-place replace and a display-code duplicate check the user can decline. Expense kinds and
 * stack areas replace the selected item in place or are appended. Corrections, site closing
 * corrections, expense kind aggregates and reports are reset to a single entry.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Bases;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Pages.RegistrationUnitPriceKind.Controls;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using System;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Models.DuplicateChecks;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.Entities;

namespace Privizo.MasterMaintenance.Pages.RegistrationUnitPriceKind.ViewModels
{
    partial class RegistrationUnitPriceKindViewModel : BaseViewModel
    {
        /// <summary>
        /// Adds the chosen standard, price table year and orderer category as one price table
        /// standard entry, or replaces the selected registered entry when its orderer category
        /// equals the chosen one. The chosen standard, price table years and orderer category must
        /// be non-null, and the unit-price district and years are read for the duplicate check. The
        /// same entry goes into both the registered list and the full list as separate instances.
        /// </summary>
        void AddPriceTableStandard()
        {
            // An entry whose seven key fields all match is refused before anything changes:
            // standard year, month and revision, price table year, month and revision, and orderer
            // category code.
            if(RegisteredPriceTableStandards.Value.Where(x => x.PriceTableStandardYear == SelectedPriceTableStandard.Value.Year && x.PriceTableStandardMonth == SelectedPriceTableStandard.Value.Month && x.PriceTableStandardRevision == SelectedPriceTableStandard.Value.Revision && x.PriceTableYear == SelectedPriceTableYears.Value.Year && x.PriceTableMonth == SelectedPriceTableYears.Value.Month && x.PriceTableRevision == SelectedPriceTableYears.Value.Revision && x.PriceTableOrdererCategoryCode == SelectedPriceTableOrdererCategory.Value.Key).Count() != 0)
            {
                MessageBoxView view = new MessageBoxView("Privizo", "既に追加されています");
                view.ShowDialog();
                return;
            }

            //ダイアログ操作中断で戻せるようにバックアップ
            ObservableCollection<UnitPriceKindToPriceTableListItemViewModel> bkRegisterd = new ObservableCollection<UnitPriceKindToPriceTableListItemViewModel>();
            ObservableCollection<UnitPriceKindToPriceTableListItemViewModel> bkAllRegisterd = new ObservableCollection<UnitPriceKindToPriceTableListItemViewModel>();
            foreach (var item in RegisteredPriceTableStandards.Value)
            {
                bkRegisterd.Add(item);
            }
            foreach (var item in AllRegisteredPriceTableStandards.Value)
            {
                bkAllRegisterd.Add(item);
            }

            //置き換え先のindexの取得
            int insertTargetIndex = RegisteredPriceTableStandards.Value.Count;
            int insertTargetAllIndex = AllRegisteredPriceTableStandards.Value.Count;
            bool doReplace = false;
            // A replace happens only when a registered entry is selected and its orderer category
            // matches the chosen one; a selection in another category is left alone and the new
            // entry is appended.
            if (SelectedRegisteredPriceTableStandard.Value != null && SelectedRegisteredPriceTableStandard.Value.PriceTableOrdererCategoryCode == SelectedPriceTableOrdererCategory.Value.Key)
            {
                doReplace = true;
                // Example: registered [A, B, C] with B selected gives index 1. After B is removed
                // the list is [A, C], and inserting at 1 gives [A, N, C], so the new entry takes
                // B's place.
                insertTargetIndex = RegisteredPriceTableStandards.Value.IndexOf(SelectedRegisteredPriceTableStandard.Value);
                // The full list holds separate instances, so the selected entry's counterpart is
                // found by comparing all seven key fields rather than by reference. If nothing
                // matches, the full-list index stays at the end of that list.
                var foundUnitPriceKindToPriceTable = AllRegisteredPriceTableStandards.Value.FirstOrDefault(x => x.PriceTableStandardYear == SelectedRegisteredPriceTableStandard.Value.PriceTableStandardYear && x.PriceTableStandardMonth == SelectedRegisteredPriceTableStandard.Value.PriceTableStandardMonth && x.PriceTableStandardRevision == SelectedRegisteredPriceTableStandard.Value.PriceTableStandardRevision && x.PriceTableYear == SelectedRegisteredPriceTableStandard.Value.PriceTableYear && x.PriceTableMonth == SelectedRegisteredPriceTableStandard.Value.PriceTableMonth && x.PriceTableRevision == SelectedRegisteredPriceTableStandard.Value.PriceTableRevision && x.PriceTableOrdererCategoryCode == SelectedRegisteredPriceTableStandard.Value.PriceTableOrdererCategoryCode);
                if (foundUnitPriceKindToPriceTable != null)
                {
                    insertTargetAllIndex = AllRegisteredPriceTableStandards.Value.IndexOf(foundUnitPriceKindToPriceTable);
                }
                // Removal must come after both indexes are read, because it clears the selection
                // they depend on. It also removes the counterpart from the full list, so inserting
                // at the same index puts the new entry where the old one was.
                RemovePriceTableStandard();
            }

            // ユーザー表示コードの重複チェック
            List<UnitPriceKindToPriceTableDBEntity> unitPriceKindToPriceTables = new List<UnitPriceKindToPriceTableDBEntity>();
            foreach (var item in RegisteredPriceTableStandards.Value)
            {
                UnitPriceKindToPriceTableDBEntity entity = new UnitPriceKindToPriceTableDBEntity()
                {
                    UnitPriceDistrictCode = SelectedUnitPriceDistrict.Value.Key,
                    UnitPriceYear = SelectedUnitPriceYears.Value.Year,
                    UnitPriceMonth = SelectedUnitPriceYears.Value.Month,
                    UnitPriceRevision = SelectedUnitPriceYears.Value.Revision,
                    PriceTableStandardYear = item.PriceTableStandardYear,
                    PriceTableStandardMonth = item.PriceTableStandardMonth,
                    PriceTableStandardRevision = item.PriceTableStandardRevision,
                    PriceTableYear = item.PriceTableYear,
                    PriceTableMonth = item.PriceTableMonth,
                    PriceTableRevision = item.PriceTableRevision,
                    PriceTableOrdererCategoryCode = item.PriceTableOrdererCategoryCode
                };
                unitPriceKindToPriceTables.Add(entity);
            }
            var alertMessages = new PriceTableDisplayCodeDuplicateChecker(
                SelectedPriceTableYears.Value.Year
                , SelectedPriceTableYears.Value.Month
                , SelectedPriceTableYears.Value.Revision
                , SelectedPriceTableOrdererCategory.Value.Key
                , unitPriceKindToPriceTables
            ).GetAlertMessage();
            if (!string.IsNullOrEmpty(alertMessages))
            {
                YesNoMessageBoxView yesnoMessageBoxView = new YesNoMessageBoxView("Privizo", alertMessages);
                yesnoMessageBoxView.ShowDialog();
                // Any answer other than Yes aborts. In the replace case the removal has already
                // changed both lists, so the backups are put back by assigning them to the
                // properties. In the append case nothing has changed yet, so nothing is restored.
                if (yesnoMessageBoxView.MessageBoxResult != System.Windows.MessageBoxResult.Yes)
                {
                    if (doReplace)
                    {
                        RegisteredPriceTableStandards.Value = bkRegisterd;
                        AllRegisteredPriceTableStandards.Value = bkAllRegisterd;
                    }
                    MessageBoxView _view = new MessageBoxView("Privizo", "ユーザー選択による処理の中止");
                    _view.ShowDialog();
                    return;
                }
            }


            //単価地区別単価表定義マスタの構築
            var insertModel = new UnitPriceKindToPriceTableListItemViewModel(
                SelectedPriceTableStandard.Value.Year
                , SelectedPriceTableStandard.Value.Month
                , SelectedPriceTableStandard.Value.Revision
                , SelectedPriceTableYears.Value.Year
                , SelectedPriceTableYears.Value.Month
                , SelectedPriceTableYears.Value.Revision
                , SelectedPriceTableOrdererCategory.Value.Key
                , SelectedPriceTableOrdererCategory.Value.Value
            );

            // An empty full list is swapped for a fresh collection before the insert. The target
            // index is 0 in that case, because it was either the empty list's count or the index
            // of the only entry, which was just removed.
            if (!AllRegisteredPriceTableStandards.Value.Any())
            {
                AllRegisteredPriceTableStandards.Value = new ObservableCollection<UnitPriceKindToPriceTableListItemViewModel>();
            }
            AllRegisteredPriceTableStandards.Value.Insert(insertTargetAllIndex, insertModel);
            // The registered list gets its own copy of the entry rather than insertModel itself.
            // The two lists never share an item, which is why lookups between them compare key
            // fields.
            RegisteredPriceTableStandards.Value.Insert(
                insertTargetIndex
                , new UnitPriceKindToPriceTableListItemViewModel(
                    insertModel.PriceTableStandardYear
                    , insertModel.PriceTableStandardMonth
                    , insertModel.PriceTableStandardRevision
                    , insertModel.PriceTableYear
                    , insertModel.PriceTableMonth
                    , insertModel.PriceTableRevision
                    , insertModel.PriceTableOrdererCategoryCode
                    , insertModel.PriceTableOrdererCategoryName
                    )
            );
            // After a replace the new entry is selected, since the removal cleared the selection;
            // after an append the selection is left as it was.
            if (doReplace)
            {
                SelectedRegisteredPriceTableStandard.Value = RegisteredPriceTableStandards.Value[insertTargetIndex];
            }
        }

        /// <summary>
        /// Removes the selected entry from the registered list and its key-field counterpart from
        /// the full list, then clears the selection. When the full list is empty, the method
        /// returns before touching either list, so the registered entry stays.
        /// </summary>
        void RemovePriceTableStandard()
        {
            if (SelectedRegisteredPriceTableStandard.Value == null)
                return;

            if (!AllRegisteredPriceTableStandards.Value.Any())
                return;

            //表定義マスタから対象のレコードを探す
            var foundUnitPriceKindToPriceTable = AllRegisteredPriceTableStandards.Value.FirstOrDefault(x => x.PriceTableStandardYear == SelectedRegisteredPriceTableStandard.Value.PriceTableStandardYear && x.PriceTableStandardMonth == SelectedRegisteredPriceTableStandard.Value.PriceTableStandardMonth && x.PriceTableStandardRevision == SelectedRegisteredPriceTableStandard.Value.PriceTableStandardRevision && x.PriceTableYear == SelectedRegisteredPriceTableStandard.Value.PriceTableYear && x.PriceTableMonth == SelectedRegisteredPriceTableStandard.Value.PriceTableMonth && x.PriceTableRevision == SelectedRegisteredPriceTableStandard.Value.PriceTableRevision && x.PriceTableOrdererCategoryCode == SelectedRegisteredPriceTableStandard.Value.PriceTableOrdererCategoryCode);
            //見つかれば削除
            if (foundUnitPriceKindToPriceTable != null)
                AllRegisteredPriceTableStandards.Value.Remove(foundUnitPriceKindToPriceTable);


            // The registered list is removed from by reference, because the selection is one of
            // its own items.
            RegisteredPriceTableStandards.Value.Remove(SelectedRegisteredPriceTableStandard.Value);
            SelectedRegisteredPriceTableStandard.Value = null;
        }



        /// <summary>
        /// Adds the chosen expense kind year and category. A selected registered entry with the
        /// same category is replaced in place; otherwise the new entry is appended. Either way the
        /// new entry ends up selected. The chosen year and category must be non-null.
        /// </summary>
        void AddExpenseKind()
        {
            // Duplicates are matched on year, month, revision and category code.
            if (RegisteredExpenseKinds.Value.Where(x => x.ExpenseKindYear == SelectedExpenseKindYears.Value.Year && x.ExpenseKindMonth == SelectedExpenseKindYears.Value.Month && x.ExpenseKindRevision == SelectedExpenseKindYears.Value.Revision && x.ExpenseKindCategoryCode == SelectedExpenseKindCategory.Value.Key).Count() != 0)
            {
                MessageBoxView view = new MessageBoxView("Privizo", "既に追加されています");
                view.ShowDialog();
                return;
            }

            if (SelectedRegisteredExpenseKind.Value != null && SelectedRegisteredExpenseKind.Value.ExpenseKindCategoryCode == SelectedExpenseKindCategory.Value.Key)
            {
                // The index is read before RemoveExpenseKind, which removes the item and clears
                // the selection. Example: [A, B, C] with B selected gives index 1, then [A, C],
                // then [A, N, C] with N selected.
                int insertTargetIndex = RegisteredExpenseKinds.Value.IndexOf(SelectedRegisteredExpenseKind.Value);
                RemoveExpenseKind();
                RegisteredExpenseKinds.Value.Insert(insertTargetIndex, new UnitPriceKindToExpenseKindListItemViewModel(
                        SelectedExpenseKindYears.Value.Year, SelectedExpenseKindYears.Value.Month, SelectedExpenseKindYears.Value.Revision
                        , SelectedExpenseKindCategory.Value.Key, SelectedExpenseKindCategory.Value.Value));
                SelectedRegisteredExpenseKind.Value = RegisteredExpenseKinds.Value[insertTargetIndex];

            }
            else
            {
                RegisteredExpenseKinds.Value.Add(new UnitPriceKindToExpenseKindListItemViewModel(
                    SelectedExpenseKindYears.Value.Year, SelectedExpenseKindYears.Value.Month, SelectedExpenseKindYears.Value.Revision
                    , SelectedExpenseKindCategory.Value.Key, SelectedExpenseKindCategory.Value.Value));
                // Count() - 1 is the position of the entry just appended, since the list cannot be
                // empty after Add.
                SelectedRegisteredExpenseKind.Value = RegisteredExpenseKinds.Value[RegisteredExpenseKinds.Value.Count() - 1];
            }
        }

        /// <summary>
        /// Clearing the selection after removal keeps it from pointing at an item no longer in the
        /// list. AddExpenseKind depends on this order and reads its insert index before calling
        /// here.
        /// </summary>
        void RemoveExpenseKind()
        {
            if (SelectedRegisteredExpenseKind.Value == null)
                return;

            RegisteredExpenseKinds.Value.Remove(SelectedRegisteredExpenseKind.Value);
            SelectedRegisteredExpenseKind.Value = null;
        }

        /// <summary>
        /// Uses the same replace-or-append rule as AddExpenseKind, with duplicates and replacement
        /// keyed on the stack area orderer category instead of an expense kind category.
        /// </summary>
        void AddStackArea()
        {
            if (RegisteredStackAreas.Value.Where(x => x.StackAreaYear == SelectedStackAreaYears.Value.Year && x.StackAreaMonth == SelectedStackAreaYears.Value.Month && x.StackAreaRevision == SelectedStackAreaYears.Value.Revision && x.StackAreaOrdererCategoryCode == SelectedStackAreaOrdererCategory.Value.Key).Count() != 0)
            {
                MessageBoxView view = new MessageBoxView("Privizo", "既に追加されています");
                view.ShowDialog();
                return;
            }

            if (SelectedRegisteredStackArea.Value != null && SelectedRegisteredStackArea.Value.StackAreaOrdererCategoryCode == SelectedStackAreaOrdererCategory.Value.Key)
            {
                // The index is read before RemoveStackArea clears the selection. The new entry is
                // then inserted at the removed entry's position and selected.
                int insertTargetIndex = RegisteredStackAreas.Value.IndexOf(SelectedRegisteredStackArea.Value);
                RemoveStackArea();
                RegisteredStackAreas.Value.Insert(insertTargetIndex, new UnitPriceKindToStackAreaListItemViewModel(
                    SelectedStackAreaYears.Value.Year, SelectedStackAreaYears.Value.Month, SelectedStackAreaYears.Value.Revision
                    , SelectedStackAreaOrdererCategory.Value.Key, SelectedStackAreaOrdererCategory.Value.Value));
                SelectedRegisteredStackArea.Value = RegisteredStackAreas.Value[insertTargetIndex];

            }
            else
            {
                RegisteredStackAreas.Value.Add(new UnitPriceKindToStackAreaListItemViewModel(
                SelectedStackAreaYears.Value.Year, SelectedStackAreaYears.Value.Month, SelectedStackAreaYears.Value.Revision
                , SelectedStackAreaOrdererCategory.Value.Key, SelectedStackAreaOrdererCategory.Value.Value));
                SelectedRegisteredStackArea.Value = RegisteredStackAreas.Value[RegisteredStackAreas.Value.Count() - 1];

            }
        }

        void RemoveStackArea()
        {
            if (SelectedRegisteredStackArea.Value == null)
                return;

            RegisteredStackAreas.Value.Remove(SelectedRegisteredStackArea.Value);
            SelectedRegisteredStackArea.Value = null;

        }

        /// <summary>
        /// The list holds at most one correction. After the duplicate check it is replaced by a new
        /// collection containing only the chosen year, month and revision, so any earlier entry is
        /// dropped.
        /// </summary>
        void AddCorrection()
        {
            if (RegisteredCorrections.Value.Where(x => x.Year == SelectedCorrection.Value.Year && x.Month == SelectedCorrection.Value.Month && x.Revision == SelectedCorrection.Value.Revision).Count() != 0)
            {
                MessageBoxView view = new MessageBoxView("Privizo", "既に追加されています");
                view.ShowDialog();
                return;
            }

            RegisteredCorrections.Value = new ObservableCollection<YearsListViewModel>();
            RegisteredCorrections.Value.Add(new YearsListViewModel(SelectedCorrection.Value.Year, SelectedCorrection.Value.Month, SelectedCorrection.Value.Revision));

        }

        void RemoveCorrection()
        {
            if (SelectedRegisteredCorrection.Value == null)
                return;

            RegisteredCorrections.Value.Remove(SelectedRegisteredCorrection.Value);
            SelectedRegisteredCorrection.Value = null;

        }

        /// <summary>
        /// Reads the chosen year and orderer category into locals once, then applies the same
        /// single-entry rule as AddCorrection, matching duplicates on year, month, revision and
        /// orderer category code.
        /// </summary>
        void AddSiteClosingCorrection()
        {
            string siteClosingCorrectionYear = SelectedSiteClosingCorrectionYears.Value.Year;
            string siteClosingCorrectionMonth = SelectedSiteClosingCorrectionYears.Value.Month;
            short siteClosingCorrectionRevision = SelectedSiteClosingCorrectionYears.Value.Revision;

            string siteClosingCorrectionOrdererCategoryCode = SelectedSiteClosingCorrectionOrdererCategory.Value.Key;
            string siteClosingCorrectionOrdererCategoryName = SelectedSiteClosingCorrectionOrdererCategory.Value.Value;


            if (RegisteredSiteClosingCorrections.Value.Where(x => x.SiteClosingCorrectionYear == siteClosingCorrectionYear && x.SiteClosingCorrectionMonth == siteClosingCorrectionMonth && x.SiteClosingCorrectionRevision == siteClosingCorrectionRevision && x.SiteClosingCorrectionOrdererCategoryCode == siteClosingCorrectionOrdererCategoryCode).Count() != 0)
            {
                MessageBoxView view = new MessageBoxView("Privizo", "既に追加されています");
                // Show is modeless, so the method returns without waiting for the box to be
                // closed.
                view.Show();
                return;
            }

            // A new collection replaces the old one, so the list holds only this entry afterwards.
            RegisteredSiteClosingCorrections.Value = new ObservableCollection<UnitPriceKindToSiteClosingCorrectionListItemViewModel>();
            RegisteredSiteClosingCorrections.Value.Add(new UnitPriceKindToSiteClosingCorrectionListItemViewModel(siteClosingCorrectionYear, siteClosingCorrectionMonth, siteClosingCorrectionRevision, siteClosingCorrectionOrdererCategoryCode, siteClosingCorrectionOrdererCategoryName));

        }

        void RemoveSiteClosingCorrection()
        {
            if (SelectedRegisteredSiteClosingCorrection.Value == null)
                return;

            RegisteredSiteClosingCorrections.Value.Remove(SelectedRegisteredSiteClosingCorrection.Value);
            SelectedRegisteredSiteClosingCorrection.Value = null;

        }

        /// <summary>
        /// This is a single-entry list like the correction list: a duplicate year, month and
        /// revision is refused; otherwise the list becomes a new collection with just the chosen
        /// entry.
        /// </summary>
        void AddExpenseKindAggregate()
        {
            if (RegisteredExpenseKindAggregates.Value.Where(x => x.Year == SelectedExpenseKindAggregate.Value.Year && x.Month == SelectedExpenseKindAggregate.Value.Month && x.Revision == SelectedExpenseKindAggregate.Value.Revision).Count() != 0)
            {
                MessageBoxView view = new MessageBoxView("Privizo", "既に追加されています");
                view.ShowDialog();
                return;
            }

            RegisteredExpenseKindAggregates.Value = new ObservableCollection<YearsListViewModel>();
            RegisteredExpenseKindAggregates.Value.Add(new YearsListViewModel(SelectedExpenseKindAggregate.Value.Year, SelectedExpenseKindAggregate.Value.Month, SelectedExpenseKindAggregate.Value.Revision));

        }

        void RemoveExpenseKindAggregate()
        {
            if (SelectedRegisteredExpenseKindAggregate.Value == null)
                return;

            RegisteredExpenseKindAggregates.Value.Remove(SelectedRegisteredExpenseKindAggregate.Value);
            SelectedRegisteredExpenseKindAggregate.Value = null;

        }

        /// <summary>
        /// Duplicates are matched on year, month, revision and category code. An accepted report
        /// replaces the whole list with a new collection holding only that report, so entries
        /// loaded earlier by GetUnitPriceKindsToReports are replaced.
        /// </summary>
        void AddReport()
        {
            if (RegisteredReports.Value.Where(x => x.ReportYear == SelectedReportYears.Value.Year && x.ReportMonth == SelectedReportYears.Value.Month && x.ReportRevision == SelectedReportYears.Value.Revision && x.ReportCategoryCode == SelectedReportCategory.Value.Key).Count() != 0)
            {
                MessageBoxView view = new MessageBoxView("Privizo", "既に追加されています");
                view.ShowDialog();
                return;
            }

            RegisteredReports.Value = new ObservableCollection<UnitPriceKindToReportListItemViewModel>();
            RegisteredReports.Value.Add(new UnitPriceKindToReportListItemViewModel(SelectedReportYears.Value.Year, SelectedReportYears.Value.Month, SelectedReportYears.Value.Revision, SelectedReportCategory.Value.Key, SelectedReportCategory.Value.Value));

        }

        void RemoveReport()
        {
            if (SelectedRegisteredReport.Value == null)
                return;

            RegisteredReports.Value.Remove(SelectedRegisteredReport.Value);
            SelectedRegisteredReport.Value = null;

        }

        /// <summary>
        /// Turns the registered basic unit prices into database entities for the current unit-price
        /// district and years. Priority follows list order starting at 1, so three items get 1, 2
        /// and 3, and reordering the list changes the priorities. An empty list gives an empty
        /// result. The district and years selections must be non-null when the list has items.
        /// </summary>
        IEnumerable<UnitPriceKindToBasicUnitPriceDBEntity> CreateUnitPriceKindToBasicUnitPriceEntity()
        {
            List<UnitPriceKindToBasicUnitPriceDBEntity> list = new List<UnitPriceKindToBasicUnitPriceDBEntity>();
            short priority = 1;
            foreach (var item in RegisteredBasicUnitPrices.Value)
            {
                UnitPriceKindToBasicUnitPriceDBEntity entity = new UnitPriceKindToBasicUnitPriceDBEntity();
                entity.UnitPriceDistrictCode = SelectedUnitPriceDistrict.Value.Key;
                entity.UnitPriceYear = SelectedUnitPriceYears.Value.Year;
                entity.UnitPriceMonth = SelectedUnitPriceYears.Value.Month;
                entity.UnitPriceRevision = SelectedUnitPriceYears.Value.Revision;

                entity.BasicUnitPriceYear = item.BasicUnitPriceYear;
                entity.BasicUnitPriceMonth = item.BasicUnitPriceMonth;
                entity.BasicUnitPriceRevision = item.BasicUnitPriceRevision;
                entity.BasicUnitPriceCategoryCode = item.BasicUnitPriceCategoryCode;
                entity.BasicUnitPriceCategoryName = item.BasicUnitPriceCategoryName;
                entity.Priority = priority;
                list.Add(entity);
                priority++;
            }
            return list;
        }
    }
}
