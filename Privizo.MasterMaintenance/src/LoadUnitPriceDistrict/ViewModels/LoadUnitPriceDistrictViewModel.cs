/*
 * Backs a screen for importing unit price tables from Excel and managing which year, month and
 * revision records of a unit price district are registered or marked as download targets. The user
 * drills down through a chain of selections (license district, orderer, unit price district, year,
 * month, revision). Each selection's change handler reloads the next list and clears the lists
 * below it. The commands register or delete year records and toggle download targets through
 * UnitPriceYearsModel, then reload the lists and restore a selection. Execute passes the chosen
 * file path and Excel version to LoadUnitPriceDistrictModel.Load.
 */
using Prism.Mvvm;
using Prism.Regions;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.LoadUnitPriceDistrict.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.CreateYears.Views;
using Privizo.MariaDB.DBEntities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Forms;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Configurations;

namespace Privizo.MasterMaintenance.Pages.LoadUnitPriceDistrict.ViewModels
{
    /// <summary>
    /// Implements Prism's IRegionMemberLifetime and INavigationAware so the region can keep this
    /// view model alive between navigations and reuse it.
    /// </summary>
    internal class LoadUnitPriceDistrictViewModel : IRegionMemberLifetime, INavigationAware
    {
        /// <summary>
        /// While true, Prism keeps the view in its region after navigating away; Return sets it to
        /// false so the view is removed on leaving.
        /// </summary>
        public Boolean KeepAlive { get; set; } = true;

        public IRegionManager RegionManager { get; set; }
        public ReactiveCommand EntryUnitPriceYearsCommand { get; private set; }
        public ReactiveCommand DeleteUnitPriceYearsCommand { get; private set; }
        public ReactiveCommand EntryDownloadCommand { get; private set; }
        public ReactiveCommand DeleteDownloadCommand { get; private set; }

        #region 単価表ファイルパス
        #endregion

        /// <summary>
        /// Set only by ReferenceExcelFileUnitPriceDistrict; a non-null value with a non-empty Path
        /// is one of the two conditions that enable ExecuteCommand.
        /// </summary>
        public ReactiveProperty<PathListViewModel> UnitPriceDistrictPath { get; private set; }
            = new ReactiveProperty<PathListViewModel>();

        #region ライセンス
        #endregion

        /// <summary>
        /// Null rather than an empty list when no license districts exist; the same convention
        /// holds for every list below that its Get method fills.
        /// </summary>
        public ReactiveProperty<List<KeyValueListViewModel>> LicenseDistricts { get; private set; }
            = new ReactiveProperty<List<KeyValueListViewModel>>();

        public ReactiveProperty<KeyValueListViewModel> SelectedLicenseDistrict { get; private set; }
            = new ReactiveProperty<KeyValueListViewModel>();

        #region 発注者
        #endregion

        public ReactiveProperty<List<KeyValueListViewModel>> Orderers { get; private set; }
            = new ReactiveProperty<List<KeyValueListViewModel>>();

        public ReactiveProperty<KeyValueListViewModel> SelectedOrderer { get; private set; }
            = new ReactiveProperty<KeyValueListViewModel>();

        #region 単価地区
        #endregion

        public ReactiveProperty<List<KeyValueListViewModel>> UnitPriceDistricts { get; private set; }
            = new ReactiveProperty<List<KeyValueListViewModel>>();

        public ReactiveProperty<KeyValueListViewModel> SelectedUnitPriceDistrict { get; private set; }
            = new ReactiveProperty<KeyValueListViewModel>();

        /// <summary>
        /// Mirrors whether a unit price district is selected, so a year record can only be
        /// registered for a chosen district.
        /// </summary>
        public ReactiveProperty<Boolean> EntryUnitPriceYearsCommandIsEnabled { get; private set; }
            = new ReactiveProperty<Boolean>(false);
        /// <summary>
        /// Mirrors whether a revision is selected; set together with EntryDownloadCommandIsEnabled
        /// in SelectedUnitPriceRevision_PropertyChanged.
        /// </summary>
        public ReactiveProperty<Boolean> DeleteUnitPriceYearsCommandIsEnabled { get; private set; }
            = new ReactiveProperty<Boolean>(false);

        #region 年
        #endregion

        public ReactiveProperty<List<KeyValueListViewModel>> UnitPriceYears { get; private set; }
            = new ReactiveProperty<List<KeyValueListViewModel>>();

