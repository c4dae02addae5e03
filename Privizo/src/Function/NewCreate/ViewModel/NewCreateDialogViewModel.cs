/*
 * Drives a cascading selection dialog: a business classification loads licence districts, which
 * load orderers, then unit-price districts, years, months and revisions from SQLite libraries,
 * each level narrowing the next. Each change handler first clears every list and selection below
 * it, then queries the next level, so no stale choice survives an upstream change. The Set methods
 * pick a lone item or the key remembered in Settings, and that assignment fires the next handler,
 * so one change can ripple down the whole chain. Validation of the name and revision feeds RpAlert
 * and two message strings, and OkButton stores the remembered keys, saves them and invokes Close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System.ComponentModel.DataAnnotations;
using Privizo.Function.Common.ViewModel;
using Privizo.SQLite.DBLibraries;
using Privizo.SQLite.DBEntities;
using Privizo.Types;
using Privizo.Properties;
using Microsoft.Win32;
using System.ComponentModel;
using Prism.Mvvm;

namespace Privizo.Function.NewCreate.ViewModel
{
    /// <summary>
    /// View model bound by the dialog. The owning view must assign Close before the OK command
    /// runs, because OkButton invokes it.
    /// </summary>
    public class NewCreateDialogViewModel : BindableBase
    {
        /// <summary>
        /// 初期化
        /// </summary>
        public NewCreateDialogViewModel()
        {
            // In the designer nothing is wired or loaded, so no database is opened at design time.
            // RpConstructionName, RpAlert and the error-message properties then stay null.
            if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                //ファイル追加
                RcAddFileButton.Subscribe(AddFileButton);

                //OK
                RcOKButton.Subscribe(OkButton);

                //工事名称
                RpConstructionName = new ReactiveProperty<string>().SetValidateAttribute(() => RpConstructionName);

                //単価区分
                RpSelectedUnitPriceRevision = new ReactiveProperty<RevisionsListItemViewModel>().SetValidateAttribute(() => RpSelectedUnitPriceRevision);

                //エラーリスト作成
                RpAlert = new[]
                {
                    RpConstructionName.ObserveHasErrors,
                    RpSelectedUnitPriceRevision.ObserveHasErrors
                }
                .CombineLatestValuesAreAllFalse()
                .ToReactiveProperty();

                // Turns the name's validation errors into one display string. With a single
                // source, CombineLatest yields a one-element list. An error-free state (null) is
                // skipped, so the string is empty. A Required failure gives its ErrorMessage text,
                // and several errors would be joined with newlines.
                RpErrorMessageConstructionName = new[]
                {
                    RpConstructionName.ObserveErrorChanged
                }
                .CombineLatest(x => string.Join(Environment.NewLine, from y in x where y != null from z in y.OfType<string>() select z)).ToReactiveProperty();
                // Same pattern as the name message, but fed by the revision selection's Required
                // rule. Until a revision is chosen, this holds the "select a unit-price category"
                // message.
                RpErrorMessageUnitPriceYears = new[]
                {
                    RpSelectedUnitPriceRevision.ObserveErrorChanged
                }
                .CombineLatest(x => string.Join(Environment.NewLine, from y in x where y != null from z in y.OfType<string>() select z)).ToReactiveProperty();

                //使用建設業許可区分の初期選択
                {
                    // Set below by probing the database with project kind codes 0 and 1, before
                    // any handler is attached.
                    bool hasCivilEngineeringWork;
                    bool hasConstructionWork;

                    //許可業種の有無
                    hasCivilEngineeringWork = GetLicenseDistricts(0).Any();
                    // A non-empty result means licence districts exist for that kind.
                    hasConstructionWork = GetLicenseDistricts(1).Any();

                    // If only one kind has licence districts, the choice is forced and the
                    // selector is hidden. If both or neither have data, the selector is shown and
                    // the stored preference decides.
                    if (hasCivilEngineeringWork && !hasConstructionWork)
                    {
                        // Set only here in the constructor and never raised as a change, so the
                        // view sees its value when it first binds.
                        IsBusinessClassificationTypeVisible = false;

                        //土木のみを選択
                        RpBusinessClassificationType.Value = BusinessClassificationType.CivilEngineeringWork;
                    }
                    else if (!hasCivilEngineeringWork && hasConstructionWork)
                    {
                        IsBusinessClassificationTypeVisible = false;

                        //建築のみを選択
                        RpBusinessClassificationType.Value = BusinessClassificationType.ConstructionWork;
                    }
                    else
                    {
                        // Reached when both kinds have data, and also when neither does. In the
                        // second case every list stays empty.
                        IsBusinessClassificationTypeVisible = true;

                        // A stored value of 0 means civil engineering, and any other value means
                        // building construction.
                        if (Settings.Default.LastSelectedBusinessClassificationType == 0)
                        {
                            RpBusinessClassificationType.Value = BusinessClassificationType.CivilEngineeringWork;
                        }
                        else
                        {
                            RpBusinessClassificationType.Value = BusinessClassificationType.ConstructionWork;
                        }
                    }
                }

                //工事種別　本工事 / 合併工事
                {
                    // The handlers are attached only after the initial classification is assigned,
                    // so that assignment does not trigger the clearing cascade. They are attached
                    // before the explicit SetLicenseDistricts call at the end, so its
                    // auto-selections do cascade down to orderers and districts.
                    RpConstructionType.PropertyChanged += ConstructionType_PropertyChanged;
                }

                //使用建設業許可区分
                {
                    // Replaces the whole chain below with lists for the new classification.
                    RpBusinessClassificationType.PropertyChanged += BusinessClassificationType_PropertyChanged;
                }

                //許可業種区分
                {
                    // RpSelectedLicenseDistrict has mode None, so every assignment raises this
                    // event, even setting null over null.
                    RpSelectedLicenseDistrict.PropertyChanged += SelectedLicenseDistrict_PropertyChanged;
                }

                //発注機関
                {
                    RpSelectedOrderer.PropertyChanged += SelectedOrderer_PropertyChanged;
                }

                //積算地区
                {
                    RpSelectedUnitPriceDistrict.PropertyChanged += SelectedUnitPriceDistrict_PropertyChanged;
                }

                //単価年度
                {
                    // Year, month and revision use DistinctUntilChanged. Setting them to null when
                    // they are already null raises nothing.
                    RpSelectedUnitPriceYear.PropertyChanged += SelectedUnitPriceYear_PropertyChanged;
                }

                //単価月
                {
                    RpSelectedUnitPriceMonth.PropertyChanged += SelectedUnitPriceMonth_PropertyChanged;
                }

                //各種更新
                SetLicenseDistricts((short)RpBusinessClassificationType.Value);
            }
        }

        #region Command function

        /// <summary>
        /// ファイル追加コマンド
        /// </summary>
        private void AddFileButton()
        {
            //ダイアログボックスを開く
            OpenFileDialog dialog = new OpenFileDialog
            {
                Title = "ファイル追加",
                FilterIndex = 1,
                Filter = "Sculdファイル|*.privizo|All Files (*.*)|*.*"
            };

            //ダイアログボックスの起動
            dialog.ShowDialog();
        }

        /// <summary>
        /// OKボタンコマンド
        /// </summary>
        private void OkButton()
        {
            //各種設定記憶
            Settings.Default.LastSelectedLicenseDistrict = RpSelectedLicenseDistrict.Value.Key;
            // OkButton reads Key from all three selections, so it requires a licence district, an
            // orderer and a unit-price district to be selected. These keys become the defaults
            // that the Set methods look up the next time the dialog opens.
            Settings.Default.LastSelectedOrderer = RpSelectedOrderer.Value.Key;
            Settings.Default.LastSelectedUnitPriceDistrict = RpSelectedUnitPriceDistrict.Value.Key;

            //記憶
            Settings.Default.Save();

            //ダイアログを閉じる
            Close();
        }

        /// <summary>
        /// ConstructionType　
        /// </summary>
        private void ConstructionType_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The sender is always RpConstructionType, the only property this handler is attached
            // to.
            var value = (sender as ReactiveProperty<ConstructionType>).Value;

            // Keeps RpIsSingle and RpIsMerger as mutually exclusive flags that mirror the enum,
            // for example for two bound radio buttons.
            switch (value)
            {
                case ConstructionType.Single:
                    {
                        RpIsSingle.Value = true;
                        RpIsMerger.Value = false;
                        return;
                    }
                case ConstructionType.Merger:
                    {
                        RpIsSingle.Value = false;
                        RpIsMerger.Value = true;
                        return;
                    }
            }

            // Any enum value other than Single or Merger throws, and the flags stay unchanged.
            throw new NotSupportedException();
        }

        /// <summary>
        /// BusinessClassificationType　
        /// </summary>
        private void BusinessClassificationType_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ///積算地区選択アイテムを転棄
            //Lists -> Getting
            //Items -> Setting from Lists
            RpLicenseDistricts.Value = null;
            // Because of mode None, this fires SelectedLicenseDistrict_PropertyChanged, which
            // clears everything below and returns on null. The lines that follow repeat that
            // clearing, and their null-over-null assignments raise nothing further.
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

            // Reloads the licence districts for the new kind. That may select one, which fires the
            // next handler and refills the levels below.
            SetLicenseDistricts((short)RpBusinessClassificationType.Value);
        }

        /// <summary>
        /// 許可業種選択変更時、発注機関リストを更新
        /// </summary>
        private void SelectedLicenseDistrict_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ///積算地区選択アイテムを転棄
            //Lists -> Getting
            //Items -> Setting from Lists
            RpOrderers.Value = null;
            // Fires SelectedOrderer_PropertyChanged (mode None), which clears the district level
            // and returns early because the orderer is now null.
            RpSelectedOrderer.Value = null;

            RpUnitPriceDistricts.Value = null;
            RpSelectedUnitPriceDistrict.Value = null;

            RpUnitPriceYears.Value = null;
            RpSelectedUnitPriceYear.Value = null;

            RpUnitPriceMonths.Value = null;
            RpSelectedUnitPriceMonth.Value = null;

            RpUnitPriceRevisions.Value = null;
            RpSelectedUnitPriceRevision.Value = null;

            // This handler also runs for the null assignments made by the upstream handlers, so a
            // null selection just leaves the lower levels empty.
            if (RpSelectedLicenseDistrict.Value == null)
            {
                return;
            }

            // The licence district's Key is its code and filters the orderer query.
            SetOrderers(RpSelectedLicenseDistrict.Value.Key);
        }

        /// <summary>
        /// 発注機関変更
        /// </summary>
        private void SelectedOrderer_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ///積算地区選択アイテムを転棄
            //Lists -> Getting
            //Items -> Setting from Lists
            RpUnitPriceDistricts.Value = null;
            // Fires SelectedUnitPriceDistrict_PropertyChanged, which clears the year and lower
            // levels and returns on null.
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

            // The orderer's Key is its orderer code and filters the unit-price district query.
            SetUnitPriceDistricts(RpSelectedOrderer.Value.Key);
        }

        /// <summary>
        /// 積算地区変更時、単価年度リストを更新
        /// </summary>
        private void SelectedUnitPriceDistrict_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ///積算地区選択アイテムを転棄
            //Lists -> Getting
            //Items -> Setting from Lists
            RpUnitPriceYears.Value = null;
            // A year, month or revision that was already null stays silent here because of
            // DistinctUntilChanged. Only an actual change re-enters the lower handlers.
            RpSelectedUnitPriceYear.Value = null;

            RpUnitPriceMonths.Value = null;
            RpSelectedUnitPriceMonth.Value = null;

            RpUnitPriceRevisions.Value = null;
            RpSelectedUnitPriceRevision.Value = null;

            // Null when the upstream handler cleared the district, or when no district was
            // auto-selected.
            if (RpSelectedUnitPriceDistrict.Value == null)
            {
                return;
            }

            // Loads the years only. No year is preselected, so the user must choose one before
            // months appear.
            SetUnitPriceYears(RpSelectedUnitPriceDistrict.Value.Key);
        }

        /// <summary>
        /// 単価年度
        /// </summary>
        private void SelectedUnitPriceYear_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ///積算地区選択アイテムを転棄
            //Lists -> Getting
            //Items -> Setting from Lists
            RpUnitPriceMonths.Value = null;
            RpSelectedUnitPriceMonth.Value = null;

            RpUnitPriceRevisions.Value = null;
            RpSelectedUnitPriceRevision.Value = null;

            // The month query needs both the district code and the year, so either one missing
            // stops the chain here.
            if (RpSelectedUnitPriceDistrict.Value == null || RpSelectedUnitPriceYear.Value == null)
            {
                return;
            }

            // The year is passed as the string held by YearsListItemViewModel.Year.
            SetUnitPriceMonths(RpSelectedUnitPriceDistrict.Value.Key, RpSelectedUnitPriceYear.Value.Year);
        }

        /// <summary>
        /// 単価月
        /// </summary>
        private void SelectedUnitPriceMonth_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ///積算地区選択アイテムを転棄
            //Lists -> Getting
            //Items -> Setting from Lists
            RpUnitPriceRevisions.Value = null;
            RpSelectedUnitPriceRevision.Value = null;

            // A revision list exists only when district, year and month are all chosen. For
            // example, after the user changes the year, the month is null and this returns with
            // the revisions empty.
            if (RpSelectedUnitPriceDistrict.Value == null || RpSelectedUnitPriceYear.Value == null || RpSelectedUnitPriceMonth.Value == null)
            {
                return;
            }

            // Reloads the revisions for the exact district, year and month.
            SetUnitPriceRevisions(RpSelectedUnitPriceDistrict.Value.Key, RpSelectedUnitPriceYear.Value.Year, RpSelectedUnitPriceMonth.Value.Month);
        }

        /// <summary>
        /// 許可業種
        /// </summary>
        private void SetLicenseDistricts(short projectKindCode)
        {
            ///積算地区選択アイテムを転棄
            //Lists -> Getting
            //Items -> Setting from Lists
            RpOrderers.Value = null;
            // Only the lists are cleared here. The selections below were already cleared by the
            // change handlers, or are still null at construction.
            RpUnitPriceDistricts.Value = null;
            RpUnitPriceYears.Value = null;
            RpUnitPriceMonths.Value = null;
            RpUnitPriceRevisions.Value = null;


            // Rebuilds the licence list for the given project kind code, ordered by DisplayOrder.
            RpLicenseDistricts.Value = GetLicenseDistricts(projectKindCode);

            // An empty list leaves RpSelectedLicenseDistrict null, so everything below stays
            // empty.
            if (RpLicenseDistricts.Value.Any())
            {
                // One entry is chosen outright. For example, a kind with only one licence district
                // fills the orderer list without any user action.
                if (RpLicenseDistricts.Value.Count() == 1)
                {
                    //単独であれば
                    RpSelectedLicenseDistrict.Value = RpLicenseDistricts.Value.First();
                }
                else
                {
                    //前回選択したものをデフォルト選択

                    //決められたコードから取得する
                    if (Settings.Default.LastSelectedLicenseDistrict != string.Empty)
                    {
                        // The stored key is used only if it still exists in the new list.
                        // Otherwise nothing is selected and the user must pick.
                        if (RpLicenseDistricts.Value.Any(x => x.Key == Settings.Default.LastSelectedLicenseDistrict))
                        {
                            // Assigning the selection fires
                            // SelectedLicenseDistrict_PropertyChanged, which loads the orderers.
                            RpSelectedLicenseDistrict.Value = RpLicenseDistricts.Value.First(x => x.Key == Settings.Default.LastSelectedLicenseDistrict);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 業種リストを更新
        /// </summary>
        private List<ListItemViewModel> GetLicenseDistricts(short projectKindCode)
        {
            //ライセンス情報取得
            using (var db = new LicenseDistrictDBLibrary())
            {
                // Rows come back filtered by project kind, sorted by DisplayOrder and copied into
                // a list before the library is disposed. Each item keeps the code as Key and the
                // name for display.
                return db.SelectList(projectKindCode)
                    .OrderBy(x => x.DisplayOrder)
                    .Select(x => new ListItemViewModel(x.LicenseDistrictCode, x.LicenseDistrictName))
                    .ToList();
            }
        }

        /// <summary>
        /// 発注機関
        /// </summary>
        private void SetOrderers(string licenseDistrictCode)
        {
            ///積算地区選択アイテムを転棄
            //Lists -> Getting
            //Items -> Setting from Lists

            RpUnitPriceDistricts.Value = null;
            RpUnitPriceYears.Value = null;
            RpUnitPriceMonths.Value = null;
            RpUnitPriceRevisions.Value = null;

            // Same pick rule as the licence districts: a lone entry, else the remembered orderer
            // key if present, else no selection.
            RpOrderers.Value = GetOrderers(licenseDistrictCode);

            if (RpOrderers.Value.Any())
            {
                if (RpOrderers.Value.Count() == 1)
                {
                    //単独であれば
                    RpSelectedOrderer.Value = RpOrderers.Value.First();
                }
                else
                {
                    //前回選択したものをデフォルト選択

                    //決められたコードから取得する
                    if (Settings.Default.LastSelectedOrderer != string.Empty)
                    {
                        if (RpOrderers.Value.Any(x => x.Key == Settings.Default.LastSelectedOrderer))
                        {
                            // This selection fires SelectedOrderer_PropertyChanged, which loads
                            // the unit-price districts.
                            RpSelectedOrderer.Value = RpOrderers.Value.First(x => x.Key == Settings.Default.LastSelectedOrderer);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 発注機関リストを更新
        /// </summary>
        private List<OrdererListItemViewModel> GetOrderers(string licenseDistrictCode)
        {
            //発注機関取得
            using (var db = new OrdererDBLibrary())
            {
                // Besides code and name, each orderer item carries the orderer's
                // DefaultStackViewType and DefaultStackFixLevel.
                return db.SelectList(licenseDistrictCode)
                    .OrderBy(x => x.DisplayOrder)
                    .Select(x => new OrdererListItemViewModel(x.OrdererCode, x.OrdererName, x.DefaultStackViewType, x.DefaultStackFixLevel))
                    .ToList();
            }
        }

        /// <summary>
        /// 積算地区
        /// </summary>
        private void SetUnitPriceDistricts(string ordererCode)
        {
            ///積算地区選択アイテムを転棄
            //Lists -> Getting
            //Items -> Setting from Lists

            RpUnitPriceYears.Value = null;
            RpUnitPriceMonths.Value = null;
            RpUnitPriceRevisions.Value = null;

            // Same pick rule again. For example, with districts [A, B] and a stored key "B", B is
            // selected and its years load.
            RpUnitPriceDistricts.Value = GetUnitPriceDistricts(ordererCode);

            if (RpUnitPriceDistricts.Value.Any())
            {
                if (RpUnitPriceDistricts.Value.Count() == 1)
                {
                    //単独であれば
                    RpSelectedUnitPriceDistrict.Value = RpUnitPriceDistricts.Value.First();
                }
                else
                {
                    //前回選択したものをデフォルト選択

                    //決められたコードから取得する
                    if (Settings.Default.LastSelectedUnitPriceDistrict != string.Empty)
                    {
                        if (RpUnitPriceDistricts.Value.Any(x => x.Key == Settings.Default.LastSelectedUnitPriceDistrict))
                        {
                            // This selection fires SelectedUnitPriceDistrict_PropertyChanged and
                            // ends the automatic cascade. Years are never preselected.
                            RpSelectedUnitPriceDistrict.Value = RpUnitPriceDistricts.Value.First(x => x.Key == Settings.Default.LastSelectedUnitPriceDistrict);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 積算リストを更新
        /// </summary>
        private List<ListItemViewModel> GetUnitPriceDistricts(string ordererCode)
        {
            //積算地区取得
            using (var db = new UnitPriceDistrictDBLibrary())
            {
                // District rows for the orderer, ordered by DisplayOrder, with code as Key.
                return db.SelectList(ordererCode)
                   .OrderBy(x => x.DisplayOrder)
                   .Select(x => new ListItemViewModel(x.UnitPriceDistrictCode, x.UnitPriceDistrictName))
                   .ToList();
            }
        }

        /// <summary>
        /// 単価年度
        /// </summary>
        private void SetUnitPriceYears(string unitPriceDistrictCode)
        {
            ///積算地区選択アイテムを転棄
            //Lists -> Getting
            //Items -> Setting from Lists

            RpUnitPriceMonths.Value = null;
            RpUnitPriceRevisions.Value = null;

            // Unlike the earlier levels, years get no automatic or remembered selection.
            RpUnitPriceYears.Value = GetUnitPriceYears(unitPriceDistrictCode);
        }

        /// <summary>
        /// 単価年度リストを更新
        /// </summary>
        private IEnumerable<YearsListItemViewModel> GetUnitPriceYears(string unitPriceDistrictCode)
        {
            using (var db = new UnitPriceYearsDBLibrary())
            {
                // One item per distinct year, in the order its first row appears. For example,
                // rows for 2020/4, 2020/10 and 2021/4 give the years 2020 and 2021.
                return db.Select(unitPriceDistrictCode).GroupBy(x => x.UnitPriceYear)
                   .Select(x => new YearsListItemViewModel(x.Key));
            }
        }

        /// <summary>
        /// 単価月
        /// </summary>
        private void SetUnitPriceMonths(string unitPriceDistrictCode, string unitPriceYear)
        {
            ///積算地区選択アイテムを転棄
            //Lists -> Getting
            //Items -> Setting from Lists

            RpUnitPriceRevisions.Value = null;

            // Months also get no automatic selection. The list is replaced on each year change.
            RpUnitPriceMonths.Value = GetUnitPriceUnitPriceMonths(unitPriceDistrictCode, unitPriceYear);
        }

        /// <summary>
        /// 単価月リストを更新
        /// </summary>
        private IEnumerable<MonthsListItemViewModel> GetUnitPriceUnitPriceMonths(string unitPriceDistrictCode, string unitPriceYear)
        {
            using (var db = new UnitPriceYearsDBLibrary())
            {
                // Rows for the district and year, grouped so each month appears once.
                return db.Select(unitPriceDistrictCode, unitPriceYear).GroupBy(x => x.UnitPriceMonth)
                   .Select(x => new MonthsListItemViewModel(x.Key));
            }
        }

        /// <summary>
        /// 単価回数
        /// </summary>
        private void SetUnitPriceRevisions(string unitPriceDistrictCode, string unitPriceYear, string unitPriceMonth)
        {
            //単価回数リスト構造
            RpUnitPriceRevisions.Value = GetUnitPriceRevisions(unitPriceDistrictCode, unitPriceYear, unitPriceMonth);
        }

        /// <summary>
        /// 単価回数リストを更新
        /// </summary>
        private IEnumerable<RevisionsListItemViewModel> GetUnitPriceRevisions(string unitPriceDistrictCode, string unitPriceYear, string unitPriceMonth)
        {
            using (var db = new UnitPriceYearsDBLibrary())
            {
                // Rows for the district, year and month, one revision item per row with no
                // grouping. Choosing one satisfies the Required rule on
                // RpSelectedUnitPriceRevision.
                return db.Select(unitPriceDistrictCode, unitPriceYear, unitPriceMonth)
                   .Select(x => new RevisionsListItemViewModel(x.UnitPriceRevision));
            }
        }
        #endregion

        /// <summary>
        /// 画面を閉じる
        /// </summary>
        public Action Close { get; set; }

        /// <summary>
        /// 許可フォーカス合わせ
        /// </summary>
        public Action<string> LicenseDistrictListFocusRefresh { get; set; }

        /// <summary>
        /// 発注フォーカス合わせ
        /// </summary>
        public Action<string> OrdererListFocusRefresh { get; set; }

        /// <summary>
        /// 積算フォーカス合わせ
        /// </summary>
        public Action<string> UnitPriceDistrictListFocusRefresh { get; set; }

        /// <summary>
        /// ファイルを追加
        /// </summary>
        public ReactiveCommand RcAddFileButton { get; } = new ReactiveCommand();

        /// <summary>
        /// OK
        /// </summary>
        public ReactiveCommand RcOKButton { get; } = new ReactiveCommand();

        /// <summary>
        /// 工事名称
        /// </summary>
        [Required(ErrorMessage = "※工事名を入力してください。")]
        public ReactiveProperty<string> RpConstructionName { get; }

        #region 工事種別

        /// <summary>
        /// 工事種別
        /// </summary>
        public ReactiveProperty<ConstructionType> RpConstructionType { get; set; } = new ReactiveProperty<ConstructionType>(ConstructionType.Single);

        /// <summary>
        /// 本工事
        /// </summary>
        public ReactiveProperty<bool> RpIsSingle { get; private set; } = new ReactiveProperty<bool>(true);

        /// <summary>
        /// 合併工事
        /// </summary>
        public ReactiveProperty<bool> RpIsMerger { get; private set; } = new ReactiveProperty<bool>(false);

        #endregion

        #region 建設工事

        /// <summary>
        /// 建設業許可区分表示
        /// </summary>
        public bool IsBusinessClassificationTypeVisible { get; private set; } = true;

        /// <summary>
        /// 建設工事
        /// </summary>
        public ReactiveProperty<BusinessClassificationType> RpBusinessClassificationType { get; set; } = new ReactiveProperty<BusinessClassificationType>(BusinessClassificationType.CivilEngineeringWork);

        /// <summary>
        /// 業種
        /// </summary>
        public ReactivePropertySlim<List<ListItemViewModel>> RpLicenseDistricts { get; } = new ReactivePropertySlim<List<ListItemViewModel>>();

        /// <summary>
        /// 選択業種
        /// </summary>
        public ReactivePropertySlim<ListItemViewModel> RpSelectedLicenseDistrict { get; } = new ReactivePropertySlim<ListItemViewModel>(mode: ReactivePropertyMode.None);

        /// <summary>
        /// 発注機関
        /// </summary>
        public ReactivePropertySlim<List<OrdererListItemViewModel>> RpOrderers { get; } = new ReactivePropertySlim<List<OrdererListItemViewModel>>();

        /// <summary>
        /// 選択機関
        /// </summary>
        public ReactivePropertySlim<OrdererListItemViewModel> RpSelectedOrderer { get; } = new ReactivePropertySlim<OrdererListItemViewModel>(mode: ReactivePropertyMode.None);

        /// <summary>
        /// 積算地区
        /// </summary>
        public ReactivePropertySlim<List<ListItemViewModel>> RpUnitPriceDistricts { get; } = new ReactivePropertySlim<List<ListItemViewModel>>();

        /// <summary>
        /// 選択地区
        /// </summary>
        public ReactivePropertySlim<ListItemViewModel> RpSelectedUnitPriceDistrict { get; } = new ReactivePropertySlim<ListItemViewModel>(mode: ReactivePropertyMode.None);

        /// <summary>
        /// 年度
        /// </summary>
        public ReactiveProperty<IEnumerable<YearsListItemViewModel>> RpUnitPriceYears { get; private set; } = new ReactiveProperty<IEnumerable<YearsListItemViewModel>>(mode: ReactivePropertyMode.DistinctUntilChanged);

        /// <summary>
        /// 選択年度
        /// </summary>
        public ReactiveProperty<YearsListItemViewModel> RpSelectedUnitPriceYear { get; private set; } = new ReactiveProperty<YearsListItemViewModel>(mode: ReactivePropertyMode.DistinctUntilChanged);

        /// <summary>
        /// 月
        /// </summary>
        public ReactiveProperty<IEnumerable<MonthsListItemViewModel>> RpUnitPriceMonths { get; private set; } = new ReactiveProperty<IEnumerable<MonthsListItemViewModel>>(mode: ReactivePropertyMode.DistinctUntilChanged);

        /// <summary>
        /// 選択月
        /// </summary>
        public ReactiveProperty<MonthsListItemViewModel> RpSelectedUnitPriceMonth { get; private set; } = new ReactiveProperty<MonthsListItemViewModel>(mode: ReactivePropertyMode.DistinctUntilChanged);

        /// <summary>
        /// 回
        /// </summary>
        public ReactiveProperty<IEnumerable<RevisionsListItemViewModel>> RpUnitPriceRevisions { get; private set; } = new ReactiveProperty<IEnumerable<RevisionsListItemViewModel>>(mode: ReactivePropertyMode.DistinctUntilChanged);

        /// <summary>
        /// 選択回
        /// </summary>
        [Required(ErrorMessage = "※単価区分を選択してください。")]
        public ReactiveProperty<RevisionsListItemViewModel> RpSelectedUnitPriceRevision { get; private set; } = new ReactiveProperty<RevisionsListItemViewModel>(mode: ReactivePropertyMode.DistinctUntilChanged);

        /// <summary>
        /// アラート
        /// </summary>
        public ReactiveProperty<bool> RpAlert { get; private set; }


        /// <summary>
        /// Newline-joined validation messages for the construction name. Empty when the name is
        /// valid.
        /// </summary>
        public ReactiveProperty<string> RpErrorMessageConstructionName { get; private set; }

        /// <summary>
        /// Validation messages for the revision selection. Despite the name, they are driven only
        /// by RpSelectedUnitPriceRevision.
        /// </summary>
        public ReactiveProperty<string> RpErrorMessageUnitPriceYears { get; private set; }
        #endregion
    }
}
