/*
 * Loaders that query model classes and fill the view model's reactive list properties. Year lists
 * need no selection and are always replaced with a new collection built from every row returned.
 * Each category list needs its matching year selection and is read for that year, month and
 * revision. The registered lists need both the unit-price district and year selected. For category
 * and registered lists, an empty or null result clears the existing collection in place, while
 * data replaces it with a new collection. The last method builds or resets the store used for
 * basic unit price display-code duplicate checks.
 */
using Reactive.Bindings;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Models.DuplicateChecks;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Bases;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Pages.RegistrationUnitPriceKind.Controls;
using System.Collections.ObjectModel;
using System.Linq;

namespace Privizo.MasterMaintenance.Pages.RegistrationUnitPriceKind.ViewModels
{
    partial class RegistrationUnitPriceKindViewModel : BaseViewModel
    {
        /// <summary>
        /// Loads the single correction linked to the selected district and unit-price year. The
        /// list ends up holding that one entry, or nothing when the model returns null. The method
        /// returns without change if either selection is missing.
        /// </summary>
        private void GetUnitPriceKindsToCorrections()
        {
            //工区の選択状態を返す。
            if (SelectedUnitPriceDistrict.Value == null) return;
            //年度リストの選択状態を返す。
            if (SelectedUnitPriceYears.Value == null) return;

            var _result = new RegistrationUnitPriceKindModel(SelectedUnitPriceDistrict.Value.Key,
                                                                 SelectedUnitPriceYears.Value.Year,
                                                                 SelectedUnitPriceYears.Value.Month,
                                                                 SelectedUnitPriceYears.Value.Revision)
                                                                 .GetUnitPriceKindsToCorrections();
            //nullが返ってきたときは一覧をクリアする。
            if (_result == null)
            {
                // Clear keeps the same collection instance, unlike the assignment below, which
                // swaps in a new one; the property must already hold a collection.
                RegisteredCorrections.Value.Clear();
                return;
            }

            RegisteredCorrections.Value = new ObservableCollection<YearsListViewModel>(new YearsListViewModel[]
            {
                new YearsListViewModel(_result.CorrectionYear, _result.CorrectionMonth, _result.CorrectionRevision)
            });
        }

        /// <summary>
        /// Works like GetUnitPriceKindsToCorrections for the site closing correction, whose entry
        /// also carries an orderer category code and name. The branches are reversed, but the
        /// outcome is the same: one entry, or a cleared list.
        /// </summary>
        private void GetUnitPriceKindsToSiteClosingCorrections()
        {
            //工区の選択状態を返す。
            if (SelectedUnitPriceDistrict.Value == null) return;

            //年度リストの選択状態を返す。
            if (SelectedUnitPriceYears.Value == null) return;

            var _result = new RegistrationUnitPriceKindModel(SelectedUnitPriceDistrict.Value.Key,
                                                                 SelectedUnitPriceYears.Value.Year,
                                                                 SelectedUnitPriceYears.Value.Month,
                                                                 SelectedUnitPriceYears.Value.Revision)
                                                                 .GetUnitPriceKindsToSiteClosingCorrections();

            //nullが返ってきたときは一覧をクリアする。
            if (_result != null)
            {
                // The single returned record becomes a one-item collection that replaces the old
                // one.
                RegisteredSiteClosingCorrections.Value = new ObservableCollection<UnitPriceKindToSiteClosingCorrectionListItemViewModel>(
                new UnitPriceKindToSiteClosingCorrectionListItemViewModel[]
                {
                    new UnitPriceKindToSiteClosingCorrectionListItemViewModel(_result.SiteClosingCorrectionYear,
                                                                             _result.SiteClosingCorrectionMonth,
                                                                             _result.SiteClosingCorrectionRevision,
                                                                             _result.SiteClosingCorrectionOrdererCategoryCode,
                                                                             _result.SiteClosingCorrectionOrdererCategoryName)
                });
            }
            else
            {
                RegisteredSiteClosingCorrections.Value.Clear();
            }
        }