        public ReactivePropertySlim<KeyValueListViewModel> SelectedUnitPriceYear { get; private set; }
            = new ReactivePropertySlim<KeyValueListViewModel>();

        #region 月
        #endregion

        public ReactiveProperty<List<KeyValueListViewModel>> UnitPriceMonths { get; private set; }
            = new ReactiveProperty<List<KeyValueListViewModel>>();

        public ReactivePropertySlim<KeyValueListViewModel> SelectedUnitPriceMonth { get; private set; }
            = new ReactivePropertySlim<KeyValueListViewModel>();

        #region リビジョン
        #endregion

        /// <summary>
        /// Each item's Key is the revision number as a string, and IsExistProduction is set by
        /// GetUnitPriceRevisions when the revision also exists in production data.
        /// </summary>
        public ReactiveProperty<List<RevisionsListViewModel>> UnitPriceRevisions { get; private set; }
            = new ReactiveProperty<List<RevisionsListViewModel>>();

        public ReactivePropertySlim<RevisionsListViewModel> SelectedUnitPriceRevision { get; private set; }
            = new ReactivePropertySlim<RevisionsListViewModel>();

        public ReactiveProperty<Boolean> EntryDownloadCommandIsEnabled { get; private set; }
            = new ReactiveProperty<Boolean>(false);
        public ReactiveProperty<Boolean> DeleteDownloadCommandIsEnabled { get; private set; }
            = new ReactiveProperty<Boolean>(false);


        /// <summary>
        /// Holds only the records of the selected district whose IsDownloadTarget flag is true.
        /// </summary>
        public ReactiveProperty<List<YearsListViewModel>> UnitPriceDownloadYears { get; private set; }
            = new ReactiveProperty<List<YearsListViewModel>>();

        public ReactivePropertySlim<YearsListViewModel> SelectedUnitPriceDownloadYear { get; private set; }
            = new ReactivePropertySlim<YearsListViewModel>();

        #region 単価表取込
        #endregion

        /// <summary>
        /// Supplies the Excel layout version passed to Load, and its RpIsPrepared stream gates
        /// ExecuteCommand.
        /// </summary>
        public ExcelVersionViewModel<UnitPriceDistrictExcelVersion> ExcelVersion { get; }
            = new ExcelVersionViewModel<UnitPriceDistrictExcelVersion>();

        public ReactiveCommand ReferenceExcelFileUnitPriceDistrictCommand { get; private set; }

        #region 処理
        #endregion

        public ReactiveCommand ReturnCommand { get; private set; }
        public ReactiveCommand ExecuteCommand { get; private set; }

        #region コンストラクタ
        #endregion

        /// <summary>
        /// Creates each command and subscribes it to its handler, hooks the seven selection change
        /// handlers, and only then loads license districts so the first list is ready when the view
        /// binds.
        /// </summary>
        public LoadUnitPriceDistrictViewModel(IRegionManager regionManager)
        {
            this.RegionManager = regionManager;

            this.EntryUnitPriceYearsCommand = new ReactiveCommand();
            this.EntryUnitPriceYearsCommand.Subscribe(_ => this.EntryUnitPriceYears());

            this.DeleteUnitPriceYearsCommand = new ReactiveCommand();
            this.DeleteUnitPriceYearsCommand.Subscribe(_ => this.DeleteUnitPriceYears());

            this.EntryDownloadCommand = new ReactiveCommand();
            this.EntryDownloadCommand.Subscribe(_ => this.EntryDownloadUnitPriceYears());

            this.DeleteDownloadCommand = new ReactiveCommand();
            this.DeleteDownloadCommand.Subscribe(_ => this.DeleteDownloadUnitPriceYears());

            this.ReferenceExcelFileUnitPriceDistrictCommand = new ReactiveCommand();
            this.ReferenceExcelFileUnitPriceDistrictCommand.Subscribe(_ => this.ReferenceExcelFileUnitPriceDistrict());

            this.ReturnCommand = new ReactiveCommand();
            this.ReturnCommand.Subscribe(_ => this.Return());

            // ExecuteCommand is enabled only when a file path is set and the Excel version reports
            // prepared; CombineLatest emits once both streams have produced a value, and &
            // combines the two flags.
            this.ExecuteCommand
                = this.UnitPriceDistrictPath.Select(x => (x != null) && (!string.IsNullOrEmpty(x.Path)))
                    .CombineLatest(this.ExcelVersion.RpIsPrepared.Select(x => x), (p, e) => p & e)
                    .ToReactiveCommand();
            this.ExecuteCommand.Subscribe(_ => this.Execute());

            // Every change to a selection's Value raises PropertyChanged, which drives the
            // cascade: license district to orderers, orderer to unit price districts, district to
            // years and download targets, year to months, month to revisions.
            this.SelectedLicenseDistrict.PropertyChanged += SelectedLicenseDistrict_PropertyChanged;
            this.SelectedOrderer.PropertyChanged += SelectedOrderer_PropertyChanged;
            this.SelectedUnitPriceDistrict.PropertyChanged += SelectedUnitPriceDistrict_PropertyChanged;
            this.SelectedUnitPriceYear.PropertyChanged += SelectedUnitPriceYear_PropertyChanged;
            this.SelectedUnitPriceMonth.PropertyChanged += SelectedUnitPriceMonth_PropertyChanged;
            this.SelectedUnitPriceRevision.PropertyChanged += SelectedUnitPriceRevision_PropertyChanged;
            this.SelectedUnitPriceDownloadYear.PropertyChanged += SelectedUnitPriceDownloadYear_PropertyChanged;

            // ライセンス取得
            this.GetLicenseDistricts();
        }

