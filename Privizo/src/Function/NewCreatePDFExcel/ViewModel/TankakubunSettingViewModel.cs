/*
 * Drives a chain of dependent pick lists: business classification, license district, orderer, unit
 * price district, year, month and revision. Each *_PropertyChanged handler clears every level
 * below its own, then, if its own selection is set, calls the matching Set* method to load the
 * next list through a DB library. The license district, orderer and unit price district steps pick
 * a sole entry, or else the key saved in user settings. Years, months and revisions are only
 * listed. OK writes the three saved keys back and raises OkClick.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.Function.Common.ViewModel;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries;
using Privizo.Types;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;

namespace Privizo.Function.NewCreatePDFExcel.ViewModel
{
    /// <summary>
    /// All dialog state lives in the reactive properties below, and each list property is paired
    /// with a selected-item property one level down the chain.
    /// </summary>
    public class TankakubunSettingViewModel : BindableBase
    {
        /// <summary>
        /// Raised only by OnOkButton, after the settings have been saved.
        /// </summary>
        public event EventHandler OkClick;
        public event EventHandler CancelClick;

        public NewCreatePDFExcelDialogViewModel DialogViewModel { get; set; }

        public ReactiveCommand RcOKButton { get; }
        public ReactiveCommand RcCancelButton { get; }

        public bool IsBusinessClassificationTypeVisible { get; private set; }
        /// <summary>
        /// Its value is cast to short and used as the project kind code that filters license
        /// districts.
        /// </summary>
        public ReactiveProperty<BusinessClassificationType> RpBusinessClassificationType { get; set; }

        /// <summary>
        /// Lists are replaced as whole List instances rather than edited, so each load publishes a
        /// single value change.
        /// </summary>
        public ReactivePropertySlim<List<ListItemViewModel>> RpLicenseDistricts { get; } = new ReactivePropertySlim<List<ListItemViewModel>>(); // 公開先県
        public ReactivePropertySlim<ListItemViewModel> RpSelectedLicenseDistrict { get; } = new ReactivePropertySlim<ListItemViewModel>(); // 選択された公開先県

        public ReactivePropertySlim<List<OrdererListItemViewModel>> RpOrderers { get; } = new ReactivePropertySlim<List<OrdererListItemViewModel>>(); // 発注機関
        public ReactivePropertySlim<OrdererListItemViewModel> RpSelectedOrderer { get; } = new ReactivePropertySlim<OrdererListItemViewModel>(); // 選択された発注機関

        /// <summary>
        /// Filled only in PDF mode, when an orderer is chosen; it holds that orderer's parse-kind
        /// rows.
        /// </summary>
        public IEnumerable<PDFParserDBEntity> PDFParseKindsDatas { get; private set; } // ParseKindsテーブル

        public ReactivePropertySlim<List<ListItemViewModel>> RpUnitPriceDistricts { get; } = new ReactivePropertySlim<List<ListItemViewModel>>(); // 単価区分
        public ReactivePropertySlim<ListItemViewModel> RpSelectedUnitPriceDistrict { get; } = new ReactivePropertySlim<ListItemViewModel>(); // 選択された単価区分

        /// <summary>
        /// Unlike the three levels above, year, month and revision lists are never auto-selected,
        /// even when they hold one entry.
        /// </summary>
        public ReactiveProperty<IEnumerable<YearsListItemViewModel>> RpUnitPriceYears { get; private set; } = new ReactiveProperty<IEnumerable<YearsListItemViewModel>>(); // 単価年度
        public ReactiveProperty<YearsListItemViewModel> RpSelectedUnitPriceYear { get; private set; } = new ReactiveProperty<YearsListItemViewModel>(); // 選択された単価年度

        public ReactiveProperty<IEnumerable<MonthsListItemViewModel>> RpUnitPriceMonths { get; private set; } = new ReactiveProperty<IEnumerable<MonthsListItemViewModel>>(); // 単価年月
        public ReactiveProperty<MonthsListItemViewModel> RpSelectedUnitPriceMonth { get; private set; } = new ReactiveProperty<MonthsListItemViewModel>(); // 選択された年月

        public ReactiveProperty<IEnumerable<RevisionsListItemViewModel>> RpUnitPriceRevisions { get; private set; } = new ReactiveProperty<IEnumerable<RevisionsListItemViewModel>>(); // 単価年月_改訂
        /// <summary>
        /// Revision is the last level of the chain, so this validation message covers the whole
        /// selection.
        /// </summary>
        [Required(ErrorMessage = "※単価区分を選択してください。")]
        public ReactiveProperty<RevisionsListItemViewModel> RpSelectedUnitPriceRevision { get; private set; } = new ReactiveProperty<RevisionsListItemViewModel>(); // 選択された年月_改訂


        public ReactiveProperty<bool> RpAlert { get; private set; } = new ReactiveProperty<bool>(); // アラートチェック
        public ReactiveProperty<string> RpErrorMessage { get; private set; } = new ReactiveProperty<string>(); // エラーメッセージ
        /// <summary>
        /// Updated only in PDF mode, when an orderer is selected; the non-PDF path leaves it
        /// unchanged.
        /// </summary>
        public ReactiveProperty<bool> RpIsAnyPDFParseKindsDatas { get; private set; } = new ReactiveProperty<bool>(false);

        /// <summary>
        /// Switches the orderer step between loading unit price districts directly and first
        /// checking for parse-kind rows.
        /// </summary>
        public bool IsPdfMode { get; set; }

        /// <summary>
        /// Takes the PropertyChanged handler signature and resets all six lower levels, both lists
        /// and selections, before reloading license districts.
        /// </summary>
        /// <summary>
        /// Starts the cascade: the business classification is preset (hidden when only one kind has
        /// licence districts, else the last one chosen), each level's change reloads the levels
        /// below, and OK needs a revision.
        /// </summary>
        public TankakubunSettingViewModel(bool isPdfMode)
        {
            this.IsPdfMode = isPdfMode;

            this.RpSelectedUnitPriceRevision = new ReactiveProperty<RevisionsListItemViewModel>().SetValidateAttribute(() => this.RpSelectedUnitPriceRevision);
            this.RpAlert = this.RpSelectedUnitPriceRevision.ObserveHasErrors.Select(x => !x).ToReactiveProperty();
            this.RpErrorMessage = this.RpSelectedUnitPriceRevision.ObserveErrorChanged
                .Select(x => x == null ? null : string.Join(Environment.NewLine, x.OfType<string>()))
                .ToReactiveProperty();

            this.RcOKButton = this.RpAlert.ToReactiveCommand().WithSubscribe(OnOkButton).AddTo(this.Disposable);
            this.RcCancelButton = new ReactiveCommand().WithSubscribe(OnCancelButton).AddTo(this.Disposable);

            var hasCivilEngineeringWork = GetLicenseDistricts((short)BusinessClassificationType.CivilEngineeringWork).Any();
            var hasConstructionWork = GetLicenseDistricts((short)BusinessClassificationType.ConstructionWork).Any();
            this.IsBusinessClassificationTypeVisible = hasCivilEngineeringWork == hasConstructionWork;
            this.RpBusinessClassificationType = new ReactiveProperty<BusinessClassificationType>(
                hasCivilEngineeringWork && !hasConstructionWork ? BusinessClassificationType.CivilEngineeringWork
                : !hasCivilEngineeringWork && hasConstructionWork ? BusinessClassificationType.ConstructionWork
                : Privizo.Properties.Settings.Default.LastSelectedBusinessClassificationType == 0 ? BusinessClassificationType.CivilEngineeringWork : BusinessClassificationType.ConstructionWork);

            this.RpBusinessClassificationType.PropertyChanged += BusinessClassificationType_PropertyChanged;
            this.RpSelectedLicenseDistrict.PropertyChanged += SelectedLicenseDistrict_PropertyChanged;
            this.RpSelectedOrderer.PropertyChanged += SelectedOrderer_PropertyChanged;
            this.RpSelectedUnitPriceDistrict.PropertyChanged += SelectedUnitPriceDistrict_PropertyChanged;
            this.RpSelectedUnitPriceYear.PropertyChanged += SelectedUnitPriceYear_PropertyChanged;
            this.RpSelectedUnitPriceMonth.PropertyChanged += SelectedUnitPriceMonth_PropertyChanged;

            this.SetLicenseDistricts((short)this.RpBusinessClassificationType.Value);
        }

        private void BusinessClassificationType_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RpLicenseDistricts.Value = null;
            this.RpSelectedLicenseDistrict.Value = null;

            this.RpOrderers.Value = null;
            this.RpSelectedOrderer.Value = null;

            this.RpUnitPriceDistricts.Value = null;
            this.RpSelectedUnitPriceDistrict.Value = null;

            this.RpUnitPriceYears.Value = null;
            this.RpSelectedUnitPriceYear.Value = null;

            this.RpUnitPriceMonths.Value = null;
            this.RpSelectedUnitPriceMonth.Value = null;

            this.RpUnitPriceRevisions.Value = null;
            this.RpSelectedUnitPriceRevision.Value = null;

            // No null check here, unlike the other handlers, because the value is an enum cast to
            // short.
            this.SetLicenseDistricts((short)RpBusinessClassificationType.Value);
        }

        //  公開先県 プロパティ変更時
        private void SelectedLicenseDistrict_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RpOrderers.Value = null;
            this.RpSelectedOrderer.Value = null;

            this.RpUnitPriceDistricts.Value = null;
            this.RpSelectedUnitPriceDistrict.Value = null;

            this.RpUnitPriceYears.Value = null;
            this.RpSelectedUnitPriceYear.Value = null;

            this.RpUnitPriceMonths.Value = null;
            this.RpSelectedUnitPriceMonth.Value = null;

            this.RpUnitPriceRevisions.Value = null;
            this.RpSelectedUnitPriceRevision.Value = null;

            // A cleared selection stops the cascade, so every lower level stays empty.
            if (this.RpSelectedLicenseDistrict.Value == null)
            {
                return;
            }

            SetOrderers(this.RpSelectedLicenseDistrict.Value.Key);
        }

        //  発注機関 プロパティ変更時
        private void SelectedOrderer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RpUnitPriceDistricts.Value = null;
            this.RpSelectedUnitPriceDistrict.Value = null;

            this.RpUnitPriceYears.Value = null;
            this.RpSelectedUnitPriceYear.Value = null;

            this.RpUnitPriceMonths.Value = null;
            this.RpSelectedUnitPriceMonth.Value = null;

            this.RpUnitPriceRevisions.Value = null;
            this.RpSelectedUnitPriceRevision.Value = null;

            if (this.RpSelectedOrderer.Value == null)
            {
                return;
            }

            // In PDF mode an orderer without parse-kind rows ends the cascade here, with
            // RpIsAnyPDFParseKindsDatas false and no unit price districts listed.
            if (IsPdfMode)
            {
                using (var library = new PDFParserDBLibrary())
                {
                    PDFParseKindsDatas = library.Select(this.RpSelectedOrderer.Value.Key);
                }
                // Both null and an empty result count as having no parse kinds.
                if (PDFParseKindsDatas == null || !PDFParseKindsDatas.Any())
                {
                    RpIsAnyPDFParseKindsDatas.Value = false;
                    return;
                }
                RpIsAnyPDFParseKindsDatas.Value = true;
                SetUnitPriceDistricts(this.RpSelectedOrderer.Value.Key);
            }
            else
            {
                SetUnitPriceDistricts(this.RpSelectedOrderer.Value.Key);
            }
        }

        //  単価区分 プロパティ変更時
        private void SelectedUnitPriceDistrict_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RpUnitPriceYears.Value = null;
            this.RpSelectedUnitPriceYear.Value = null;

            this.RpUnitPriceMonths.Value = null;
            this.RpSelectedUnitPriceMonth.Value = null;

            this.RpUnitPriceRevisions.Value = null;
            this.RpSelectedUnitPriceRevision.Value = null;

            if (this.RpSelectedUnitPriceDistrict.Value == null)
            {
                return;
            }

            SetUnitPriceYears(this.RpSelectedUnitPriceDistrict.Value.Key);
        }

        //  単価年度 プロパティ変更時
        private void SelectedUnitPriceYear_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RpUnitPriceMonths.Value = null;
            this.RpSelectedUnitPriceMonth.Value = null;

            this.RpUnitPriceRevisions.Value = null;
            this.RpSelectedUnitPriceRevision.Value = null;

            // Both the district and the year are checked, because the months query needs both
            // keys.
            if (this.RpSelectedUnitPriceDistrict.Value == null || this.RpSelectedUnitPriceYear.Value == null)
            {
                return;
            }

            SetUnitPriceMonths(this.RpSelectedUnitPriceDistrict.Value.Key, this.RpSelectedUnitPriceYear.Value.Year);
        }

        //  単価年月 プロパティ変更時
        private void SelectedUnitPriceMonth_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RpUnitPriceRevisions.Value = null;
            this.RpSelectedUnitPriceRevision.Value = null;

            // All three keys must be present, since revisions are queried by district, year and
            // month together.
            if (this.RpSelectedUnitPriceDistrict.Value == null || this.RpSelectedUnitPriceYear.Value == null || this.RpSelectedUnitPriceMonth.Value == null)
            {
                return;
            }

            SetUnitPriceRevisions(this.RpSelectedUnitPriceDistrict.Value.Key, this.RpSelectedUnitPriceYear.Value.Year, this.RpSelectedUnitPriceMonth.Value.Month);
        }

        /// <summary>
        /// Clears only the lower lists, not their selections, then loads districts and may
        /// preselect one. Example: with three districts where the saved key matches the second, the
        /// second is selected; if the key matches none, nothing is selected.
        /// </summary>
        private void SetLicenseDistricts(short projectKindCode)
        {
            this.RpOrderers.Value = null;
            this.RpUnitPriceDistricts.Value = null;
            this.RpUnitPriceYears.Value = null;
            this.RpUnitPriceMonths.Value = null;
            this.RpUnitPriceRevisions.Value = null;

            // The list from GetLicenseDistricts is sorted by DisplayOrder.
            this.RpLicenseDistricts.Value = GetLicenseDistricts(projectKindCode);

            if (this.RpLicenseDistricts.Value.Any())
            {
                // A single entry is always selected, whatever key was saved last.
                if(this.RpLicenseDistricts.Value.Count() == 1)
                {
                    this.RpSelectedLicenseDistrict.Value = this.RpLicenseDistricts.Value.First();
                }
                else if(Privizo.Properties.Settings.Default.LastSelectedLicenseDistrict != string.Empty)
                {
                    // The saved key is used only when it still exists in the new list, so a stale
                    // setting leaves the selection empty.
                    if (this.RpLicenseDistricts.Value.Any(x => x.Key == Privizo.Properties.Settings.Default.LastSelectedLicenseDistrict)) 
                    {
                        this.RpSelectedLicenseDistrict.Value = this.RpLicenseDistricts.Value.First(x => x.Key == Privizo.Properties.Settings.Default.LastSelectedLicenseDistrict);
                    }
                }
            }
        }

        /// <summary>
        /// The library is disposed once the list is built; ToList runs the query inside the using
        /// block.
        /// </summary>
        private List<ListItemViewModel> GetLicenseDistricts(short projectKindCode)
        {
            using (var library = new LicenseDistrictDBLibrary())
            {
                return library.SelectList(projectKindCode).OrderBy(x => x.DisplayOrder).Select(x => new ListItemViewModel(x.LicenseDistrictCode, x.LicenseDistrictName)).ToList();
            }
        }

        /// <summary>
        /// Works the same way as SetLicenseDistricts one level down: it clears the lower lists,
        /// loads orderers, then selects a sole entry or the saved LastSelectedOrderer key if
        /// present.
        /// </summary>
        private void SetOrderers(string licenseDistrictCode)
        {
            this.RpUnitPriceDistricts.Value = null;
            this.RpUnitPriceYears.Value = null;
            this.RpUnitPriceMonths.Value = null;
            this.RpUnitPriceRevisions.Value = null;

            this.RpOrderers.Value = GetOrderers(licenseDistrictCode);

            if (this.RpOrderers.Value.Any())
            {
                if(this.RpOrderers.Value.Count() == 1)
                {
                    this.RpSelectedOrderer.Value = this.RpOrderers.Value.First();
                }
                else if(Privizo.Properties.Settings.Default.LastSelectedOrderer != string.Empty)
                {
                    if (this.RpOrderers.Value.Any(x => x.Key == Privizo.Properties.Settings.Default.LastSelectedOrderer))
                    {
                        this.RpSelectedOrderer.Value = this.RpOrderers.Value.First(x => x.Key == Privizo.Properties.Settings.Default.LastSelectedOrderer);
                    }
                }
            }
        }

        private List<OrdererListItemViewModel> GetOrderers(string licenseDistrictCode)
        {
            using (var library = new OrdererDBLibrary())
            {
                // Each item carries the orderer's default stack view type and fix level along with
                // its code and name.
                return library.SelectList(licenseDistrictCode).OrderBy(x => x.DisplayOrder).Select(x => new OrdererListItemViewModel(x.OrdererCode, x.OrdererName, x.DefaultStackViewType, x.DefaultStackFixLevel)).ToList();
            }
        }


        /// <summary>
        /// Same pattern again for unit price districts, using the LastSelectedUnitPriceDistrict
        /// setting.
        /// </summary>
        private void SetUnitPriceDistricts(string ordererCode)
        {
            this.RpUnitPriceYears.Value = null;
            this.RpUnitPriceMonths.Value = null;
            this.RpUnitPriceRevisions.Value = null;

            this.RpUnitPriceDistricts.Value = GetUnitPriceDistricts(ordererCode);

            if (this.RpUnitPriceDistricts.Value.Any())
            {
                if(this.RpUnitPriceDistricts.Value.Count() == 1)
                {
                    this.RpSelectedUnitPriceDistrict.Value = this.RpUnitPriceDistricts.Value.First();
                }
                else if (Privizo.Properties.Settings.Default.LastSelectedUnitPriceDistrict != string.Empty)
                {
                    if (this.RpUnitPriceDistricts.Value.Any(x => x.Key == Privizo.Properties.Settings.Default.LastSelectedUnitPriceDistrict))
                    {
                        this.RpSelectedUnitPriceDistrict.Value = this.RpUnitPriceDistricts.Value.First(x => x.Key == Privizo.Properties.Settings.Default.LastSelectedUnitPriceDistrict);
                    }
                }

            }
        }

        /// <summary>
        /// The list is sorted by DisplayOrder and materialized before the library is disposed.
        /// </summary>
        private List<ListItemViewModel> GetUnitPriceDistricts(string ordererCode)
        {
            using (var library = new UnitPriceDistrictDBLibrary())
            {
                return library.SelectList(ordererCode).OrderBy(x => x.DisplayOrder).Select(x => new ListItemViewModel(x.UnitPriceDistrictCode, x.UnitPriceDistrictName)).ToList();
            }
        }

        /// <summary>
        /// Only loads the list; the user must pick a year to go on.
        /// </summary>
        private void SetUnitPriceYears(string unitPriceDistrictCode)
        {
            this.RpUnitPriceMonths.Value = null;
            this.RpUnitPriceRevisions.Value = null;
            this.RpUnitPriceYears.Value = GetUnitPriceYears(unitPriceDistrictCode);
        }

        private IEnumerable<YearsListItemViewModel> GetUnitPriceYears(string unitPriceDistrictCode)
        {
            using (var library = new UnitPriceYearsDBLibrary())
            {
                // GroupBy collapses rows with the same UnitPriceYear into one item, in order of
                // first appearance. Example: three rows with two distinct years give two items.
                return library.Select(unitPriceDistrictCode).GroupBy(x => x.UnitPriceYear).Select(x => new YearsListItemViewModel(x.Key));
            }
        }

        private void SetUnitPriceMonths(string unitPriceDistrictCode, string unitPriceYear)
        {
            this.RpUnitPriceRevisions.Value = null;
            this.RpUnitPriceMonths.Value = GetUnitPriceUnitPriceMonths(unitPriceDistrictCode, unitPriceYear);
        }

        /// <summary>
        /// Queries the same table as the years, narrowed by year, and groups on UnitPriceMonth so
        /// each month is listed once.
        /// </summary>
        private IEnumerable<MonthsListItemViewModel> GetUnitPriceUnitPriceMonths(string unitPriceDistrictCode, string unitPriceYear)
        {
            using (var library = new UnitPriceYearsDBLibrary())
            {
                return library.Select(unitPriceDistrictCode, unitPriceYear).GroupBy(x => x.UnitPriceMonth).Select(x => new MonthsListItemViewModel(x.Key));
            }
        }

        private void SetUnitPriceRevisions(string unitPriceDistrictCode, string unitPriceYear, string unitPriceMonth)
        {
            this.RpUnitPriceRevisions.Value = GetUnitPriceRevisions(unitPriceDistrictCode, unitPriceYear, unitPriceMonth);
        }

        /// <summary>
        /// Revisions are not grouped, so each row returned for the district, year and month gives
        /// one item.
        /// </summary>
        private IEnumerable<RevisionsListItemViewModel> GetUnitPriceRevisions(string unitPriceDistrictCode, string unitPriceYear, string unitPriceMonth)
        {
            using (var library = new UnitPriceYearsDBLibrary())
            {
                return library.Select(unitPriceDistrictCode, unitPriceYear, unitPriceMonth).Select(x => new RevisionsListItemViewModel(x.UnitPriceRevision));
            }
        }

        /// <summary>
        /// Reads the keys of the district, orderer and unit price district selections and stores
        /// them, so the next load of each list can preselect them. Year, month and revision are not
        /// stored.
        /// </summary>
        private void OnOkButton()
        {
            Privizo.Properties.Settings.Default.LastSelectedLicenseDistrict = this.RpSelectedLicenseDistrict.Value.Key;
            Privizo.Properties.Settings.Default.LastSelectedOrderer = this.RpSelectedOrderer.Value.Key;
            Privizo.Properties.Settings.Default.LastSelectedUnitPriceDistrict = this.RpSelectedUnitPriceDistrict.Value.Key;
            // Saving before raising OkClick means a listener that reopens the dialog already sees
            // the new keys.
            Privizo.Properties.Settings.Default.Save();

            OkClick?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Leaves the saved settings unchanged.
        /// </summary>
        private void OnCancelButton()
        {
            CancelClick?.Invoke(this, EventArgs.Empty);
        }

        #region Dispose
        /// <summary>
        /// Dispose releases every subscription added to this CompositeDisposable together.
        /// </summary>
        private CompositeDisposable Disposable { get; } = new CompositeDisposable();
        public void Dispose()
        {
            Disposable.Dispose();
        }

        /// <summary>
        /// The finalizer calls Dispose as well, so the disposables are released even if Dispose is
        /// never called explicitly.
        /// </summary>
        ~TankakubunSettingViewModel()
        {
            Dispose();
        }
        #endregion
    }
}