        /// <summary>
        /// Follows the same pattern for the expense kind aggregate: the list holds one year entry
        /// from the model, or is cleared when the model returns null.
        /// </summary>
        private void GetUnitPriceKindsToExpenseKindAggregates()
        {
            //工区の選択状態を返す。
            if (SelectedUnitPriceDistrict.Value == null) return;
            //年度リストの選択状態を返す。
            if (SelectedUnitPriceYears.Value == null) return;

            var _result = new RegistrationUnitPriceKindModel(SelectedUnitPriceDistrict.Value.Key,
                                                                 SelectedUnitPriceYears.Value.Year,
                                                                 SelectedUnitPriceYears.Value.Month,
                                                                 SelectedUnitPriceYears.Value.Revision)
                                                                 .GetUnitPriceKindsToExpenseKindAggregates();
            //nullが返ってきたときは一覧をクリアする。
            if (_result == null)
            {
                RegisteredExpenseKindAggregates.Value.Clear();
                return;
            }

            RegisteredExpenseKindAggregates.Value = new ObservableCollection<YearsListViewModel>(new YearsListViewModel[] {
                                                         new YearsListViewModel(_result.ExpenseKindAggregateYear,
                                                                                _result.ExpenseKindAggregateMonth,
                                                                                _result.ExpenseKindAggregateRevision)});
        }

        /// <summary>
        /// Unlike the other registered loaders, this one can get several report rows back; each row
        /// becomes one list entry, in the order returned.
        /// </summary>
        private void GetUnitPriceKindsToReports()
        {
            //工区の選択状態を返す。
            if (SelectedUnitPriceDistrict.Value == null) return;
            //年度リストの選択状態を返す。
            if (SelectedUnitPriceYears.Value == null) return;

            var _result = new RegistrationUnitPriceKindModel(SelectedUnitPriceDistrict.Value.Key,
                                                                 SelectedUnitPriceYears.Value.Year,
                                                                 SelectedUnitPriceYears.Value.Month,
                                                                 SelectedUnitPriceYears.Value.Revision)
                                                                 .GetUnitPriceKindsToReports();
            //0件のときは一覧をクリアする。
            if (_result.Count() == 0)
            {
                RegisteredReports.Value.Clear();
                return;
            }

            RegisteredReports.Value = new ObservableCollection<UnitPriceKindToReportListItemViewModel>(
                _result.Select(x => new UnitPriceKindToReportListItemViewModel(x.ReportYear,
                                                                               x.ReportMonth,
                                                                               x.ReportRevision,
                                                                               x.ReportCategoryCode,
                                                                               x.ReportCategoryName)));
        }

        /// <summary>
        /// Rebuilds the basic unit price year list from every row the model returns, with no
        /// selection needed. An empty result gives an empty new collection rather than a cleared
        /// one.
        /// </summary>
        private void GetBasicUnitPriceYears()
        {
            var _model = new BasicUnitPriceModel();
            var _result = _model.GetBasicUnitPriceYears().Select(x => new YearsListViewModel(x.BasicUnitPriceYear,
                                                                                            x.BasicUnitPriceMonth,
                                                                                            x.BasicUnitPriceRevision));

            BasicUnitPriceYears.Value = new ObservableCollection<YearsListViewModel>(_result);
        }


        /// <summary>
        /// Reads the categories for the selected basic unit price year, month and revision. Until a
        /// year is selected nothing happens, so the category list keeps its previous contents.
        /// </summary>
        private void GetBasicUnitPriceCategories()
        {
            if (SelectedBasicUnitPriceYears.Value == null) return;

            var _categories = new BasicUnitPriceModel().GetBasicUnitPriceCategories(SelectedBasicUnitPriceYears.Value.Year, SelectedBasicUnitPriceYears.Value.Month, SelectedBasicUnitPriceYears.Value.Revision);

            if (_categories.Count == 0)
            {
                BasicUnitPriceCategories.Value.Clear();
                return;
            }

            // Each category row becomes a key-value entry of code and name.
            BasicUnitPriceCategories.Value = new ObservableCollection<KeyValueListViewModel>(_categories.Select(x => new KeyValueListViewModel(x.BasicUnitPriceCategoryCode, x.BasicUnitPriceCategoryName)));
        }

        /// <summary>
        /// Works like GetBasicUnitPriceYears, for machine loss years.
        /// </summary>
        private void GetMachineLossYears()
        {
            var _model = new MachineLossModel();
            var _result = _model.GetMachineLossYears().Select(x => new YearsListViewModel(x.MachineLossYear,
                                                                                          x.MachineLossMonth,
                                                                                          x.MachineLossRevision));

            MachineLossYears.Value = new ObservableCollection<YearsListViewModel>(_result);
        }


