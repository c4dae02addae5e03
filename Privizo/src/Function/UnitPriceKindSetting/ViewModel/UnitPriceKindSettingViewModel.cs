/*
 * Runs the dialog for choosing a project's unit-price category as a cascade of levels: work
 * classification, the client's prefecture, the client, the price district, the year, the month and
 * the revision. When one level changes, its handler clears every list and selection below it. It
 * then calls that level's Set method, which queries a database library with the keys chosen above.
 * Each Set method preselects the entry equal to the project's stored value, read from
 * App.RpConstructionManager, so a stored setting is chosen again level by level. OK and Cancel
 * both end in the Close callback, and Dispose releases the CompositeDisposable.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Privizo.Function.UnitPriceKindSetting.ViewModel
{
    public class UnitPriceKindSettingViewModel : BindableBase, IDisposable
    {
        /// <summary>
        /// 決定ボタン
        /// </summary>
        public ReactiveCommand RcOKButton { get; }
        /// <summary>
        /// キャンセルボタン
        /// </summary>
        public ReactiveCommand RcCancelButton { get; }

        /// <summary>
        /// 決定ボタン押下
        /// </summary>
        public void OnOKButton()
        {
            // Close must be assigned before either button runs, because invoking a null Action
            // throws NullReferenceException.
            Close(true);
        }
        /// <summary>
        /// キャンセルボタン押下
        /// </summary>
        public void OnCancelButton()
        {
            Close(false);
        }

        /// <summary>
        /// Receives true only from OnOKButton and false only from OnCancelButton, so the dialog's
        /// result is exactly that bool.
        /// </summary>
        public Action<bool> Close { get; set; }

        public bool IsBusinessClassificationTypeVisible { get; private set; }
        /// <summary>
        /// 工事分類（建築、土木）の選択制御
        /// </summary>
        public ReactiveProperty<BusinessClassificationType> RpBusinessClassificationType { get; set; }
        public ReactiveProperty<bool> RpIsCivilEngineeringWorkSettingBusinessClassificationType { get; set; }
        /// <summary>
        /// 発注者都道府県
        /// </summary>
        public ReactivePropertySlim<List<UnitPriceKindSettingListItemViewModel>> RpLicenseDistricts { get; }
        /// <summary>
        /// Holds the chosen prefecture, which must be an element of RpLicenseDistricts. Null means
        /// nothing is chosen, and the handler then leaves every level below empty.
        /// </summary>
        public ReactivePropertySlim<UnitPriceKindSettingListItemViewModel> RpSelectedLicenseDistrict { get; }
        /// <summary>
        /// 発注者
        /// </summary>
        public ReactivePropertySlim<List<UnitPriceKindSettingOrdererListItemViewModel>> RpOrderers { get; }
        public ReactivePropertySlim<UnitPriceKindSettingOrdererListItemViewModel> RpSelectedOrderer { get; } 

        /// <summary>
        /// 単価地区
        /// </summary>
        public ReactivePropertySlim<List<UnitPriceKindSettingListItemViewModel>> RpUnitPriceDistricts { get; }
        public ReactivePropertySlim<UnitPriceKindSettingListItemViewModel> RpSelectedUnitPriceDistrict { get; }
        /// <summary>
        /// 単価年度
        /// </summary>
        public ReactivePropertySlim<List<UnitPriceKindSettingYearsListItemViewModel>> RpUnitPriceYears { get; private set; }
        public ReactivePropertySlim<UnitPriceKindSettingYearsListItemViewModel> RpSelectedUnitPriceYear { get; private set; }
        /// <summary>
        /// 単価月
        /// </summary>
        public ReactivePropertySlim<IEnumerable<UnitPriceKindSettingMonthsListItemViewModel>> RpUnitPriceMonths { get; private set; }
        /// <summary>
        /// Months and revisions are typed as IEnumerable, but the Get methods always assign a List,
        /// so Any and First enumerate data that is already in memory.
        /// </summary>
        public ReactivePropertySlim<UnitPriceKindSettingMonthsListItemViewModel> RpSelectedUnitPriceMonth { get; private set; }
        /// <summary>
        /// 単価改定
        /// </summary>
        public ReactivePropertySlim<IEnumerable<UnitPriceKindSettingRevisionsListItemViewModel>> RpUnitPriceRevisions { get; private set; }
        /// <summary>
        /// The Required rule treats a null revision as invalid and gives this message. A revision
        /// is the last link of the cascade, so any cleared level above leaves it null.
        /// </summary>
        [Required(ErrorMessage = "※単価区分を選択してください。")]
        public ReactiveProperty<UnitPriceKindSettingRevisionsListItemViewModel> RpSelectedUnitPriceRevision { get; private set; }

        public ReactiveProperty<bool> RpAlert { get; private set; }

        public ReactiveProperty<string> RpErrorMessage { get; private set; }

        /// <summary>
        /// Starts the cascade from the open estimate's classification, each level preselecting the
        /// estimate's value; OK needs a revision.
        /// </summary>
        public UnitPriceKindSettingViewModel()
        {
            this.Disposable = new CompositeDisposable();
            this.RpLicenseDistricts = new ReactivePropertySlim<List<UnitPriceKindSettingListItemViewModel>>();
            this.RpSelectedLicenseDistrict = new ReactivePropertySlim<UnitPriceKindSettingListItemViewModel>();
            this.RpOrderers = new ReactivePropertySlim<List<UnitPriceKindSettingOrdererListItemViewModel>>();
            this.RpSelectedOrderer = new ReactivePropertySlim<UnitPriceKindSettingOrdererListItemViewModel>();
            this.RpUnitPriceDistricts = new ReactivePropertySlim<List<UnitPriceKindSettingListItemViewModel>>();
            this.RpSelectedUnitPriceDistrict = new ReactivePropertySlim<UnitPriceKindSettingListItemViewModel>();
            this.RpUnitPriceYears = new ReactivePropertySlim<List<UnitPriceKindSettingYearsListItemViewModel>>();
            this.RpSelectedUnitPriceYear = new ReactivePropertySlim<UnitPriceKindSettingYearsListItemViewModel>();
            this.RpUnitPriceMonths = new ReactivePropertySlim<IEnumerable<UnitPriceKindSettingMonthsListItemViewModel>>();
            this.RpSelectedUnitPriceMonth = new ReactivePropertySlim<UnitPriceKindSettingMonthsListItemViewModel>();
            this.RpUnitPriceRevisions = new ReactivePropertySlim<IEnumerable<UnitPriceKindSettingRevisionsListItemViewModel>>();
            this.RpSelectedUnitPriceRevision = new ReactiveProperty<UnitPriceKindSettingRevisionsListItemViewModel>().SetValidateAttribute(() => this.RpSelectedUnitPriceRevision);
            this.RpAlert = this.RpSelectedUnitPriceRevision.ObserveHasErrors.Select(x => !x).ToReactiveProperty();
            this.RpErrorMessage = this.RpSelectedUnitPriceRevision.ObserveErrorChanged
                .Select(x => x == null ? null : string.Join(Environment.NewLine, x.OfType<string>()))
                .ToReactiveProperty();

            this.RcOKButton = this.RpAlert.ToReactiveCommand().WithSubscribe(OnOKButton).AddTo(this.Disposable);
            this.RcCancelButton = new ReactiveCommand().WithSubscribe(OnCancelButton).AddTo(this.Disposable);

            this.IsBusinessClassificationTypeVisible = GetLicenseDistricts((short)BusinessClassificationType.CivilEngineeringWork).Any()
                && GetLicenseDistricts((short)BusinessClassificationType.ConstructionWork).Any();
            this.RpBusinessClassificationType = new ReactiveProperty<BusinessClassificationType>(App.RpConstructionManager.Value.Construction.BusinessClassificationType.Value);
            this.RpIsCivilEngineeringWorkSettingBusinessClassificationType = this.RpBusinessClassificationType.Select(x => x == BusinessClassificationType.CivilEngineeringWork).ToReactiveProperty();

            this.RpBusinessClassificationType.PropertyChanged += BusinessClassificationType_PropertyChanged;
            this.RpSelectedLicenseDistrict.PropertyChanged += SelectedLicenseDistrict_PropertyChanged;
            this.RpSelectedOrderer.PropertyChanged += SelectedOrderer_PropertyChanged;
            this.RpSelectedUnitPriceDistrict.PropertyChanged += SelectedUnitPriceDistrict_PropertyChanged;
            this.RpSelectedUnitPriceYear.PropertyChanged += SelectedUnitPriceYear_PropertyChanged;
            this.RpSelectedUnitPriceMonth.PropertyChanged += SelectedUnitPriceMonth_PropertyChanged;

            this.SetLicenseDistricts((short)this.RpBusinessClassificationType.Value);
        }

        /// <summary>
        /// Restarts the whole cascade. All six list and selection pairs are cleared from the top
        /// down. The classification enum is then cast to short and used as the project kind code
        /// for reloading the prefectures.
        /// </summary>
        private void BusinessClassificationType_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RpLicenseDistricts.Value = null;
            RpSelectedLicenseDistrict.Value = null;
            RpOrderers.Value = null;
            RpSelectedOrderer.Value = null;
            RpUnitPriceDistricts.Value = null;
            RpSelectedUnitPriceDistrict.Value = null;
            RpUnitPriceYears.Value = null;
            RpSelectedUnitPriceYear.Value = null;
            RpUnitPriceMonths.Value = null;
            RpSelectedUnitPriceMonth.Value = null;
            RpUnitPriceRevisions.Value = null;
            RpSelectedUnitPriceRevision.Value = null;

            SetLicenseDistricts((short)RpBusinessClassificationType.Value);
        }

        /// <summary>
        /// Clears the lower levels before testing for null. Deselecting a prefecture therefore
        /// still empties the client, district, year, month and revision, instead of leaving choices
        /// from the old prefecture.
        /// </summary>
        private void SelectedLicenseDistrict_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RpOrderers.Value = null;
            RpSelectedOrderer.Value = null;
            RpUnitPriceDistricts.Value = null;
            RpSelectedUnitPriceDistrict.Value = null;
            RpUnitPriceYears.Value = null;
            RpSelectedUnitPriceYear.Value = null;
            RpUnitPriceMonths.Value = null;
            RpSelectedUnitPriceMonth.Value = null;
            RpUnitPriceRevisions.Value = null;
            RpSelectedUnitPriceRevision.Value = null;

            if (RpSelectedLicenseDistrict.Value == null)
            {
                return;
            }

            SetOrderers(RpSelectedLicenseDistrict.Value.Key);
        }

        /// <summary>
        /// Same clearing pattern one level lower. The client's Key, not its display name, is the
        /// code passed on to look up price districts.
        /// </summary>
        private void SelectedOrderer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RpUnitPriceDistricts.Value = null;
            RpSelectedUnitPriceDistrict.Value = null;
            RpUnitPriceYears.Value = null;
            RpSelectedUnitPriceYear.Value = null;
            RpUnitPriceMonths.Value = null;
            RpSelectedUnitPriceMonth.Value = null;
            RpUnitPriceRevisions.Value = null;
            RpSelectedUnitPriceRevision.Value = null;

            if (RpSelectedOrderer.Value == null)
            {
                return;
            }

            SetUnitPriceDistricts(RpSelectedOrderer.Value.Key);
        }

        /// <summary>
        /// Years depend only on the district code, so only the district selection has to be present
        /// here.
        /// </summary>
        private void SelectedUnitPriceDistrict_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RpUnitPriceYears.Value = null;
            RpSelectedUnitPriceYear.Value = null;
            RpUnitPriceMonths.Value = null;
            RpSelectedUnitPriceMonth.Value = null;
            RpUnitPriceRevisions.Value = null;
            RpSelectedUnitPriceRevision.Value = null;

            if (RpSelectedUnitPriceDistrict.Value == null)
            {
                return;
            }

            SetUnitPriceYears(RpSelectedUnitPriceDistrict.Value.Key);
        }

        /// <summary>
        /// Months are queried by district and year together, so both selections are checked. If the
        /// district was cleared, the year alone cannot drive the query.
        /// </summary>
        private void SelectedUnitPriceYear_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RpUnitPriceMonths.Value = null;
            RpSelectedUnitPriceMonth.Value = null;
            RpUnitPriceRevisions.Value = null;
            RpSelectedUnitPriceRevision.Value = null;

            if (RpSelectedUnitPriceDistrict.Value == null || RpSelectedUnitPriceYear.Value == null)
            {
                return;
            }

            SetUnitPriceMonths(RpSelectedUnitPriceDistrict.Value.Key, RpSelectedUnitPriceYear.Value.Year);
        }

        /// <summary>
        /// Revisions need all three keys: district, year and month. A missing one stops the cascade
        /// here with the revision left null.
        /// </summary>
        private void SelectedUnitPriceMonth_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RpUnitPriceRevisions.Value = null;
            RpSelectedUnitPriceRevision.Value = null;

            if (RpSelectedUnitPriceDistrict.Value == null || RpSelectedUnitPriceYear.Value == null || RpSelectedUnitPriceMonth.Value == null)
            {
                return;
            }

            SetUnitPriceRevisions(RpSelectedUnitPriceDistrict.Value.Key, RpSelectedUnitPriceYear.Value.Year, RpSelectedUnitPriceMonth.Value.Month);
        }

        #region "発注者都道府県の選択"
        /// <summary>
        /// Clears only the lists below, because the handlers have already cleared the selections.
        /// It then selects the prefecture whose Key equals the project's LicenseDistrictCode. If no
        /// entry matches, the selection keeps its value, which is null after
        /// BusinessClassificationType_PropertyChanged.
        /// </summary>
        private void SetLicenseDistricts(short projectKindCode)
        {
            RpOrderers.Value = null;
            RpUnitPriceDistricts.Value = null;
            RpUnitPriceYears.Value = null;
            RpUnitPriceMonths.Value = null;
            RpUnitPriceRevisions.Value = null;

            RpLicenseDistricts.Value = GetLicenseDistricts(projectKindCode);
            if (RpLicenseDistricts.Value.Any())
            {
                if (RpLicenseDistricts.Value.Any(x => x.Key == App.RpConstructionManager.Value.Construction.LicenseDistrictCode.Value))
                {
                    RpSelectedLicenseDistrict.Value = RpLicenseDistricts.Value.First(x => x.Key == App.RpConstructionManager.Value.Construction.LicenseDistrictCode.Value);
                }
            }
        }

        /// <summary>
        /// The library is opened for this one query and disposed on return. ToList materialises the
        /// rows while it is still open. The third constructor argument is true only for the row
        /// whose code equals the project's stored prefecture code.
        /// </summary>
        private List<UnitPriceKindSettingListItemViewModel> GetLicenseDistricts(short projectKindCode)
        {
            using (var libLicenseDistrict = new LicenseDistrictDBLibrary())
            {
                return libLicenseDistrict.SelectList(projectKindCode).Select(x => new UnitPriceKindSettingListItemViewModel(x.LicenseDistrictCode, x.LicenseDistrictName, (x.LicenseDistrictCode == App.RpConstructionManager.Value.Construction.LicenseDistrictCode.Value))).ToList();
            }
        }
        #endregion
        #region "発注者の選択"
        /// <summary>
        /// Same pattern as SetLicenseDistricts, matching on the project's OrdererCode. The first
        /// match is taken if several entries share that Key.
        /// </summary>
        private void SetOrderers(string licenseDistrictCode)
        {
            RpUnitPriceDistricts.Value = null;
            RpUnitPriceYears.Value = null;
            RpUnitPriceMonths.Value = null;
            RpUnitPriceRevisions.Value = null;

            RpOrderers.Value = GetOrderers(licenseDistrictCode);
            if (RpOrderers.Value.Any())
            {
                if (RpOrderers.Value.Any(x => x.Key == App.RpConstructionManager.Value.Construction.OrdererCode.Value))
                {
                    RpSelectedOrderer.Value = RpOrderers.Value.First(x => x.Key == App.RpConstructionManager.Value.Construction.OrdererCode.Value);
                }
            }
        }

        private List<UnitPriceKindSettingOrdererListItemViewModel> GetOrderers(string licenseDistrictCode)
        {
            using (var libOrderer = new OrdererDBLibrary())
            {
                // Besides code, name and the match flag, each client entry carries that client's
                // DefaultStackViewType and DefaultStackFixLevel from the row.
                return libOrderer.SelectList(licenseDistrictCode).Select(x => new UnitPriceKindSettingOrdererListItemViewModel(x.OrdererCode, x.OrdererName, x.DefaultStackViewType, x.DefaultStackFixLevel, (x.OrdererCode == App.RpConstructionManager.Value.Construction.OrdererCode.Value))).ToList();
            }
        }
        #endregion
        #region "単価地区の選択"
        /// <summary>
        /// Preselects the district equal to the project's UnitPriceDistrictCode whenever it appears
        /// in this client's list. The check does not depend on which client or prefecture is
        /// chosen.
        /// </summary>
        private void SetUnitPriceDistricts(string ordererCode)
        {
            RpUnitPriceYears.Value = null;
            RpUnitPriceMonths.Value = null;
            RpUnitPriceRevisions.Value = null;

            RpUnitPriceDistricts.Value = GetUnitPriceDistricts(ordererCode);
            if (RpUnitPriceDistricts.Value.Any())
            {
                if (RpUnitPriceDistricts.Value.Any(x => x.Key == App.RpConstructionManager.Value.Construction.UnitPriceDistrictCode.Value))
                {
                    RpSelectedUnitPriceDistrict.Value = RpUnitPriceDistricts.Value.First(x => x.Key == App.RpConstructionManager.Value.Construction.UnitPriceDistrictCode.Value);
                }
            }
        }

        private List<UnitPriceKindSettingListItemViewModel> GetUnitPriceDistricts(string ordererCode)
        {
            using (var libUnitPriceDistrict = new UnitPriceDistrictDBLibrary())
            {
                return libUnitPriceDistrict.SelectList(ordererCode).Select(x => new UnitPriceKindSettingListItemViewModel(x.UnitPriceDistrictCode, x.UnitPriceDistrictName, (x.UnitPriceDistrictCode == App.RpConstructionManager.Value.Construction.UnitPriceDistrictCode.Value))).ToList();
            }
        }
        #endregion
        #region "単価年度の選択"
        /// <summary>
        /// Unlike the levels above, the year is preselected only when the district being loaded is
        /// the project's own. For example, with a stored district D1 and year Y, choosing district
        /// D2 that also offers Y lists Y but selects nothing.
        /// </summary>
        private void SetUnitPriceYears(string unitPriceDistrictCode)
        {
            RpUnitPriceMonths.Value = null;
            RpUnitPriceRevisions.Value = null;

            RpUnitPriceYears.Value = GetUnitPriceYears(unitPriceDistrictCode);
            if (RpUnitPriceYears.Value.Any() && unitPriceDistrictCode == App.RpConstructionManager.Value.Construction.UnitPriceDistrictCode.Value)
            {
                if (RpUnitPriceYears.Value.Any(x => x.Year == App.RpConstructionManager.Value.Construction.UnitPriceYear.UnitPriceKindYear.Value))
                {
                    RpSelectedUnitPriceYear.Value = RpUnitPriceYears.Value.First(x => x.Year == App.RpConstructionManager.Value.Construction.UnitPriceYear.UnitPriceKindYear.Value);
                }
            }
        }

        private List<UnitPriceKindSettingYearsListItemViewModel> GetUnitPriceYears(string unitPriceDistrictCode)
        {
            using (var libUnitPriceYears = new UnitPriceYearsDBLibrary())
            {
                // Rows from Select carry year, month and revision, so several rows share one year.
                // Grouping by UnitPriceYear leaves one entry per distinct year, in the order each
                // year first appears. For example, rows (Y,m1,r1), (Y,m1,r2) and (Y,m2,r1) become
                // a single Y.
                return libUnitPriceYears.Select(unitPriceDistrictCode).GroupBy(x => x.UnitPriceYear).Select(x => new UnitPriceKindSettingYearsListItemViewModel(x.Key, (unitPriceDistrictCode == App.RpConstructionManager.Value.Construction.UnitPriceDistrictCode.Value && x.Key == App.RpConstructionManager.Value.Construction.UnitPriceYear.UnitPriceKindYear.Value))).ToList();
            }
        }
        #endregion
        #region "単価月の選択"
        /// <summary>
        /// Clears only the revision list. The month is preselected only when both the district and
        /// the year equal the project's stored values.
        /// </summary>
        private void SetUnitPriceMonths(string unitPriceDistrictCode, string unitPriceYear)
        {
            RpUnitPriceRevisions.Value = null;

            RpUnitPriceMonths.Value = GetUnitPriceUnitPriceMonths(unitPriceDistrictCode, unitPriceYear);
            if (RpUnitPriceMonths.Value.Any() && unitPriceDistrictCode == App.RpConstructionManager.Value.Construction.UnitPriceDistrictCode.Value && unitPriceYear == App.RpConstructionManager.Value.Construction.UnitPriceYear.UnitPriceKindYear.Value)
            {
                if (RpUnitPriceMonths.Value.Any(x => x.Month == App.RpConstructionManager.Value.Construction.UnitPriceYear.UnitPriceKindMonth.Value))
                {
                    RpSelectedUnitPriceMonth.Value = RpUnitPriceMonths.Value.First(x => x.Month == App.RpConstructionManager.Value.Construction.UnitPriceYear.UnitPriceKindMonth.Value);
                }
            }
        }

        /// <summary>
        /// Uses the same years library with a district and year filter, then groups by
        /// UnitPriceMonth so each month appears once. The match flag needs district, year and month
        /// all equal to the stored values.
        /// </summary>
        private List<UnitPriceKindSettingMonthsListItemViewModel> GetUnitPriceUnitPriceMonths(string unitPriceDistrictCode, string unitPriceYear)
        {
            using (var libUnitPriceMonth = new UnitPriceYearsDBLibrary())
            {
                return libUnitPriceMonth.Select(unitPriceDistrictCode, unitPriceYear).GroupBy(x => x.UnitPriceMonth).Select(x => new UnitPriceKindSettingMonthsListItemViewModel(x.Key, (unitPriceDistrictCode == App.RpConstructionManager.Value.Construction.UnitPriceDistrictCode.Value && unitPriceYear == App.RpConstructionManager.Value.Construction.UnitPriceYear.UnitPriceKindYear.Value && x.Key == App.RpConstructionManager.Value.Construction.UnitPriceYear.UnitPriceKindMonth.Value))).ToList();
            }
        }
        #endregion
        #region "単価改定の選択"
        /// <summary>
        /// This is the bottom of the cascade, so nothing below needs clearing. The revision is
        /// preselected only when district, year and month all equal the stored values and the
        /// stored revision is in the list.
        /// </summary>
        private void SetUnitPriceRevisions(string unitPriceDistrictCode, string unitPriceYear, string unitPriceMonth)
        {
            RpUnitPriceRevisions.Value = GetUnitPriceRevisions(unitPriceDistrictCode, unitPriceYear, unitPriceMonth);
            if (RpUnitPriceRevisions.Value.Any() && unitPriceDistrictCode == App.RpConstructionManager.Value.Construction.UnitPriceDistrictCode.Value && unitPriceYear == App.RpConstructionManager.Value.Construction.UnitPriceYear.UnitPriceKindYear.Value && unitPriceMonth == App.RpConstructionManager.Value.Construction.UnitPriceYear.UnitPriceKindMonth.Value)
            {
                if (RpUnitPriceRevisions.Value.Any(x => x.Revision == App.RpConstructionManager.Value.Construction.UnitPriceYear.UnitPriceKindRevision.Value))
                {
                    RpSelectedUnitPriceRevision.Value = RpUnitPriceRevisions.Value.First(x => x.Revision == App.RpConstructionManager.Value.Construction.UnitPriceYear.UnitPriceKindRevision.Value);
                }
            }
        }

        private List<UnitPriceKindSettingRevisionsListItemViewModel> GetUnitPriceRevisions(string unitPriceDistrictCode, string unitPriceYear, string unitPriceMonth)
        {
            using (var libUnitPriceRevision = new UnitPriceYearsDBLibrary())
            {
                // Revisions are not grouped, so each row returned for the district, year and month
                // becomes its own entry.
                return libUnitPriceRevision.Select(unitPriceDistrictCode, unitPriceYear, unitPriceMonth).Select(x => new UnitPriceKindSettingRevisionsListItemViewModel(x.UnitPriceRevision, (unitPriceDistrictCode == App.RpConstructionManager.Value.Construction.UnitPriceDistrictCode.Value && unitPriceYear == App.RpConstructionManager.Value.Construction.UnitPriceYear.UnitPriceKindYear.Value && unitPriceMonth == App.RpConstructionManager.Value.Construction.UnitPriceYear.UnitPriceKindMonth.Value && x.UnitPriceRevision == App.RpConstructionManager.Value.Construction.UnitPriceYear.UnitPriceKindRevision.Value))).ToList();
            }
        }
        #endregion

        /// <summary>
        /// Collects disposables so that Dispose releases them all in one call.
        /// </summary>
        private CompositeDisposable Disposable { get; }
        public void Dispose()
        {
            Disposable.Dispose();
        }
        /// <summary>
        /// Dispose also runs from the finalizer. CompositeDisposable ignores a second Dispose, so
        /// an explicit Dispose followed by finalization does not throw.
        /// </summary>
        ~UnitPriceKindSettingViewModel()
        {
            this.Dispose();
        }
    }
}
