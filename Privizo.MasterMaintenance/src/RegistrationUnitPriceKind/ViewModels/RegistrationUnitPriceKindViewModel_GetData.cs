/*
 * Converts the screen's state into database rows and back. The Create methods each turn one
 * registered list into join-table entities. Every entity is keyed by the selected district's Key
 * and by the selected unit price Year, Month and Revision. The Get methods go the other way: they
 * load lists through the models and replace the bound collections. They are meant to run in order:
 * districts, then years for the chosen district, then the lists for the chosen district and years.
 * ExtractUnitPriceKindsToPriceTables only filters what GetUnitPriceKindsToPriceTables loaded into
 * AllRegisteredPriceTableStandards, so it must run after that method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Microsoft.Practices.Unity;
using Prism.Mvvm;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Pages.RegistrationUnitPriceKind.ViewModels {
    internal partial class RegistrationUnitPriceKindViewModel : Common.ViewModels.Bases.BaseViewModel {
        #region CreateUnitPriceKindToMachineLossEntity

        /// <summary>
        /// 単価区分月損料の組み合わせをDBに登録するために必要なEntityを作成します。
        /// </summary>
        /// <returns></returns>
        private IEnumerable<UnitPriceKindToMachineLossDBEntity> CreateUnitPriceKindToMachineLossEntity() {
            // 結合テーブルに登録すべき、機械損料区分を検索
            List<UnitPriceKindToMachineLossDBEntity> entities = new List<UnitPriceKindToMachineLossDBEntity>();
            short priority = 1;
            // Each registered machine loss becomes one row that pairs the selected district and
            // unit price year/month/revision with that loss's own year/month/revision and
            // category. An empty list gives an empty result. The Create methods all read
            // SelectedUnitPriceDistrict.Value and SelectedUnitPriceYears.Value directly, so both
            // must be selected before any of them is called.
            foreach (var item in RegisteredMachineLosses.Value) {
                UnitPriceKindToMachineLossDBEntity entity = new UnitPriceKindToMachineLossDBEntity();
                // The district Key is the code; GetUnitPriceDistricts builds each list item with
                // the district code as its key.
                entity.UnitPriceDistrictCode = SelectedUnitPriceDistrict.Value.Key;
                entity.UnitPriceYear = SelectedUnitPriceYears.Value.Year;
                entity.UnitPriceMonth = SelectedUnitPriceYears.Value.Month;
                entity.UnitPriceRevision = SelectedUnitPriceYears.Value.Revision;
                entity.MachineLossYear = item.MachineLossYear;
                entity.MachineLossMonth = item.MachineLossMonth;
                entity.MachineLossRevision = item.MachineLossRevision;
                entity.MachineLossCategoryCode = item.MachineLossCategoryCode;
                entity.MachineLossCategoryName = item.MachineLossCategoryName;
             
                entities.Add(entity);

                priority++;
            }
            return entities;
        }
        #endregion

        #region CreateUnitPriceKindToPriceTableEntity
        /// <summary>
        /// 単価区分単価表の組み合わせをDBに登録するために必要なEntityを作成します。
        /// </summary>
        /// <returns></returns>
        private IEnumerable<UnitPriceKindToPriceTableDBEntity> CreateUnitPriceKindToPriceTableEntity() {
            // 単価区分に属する単価表規格の単価表を探す
            List<UnitPriceKindToPriceTableDBEntity> entities = new List<UnitPriceKindToPriceTableDBEntity>();
            // This walks AllRegisteredPriceTableStandards, not the filtered
            // RegisteredPriceTableStandards. Rows are therefore written for the tables of every
            // price table standard, not only the one currently shown.
            foreach (var item in AllRegisteredPriceTableStandards.Value) {
                UnitPriceKindToPriceTableDBEntity entity = new UnitPriceKindToPriceTableDBEntity();
                entity.UnitPriceDistrictCode = SelectedUnitPriceDistrict.Value.Key;
                entity.UnitPriceYear = SelectedUnitPriceYears.Value.Year;
                entity.UnitPriceMonth = SelectedUnitPriceYears.Value.Month;
                entity.UnitPriceRevision = SelectedUnitPriceYears.Value.Revision;
                entity.PriceTableStandardYear = item.PriceTableStandardYear;
                entity.PriceTableStandardMonth = item.PriceTableStandardMonth;
                entity.PriceTableStandardRevision = item.PriceTableStandardRevision;
                entity.PriceTableYear = item.PriceTableYear;
                entity.PriceTableMonth = item.PriceTableMonth;
                entity.PriceTableRevision = item.PriceTableRevision;
                entity.PriceTableOrdererCategoryCode = item.PriceTableOrdererCategoryCode;
                // Every row gets display order 0, so the list order is not carried into this
                // field.
                entity.DisplayOrder = 0;
                entities.Add(entity);
            }
            return entities;
        }
        #endregion

        #region CreateUnitPriceKindToExpenseKindEntity
        /// <summary>
        /// 単価区分経費区分の組み合わせをDBに登録するために必要なEntityを作成します。
        /// </summary>
        /// <returns></returns>
        private IEnumerable<UnitPriceKindToExpenseKindDBEntity> CreateUnitPriceKindToExpenseKindEntity() {
            // 単価区分に属する経費区分を検索
            List<UnitPriceKindToExpenseKindDBEntity> entities = new List<UnitPriceKindToExpenseKindDBEntity>();
            // The flag marks only the first expense kind in list order as the default. For
            // example, three items get IsDefault true, false, false. An empty list produces no
            // rows and so no default.
            bool default_ = true;
            foreach(var item in RegisteredExpenseKinds.Value) {
                UnitPriceKindToExpenseKindDBEntity entity = new UnitPriceKindToExpenseKindDBEntity();
                entity.UnitPriceDistrictCode = SelectedUnitPriceDistrict.Value.Key;
                entity.UnitPriceYear = SelectedUnitPriceYears.Value.Year;
                entity.UnitPriceMonth = SelectedUnitPriceYears.Value.Month;
                entity.UnitPriceRevision = SelectedUnitPriceYears.Value.Revision;
                entity.ExpenseKindYear = item.ExpenseKindYear;
                entity.ExpenseKindMonth = item.ExpenseKindMonth;
                entity.ExpenseKindRevision = item.ExpenseKindRevision;
                entity.ExpenseKindCategoryCode = item.ExpenseKindCategoryCode;
                entity.ExpenseKindCategoryName = item.ExpenseKindCategoryName;
                entity.IsDefault = default_;
                // The flag is cleared after the first row is built, so every later row gets false.
                if (default_) {
                    default_ = false;
                }
                entities.Add(entity);
            }
            return entities;
        }
        #endregion

        #region CreateUnitPriceKindToStackAreaEntity
        /// <summary>
        /// 単価区分集積場所の組み合わせをDBに登録するために必要なEntityを作成します。
        /// </summary>
        /// <returns></returns>
        private IEnumerable<UnitPriceKindToStackAreaDBEntity> CreateUnitPriceKindToStackAreaEntity() {
            List<UnitPriceKindToStackAreaDBEntity> entities = new List<UnitPriceKindToStackAreaDBEntity>();
            // One row per registered stack area, carrying its orderer category code and name; an
            // empty list gives an empty result.
            foreach (var item in RegisteredStackAreas.Value) {
                UnitPriceKindToStackAreaDBEntity entity = new UnitPriceKindToStackAreaDBEntity();
                entity.UnitPriceDistrictCode = SelectedUnitPriceDistrict.Value.Key;
                entity.UnitPriceYear = SelectedUnitPriceYears.Value.Year;
                entity.UnitPriceMonth = SelectedUnitPriceYears.Value.Month;
                entity.UnitPriceRevision = SelectedUnitPriceYears.Value.Revision;
                entity.StackAreaYear = item.StackAreaYear;
                entity.StackAreaMonth = item.StackAreaMonth;
                entity.StackAreaRevision = item.StackAreaRevision;
                entity.StackAreaOrdererCategoryCode = item.StackAreaOrdererCategoryCode;
                entity.StackAreaOrdererCategoryName = item.StackAreaOrdererCategoryName;
                entities.Add(entity);
            }
            return entities;
        }
        #endregion

        #region CreateUnitPriceKindToCorrectionEntity

        /// <summary>
        /// 単価区分運賃補正の組み合わせをDBに登録するために必要なEntityを作成します。
        /// </summary>
        /// <returns></returns>
        private IEnumerable<UnitPriceKindToCorrectionDBEntity> CreateUnitPriceKindToCorrectionEntity() {
            List<UnitPriceKindToCorrectionDBEntity> entities = new List<UnitPriceKindToCorrectionDBEntity>();
            // Correction items expose plain Year, Month and Revision, which are copied into the
            // Correction-prefixed columns.
            foreach (var item in RegisteredCorrections.Value) {
                UnitPriceKindToCorrectionDBEntity entity = new UnitPriceKindToCorrectionDBEntity();
                entity.UnitPriceDistrictCode = SelectedUnitPriceDistrict.Value.Key;
                entity.UnitPriceYear = SelectedUnitPriceYears.Value.Year;
                entity.UnitPriceMonth = SelectedUnitPriceYears.Value.Month;
                entity.UnitPriceRevision = SelectedUnitPriceYears.Value.Revision;
                entity.CorrectionYear = item.Year;
                entity.CorrectionMonth = item.Month;
                entity.CorrectionRevision = item.Revision;
                entities.Add(entity);
            }
            return entities;
        }
        #endregion

        #region CreateUnitPriceKindToSiteClosingCorrectionEntity

        /// <summary>
        /// 単価区分現場閉所補正の組み合わせをDBに登録するために必要なEntityを作成します。
        /// </summary>
        /// <returns></returns>
        private IEnumerable<UnitPriceKindToSiteClosingCorrectionDBEntity> CreateUnitPriceKindToSiteClosingCorrectionEntity() {
            List<UnitPriceKindToSiteClosingCorrectionDBEntity> entities = new List<UnitPriceKindToSiteClosingCorrectionDBEntity>();
            // One row per registered site closing correction, with the same key prefix as the
            // other Create methods.
            foreach (var item in RegisteredSiteClosingCorrections.Value) {
                UnitPriceKindToSiteClosingCorrectionDBEntity entity = new UnitPriceKindToSiteClosingCorrectionDBEntity() {
                    UnitPriceDistrictCode = SelectedUnitPriceDistrict.Value.Key,
                    UnitPriceYear = SelectedUnitPriceYears.Value.Year,
                    UnitPriceMonth = SelectedUnitPriceYears.Value.Month,
                    UnitPriceRevision = SelectedUnitPriceYears.Value.Revision,
                    SiteClosingCorrectionYear = item.SiteClosingCorrectionYear,
                    SiteClosingCorrectionMonth = item.SiteClosingCorrectionMonth,
                    SiteClosingCorrectionRevision = item.SiteClosingCorrectionRevision,
                    SiteClosingCorrectionOrdererCategoryCode = item.SiteClosingCorrectionOrdererCategoryCode,
                    SiteClosingCorrectionOrdererCategoryName = item.SiteClosingCorrectionOrdererCategoryName,
                };
                entities.Add(entity);
            }
            // The entities are returned as an array copy rather than the list itself.
            return entities.ToArray();
        }
        #endregion

        #region CreateUnitPriceKindToExpenseKindAggregateEntity

        /// <summary>
        /// 単価区分経費区分集計の組み合わせをDBに登録するために必要なEntityを作成します。
        /// </summary>
        /// <returns></returns>
        private IEnumerable<UnitPriceKindToExpenseKindAggregateDBEntity> CreateUnitPriceKindToExpenseKindAggregateEntity() {
            List<UnitPriceKindToExpenseKindAggregateDBEntity> entities = new List<UnitPriceKindToExpenseKindAggregateDBEntity>();
            // Aggregate items expose plain Year, Month and Revision, which are copied into the
            // ExpenseKindAggregate-prefixed columns.
            foreach (var item in RegisteredExpenseKindAggregates.Value) {
                UnitPriceKindToExpenseKindAggregateDBEntity entity = new UnitPriceKindToExpenseKindAggregateDBEntity();
                entity.UnitPriceDistrictCode = SelectedUnitPriceDistrict.Value.Key;
                entity.UnitPriceYear = SelectedUnitPriceYears.Value.Year;
                entity.UnitPriceMonth = SelectedUnitPriceYears.Value.Month;
                entity.UnitPriceRevision = SelectedUnitPriceYears.Value.Revision;
                entity.ExpenseKindAggregateYear = item.Year;
                entity.ExpenseKindAggregateMonth = item.Month;
                entity.ExpenseKindAggregateRevision = item.Revision;
                entities.Add(entity);
            }
            return entities;
        }
        #endregion

        #region CreateUnitPriceKindToReportEntity
        /// <summary>
        /// 単価区分帳票の組み合わせをDBに登録するために必要なEntityを作成します。
        /// </summary>
        /// <returns></returns>
        private IEnumerable<UnitPriceKindToReportDBEntity> CreateUnitPriceKindToReportEntity() {
            // 単価区分に属する帳票を探す
            List<UnitPriceKindToReportDBEntity> entities = new List<UnitPriceKindToReportDBEntity>();
            // Reports are numbered by their position in RegisteredReports, starting from 1.
            short priority = 1;
            foreach (var item in RegisteredReports.Value) {
                // Priority takes the counter value before it is incremented below. Three reports
                // in list order therefore get priorities 1, 2 and 3.
                UnitPriceKindToReportDBEntity entity = new UnitPriceKindToReportDBEntity() {
                    UnitPriceDistrictCode = SelectedUnitPriceDistrict.Value.Key,
                    UnitPriceYear = SelectedUnitPriceYears.Value.Year,
                    UnitPriceMonth = SelectedUnitPriceYears.Value.Month,
                    UnitPriceRevision = SelectedUnitPriceYears.Value.Revision,
                    ReportYear = item.ReportYear,
                    ReportMonth= item.ReportMonth,
                    ReportRevision = item.ReportRevision,
                    ReportCategoryCode = item.ReportCategoryCode,
                    ReportCategoryName = item.ReportCategoryName,
                    Priority = priority,
                };
                entities.Add(entity);

                // The counter is incremented only after the row is added, so each following report
                // gets the next number.
                priority++;
            }
            return entities;
        }
        #endregion

        #region GetUnitPriceDistricts

        /// <summary>
        /// 単価区分一覧を取得し、区分一覧内の該当する単価区分を表示します。
        /// </summary>
        private void GetUnitPriceDistricts() {
            // The years list is emptied first, so the years of a previously chosen district do not
            // stay on screen while the districts reload.
            UnitPriceYears.Value.Clear();

            // Count() below enumerates whatever the model's Get returns.
            var entities = new Models.UnitPriceDistrictModel().Get();
            if (entities.Count() == 0) {
                // With no districts, the bound collection is set to null instead of being cleared.
                // A binding therefore sees no collection at all.
                UnitPriceDistricts.Value = null; 
                return;
            }
            // Each district becomes a key/value item holding its code and name; the code is what
            // later methods read back as Key.
            UnitPriceDistricts.Value = new System.Collections.ObjectModel.ObservableCollection<Common.ViewModels.Controls.KeyValueListViewModel>(entities
                .Select(
                    x => new Common.ViewModels.Controls.KeyValueListViewModel(x.UnitPriceDistrictCode, x.UnitPriceDistrictName)
                ));
        }

        /// <summary>
        /// 選択した単価区分の単価年月を取得し、一覧内の該当する単価年月を表示します。
        /// </summary>
        private void GetUnitPriceYears() {
            // With no district chosen, nothing is loaded and the current years list is left as it
            // is.
            if (SelectedUnitPriceDistrict.Value == null) {
                return;
            }

            // This local variable shares its name with the property, so the property is reached
            // through this. below.
            var UnitPriceYears = new Models.UnitPriceYearsModel().Get(SelectedUnitPriceDistrict.Value.Key);
            if (UnitPriceYears.Count() == 0) {
                // With no years for the district, the existing collection is emptied in place
                // rather than replaced.
                this.UnitPriceYears.Value.Clear(); return;
            }
            // Each entry holds year, month and revision, which the other methods read back as
            // Year, Month and Revision through SelectedUnitPriceYears.
            this.UnitPriceYears.Value = new System.Collections.ObjectModel.ObservableCollection<Common.ViewModels.Controls.YearsListViewModel>(
                UnitPriceYears.Select(
                    x => new Common.ViewModels.Controls.YearsListViewModel(x.UnitPriceYear, x.UnitPriceMonth, x.UnitPriceRevision)
                ));
            return;
        }

        /// <summary>
        /// 指定した単価区分に属する時の基準単価の一覧を取得し、一覧に表示します。
        /// </summary>
        private void GetUnitPriceKindsToBasicUnitPrices() {
            // Both a district and a unit price year/month/revision are needed, because the model
            // is built from that four-part key.
            if (SelectedUnitPriceDistrict.Value == null) {
                return;
            }
            if (SelectedUnitPriceYears.Value == null) {
                return;
            }

            // A new model is created for each call and given the district code with year, month
            // and revision.
            var UnitPriceKindToBasicUnitPrices = new Models.RegistrationUnitPriceKindModel(
                    SelectedUnitPriceDistrict.Value.Key,
                    SelectedUnitPriceYears.Value.Year, SelectedUnitPriceYears.Value.Month, SelectedUnitPriceYears.Value.Revision
                )
                .GetUnitPriceKindsToBasicUnitPrices();

            // An empty result clears the list in place, so the view shows no basic unit prices for
            // this selection.
            if (UnitPriceKindToBasicUnitPrices.Count() == 0) {
                RegisteredBasicUnitPrices.Value.Clear();
                return;
            }
            // The loaded rows replace the collection wholesale with new list item view models
            // built from each row's year, month, revision, category code and name.
            RegisteredBasicUnitPrices.Value = new System.Collections.ObjectModel.ObservableCollection<Controls.UnitPriceKindToBasicUnitPriceListItemViewModel>(
                UnitPriceKindToBasicUnitPrices.Select(
                    x => new Controls.UnitPriceKindToBasicUnitPriceListItemViewModel(x.BasicUnitPriceYear, x.BasicUnitPriceMonth, x.BasicUnitPriceRevision, x.BasicUnitPriceCategoryCode, x.BasicUnitPriceCategoryName)
                ));
            return;
        }

        /// <summary>
        /// 指定した単価区分に属する時の機械損料の一覧を取得し、一覧に表示します。
        /// </summary>
        private void GetUnitPriceKindsToMachineLosses() {
            if (SelectedUnitPriceDistrict.Value == null) {
                return;
            }
            if (SelectedUnitPriceYears.Value == null) {
                return;
            }

            // The model is built from the same four-part key as the other loads.
            var MachineLosses = new Models.RegistrationUnitPriceKindModel(
                    SelectedUnitPriceDistrict.Value.Key,
                    SelectedUnitPriceYears.Value.Year, SelectedUnitPriceYears.Value.Month, SelectedUnitPriceYears.Value.Revision
                )
                .GetUnitPriceKindsToMachineLosses();

            // This model call returns a single record or null, not a sequence. Null clears the
            // list.
            if (MachineLosses == null) {
                RegisteredMachineLosses.Value.Clear();
                return;
            }

            // The single record is wrapped in a one-item collection, so after this load
            // RegisteredMachineLosses holds at most one entry.
            RegisteredMachineLosses.Value = new System.Collections.ObjectModel.ObservableCollection<Controls.UnitPriceKindToMachineLossListItemViewModel>(new Controls.UnitPriceKindToMachineLossListItemViewModel[] {
                new Controls.UnitPriceKindToMachineLossListItemViewModel(MachineLosses.MachineLossYear, MachineLosses.MachineLossMonth, MachineLosses.MachineLossRevision, MachineLosses.MachineLossCategoryCode, MachineLosses.MachineLossCategoryName) });
            return;
        }

        /// <summary>
        /// 指定した単価区分に属する時の単価表規格の一覧を取得し、一覧に表示します。
        /// </summary>
        private void GetUnitPriceKindsToPriceTableStandards() {
            if (SelectedUnitPriceDistrict.Value == null) {
                return;
            }
            if (SelectedUnitPriceYears.Value == null) {
                return;
            }

            // This loads the distinct standards for the selection; it supplies the choices from
            // which SelectedPriceTableStandard is picked.
            var PriceTableStandards = new Models.RegistrationUnitPriceKindModel(
                    SelectedUnitPriceDistrict.Value.Key,
                    SelectedUnitPriceYears.Value.Year, SelectedUnitPriceYears.Value.Month, SelectedUnitPriceYears.Value.Revision
                )
                .GetUnitPriceKindsToPriceTableStandards();

            // An empty result clears the standards list in place.
            if (PriceTableStandards.Count() == 0) {
                this.PriceTableStandards.Value.Clear();
                return;
            }

            // Standards keep only year, month and revision; these three values are what
            // ExtractUnitPriceKindsToPriceTables compares.
            this.PriceTableStandards.Value = new System.Collections.ObjectModel.ObservableCollection<Common.ViewModels.Controls.YearsListViewModel>(
                PriceTableStandards.Select(
                    x => new Common.ViewModels.Controls.YearsListViewModel(x.PriceTableStandardYear, x.PriceTableStandardMonth, x.PriceTableStandardRevision)
                ));
            return;
        }

        /// <summary>
        /// 指定した単価区分に属する時の単価表の一覧を取得し、一覧に表示します。
        /// </summary>
        private void GetUnitPriceKindsToPriceTables() {
            if (SelectedUnitPriceDistrict.Value == null) {
                return;
            }
            if (SelectedUnitPriceYears.Value == null) {
                return;
            }

            var PriceTables = new Models.RegistrationUnitPriceKindModel(
                    SelectedUnitPriceDistrict.Value.Key,
                    SelectedUnitPriceYears.Value.Year, SelectedUnitPriceYears.Value.Month, SelectedUnitPriceYears.Value.Revision
                )
                .GetUnitPriceKindsToPriceTables();

            // The filtered list is emptied on every reload, so tables of a previous selection do
            // not remain until ExtractUnitPriceKindsToPriceTables runs again.
            RegisteredPriceTableStandards.Value.Clear();

            if (PriceTables.Count() == 0) {
                AllRegisteredPriceTableStandards.Value.Clear();
                return;
            }

            // All price tables for all standards are kept here.
            // CreateUnitPriceKindToPriceTableEntity saves from this list.
            AllRegisteredPriceTableStandards.Value = new System.Collections.ObjectModel.ObservableCollection<Controls.UnitPriceKindToPriceTableListItemViewModel>(
                PriceTables.Select(
                    x => new Controls.UnitPriceKindToPriceTableListItemViewModel(x.PriceTableStandardYear, x.PriceTableStandardMonth, x.PriceTableStandardRevision, x.PriceTableYear, x.PriceTableMonth, x.PriceTableRevision, x.PriceTableOrdererCategoryCode, x.PriceTableOrdererCategoryName)
                ));
            return;
        }

        /// <summary>
        /// This filters the already loaded price tables down to those of the selected standard
        /// without querying the database again.
        /// </summary>
        private void ExtractUnitPriceKindsToPriceTables() {
            if (SelectedUnitPriceDistrict.Value == null) {
                return;
            }
            if (SelectedUnitPriceYears.Value == null) {
                return;
            }
            // With nothing loaded there is nothing to filter. The filtered list was already
            // emptied when GetUnitPriceKindsToPriceTables ran.
            if (!AllRegisteredPriceTableStandards.Value.Any()) {
                return;
            }
            if (SelectedPriceTableStandard.Value == null) {
                return;
            }

            // A table matches only if year, month and revision all equal the selected standard's.
            // For instance, a table with the same year and month but revision 2, when revision 1
            // is selected, is excluded. ToArray runs the filter once, so the count and the copy
            // below use the same result.
            var entities = AllRegisteredPriceTableStandards.Value.Where(x =>
                x.PriceTableStandardYear == SelectedPriceTableStandard.Value.Year && x.PriceTableStandardMonth == SelectedPriceTableStandard.Value.Month && x.PriceTableStandardRevision == SelectedPriceTableStandard.Value.Revision)
                .ToArray();
            // When no table belongs to the selected standard, the filtered list is emptied.
            if (entities.Count() == 0) {
                RegisteredPriceTableStandards.Value.Clear();
                return;
            }

            // The matches are copied into new item view models. These are separate objects from
            // the ones held in AllRegisteredPriceTableStandards, which is the list the save path
            // reads.
            RegisteredPriceTableStandards.Value = new System.Collections.ObjectModel.ObservableCollection<Controls.UnitPriceKindToPriceTableListItemViewModel>(
                entities.Select(
                    x => new Controls.UnitPriceKindToPriceTableListItemViewModel(x.PriceTableStandardYear, x.PriceTableStandardMonth, x.PriceTableStandardRevision, x.PriceTableYear, x.PriceTableMonth, x.PriceTableRevision, x.PriceTableOrdererCategoryCode, x.PriceTableOrdererCategoryName)
                ));
            return;
        }
        /// <summary>
        /// 指定した単価区分に属する時の経費区分の一覧を取得し、一覧に表示します。
        /// </summary>
        private void GetUnitPriceKindsToExpenseKinds() {
            if (SelectedUnitPriceDistrict.Value == null) {
                return;
            }
            if (SelectedUnitPriceYears.Value == null) {
                return;
            }

            // The model is built from the same four-part key as the other loads.
            var ExpenseKinds = new Models.RegistrationUnitPriceKindModel(
                    SelectedUnitPriceDistrict.Value.Key,
                    SelectedUnitPriceYears.Value.Year, SelectedUnitPriceYears.Value.Month, SelectedUnitPriceYears.Value.Revision
                )
                .GetUnitPriceKindsToExpenseKinds();

            // An empty result clears the expense kinds list in place.
            if (ExpenseKinds.Count() == 0) {
                this.RegisteredExpenseKinds.Value.Clear();
                return;
            }
            // The order the model returns is kept here. CreateUnitPriceKindToExpenseKindEntity
            // marks the first entry of this list as the default.
            RegisteredExpenseKinds.Value = new System.Collections.ObjectModel.ObservableCollection<Controls.UnitPriceKindToExpenseKindListItemViewModel>(
                ExpenseKinds.Select(
                    x => new Controls.UnitPriceKindToExpenseKindListItemViewModel(x.ExpenseKindYear, x.ExpenseKindMonth, x.ExpenseKindRevision, x.ExpenseKindCategoryCode, x.ExpenseKindCategoryName)
                ));
            return;
        }

        /// <summary>
        /// 指定した単価区分に属する時の集積場所の一覧を取得し、一覧に表示します。
        /// </summary>
        private void GetUnitPriceKindsToStackAreas() {
            if (SelectedUnitPriceDistrict.Value == null) {
                return;
            }
            if (SelectedUnitPriceYears.Value == null) {
                return;
            }

            // The model is built from the same four-part key as the other loads.
            var StackAreas = new Models.RegistrationUnitPriceKindModel(
                    SelectedUnitPriceDistrict.Value.Key,
                    SelectedUnitPriceYears.Value.Year, SelectedUnitPriceYears.Value.Month, SelectedUnitPriceYears.Value.Revision
                )
                .GetUnitPriceKindsToStackAreas();

            // Like machine losses, this model call returns a single record or null, and null
            // clears the list.
            if (StackAreas == null) {
                RegisteredStackAreas.Value.Clear();
                return;
            }

            // The single record is wrapped in a one-item collection, so after this load
            // RegisteredStackAreas holds at most one entry.
            RegisteredStackAreas.Value = new System.Collections.ObjectModel.ObservableCollection<Controls.UnitPriceKindToStackAreaListItemViewModel>(new Controls.UnitPriceKindToStackAreaListItemViewModel[] { 
                new Controls.UnitPriceKindToStackAreaListItemViewModel(StackAreas.StackAreaYear, StackAreas.StackAreaMonth, StackAreas.StackAreaRevision, StackAreas.StackAreaOrdererCategoryCode, StackAreas.StackAreaOrdererCategoryName) });
            return;
        }
        #endregion
    }
}