        /// <summary>
        /// Loads the machine loss categories for the selected machine loss year; the list is
        /// cleared in place when none come back.
        /// </summary>
        private void GetMachineLossCategories()
        {
            if (SelectedMachineLossYears.Value == null) return;

            var _categories = new MachineLossModel().GetMachineLossCategories(SelectedMachineLossYears.Value.Year, SelectedMachineLossYears.Value.Month, SelectedMachineLossYears.Value.Revision);

            if (_categories.Count == 0)
            {
                MachineLossCategories.Value.Clear();
                return;
            }

            MachineLossCategories.Value = new ObservableCollection<KeyValueListViewModel>(_categories.Select(x => new KeyValueListViewModel(x.MachineLossCategoryCode, x.MachineLossCategoryName)));
        }

        /// <summary>
        /// Rebuilds the price table year list from all rows, with no selection needed.
        /// </summary>
        private void GetPriceTableYears()
        {
            var _model = new PriceTableYearsModel();
            var _result = _model.GetPriceTableYears().Select(x => new YearsListViewModel(x.PriceTableYear, x.PriceTableMonth, x.PriceTableRevision));

            PriceTableYears.Value = new ObservableCollection<YearsListViewModel>(_result);
        }

        /// <summary>
        /// Orderer categories depend on the selected price table year. AddPriceTableStandard pairs
        /// the selected category with that same year, both in its duplicate checks and in the entry
        /// it builds.
        /// </summary>
        private void GetPriceTableOrdererCategories()
        {
            if (SelectedPriceTableYears.Value == null) return;

            var _categories = new PriceTableOrdererCategoryModel().GetPriceTableOrdererCategories(SelectedPriceTableYears.Value.Year, SelectedPriceTableYears.Value.Month, SelectedPriceTableYears.Value.Revision);

            if (_categories.Count == 0)
            {
                PriceTableOrdererCategories.Value.Clear();
                return;
            }

            PriceTableOrdererCategories.Value = new ObservableCollection<KeyValueListViewModel>(_categories.Select(x => new KeyValueListViewModel(x.PriceTableOrdererCategoryCode, x.PriceTableOrdererCategoryName)));
        }

        /// <summary>
        /// Loads expense kind years from every row the model returns.
        /// </summary>
        private void GetExpenseKindYears()
        {
            var _model = new ExpenseKindModel();
            var _result = _model.GetExpenseKindYears().Select(x => new YearsListViewModel(x.ExpenseKindYear, x.ExpenseKindMonth, x.ExpenseKindRevision));

            ExpenseKindYears.Value = new ObservableCollection<YearsListViewModel>(_result);
        }

        /// <summary>
        /// Loads expense kind categories for the selected expense kind year; these are the category
        /// keys AddExpenseKind checks for duplicates and replacement.
        /// </summary>
        private void GetExpenseKindCategories()
        {
            if (SelectedExpenseKindYears.Value == null) return;

            var _categories = new ExpenseKindModel().GetExpenseKindCategories(SelectedExpenseKindYears.Value.Year, SelectedExpenseKindYears.Value.Month, SelectedExpenseKindYears.Value.Revision);

            if (_categories.Count == 0)
            {
                ExpenseKindCategories.Value.Clear();
                return;
            }

            ExpenseKindCategories.Value = new ObservableCollection<KeyValueListViewModel>(_categories.Select(x => new KeyValueListViewModel(x.ExpenseKindCategoryCode, x.ExpenseKindCategoryName)));
        }

        /// <summary>
        /// The model's own parameterless Select supplies the rows, which are mapped to year
        /// entries.
        /// </summary>
        private void GetStackAreaYears()
        {
            var _models = new StackAreaYearsModel();
            var _result = _models.Select();

            StackAreaYears.Value = new ObservableCollection<YearsListViewModel>(_result.Select(x => new YearsListViewModel(x.StackAreaYear, x.StackAreaMonth, x.StackAreaRevision)));
        }

        /// <summary>
        /// Loads stack area orderer categories for the selected stack area year through the model's
        /// Select overload, and clears the list in place when none are returned.
        /// </summary>
        private void GetStackAreaOrdererCategories()
        {
            if (SelectedStackAreaYears.Value == null) return;

            var _categories = new StackAreaOrdererCategoryModel().Select(SelectedStackAreaYears.Value.Year, SelectedStackAreaYears.Value.Month, SelectedStackAreaYears.Value.Revision);

            if (_categories.Count() == 0)
            {
                StackAreaOrdererCategories.Value.Clear();
                return;
            }

            StackAreaOrdererCategories.Value = new ObservableCollection<KeyValueListViewModel>(_categories.Select(x => new KeyValueListViewModel(x.StackAreaOrdererCategoryCode, x.StackAreaOrdererCategoryName)));
        }

