/*
 * Drives a step-by-step picker for an older unit-price edition: business classification, then
 * licence district, orderer, unit-price district, year, month and finally revision. Initialize
 * first checks temporary-licence mode, server status and licences, then loads district data for
 * every valid data licence into LicenseData, from which every later list is cut. Each selection
 * handler clears all lower levels and rebuilds only the next list. Every list is marked against
 * App.UpdateRequiredDatas, and revisions are also marked against the local SQLite store.
 * RpErrorMessage and RpAlert carry the outcome, and ExecuteButton hands the chosen edition to the
 * parent view model, which shows its progress bar.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.WebAPI.Entities.Licenses;
using Privizo.WebAPI.Entities.PriceTables;
using Privizo.WebClient;
using Privizo.SQLite.DBLibraries;
using Privizo.Types;
using static Privizo.Pages.Start.ViewModel.LicenseManager;
using Privizo.Function.Common.Utility;
using Privizo.Function.Common.ViewModel;
using Privizo.Function.OldDataDownload.Model;
using Privizo.Updater;

namespace Privizo.Function.OldDataDownload.ViewModel
{
    /// <summary>
    /// Each list property holds the choices for one level and the matching Selected property holds
    /// the user's pick; a level is only filled once every level above it has a selection.
    /// </summary>
    public class OldDataDownloadSelectionViewModel : BindableBase, IDisposable
    {
        #region Reactive Properties

        public ReactivePropertySlim<BusinessClassificationType> RpSelectedBusinessClassificationType { get; } = new ReactivePropertySlim<BusinessClassificationType>();
        public ReactivePropertySlim<List<OldDataDownloadListItemViewModel>> RpLicenseDistricts { get; } = new ReactivePropertySlim<List<OldDataDownloadListItemViewModel>>();
        public ReactivePropertySlim<OldDataDownloadListItemViewModel> RpSelectedLicenseDistrict { get; } = new ReactivePropertySlim<OldDataDownloadListItemViewModel>();
        public ReactivePropertySlim<List<OldDataDownloadOrdererListItemViewModel>> RpOrderers { get; } = new ReactivePropertySlim<List<OldDataDownloadOrdererListItemViewModel>>();
        public ReactivePropertySlim<OrdererListItemViewModel> RpSelectedOrderer { get; } = new ReactivePropertySlim<OrdererListItemViewModel>();
        public ReactivePropertySlim<List<OldDataDownloadListItemViewModel>> RpUnitPriceDistricts { get; } = new ReactivePropertySlim<List<OldDataDownloadListItemViewModel>>();
        public ReactivePropertySlim<OldDataDownloadListItemViewModel> RpSelectedUnitPriceDistrict { get; } = new ReactivePropertySlim<OldDataDownloadListItemViewModel>();
        public ReactivePropertySlim<List<OldDataDownloadYearsListItemViewModel>> RpUnitPriceYears { get; } = new ReactivePropertySlim<List<OldDataDownloadYearsListItemViewModel>>();
        public ReactivePropertySlim<OldDataDownloadYearsListItemViewModel> RpSelectedUnitPriceYear { get; } = new ReactivePropertySlim<OldDataDownloadYearsListItemViewModel>();
        public ReactivePropertySlim<List<OldDataDownloadMonthsListItemViewModel>> RpUnitPriceMonths { get; } = new ReactivePropertySlim<List<OldDataDownloadMonthsListItemViewModel>>();
        public ReactivePropertySlim<OldDataDownloadMonthsListItemViewModel> RpSelectedUnitPriceMonth { get; } = new ReactivePropertySlim<OldDataDownloadMonthsListItemViewModel>();
        public ReactivePropertySlim<List<OldDataDownloadRevisionsListItemViewModel>> RpUnitPriceRevisions { get; } = new ReactivePropertySlim<List<OldDataDownloadRevisionsListItemViewModel>>();
        public ReactivePropertySlim<OldDataDownloadRevisionsListItemViewModel> RpSelectedUnitPriceRevision { get; } = new ReactivePropertySlim<OldDataDownloadRevisionsListItemViewModel>();
        /// <summary>
        /// Empty when nothing blocks the download; otherwise holds the message shown to the user.
        /// Initialize reads it to decide whether to continue after the licence check.
        /// </summary>
        public ReactivePropertySlim<string> RpErrorMessage { get; } = new ReactivePropertySlim<string>();
        /// <summary>
        /// Set to true only in the default branch of SetError, when a revision is selected and not
        /// yet downloaded; every blocking path sets it to false.
        /// </summary>
        public ReactivePropertySlim<bool> RpAlert { get; } = new ReactivePropertySlim<bool>();

        #endregion

        #region Reactive Commands

        public ReactiveCommand RcExecuteButton { get; }
        public ReactiveCommand RcCloseButton { get; }
        public ReactiveCommand RcAcquisition { get; }

        #endregion

        /// <summary>
        /// Parent view model that supplies the licence managers and receives the download target in
        /// ExecuteButton.
        /// </summary>
        private OldDataDownloadViewModel OldDataDownloadViewModel { get; set; }
        /// <summary>
        /// Tree of licence district, orderers, unit-price districts and year/month/revision
        /// entries, one item per valid data licence, in the order of ValidDataLicenses.
        /// </summary>
        private List<LicenseDistrictEntity> LicenseData { get; set; }
        private List<PriceTableYearsEntity> UnitPriceKindData { get; set; }
        private UpdaterConfiguration Config { get; set; }
        /// <summary>
        /// Builds a new connection of type T from the configured web client factory on every call,
        /// so no connection object is shared between requests.
        /// </summary>
        protected T Api<T>() where T : ConnectionBase, new()
        {
            return this.Config.WebClientFactory.Create<T>();
        }

        /// <summary>
        /// Stops after the licence check when it has left a message, so no district data is
        /// requested without a usable licence. The closing SetError call shows the prompt to select
        /// a unit price kind, because nothing is selected yet.
        /// </summary>
        /// <summary>
        /// Wires the commands and the cascade, then starts reading the licences and editions.
        /// </summary>
        public OldDataDownloadSelectionViewModel(OldDataDownloadViewModel oldDataDownloadViewModel)
        {
            this.OldDataDownloadViewModel = oldDataDownloadViewModel;
            this.Config = new UpdaterConfiguration { WebClientFactory = oldDataDownloadViewModel.WebClientFactory };

            this.RcExecuteButton = this.RpAlert.ToReactiveCommand().WithSubscribe(ExecuteButton).AddTo(this.Disposable);
            this.RcCloseButton = new ReactiveCommand().WithSubscribe(OnCloseButton).AddTo(this.Disposable);
            this.RcAcquisition = new ReactiveCommand().WithSubscribe(Acquisition).AddTo(this.Disposable);

            this.RpSelectedBusinessClassificationType.PropertyChanged += SelectedBusinessClassificationType_PropertyChanged;
            this.RpSelectedLicenseDistrict.PropertyChanged += SelectedLicenseDistrict_PropertyChanged;
            this.RpSelectedOrderer.PropertyChanged += SelectedOrderer_PropertyChanged;
            this.RpSelectedUnitPriceDistrict.PropertyChanged += SelectedUnitPriceDistrict_PropertyChanged;
            this.RpSelectedUnitPriceYear.PropertyChanged += SelectedUnitPriceYear_PropertyChanged;
            this.RpSelectedUnitPriceMonth.PropertyChanged += SelectedUnitPriceMonth_PropertyChanged;
            this.RpSelectedUnitPriceRevision.PropertyChanged += SelectedUnitPriceRevision_PropertyChanged;

            Initialize();
        }

        private async void Initialize()
        {
            // ライセンスリストを取得する
            await CheckLicense();
            if (!string.IsNullOrEmpty(RpErrorMessage.Value)) { return; }
            // 単価区分リストを取得する
            await GetUnitPriceKind();

            // 利用確認
            SetError();
        }


        /// <summary>
        /// ライセンスのチェックを行う
        /// </summary>
        /// <returns></returns>
        private async Task CheckLicense()
        {
            // ライセンス認証モードの場合
            if (OldDataDownloadViewModel.TemporaryLicenseManager.IsStartAtTemporaryLicenseMode)
            {
                // Temporary-licence mode blocks the dialog before any network call is made.
                RpAlert.Value = false;
                RpErrorMessage.Value = "※一時ライセンス使用時は利用できません。";
                return;
            }
            // サーバーのメンテナンスチェック
            ServerStatus serverStatus = await PrivizoWebClientUtility.ServerCheck(null);

            // None is treated as a failed connection and Maintenance as a server-side block; both
            // stop before licences are loaded.
            if (serverStatus == ServerStatus.None)
            {
                RpAlert.Value = false;
                RpErrorMessage.Value = "※ネットワークの接続に失敗しました。";
                return;
            }
            if (serverStatus == ServerStatus.MaintenanceMode)
            {
                RpAlert.Value = false;
                RpErrorMessage.Value = "※サーバーメンテナンス中です。";
                return;
            }

            //　ライセンス認証情報の取得
            int retry = 0;
            // Tries LoadLicense up to four times. After failures 1, 2 and 3 it waits retry seconds
            // (1 s, 2 s, 3 s, so 6 s in total); the fourth failure ends with a message, which
            // differs for ApiRequestException and any other exception.
            while (true)
            {
                retry += 1;
                try
                {
                    await OldDataDownloadViewModel.LicenseManager.LoadLicense();
                }
                catch (ApiRequestException)
                {
                    if (retry < 4)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(retry));
                        // retry
                        continue;

                    }
                    RpAlert.Value = false;
                    RpErrorMessage.Value = "※サーバーとの通信中にエラーが発生しました。";
                    return;
                }
                catch (Exception)
                {
                    if (retry < 4)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(retry));
                        // retry
                        continue;
                    }
                    RpAlert.Value = false;
                    RpErrorMessage.Value = "※予期せぬエラーが発生しました。";
                    return;
                }
                // Reached only when LoadLicense returned without throwing.
                break;
            }

            // システムライセンスチェック
            if (!OldDataDownloadViewModel.LicenseManager.HasValidSystemLicense)
            {
                // A missing system licence throws instead of setting a message, unlike the
                // data-licence case below.
                throw new Exception("有効システムライセンスが存在しない。");
            }

            // データライセンスチェック
            if (!OldDataDownloadViewModel.LicenseManager.HasValidDataLicense)
            {
                // On success nothing is written to RpErrorMessage, so Initialize relies on it
                // still being empty to go on.
                RpAlert.Value = false;
                RpErrorMessage.Value = "※有効なデータライセンスがありません。";
                return;
            }
        }

        
        /// <summary>
        /// 単価区分の取得
        /// </summary>
        /// <returns></returns>
        private async Task GetUnitPriceKind()
        {
            // ライセンス区分を全取得
            await GetLicenseDistrictData();
	        // ライセンス区分リストをセット
            SetLicenseDistricts();
        }

        /// <summary>
        /// ライセンス区分リストの作成
        /// </summary>
        private void SetLicenseDistricts()
        {
            // Keeps only districts whose ProjectKindCode equals the selected business
            // classification cast to short, then marks each one's update status.
            this.RpLicenseDistricts.Value = LicenseData.Where(x => x.ProjectKindCode == (short)RpSelectedBusinessClassificationType.Value).Select(x => new OldDataDownloadListItemViewModel(x.LicenseDistrictCode, x.LicenseDistrictName)).ToList();
            SetUpdateRequiredLicenseDistricts();
        }

        /// <summary>
        /// 発注機関リストの作成
        /// </summary>
        private void SetOrderers()
        {
            // First throws if no LicenseData entry has the selected key, so the selection must
            // come from RpLicenseDistricts built from the same data.
            var orderers = LicenseData.First(x => x.LicenseDistrictCode == RpSelectedLicenseDistrict.Value.Key).Orderers;
            // Orderers are listed by DisplayOrder.
            this.RpOrderers.Value = orderers.OrderBy(x => x.DisplayOrder).Select(x => new OldDataDownloadOrdererListItemViewModel(x.OrdererCode, x.OrdererName, StackViewType.None, 0)).ToList();
            SetUpdateRequiredOrderers();
        }

        /// <summary>
        /// 単価地区リストの作成
        /// </summary>
        private void SetUnitPriceDistricts()
        {
            // Walks down the tree by the selected licence district and orderer keys; both
            // selections must be non-null, which the handlers check before calling.
            var unitPriceDistricts = LicenseData.First(x => x.LicenseDistrictCode == RpSelectedLicenseDistrict.Value.Key).Orderers.First(x => x.OrdererCode == RpSelectedOrderer.Value.Key).UnitPriceDistricts;
            this.RpUnitPriceDistricts.Value = unitPriceDistricts.OrderBy(x => x.DisplayOrder).Select(x => new OldDataDownloadListItemViewModel(x.UnitPriceDistrictCode, x.UnitPriceDistrictName)).ToList();
            SetUpdateRequiredUnitPriceDistricts();
        }

        /// <summary>
        /// 単価年リストの作成
        /// </summary>
        private void SetUnitPriceYears()
        {
            var unitPriceYears = LicenseData.First(x => x.LicenseDistrictCode == RpSelectedLicenseDistrict.Value.Key).Orderers.First(x => x.OrdererCode == RpSelectedOrderer.Value.Key).UnitPriceDistricts.First(x => x.UnitPriceDistrictCode == RpSelectedUnitPriceDistrict.Value.Key).UnitPriceYears;
            // Years repeat across months and revisions, so they are made distinct and sorted
            // newest first. For entries (2023,4,1), (2023,4,2) and (2022,10,1) the list is 2023,
            // 2022.
            this.RpUnitPriceYears.Value = unitPriceYears.Select(x => x.UnitPriceYear).Distinct().Select(x => new OldDataDownloadYearsListItemViewModel(x)).OrderByDescending(x => x.Year).ToList();
            SetUpdateRequiredUnitPriceYears();
        }

        /// <summary>
        /// 単価月リストの作成
        /// </summary>
        private void SetUnitPriceMonths()
        {
            // Same walk, narrowed to the selected year; with the entries above and 2023 selected,
            // the month list is just 4.
            var unitPriceMonths = LicenseData.First(x => x.LicenseDistrictCode == RpSelectedLicenseDistrict.Value.Key).Orderers.First(x => x.OrdererCode == RpSelectedOrderer.Value.Key).UnitPriceDistricts.First(x => x.UnitPriceDistrictCode == RpSelectedUnitPriceDistrict.Value.Key).UnitPriceYears.Where(x => x.UnitPriceYear == RpSelectedUnitPriceYear.Value.Year).Select(x => x.UnitPriceMonth).Distinct();
            this.RpUnitPriceMonths.Value = unitPriceMonths.Select(x => new OldDataDownloadMonthsListItemViewModel(x)).OrderByDescending(x => x.Month).ToList();
            SetUpdateRequiredUnitPriceMonths();
        }

        /// <summary>
        /// 単価修正リストの作成
        /// </summary>
        private void SetUnitPriceRevisions()
        {
            var unitPriceRevisions = LicenseData.First(x => x.LicenseDistrictCode == RpSelectedLicenseDistrict.Value.Key).Orderers.First(x => x.OrdererCode == RpSelectedOrderer.Value.Key).UnitPriceDistricts.First(x => x.UnitPriceDistrictCode == RpSelectedUnitPriceDistrict.Value.Key).UnitPriceYears;
            // Revisions for the selected year and month are listed without Distinct; for 2023/4
            // above the list is 2, 1 after the descending sort.
            var revision = unitPriceRevisions.Where(x => x.UnitPriceYear == RpSelectedUnitPriceYear.Value.Year && x.UnitPriceMonth == RpSelectedUnitPriceMonth.Value.Month).Select(x => x.UnitPriceRevision);
            this.RpUnitPriceRevisions.Value = revision.Select(x => new OldDataDownloadRevisionsListItemViewModel(x)).OrderByDescending(x => x.Revision).ToList();
            UnitPriceYearsDBLibrary dbLibrary = new UnitPriceYearsDBLibrary();
            // Rows already in the local database for this district, year and month mark the
            // matching revision as Downloaded; rows with no matching revision are ignored.
            foreach (var data in dbLibrary.Select(RpSelectedUnitPriceDistrict.Value.Key, RpSelectedUnitPriceYear.Value.Year, RpSelectedUnitPriceMonth.Value.Month))
            {
                if (RpUnitPriceRevisions.Value.Any(x => x.Revision == data.UnitPriceRevision))
                {
                    RpUnitPriceRevisions.Value.First(x => x.Revision == data.UnitPriceRevision).Status = UnitPriceKindDownloadStatusType.Downloaded;
                }
            }

            // 更新可能かどうかを表示する
            foreach (var unitPriceRevision in RpUnitPriceRevisions.Value)
            {
                if (App.UpdateRequiredDatas.Any(x => x.UnitPriceDistrictCode == RpSelectedUnitPriceDistrict.Value.Key && x.UnitPriceYear == RpSelectedUnitPriceYear.Value.Year && x.UnitPriceMonth == RpSelectedUnitPriceMonth.Value.Month && x.UnitPriceRevision == unitPriceRevision.Revision))
                {
                    unitPriceRevision.Status = UnitPriceKindDownloadStatusType.UpdateRequired;
                }
            }
            dbLibrary.Dispose();
        }

        /// <summary>
        /// ライセンス区分リストの更新可不可を表示する
        /// </summary>
        private void SetUpdateRequiredLicenseDistricts()
        {
            // Each status is first reset to Normal so that a repeat call through Acquisition
            // clears marks that no longer apply.
            foreach (var licenseDistrict in RpLicenseDistricts.Value)
            {
                var orderers = LicenseData.First(x => x.LicenseDistrictCode == licenseDistrict.Key).Orderers;
                licenseDistrict.Status = UnitPriceKindDownloadStatusType.Normal;
                // A licence district is marked UpdateRequired when any unit-price district under
                // any of its orderers appears in App.UpdateRequiredDatas; year, month and revision
                // are not compared at this level.
                foreach (var orderer in orderers)
                {
                    var districts = orderers.First(x => x.OrdererCode == orderer.OrdererCode).UnitPriceDistricts;
                    if (App.UpdateRequiredDatas.Any(x => districts.Any(y => y.UnitPriceDistrictCode == x.UnitPriceDistrictCode)))
                    {
                        licenseDistrict.Status = UnitPriceKindDownloadStatusType.UpdateRequired;
                    }
                }
            }
        }
        /// <summary>
        /// 発注機関の更新可不可を表示する
        /// </summary>
        private void SetUpdateRequiredOrderers()
        {
            // 更新リストを参照し、対象のライセンスグループの情報を取得
            var orderers = LicenseData.First(x => x.LicenseDistrictCode == RpSelectedLicenseDistrict.Value.Key).Orderers;

            foreach (var orderer in RpOrderers.Value)
            {
                var districts = orderers.First(x => x.OrdererCode == orderer.Key).UnitPriceDistricts;
                orderer.Status = UnitPriceKindDownloadStatusType.Normal;
                if (App.UpdateRequiredDatas.Any(x => districts.Any(y => y.UnitPriceDistrictCode == x.UnitPriceDistrictCode)))
                {
                    orderer.Status = UnitPriceKindDownloadStatusType.UpdateRequired;
                }
            }
        }

        /// <summary>
        /// 単価地区リストの更新可不可を表示する
        /// </summary>
        private void SetUpdateRequiredUnitPriceDistricts()
        {
            foreach (var unitPriceDistrict in RpUnitPriceDistricts.Value)
            {
                unitPriceDistrict.Status = UnitPriceKindDownloadStatusType.Normal;
                // Matches on district code alone, so any pending year, month or revision for the
                // district marks it.
                if (App.UpdateRequiredDatas.Any(x => x.UnitPriceDistrictCode == unitPriceDistrict.Key))
                {
                    unitPriceDistrict.Status = UnitPriceKindDownloadStatusType.UpdateRequired;
                }
            }
        }

        /// <summary>
        /// 単価年リストの更新可不可を表示する
        /// </summary>
        private void SetUpdateRequiredUnitPriceYears()
        {
            foreach (var unitPriceYear in RpUnitPriceYears.Value)
            {
                unitPriceYear.Status = UnitPriceKindDownloadStatusType.Normal;
                // Matches on the selected district and this year, ignoring month and revision.
                if (App.UpdateRequiredDatas.Any(x => x.UnitPriceDistrictCode == RpSelectedUnitPriceDistrict.Value.Key && x.UnitPriceYear == unitPriceYear.Year))
                {
                    unitPriceYear.Status = UnitPriceKindDownloadStatusType.UpdateRequired;
                }
            }
        }

        /// <summary>
        /// 単価月リストの更新可不可を表示する
        /// </summary>
        private void SetUpdateRequiredUnitPriceMonths()
        {
            foreach (var unitPriceMonth in RpUnitPriceMonths.Value)
            {
                unitPriceMonth.Status = UnitPriceKindDownloadStatusType.Normal;
                // Matches on the selected district, year and this month, ignoring revision.
                if (App.UpdateRequiredDatas.Any(x => x.UnitPriceDistrictCode == RpSelectedUnitPriceDistrict.Value.Key && x.UnitPriceYear == RpSelectedUnitPriceYear.Value.Year && x.UnitPriceMonth == unitPriceMonth.Month))
                {
                    unitPriceMonth.Status = UnitPriceKindDownloadStatusType.UpdateRequired;
                }
            }
        }

        /// <summary>
        /// A new business classification invalidates every level, so all lists and selections are
        /// cleared before the licence district list is rebuilt from LicenseData.
        /// </summary>
        private void SelectedBusinessClassificationType_PropertyChanged(object sender, PropertyChangedEventArgs e)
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
            SetLicenseDistricts();
        }

        /// <summary>
        /// Clears every level below the licence district so that no list keeps entries from the
        /// previous parent; the next list is rebuilt only when a district is selected, since
        /// clearing also arrives here with null.
        /// </summary>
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
            if (this.RpSelectedLicenseDistrict.Value == null) { return; }
            SetOrderers();
        }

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
            if (this.RpSelectedOrderer.Value == null) { return; }
            SetUnitPriceDistricts();
        }

        private void SelectedUnitPriceDistrict_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RpUnitPriceYears.Value = null;
            this.RpSelectedUnitPriceYear.Value = null;
            this.RpUnitPriceMonths.Value = null;
            this.RpSelectedUnitPriceMonth.Value = null;
            this.RpUnitPriceRevisions.Value = null;
            this.RpSelectedUnitPriceRevision.Value = null;
            if (this.RpSelectedUnitPriceDistrict.Value == null) { return; }
            SetUnitPriceYears();
        }

        private void SelectedUnitPriceYear_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RpUnitPriceMonths.Value = null;
            this.RpSelectedUnitPriceMonth.Value = null;
            this.RpUnitPriceRevisions.Value = null;
            this.RpSelectedUnitPriceRevision.Value = null;
            // The district is checked too because SetUnitPriceMonths reads both the district and
            // the year selection.
            if (this.RpSelectedUnitPriceDistrict.Value == null || this.RpSelectedUnitPriceYear.Value == null) { return; }
            SetUnitPriceMonths();
        }

        private void SelectedUnitPriceMonth_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RpUnitPriceRevisions.Value = null;
            this.RpSelectedUnitPriceRevision.Value = null;
            // SetUnitPriceRevisions reads all three selections, so any null stops the rebuild.
            if (this.RpSelectedUnitPriceDistrict.Value == null || this.RpSelectedUnitPriceYear.Value == null || this.RpSelectedUnitPriceMonth.Value == null) { return; }
            SetUnitPriceRevisions();
        }

        /// <summary>
        /// Each new revision pick re-evaluates whether the download may proceed.
        /// </summary>
        private void SelectedUnitPriceRevision_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SetError();
        }

        /// <summary>
        /// エラー表示のセット
        /// </summary>
        private void SetError()
        {
            if (RpSelectedUnitPriceRevision == null || RpSelectedUnitPriceRevision.Value == null)
            {
                RpAlert.Value = false;
                RpErrorMessage.Value = "※単価区分を選択してください。";
                return;
            }
            // Downloaded blocks with a message; UpdateRequired and Normal both clear the message
            // and allow the download.
            switch (RpSelectedUnitPriceRevision.Value.Status)
            {
                case UnitPriceKindDownloadStatusType.Downloaded:
                    RpAlert.Value = false;
                    RpErrorMessage.Value = "※既に追加済みの単価区分です。";
                    break;
                default:
                    RpAlert.Value = true;
                    RpErrorMessage.Value = "";
                    break;
            }
        }

        /// <summary>
        /// 実行ボタンが押された時の処理
        /// </summary>
        public void ExecuteButton()
        {
            // Returns early without a selected revision; the other selections are read without
            // checks because a revision can only be chosen once all levels above it are set.
            if (RpSelectedUnitPriceRevision.Value == null) { return; }
            // 対象の単価区分を取得
            UnitPriceYearsEntity unitPriceYear = new UnitPriceYearsEntity();

            unitPriceYear.UnitPriceYear = RpSelectedUnitPriceYear.Value.Year;
            unitPriceYear.UnitPriceMonth = RpSelectedUnitPriceMonth.Value.Month;
            unitPriceYear.UnitPriceRevision = RpSelectedUnitPriceRevision.Value.Revision;
            unitPriceYear.UnitPriceDistrictCode = RpSelectedUnitPriceDistrict.Value.Key;
            DownloadTargetInformation downloadTargetInformation = new DownloadTargetInformation();
            // Picks the product key by the selected district's position in RpLicenseDistricts,
            // used as the position in ValidDataLicenses.
            downloadTargetInformation.DownloadTargetLicenceKey = OldDataDownloadViewModel.LicenseManager.ValidDataLicenses.ElementAt(RpLicenseDistricts.Value.IndexOf(RpSelectedLicenseDistrict.Value)).ProductKey;
            downloadTargetInformation.DownloadTargetYears = unitPriceYear;
            downloadTargetInformation.DownloadTargetOrdererCode = RpSelectedOrderer.Value.Key;
            downloadTargetInformation.DownloadTargetUnitPriceDistrictCode = RpSelectedUnitPriceDistrict.Value.Key;
            downloadTargetInformation.DownloadTargetUnitPriceDistrictName = RpSelectedUnitPriceDistrict.Value.Value;
            // The parent reads this target once ShowProgressBar starts the download, so it is
            // assigned first.
            this.OldDataDownloadViewModel.downloadTargetInformation = downloadTargetInformation;
            this.OldDataDownloadViewModel.RpOldDataDownloadManager.Value.ShowProgressBar();
        }

        /// <summary>
        /// 更新可不可の表示を更新するボタンが押された時の処理
        /// </summary>
        public void Acquisition()
        {
            // Re-marks every level against the current App.UpdateRequiredDatas without rebuilding
            // the lists above revisions. The lower Set methods read the current selections, so
            // they need a selected licence district and unit-price district.
            if (this.RpLicenseDistricts.Value != null && this.RpLicenseDistricts.Value.Any())
            {
                SetUpdateRequiredLicenseDistricts();
                SetUpdateRequiredOrderers();
                SetUpdateRequiredUnitPriceDistricts();
                SetUpdateRequiredUnitPriceYears();
                SetUpdateRequiredUnitPriceMonths();
                // The revision list is rebuilt as new objects, so the old selection is remembered
                // by position and re-applied: with the second revision selected, index 1 is
                // selected again. With no selection, the first entry is chosen.
                int index = 0;
                if (RpSelectedUnitPriceRevision.Value != null)
                {
                    index = RpUnitPriceRevisions.Value.IndexOf(RpSelectedUnitPriceRevision.Value);
                }
                SetUnitPriceRevisions();
                RpSelectedUnitPriceRevision.Value = RpUnitPriceRevisions.Value.ElementAt(index);
            }
        }

        /// <summary>
        /// 閉じるボタンが押された時の処理
        /// </summary>
        public void OnCloseButton()
        {
            // Close is a delegate supplied by the owner of this view model.
            Close();
        }

        /// <summary>
        /// ライセンスリストを取得するタスク
        /// </summary>
        /// <returns></returns>
        private async Task GetLicenseDistrictData()
        {
            // Requests run one after another and append in ValidDataLicenses order, which keeps
            // LicenseData aligned with the licence list.
            foreach (var license in OldDataDownloadViewModel.LicenseManager.ValidDataLicenses)
            {
                this.LicenseData.Add(await Api<LicenseConnection>().GetLicenseDistrict(license.ProductKey));
            }
            // Adds every price table year entry from the server to UnitPriceKindData.
            this.UnitPriceKindData.AddRange(await Api<PriceTableConnection>().GetAllPriceTableYears());
        }

        /// <summary>
        /// 閉じるデリゲート
        /// </summary>
        public Action Close { get; set; }

        /// <summary>
        /// 購読の一括解除
        /// </summary>
        private CompositeDisposable Disposable { get; } = new CompositeDisposable();
        /// <summary>
        /// Disposes the CompositeDisposable, releasing every subscription that was added to it.
        /// </summary>
        public void Dispose()
        {
            Disposable.Dispose();
        }
    }
}