        #region デストラクタ
        #endregion

        /// <summary>
        /// Detaches the seven handlers attached in the constructor.
        /// </summary>
        ~LoadUnitPriceDistrictViewModel()
        {
            this.SelectedLicenseDistrict.PropertyChanged -= SelectedLicenseDistrict_PropertyChanged;
            this.SelectedOrderer.PropertyChanged -= SelectedOrderer_PropertyChanged;
            this.SelectedUnitPriceDistrict.PropertyChanged -= SelectedUnitPriceDistrict_PropertyChanged;
            this.SelectedUnitPriceYear.PropertyChanged -= SelectedUnitPriceYear_PropertyChanged;
            this.SelectedUnitPriceMonth.PropertyChanged -= SelectedUnitPriceMonth_PropertyChanged;
            this.SelectedUnitPriceRevision.PropertyChanged -= SelectedUnitPriceRevision_PropertyChanged;
            this.SelectedUnitPriceDownloadYear.PropertyChanged -= SelectedUnitPriceDownloadYear_PropertyChanged;
        }

        #region ライセンス
        #endregion
        /// <summary>
        /// Reloads orderers for the newly selected license district; GetOrderers also clears every
        /// list below it.
        /// </summary>
        private void SelectedLicenseDistrict_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // 発注者取得
            this.GetOrderers();
        }