        /// <summary>
        /// Loads all correction years into Corrections, a separate list from RegisteredCorrections,
        /// which holds only the linked entry.
        /// </summary>
        private void GetCorrectionYears()
        {
            var _models = new CorrectionModel();
            var _result = _models.GetCorrectionYears().Select(x => new YearsListViewModel(x.CorrectionYear, x.CorrectionMonth, x.CorrectionRevision));

            Corrections.Value = new ObservableCollection<YearsListViewModel>(_result);
        }

        /// <summary>
        /// Loads site closing correction years from every row returned.
        /// </summary>
        private void GetSiteClosingCorrectionYears()
        {
            var _models = new SiteClosingCorrectionModel();
            var _result = _models.GetSiteClosingCorrectionYears().Select(x => new YearsListViewModel(x.SiteClosingCorrectionYear, x.SiteClosingCorrectionMonth, x.SiteClosingCorrectionRevision));

            SiteClosingCorrectionYears.Value = new ObservableCollection<YearsListViewModel>(_result);
        }

        /// <summary>
        /// Tests for emptiness with Any, which gives the same outcome as the count checks in the
        /// other category loaders: clear in place when empty, otherwise assign a new collection.
        /// </summary>
        private void GetSiteClosingCorrectionOrdererCategories()
        {
            if (SelectedSiteClosingCorrectionYears.Value == null) return;

            var _categories = new SiteClosingCorrectionModel().GetSiteClosingCorrectionOrdererCategories(SelectedSiteClosingCorrectionYears.Value.Year, SelectedSiteClosingCorrectionYears.Value.Month, SelectedSiteClosingCorrectionYears.Value.Revision);

            if (_categories.Any())
            {
                SiteClosingCorrectionOrdererCategories.Value = new ObservableCollection<KeyValueListViewModel>(
                    _categories.Select(x => new KeyValueListViewModel(x.SiteClosingCorrectionOrdererCategoryCode, x.SiteClosingCorrectionOrdererCategoryName)));
            }
            else
            {
                SiteClosingCorrectionOrdererCategories.Value.Clear();
            }
        }

        /// <summary>
        /// Loads all expense kind aggregate years into ExpenseKindAggregates.
        /// </summary>
        private void GetExpenseKindAggregateYears()
        {
            var _models = new ExpenseKindAggregateModel();
            var _result = _models.GetExpenseKindAggregateYears().Select(x => new YearsListViewModel(x.ExpenseKindAggregateYear, x.ExpenseKindAggregateMonth, x.ExpenseKindAggregateRevision));

            ExpenseKindAggregates.Value = new ObservableCollection<YearsListViewModel>(_result);
        }

        /// <summary>
        /// Loads report years from every row returned.
        /// </summary>
        private void GetReportYears()
        {
            var _models = new ReportModel();
            var result = _models.GetReportYears().Select(x => new YearsListViewModel(x.ReportYear, x.ReportMonth, x.ReportRevision));

            ReportYears.Value = new ObservableCollection<YearsListViewModel>(result);
        }

        /// <summary>
        /// Loads report categories for the selected report year, month and revision; the list is
        /// cleared in place when there are none.
        /// </summary>
        private void GetReportCategories()
        {
            if (SelectedReportYears.Value == null) return;

            var _categories = new ReportModel().GetReportCategories(SelectedReportYears.Value.Year, SelectedReportYears.Value.Month, SelectedReportYears.Value.Revision);
            if(_categories.Count == 0)
            {
                ReportCategories.Value.Clear();
                return;
            }
            ReportCategories.Value = new ObservableCollection<KeyValueListViewModel>(_categories.Select(x => new KeyValueListViewModel(x.ReportCategoryCode, x.ReportCategoryName)));
        }

        /// <summary>
        /// 基礎単価表示コードの重複チェック用の値リストを生成する
        /// </summary>
        private void CreateBasicUnitPriceDisplayCodeDuplicateChackData()
        {
            // Building the store needs the district key and the full unit-price year, month and
            // revision. If either selection is missing, the store is reset instead of being built
            // from a partial key.
            if (SelectedUnitPriceDistrict.Value == null || SelectedUnitPriceYears.Value == null)
            {
                BasicUnitPriceDisplayCodeStore.Reset();
                return;
            }

            // Create takes the same four keys that the registered-list loaders pass to
            // RegistrationUnitPriceKindModel.
            BasicUnitPriceDisplayCodeStore.Create(SelectedUnitPriceDistrict.Value.Key,
                                                  SelectedUnitPriceYears.Value.Year,
                                                  SelectedUnitPriceYears.Value.Month,
                                                  SelectedUnitPriceYears.Value.Revision);
        }
    }
}