        #region 発注者
        #endregion
        private void SelectedOrderer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // 単価地区の取得
            this.GetUnitPriceDistricts();
        }

        #region 単価地区
        #endregion
        /// <summary>
        /// Reloads both the year list and the download target list for the new district, then
        /// enables year registration only when a district is selected.
        /// </summary>
        private void SelectedUnitPriceDistrict_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // 年度の取得
            this.GetUnitPriceYears();

            // ダウンロード対象データの取得
            this.GetUnitPriceDownloadYears();

            if (this.SelectedUnitPriceDistrict.Value == null)
            {
                this.EntryUnitPriceYearsCommandIsEnabled.Value = false;
            }
            else
            {
                this.EntryUnitPriceYearsCommandIsEnabled.Value = true;
            }
        }

        #region 年
        #endregion
        private void SelectedUnitPriceYear_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // 月の取得
            this.GetUnitPriceMonths();
        }

        #region 月
        #endregion
        private void SelectedUnitPriceMonth_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // リビジョンの取得
            this.GetUnitPriceRevisions();
        }

        #region リビジョン
        #endregion
        /// <summary>
        /// Both revision-level actions, deleting a year record and adding it as a download target,
        /// need a concrete year, month and revision, so they share this one flag.
        /// </summary>
        private void SelectedUnitPriceRevision_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.SelectedUnitPriceRevision.Value == null)
            {
                this.DeleteUnitPriceYearsCommandIsEnabled.Value = false;
                this.EntryDownloadCommandIsEnabled.Value = false;
            }
            else
            {
                this.DeleteUnitPriceYearsCommandIsEnabled.Value = true;
                this.EntryDownloadCommandIsEnabled.Value = true;
            }
        }

        /// <summary>
        /// Removing a download target needs a selected target, so the delete button follows this
        /// selection.
        /// </summary>
        private void SelectedUnitPriceDownloadYear_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.SelectedUnitPriceDownloadYear.Value == null)
            {
                this.DeleteDownloadCommandIsEnabled.Value = false;
            }
            else
            {
                this.DeleteDownloadCommandIsEnabled.Value = true;
            }
        }

        #region 単価表取込
        #endregion

        #region 年登録
        #endregion
        /// <summary>
        /// Opens the year registration dialog and, on OK, stores a new enabled year record that is
        /// not a download target. It then reloads years, months and revisions and selects the new
        /// record at each level. The explicit reload calls refresh the lists even when an
        /// assignment raises no change event because the found item compares equal to the current
        /// value.
        /// </summary>
        private void EntryUnitPriceYears()
        {
            if (this.SelectedUnitPriceDistrict.Value == null)
            {
                return;
            }

            // 年登録画面
            var cyView = new CreateYearsView();
            var result = cyView.ShowDialog();
            if (result == true)
            {
                var unitPriceYearsModel = new UnitPriceYearsModel();

                // Year and month come from the dialog's combo boxes as strings and become the
                // record's UnitPriceYear and UnitPriceMonth keys.
                var years = cyView.cbYears.SelectedValue.ToString();
                var months = cyView.cbMonths.SelectedValue.ToString();

                var dbEntity = new UnitPriceYearsDBEntity();
                dbEntity.UnitPriceDistrictCode = this.SelectedUnitPriceDistrict.Value.Key;
                dbEntity.UnitPriceYear = years;
                dbEntity.UnitPriceMonth = months;
                // The revision number is whatever GetMaxRevision returns for this district, year
                // and month; the same number is used below to find and select the new revision.
                dbEntity.UnitPriceRevision = unitPriceYearsModel.GetMaxRevision(this.SelectedUnitPriceDistrict.Value.Key, years, months);
                dbEntity.IsDownloadTarget = false;
                dbEntity.Enabled = true;
                dbEntity.UpdateUserCode = DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode;
                dbEntity.UpdateTimestamp = DateTime.Now;

                unitPriceYearsModel.Entry(dbEntity);

                // 年度の取得
                this.GetUnitPriceYears();
                if (this.UnitPriceYears.Value != null)
                {
                    this.SelectedUnitPriceYear.Value = this.UnitPriceYears.Value.Find(x => x.Key == dbEntity.UnitPriceYear);
                }

                // 月の取得
                this.GetUnitPriceMonths();
                if (this.UnitPriceMonths.Value != null)
                {
                    this.SelectedUnitPriceMonth.Value = this.UnitPriceMonths.Value.Find(x => x.Key == dbEntity.UnitPriceMonth);
                }

                // リビジョンの取得
                this.GetUnitPriceRevisions();
                if (this.UnitPriceRevisions.Value != null)
                {
                    // Revision keys are the revision number converted to a string, so parsing back
                    // to short matches them against the stored number; for example revision 3 has
                    // Key "3" and text "rev.3".
                    this.SelectedUnitPriceRevision.Value = this.UnitPriceRevisions.Value.Find(x => short.Parse(x.Key) == dbEntity.UnitPriceRevision);
                }
            }
        }

        #region 年削除
        #endregion
        /// <summary>
        /// Deletes the selected year, month and revision record, asking for confirmation first when
        /// the revision also exists in production data. Afterwards each level is reloaded and keeps
        /// its previous choice if it still exists. If the choice is gone, the first remaining item
        /// is selected and the method stops, leaving the change handler to reload the levels below.
        /// </summary>
        private void DeleteUnitPriceYears()
        {
            if (this.SelectedUnitPriceRevision.Value == null)
            {
                return;
            }

            if (this.SelectedUnitPriceRevision.Value.IsExistProduction)
            {
                // 本番データが存在した場合
                var result = MessageBox.Show("本番環境にリリース済みデータです。\n削除しますか？", "警告", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                // Answering No leaves the record untouched; with no production copy the delete
                // proceeds without any prompt.
                if (result == System.Windows.Forms.DialogResult.No)
                {
                    return;
                }
            }

            var unitPriceYearsModel = new UnitPriceYearsModel();
            unitPriceYearsModel.Delete(this.SelectedUnitPriceDistrict.Value.Key, this.SelectedUnitPriceYear.Value.Key, this.SelectedUnitPriceMonth.Value.Key, short.Parse(this.SelectedUnitPriceRevision.Value.Key));

            // ダウンロード対象ファイルの取得
            this.GetUnitPriceDownloadYears();

            // 年度の一覧を取得し直す
            this.GetUnitPriceYears();
            // When no year records remain, clearing the year selection makes GetUnitPriceMonths
            // and GetUnitPriceRevisions return early, and the month and revision selections are
            // cleared below.
            if (this.UnitPriceYears.Value == null)
            {
                this.SelectedUnitPriceYear.Value = null;
            }
            else
            {
                if (this.UnitPriceYears.Value.Any(x => x.Key == this.SelectedUnitPriceYear.Value.Key))
                {
                    this.SelectedUnitPriceYear.Value = this.UnitPriceYears.Value.Find(x => x.Key == this.SelectedUnitPriceYear.Value.Key);
                }
                else
                {
                    // Selecting a different year fires the year change handler, which reloads
                    // months, so the month and revision steps are skipped here.
                    this.SelectedUnitPriceYear.Value = this.UnitPriceYears.Value.FirstOrDefault();
                    return;
                }
            }

            // 月の一覧を取得し直す
            this.GetUnitPriceMonths();
            if (this.SelectedUnitPriceYear.Value == null || this.UnitPriceMonths.Value == null)
            {
                this.SelectedUnitPriceMonth.Value = null;
            }
            else
            {
                if (this.UnitPriceMonths.Value.Any(x => x.Key == this.SelectedUnitPriceMonth.Value.Key))
                {
                    this.SelectedUnitPriceMonth.Value = this.UnitPriceMonths.Value.Find(x => x.Key == this.SelectedUnitPriceMonth.Value.Key);
                }
                else
                {
                    // A new month selection fires its handler, which reloads revisions, so the
                    // revision step below is skipped.
                    this.SelectedUnitPriceMonth.Value = this.UnitPriceMonths.Value.FirstOrDefault();
                    return;
                }
            }

            // リビジョンの一覧を取得し直す
            this.GetUnitPriceRevisions();
            if (this.SelectedUnitPriceMonth.Value == null || this.UnitPriceRevisions.Value == null)
            {
                this.SelectedUnitPriceRevision.Value = null;
            }
            else
            {
                if (this.UnitPriceRevisions.Value.Any(x => x.Key == this.SelectedUnitPriceRevision.Value.Key))
                {
                    this.SelectedUnitPriceRevision.Value = this.UnitPriceRevisions.Value.Find(x => x.Key == this.SelectedUnitPriceRevision.Value.Key);
                }
                else
                {
                    // When the deleted revision was the selected one, the first remaining revision
                    // of the same month takes its place.
                    this.SelectedUnitPriceRevision.Value = this.UnitPriceRevisions.Value.FirstOrDefault();
                    return;
                }
            }
        }

        #region ダウンロード対象登録
        #endregion
        /// <summary>
        /// Marks the selected year, month and revision record as a download target, unless that
        /// triple is already in the download list. It then reloads the list and selects the newly
        /// added entry.
        /// </summary>
        private void EntryDownloadUnitPriceYears()
        {
            if (this.UnitPriceDownloadYears.Value.Any(x => x.Year == this.SelectedUnitPriceYear.Value.Key
                && x.Month == this.SelectedUnitPriceMonth.Value.Key && x.Revision == short.Parse(this.SelectedUnitPriceRevision.Value.Key)))
            {
                // The duplicate check compares year, month and parsed revision number against the
                // current download list, and on a match the record is left unchanged.
                MessageBox.Show("既に追加されています。", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            var unitPriceYearsModel = new UnitPriceYearsModel();
            unitPriceYearsModel.ChangeIsDownloadTargetStatus(this.SelectedUnitPriceDistrict.Value.Key, this.SelectedUnitPriceYear.Value.Key, this.SelectedUnitPriceMonth.Value.Key, short.Parse(this.SelectedUnitPriceRevision.Value.Key), true);

            // ダウンロード対象ファイルの取得
            this.GetUnitPriceDownloadYears();

            // 新規を選択する
            this.SelectedUnitPriceDownloadYear.Value = this.UnitPriceDownloadYears.Value.FirstOrDefault(x => x.Year == this.SelectedUnitPriceYear.Value.Key
                && x.Month == this.SelectedUnitPriceMonth.Value.Key && x.Revision == short.Parse(this.SelectedUnitPriceRevision.Value.Key));
        }

        #region ダウンロード対象削除
        #endregion
        /// <summary>
        /// Clears the download flag of the selected target, reloads the list, and selects whichever
        /// entry now sits at the removed item's position. For example, removing index 0 of three
        /// entries leaves two, and the former second entry is selected. Removing index 2 of three
        /// leaves two, 2 - 1 &gt;= 2 fails, and nothing is selected.
        /// </summary>
        private void DeleteDownloadUnitPriceYears()
        {
            // The index is taken before the reload because the list is rebuilt from new objects
            // afterwards.
            var currentIndex = this.UnitPriceDownloadYears.Value.IndexOf(this.SelectedUnitPriceDownloadYear.Value);

            var unitPriceYearsModel = new UnitPriceYearsModel();
            // The district comes from the district selection, while year, month and revision come
            // from the download entry itself, so the entry can differ from the current year, month
            // and revision selections.
            unitPriceYearsModel.ChangeIsDownloadTargetStatus(this.SelectedUnitPriceDistrict.Value.Key, this.SelectedUnitPriceDownloadYear.Value.Year, this.SelectedUnitPriceDownloadYear.Value.Month, this.SelectedUnitPriceDownloadYear.Value.Revision, false);

            // ダウンロード対象ファイルの取得
            this.GetUnitPriceDownloadYears();

            // 削除したアイテムと同じインデックスが残っていたら、再度選択する
            if (this.UnitPriceDownloadYears.Value.Count() - 1 >= currentIndex)
            {
                this.SelectedUnitPriceDownloadYear.Value = this.UnitPriceDownloadYears.Value.ElementAt(currentIndex);
            }
            else
            {
                // 存在しなかったので、何も行わない
            }
        }

        #region 単価地区ファイル参照
        #endregion
        /// <summary>
        /// Lets the user pick one workbook and stores its path; cancelling leaves the previous path
        /// in place.
        /// </summary>
        private void ReferenceExcelFileUnitPriceDistrict()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog();

            dialog.Title = "ファイル選択";
            dialog.InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory;
            // FilterIndex is 1-based, so the .xlsx filter is the default and the all-files filter
            // is the alternative.
            dialog.FilterIndex = 1;
            dialog.Filter = "Excelファイル(.xlsx)|*.xlsx"
                + "|All Files (*.*)|*.*";
            dialog.Multiselect = false;

            var result = dialog.ShowDialog();
            // ShowDialog returns a nullable bool, and comparing with true treats both cancel and
            // null as no selection.
            if (result == true)
            {
                this.UnitPriceDistrictPath.Value = new PathListViewModel(dialog.FileName);
            }
        }

        #region 戻る
        #endregion
        /// <summary>
        /// Leaves this screen for the main menu in MainRegion; KeepAlive is cleared first so the
        /// region removes this instance when navigating away.
        /// </summary>
        private void Return()
        {
            this.KeepAlive = false;
            this.RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }

        #region 処理
        #endregion
        /// <summary>
        /// Runs the import with the selected path, the chosen Excel version, the logged-in
        /// management user's code and the current time. The outcome is reported in a message box.
        /// </summary>
        private void Execute()
        {
            try
            {
                var loadUnitPriceDistrictModel = new LoadUnitPriceDistrictModel();
                loadUnitPriceDistrictModel.Load(
                    this.UnitPriceDistrictPath.Value.Path,
                    this.ExcelVersion.GetVersion(),
                    DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode,
                    DateTime.Now);

                var messageBoxView = new MessageBoxView("Privizo", "正常に終了しました");
                messageBoxView.ShowDialog();

            }
            catch (Exception e)
            {
                // Any exception from the load is caught and only its message is shown, so a failed
                // import leaves the screen open and usable.
                var messageBoxView = new MessageBoxView("Privizo", e.Message);
                messageBoxView.ShowDialog();
            }
        }

        #region ライセンス取得
        #endregion
        /// <summary>
        /// Clears every dependent list, then loads license districts. Each item's text is the name
        /// followed by the project kind in parentheses: kind 0 shows as 土木 and any other value as
        /// 建築, so a district named A with kind 0 reads "A (土木)".
        /// </summary>
        private void GetLicenseDistricts()
        {
            this.Orderers.Value = null;
            this.UnitPriceDistricts.Value = null;
            this.UnitPriceYears.Value = null;
            this.UnitPriceMonths.Value = null;
            this.UnitPriceRevisions.Value = null;
            this.UnitPriceDownloadYears.Value = null;

            var licenseDistrictModel = new LicenseDistrictModel();
            var dbEntities = licenseDistrictModel.Get();
            if (dbEntities.Count() == 0)
            {
                this.LicenseDistricts.Value = null;
                return;
            }

            // 作業行政区のListBox用の設定
            this.LicenseDistricts.Value = dbEntities.Select(x => new KeyValueListViewModel(x.LicenseDistrictCode, x.LicenseDistrictName + " (" + (x.ProjectKindCode == 0 ? "土木" : "建築") + ")")).ToList();
        }

        #region 発注者取得
        #endregion
        /// <summary>
        /// Clears every list below orderers, then loads the orderers of the selected license
        /// district; no rows gives a null list.
        /// </summary>
        private void GetOrderers()
        {
            // 画面にデータが存在していたら、取得したデータをクリア
            this.UnitPriceDistricts.Value = null;
            this.UnitPriceYears.Value = null;
            this.UnitPriceMonths.Value = null;
            this.UnitPriceRevisions.Value = null;
            this.UnitPriceDownloadYears.Value = null;

            var ordererModel = new OrdererModel();
            var dbEntities = ordererModel.Get(this.SelectedLicenseDistrict.Value.Key);
            if (dbEntities.Count() == 0)
            {
                this.Orderers.Value = null;
                return;
            }

            // 発注者のListBox用の設定
            this.Orderers.Value = dbEntities.Select(x => new KeyValueListViewModel(x.OrdererCode, x.OrdererName)).ToList();
        }

        #region 単価地区取得
        #endregion
        /// <summary>
        /// Clears the year, month, revision and download lists first, so deselecting the orderer
        /// leaves them empty, then loads the orderer's unit price districts.
        /// </summary>
        private void GetUnitPriceDistricts()
        {
            // 画面にデータが存在していたら、取得したデータをクリア
            this.UnitPriceYears.Value = null;
            this.UnitPriceMonths.Value = null;
            this.UnitPriceRevisions.Value = null;
            this.UnitPriceDownloadYears.Value = null;

            if (this.SelectedOrderer.Value == null)
            {
                return;
            }

            var unitPriceDistrictModel = new UnitPriceDistrictModel();
            var dbEntities = unitPriceDistrictModel.Get(this.SelectedOrderer.Value.Key);
            if (dbEntities.Count() == 0)
            {
                this.UnitPriceDistricts.Value = null;
                return;
            }

            // 単価地区のListBox用の設定
            this.UnitPriceDistricts.Value = dbEntities.Select(x => new KeyValueListViewModel(x.UnitPriceDistrictCode, x.UnitPriceDistrictName)).ToList();
        }

        #region 年取得
        #endregion
        /// <summary>
        /// Loads the district's year records and turns their distinct years into items with the
        /// suffix 年. For example, rows with years X, X and Y give two items. Months and revisions
        /// are cleared first because they depend on the year.
        /// </summary>
        private void GetUnitPriceYears()
        {
            // 画面にデータが存在していたら、取得したデータをクリア
            this.UnitPriceMonths.Value = null;
            this.UnitPriceRevisions.Value = null;

            if (this.SelectedUnitPriceDistrict.Value == null)
            {
                return;
            }

            var unitPriceYearsModel = new UnitPriceYearsModel();
            var dbEntities = unitPriceYearsModel.Get(this.SelectedUnitPriceDistrict.Value.Key);
            if (dbEntities.Count() == 0)
            {
                this.UnitPriceYears.Value = null;
                return;
            }

            // 年度のListBox用の設定
            this.UnitPriceYears.Value = dbEntities.Select(x => x.UnitPriceYear).Distinct().Select(x => new KeyValueListViewModel(x, x + " 年")).ToList();
        }

        #region 月取得
        #endregion
        /// <summary>
        /// Re-reads all of the district's year records and keeps those for the selected year, then
        /// lists their distinct months with the suffix 月. A null year selection leaves the month
        /// list as it was.
        /// </summary>
        private void GetUnitPriceMonths()
        {
            // 画面にデータが存在していたら、取得したデータをクリア
            this.UnitPriceRevisions.Value = null;

            if (this.SelectedUnitPriceYear.Value == null)
            {
                return;
            }

            var unitPriceYearsModel = new UnitPriceYearsModel();
            var dbEntities = unitPriceYearsModel.Get(this.SelectedUnitPriceDistrict.Value.Key).Where(x => x.UnitPriceYear == this.SelectedUnitPriceYear.Value.Key);
            if (dbEntities.Count() == 0)
            {
                this.UnitPriceMonths.Value = null;
                return;
            }

            // 月のListBox用の設定
            this.UnitPriceMonths.Value = dbEntities.Select(x => x.UnitPriceMonth).Distinct().Select(x => new KeyValueListViewModel(x, x + " 月")).ToList();
        }

        #region リビジョン取得
        #endregion
        /// <summary>
        /// Lists the distinct revisions for the selected district, year and month, then flags each
        /// revision that also appears in the production data for the same district, year and month.
        /// When year or month is unselected the method returns without touching the list, so
        /// callers clear it beforehand.
        /// </summary>
        private void GetUnitPriceRevisions()
        {
            if (this.SelectedUnitPriceYear.Value == null || this.SelectedUnitPriceMonth.Value == null)
            {
                return;
            }

            var unitPriceYearsModel = new UnitPriceYearsModel();
            var dbEntities = unitPriceYearsModel.Get(this.SelectedUnitPriceDistrict.Value.Key)
                .Where(x => x.UnitPriceYear == this.SelectedUnitPriceYear.Value.Key)
                .Where(x => x.UnitPriceMonth == this.SelectedUnitPriceMonth.Value.Key);
            if (dbEntities.Count() == 0)
            {
                this.UnitPriceRevisions.Value = null;
                return;
            }

            // リビジョンのListBox用の設定
            this.UnitPriceRevisions.Value = dbEntities.Select(x => x.UnitPriceRevision).Distinct().Select(x => new RevisionsListViewModel(x.ToString(), "rev." + x.ToString())).ToList();

            // 本番環境データも含めて取得
            var prodDbEntities = unitPriceYearsModel.GetFromProduction(this.SelectedUnitPriceDistrict.Value.Key)
                .Where(x => x.UnitPriceYear == this.SelectedUnitPriceYear.Value.Key)
                .Where(x => x.UnitPriceMonth == this.SelectedUnitPriceMonth.Value.Key);

            // The production query is filtered by district, year and month, and each revision is
            // flagged when a production row has the same parsed revision number. Flags stay false
            // otherwise, which lets DeleteUnitPriceYears skip its confirmation.
            foreach (var revision in this.UnitPriceRevisions.Value)
            {
                if (prodDbEntities.Any(x => x.UnitPriceDistrictCode == this.SelectedUnitPriceDistrict.Value.Key
                    && x.UnitPriceYear == this.SelectedUnitPriceYear.Value.Key
                    && x.UnitPriceMonth == this.SelectedUnitPriceMonth.Value.Key
                    && x.UnitPriceRevision == short.Parse(revision.Key)))
                {
                    // 本番データが存在する場合にtrueとする
                    revision.IsExistProduction = true;
                }
            }
        }

        #region ダウンロード対象取得
        #endregion
        /// <summary>
        /// Rebuilds the download target list from the district's records whose IsDownloadTarget is
        /// true. It is null when the district has no records at all, and empty when records exist
        /// but none are flagged.
        /// </summary>
        private void GetUnitPriceDownloadYears()
        {
            if (this.SelectedUnitPriceDistrict.Value == null)
            {
                return;
            }

            var unitPriceYearsModel = new UnitPriceYearsModel();
            var dbEntities = unitPriceYearsModel.Get(this.SelectedUnitPriceDistrict.Value.Key);
            if (dbEntities.Count() == 0)
            {
                this.UnitPriceDownloadYears.Value = null;
                return;
            }

            // ダウンロード対象のListBox用の設定
            this.UnitPriceDownloadYears.Value = dbEntities.Where(x => x.IsDownloadTarget == true).Select(x => new YearsListViewModel(x.UnitPriceYear, x.UnitPriceMonth, x.UnitPriceRevision)).ToList();
        }

        /// <summary>
        /// Returning true lets Prism reuse this existing instance on every navigation to the view
        /// instead of creating a new one.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// No state is saved or reset when leaving the view; the lists and selections persist while
        /// KeepAlive is true.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Nothing is reloaded on arrival; the license list loaded in the constructor and any
        /// earlier selections are shown as they were.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }
    }
}
