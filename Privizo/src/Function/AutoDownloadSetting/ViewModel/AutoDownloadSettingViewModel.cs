/*
 * Builds the auto-download settings screen and saves what the user picks in it. Initialize first
 * checks that no temporary license is active, that the server answers and is not in maintenance,
 * and that valid system and data licenses load. It then fetches district data for each valid data
 * license into LicenseData and builds ListItemViewModels, a three-level tree of license district,
 * orderer and unit price district. Unit price districts already in the local auto-download table
 * start out ticked. The selected business classification, license district and orderer each refill
 * the list below them. OK writes the ticks to the database, saves the auto-download flag, rebuilds
 * App.UpdateRequiredDatas from the stored selection and then calls Close.
 */
using Microsoft.Practices.Unity;
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.Common.Utility;
using Privizo.Function.Common.Utility;
using Privizo.Properties;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries;
using Privizo.Types;
using Privizo.WebAPI.Entities.Licenses;
using Privizo.WebClient;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Threading.Tasks;

namespace Privizo.Function.AutoDownloadSetting.ViewModel
{
    using Privizo.Pages.Start.ViewModel;
    using Updater;

    public class AutoDownloadSettingViewModel : BindableBase, IDisposable
    {
        /// <summary>
        /// Supplies the stored unit price districts that preset the ticks in
        /// CreateListItemViewModel, and receives the rebuilt selection lists in Update.
        /// </summary>
        private AutoDownloadSettingDBLibrary autoDownloadSettingDBLibray;

        /// <summary>
        /// OKボタンを処理中かどうか判定するPublicメンバーフィールド
        /// </summary>
        public bool IsOkButtonProcessing = false;

        /// <summary>
        /// OK and Cancel both invoke this delegate without a null check, so it must be assigned
        /// before either button runs.
        /// </summary>
        public Action Close { get; set; }

        /// <summary>
        /// Its value is cast to short and compared with each top-level item's ProjectKindCode in
        /// SetLicenseDistricts, so only one project kind is listed at a time.
        /// </summary>
        public ReactivePropertySlim<BusinessClassificationType> RpSelectedBusinessClassificationType { get; }
        /// <summary>
        /// Holds the same item instances as ListItemViewModels, so a tick made through any visible
        /// list changes the tree that Update reads.
        /// </summary>
        public ReactiveCollection<AutoDownloadSettingListItemViewModel> RpLicenseDistricts { get; } = new ReactiveCollection<AutoDownloadSettingListItemViewModel>();
        /// <summary>
        /// Setting this to null clears the orderer and unit price lists through
        /// SelectedLicenseDistrict_PropertyChanged.
        /// </summary>
        public ReactivePropertySlim<AutoDownloadSettingListItemViewModel> RpSelectedLicenseDistrict { get; }
        public ReactiveCollection<AutoDownloadSettingListItemViewModel> RpOrderers { get; } = new ReactiveCollection<AutoDownloadSettingListItemViewModel>();
        public ReactivePropertySlim<AutoDownloadSettingListItemViewModel> RpSelectedOrderer { get; }
        public ReactiveCollection<AutoDownloadSettingListItemViewModel> RpUnitPriceDistricts { get; } = new ReactiveCollection<AutoDownloadSettingListItemViewModel>();
        public ReactivePropertySlim<AutoDownloadSettingListItemViewModel> RpSelectedUnitPriceDistrict { get; }
        /// <summary>
        /// Set to true by Initialize when the license check fails, and otherwise set by SetError.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsErrorMessageVisible { get; }
        public ReactivePropertySlim<string> RpErrorMessage { get; }
        public ReactivePropertySlim<bool> RpIsAutoDataDownloadChecked { get; }
        /// <summary>
        /// SetError is the only code here that changes this value, and it reads the auto-download
        /// flag and RpIsAnyItemSelected to do so.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsOkButtonEnabled { get; }
        public ReactivePropertySlim<bool> RpIsCancelButtonEnabled { get; }
        /// <summary>
        /// True when at least one unit price district anywhere in the tree is ticked, not only in
        /// the visible list. IsRegistered_PropertyChanged keeps it current.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsAnyItemSelected { get; }

        public ReactiveCommand RcOkButton { get; }
        public ReactiveCommand RcCancelButton { get; }

        // 指定事業で保持しているライセンス情報のリスト
        private List<LicenseDistrictEntity> LicenseData { get; }

        // 画面で使用するアイテム
        private ObservableCollection<AutoDownloadSettingListItemViewModel> ListItemViewModels { get; }

        //ライセンスマネージャー
        public ClientUpdaterConfiguration Config { get; } = (App.Current as App)?.UpdaterConfiguration;
        /// <summary>
        /// Both this and Config are null when App.Current is not an App, and CheckLicense would
        /// then fail on the first member access.
        /// </summary>
        public LicenseManager LicenseManager { get; } = (App.Current as App)?.UpdaterConfiguration.LicenseManager;
        /// <summary>
        /// Creates a new factory from Config.RootUrl on every read. Api&lt;T&gt; uses
        /// Config.WebClientFactory instead.
        /// </summary>
        public WebClientFactory WebClientFactory => new WebClientFactory(Config.RootUrl);
        public TemporaryLicenseManager TemporaryLicenseManager => Config.TemporaryLicenseManager;

        /// <summary>
        /// Returns a newly created connection of type T from the configured factory on every call.
        /// </summary>
        protected T Api<T>() where T : ConnectionBase, new() => Config.WebClientFactory.Create<T>();

        /// <summary>
        /// Because it is async void, callers cannot await it, and the lists fill only after the
        /// license check and the per-license downloads finish. An exception thrown inside, such as
        /// the one CheckLicense raises for a missing system license, is not returned to a caller.
        /// </summary>
        /// <summary>
        /// Starts from the saved auto-download switch, wires the cascade and the error display,
        /// then reads the licences and the districts already registered.
        /// </summary>
        public AutoDownloadSettingViewModel()
        {
            this.autoDownloadSettingDBLibray = new AutoDownloadSettingDBLibrary();
            this.LicenseData = new List<LicenseDistrictEntity>();
            this.ListItemViewModels = new ObservableCollection<AutoDownloadSettingListItemViewModel>();

            this.RpSelectedBusinessClassificationType = new ReactivePropertySlim<BusinessClassificationType>();
            this.RpSelectedLicenseDistrict = new ReactivePropertySlim<AutoDownloadSettingListItemViewModel>();
            this.RpSelectedOrderer = new ReactivePropertySlim<AutoDownloadSettingListItemViewModel>();
            this.RpSelectedUnitPriceDistrict = new ReactivePropertySlim<AutoDownloadSettingListItemViewModel>();
            this.RpIsErrorMessageVisible = new ReactivePropertySlim<bool>();
            this.RpErrorMessage = new ReactivePropertySlim<string>();
            this.RpIsAutoDataDownloadChecked = new ReactivePropertySlim<bool>(Settings.Default.AutoDataDownload);
            this.RpIsOkButtonEnabled = new ReactivePropertySlim<bool>();
            this.RpIsCancelButtonEnabled = new ReactivePropertySlim<bool>(true);
            this.RpIsAnyItemSelected = new ReactivePropertySlim<bool>();

            this.RcOkButton = this.RpIsOkButtonEnabled.ToReactiveCommand().WithSubscribe(OnOkButton).AddTo(this.Disposable);
            this.RcCancelButton = this.RpIsCancelButtonEnabled.ToReactiveCommand().WithSubscribe(OnCancelButton).AddTo(this.Disposable);

            this.RpSelectedBusinessClassificationType.PropertyChanged += this.SelectedBusinessClassificationType_PropertyChanged;
            this.RpSelectedLicenseDistrict.PropertyChanged += this.SelectedLicenseDistrict_PropertyChanged;
            this.RpSelectedOrderer.PropertyChanged += this.SelectedOrderer_PropertyChanged;
            this.RpIsAutoDataDownloadChecked.PropertyChanged += this.SetError;
            this.RpIsAnyItemSelected.PropertyChanged += this.SetError;

            Initialize();
        }

        private async void Initialize()
        {
            // ライセンスチェック処理
            if (!await CheckLicense())
            {
                // 異常の場合
                // エラーメッセージを表示する
                RpIsErrorMessageVisible.Value = true;
                // Leaves every list empty and the OK button as it was. RpErrorMessage already
                // holds the reason that CheckLicense wrote.
                return;
            }

            // Must finish before SetLicenseDistricts, which filters ListItemViewModels. The
            // IsRegistered handlers are attached after each item is constructed, so preset ticks
            // do not go through IsRegistered_PropertyChanged.
            await CreateListItemViewModel();
            // Replaces the license-check message with the state that matches the current
            // auto-download flag and RpIsAnyItemSelected.
            SetError(null, null);

            // 事業をセットする
            SetLicenseDistricts();
        }

        #region 事業、契約世帯員、特別調査地区等コードと名称紐付け用リスト作成処理

        /// <summary>
        /// ライセンスのチェック処理
        /// </summary>
        /// <returns>true:判定成功 false:判定失敗</returns>
        private async Task<bool> CheckLicense()
        {
            // 一時ライセンス使用中かどうか判定する
            if (TemporaryLicenseManager.IsStartAtTemporaryLicenseMode)
            {
                // 一時ライセンスが使用中の場合
                RpErrorMessage.Value = "※一時ライセンス使用時は利用できません。";
                // Returns before any network call. The checks run from the cheapest to the most
                // costly.
                return false;
            }

            // サーバーが正常に稼働しているかチェックする
            var serverStatus = await PrivizoWebClientUtility.ServerCheck(null);
            // ServerCheck returns one of three outcomes; anything other than Error or
            // MaintenanceMode lets the license load proceed.
            if (serverStatus == ServerStatus.Error)
            {
                // サーバーがエラーで稼働していない場合
                RpErrorMessage.Value = "※ネットワークの接続に失敗しました。";
                return false;
            }
            if (serverStatus == ServerStatus.MaintenanceMode)
            {
                RpErrorMessage.Value = "※サーバーメンテナンス中です。";
                return false;
            }

            // ライセンス取得
            var retry = 0;
            // retry is incremented before each attempt. Failures on attempts 1, 2 and 3 wait 1, 2
            // and 3 seconds before trying again. A fourth failure gives up, so there are at most
            // four attempts and six seconds of waiting.
            while (true)
            {
                try
                {
                    retry++;

                    // ライセンスマネージャからライセンスをロードする
                    await LicenseManager.LoadLicense();
                }
                catch (ApiRequestException)
                {
                    // ApiRequestException and any other exception are retried the same way and
                    // differ only in the message shown when the attempts run out.
                    if (retry < 4)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(retry));
                        continue;
                    }

                    RpErrorMessage.Value = "※サーバーとの通信中にエラーが発生しました。";
                    return false;
                }
                catch (Exception)
                {
                    if (retry < 4)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(retry));
                        continue;
                    }
                    RpErrorMessage.Value = "※予期せぬエラーが発生しました。";
                    return false;
                }

                // ループを抜ける
                break;
            }

            // 有効データライセンスをもっているか
            if (!LicenseManager.HasValidSystemLicense)
            {
                // A missing system license throws, while a missing data license returns false with
                // a message. The throw leaves Initialize without showing any error text.
                throw new Exception("有効システムライセンスが存在しない。");
            }
            // Checked only after a successful load, because both flags are read from what
            // LoadLicense filled.
            if (!LicenseManager.HasValidDataLicense)
            {
                RpErrorMessage.Value = "※有効なデータライセンスがありません。";
                return false;
            }

            return true;
        }

        /// <summary>
        /// 事業・契約世帯員・特別調査地区等の画面用リストの作成処理
        /// </summary>
        private async Task CreateListItemViewModel()
        {
            // 自動ダウンロード設定単価地区テーブルから全件取得
            var registrated = autoDownloadSettingDBLibray.SelectAllUnitPriceDistricts();

            // ライセンスから単価地区のリストを取得
            await GetUnitPriceKindAsync();

            // Items are appended to ListItemViewModels without clearing it first, so each call
            // adds a full copy of the tree. The parent lookup uses First by Key, so if two license
            // districts share a code, orderers of both attach to the first one.
            foreach (var licenseDistrict in LicenseData)
            {
                // 事業用のコントロールを作成する。
                this.ListItemViewModels.Add(
                    new AutoDownloadSettingListItemViewModel(
                        licenseDistrict.LicenseDistrictCode,
                        licenseDistrict.LicenseDistrictName,
                        licenseDistrict.ProjectKindCode));

                // 事業に紐づく契約世帯員を作成
                foreach (var orderer in licenseDistrict.Orderers)
                {
                    // 親を取得しておく
                    var parent = this.ListItemViewModels.First(x => x.Key == licenseDistrict.LicenseDistrictCode);

                    // 契約世帯員コントロールを作成する
                    var ordererViewModel = new AutoDownloadSettingListItemViewModel(orderer,
                                                                                    parent,
                                                                                    licenseDistrict.ProjectKindCode);

                    // 契約世帯員に紐づく単価地区のオブジェクトを作成
                    foreach (var unitPriceDistrict in orderer.UnitPriceDistricts)
                    {
                        // DB上で自動ダウンロード設定単価地区に登録されているかチェックしてコントロールを作成する
                        if (registrated.Any(x => x.UnitPriceDistrictCode.Equals(unitPriceDistrict.UnitPriceDistrictCode)))
                        {
                            // The two branches differ only in the last argument, which presets
                            // IsRegistered to true when the code matches a stored row. For
                            // example, stored codes {A, C} and licensed codes {A, B, C} give ticks
                            // on A and C only.
                            var unitPriceDistrictControl = new AutoDownloadSettingListItemViewModel(unitPriceDistrict,
                                                                                                    ordererViewModel,
                                                                                                    licenseDistrict.ProjectKindCode, true);

                            // propertyが更新されたときのイベント登録
                            unitPriceDistrictControl.IsRegistered.PropertyChanged += IsRegistered_PropertyChanged;

                            // Unit price districts are added to the orderer before the orderer is
                            // added to its parent, so the tree is complete when
                            // SetLicenseDistricts first reads it.
                            ordererViewModel.Children.Add(unitPriceDistrictControl);
                        }
                        else
                        {
                            var unitPriceDistrictControl = new AutoDownloadSettingListItemViewModel(unitPriceDistrict,
                                                                                                    ordererViewModel,
                                                                                                    licenseDistrict.ProjectKindCode, false);

                            // propertyが更新されたときのイベント登録
                            unitPriceDistrictControl.IsRegistered.PropertyChanged += IsRegistered_PropertyChanged;

                            ordererViewModel.Children.Add(unitPriceDistrictControl);
                        }

                    }

                    // 契約世帯員コントロールを親に追加する
                    parent.Children.Add(ordererViewModel);
                }
            }
        }

        #region 単価地区を作成

        /// <summary>
        /// ライセンスから単価地区のリストを取得
        /// </summary>
        private async Task GetUnitPriceKindAsync()
        {
            // Calls GetLicenseDistrict once per valid data license, one after another, and appends
            // each result in license order. A failing call is not caught here and ends Initialize.
            foreach (var license in LicenseManager.ValidDataLicenses)
            {
                // ライセンスコードから、事業、契約世帯員、特別調査地区、単価地区リストを取得
                LicenseData.Add(
                    await Api<LicenseConnection>().GetLicenseDistrict(license.ProductKey)
                    );
            }
        }
        #endregion
        #endregion

        #region 画面コントロールリストセット処理

        /// <summary>
        /// 事業コントロールリストのセット処理
        /// </summary>
        private void SetLicenseDistricts()
        {
            // 事業リストをクリアする
            RpLicenseDistricts.Clear();

            // 選択している事業に該当する事業コントロール要素を取得
            var filtedListItems = ListItemViewModels.Where(x => x.ProjectKindCode == (short)RpSelectedBusinessClassificationType.Value);

            // 取得した事業要素をコントロールに追加
            RpLicenseDistricts.AddRange(filtedListItems);
        }

        /// <summary>
        /// 契約世帯員リストのセット処理
        /// </summary>
        private void SetOrderers()
        {
            // 単価地区リストをクリアする
            RpUnitPriceDistricts.Clear();

            // 事業リストコントロールから選択事業の契約世帯員コントロール要素を取得
            var filtedListItem = ListItemViewModels.First(x => x.Key == RpSelectedLicenseDistrict.Value.Key).Children;

            // Only the unit price list is cleared here. The caller,
            // SelectedLicenseDistrict_PropertyChanged, has already cleared RpOrderers, and without
            // that orderers from earlier selections would pile up.
            RpOrderers.AddRange(filtedListItem);
        }

        /// <summary>
        /// 単価地区リストのセット処理
        /// </summary>
        private void SetUnitPriceDistricts()
        {
            // 事業リストコントロールから選択した事業の特別調査地区等リストに紐づく単価地区リストコントロール要素を取得
            var filtedListItem = this.ListItemViewModels.First(x => x.Key == this.RpSelectedLicenseDistrict.Value.Key)
                .Children.First(x => x.Key == this.RpSelectedOrderer.Value.Key)
                .Children;

            // Both selections are non-null here. Clearing the license district first sets
            // RpSelectedOrderer to null, and SelectedOrderer_PropertyChanged returns early for
            // null.
            this.RpUnitPriceDistricts.AddRange(filtedListItem);
        }

        #endregion

        #region OnPropertyHandler

        /// <summary>
        /// selectedBusinessClassificationTypeプロパティ変更時に事業リストと事業選択を変更する。
        /// </summary>
        private void SelectedBusinessClassificationType_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // 事業リストコントロールはClearする
            RpLicenseDistricts.Clear();
            // Setting this to null can raise SelectedLicenseDistrict_PropertyChanged, which
            // repeats the clearing of the lower lists. This handler clears them itself as well, so
            // the result does not depend on that event firing.
            RpSelectedLicenseDistrict.Value = null;

            RpOrderers.Clear();
            RpSelectedOrderer.Value = null;

            RpUnitPriceDistricts.Clear();
            RpSelectedUnitPriceDistrict.Value = null;

            // 事業リストを設定する
            SetLicenseDistricts();
        }

        /// <summary>
        /// Runs both for a new license district and for a reset to null. Every case clears the
        /// lower lists, but only a non-null selection refills them.
        /// </summary>
        private void SelectedLicenseDistrict_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RpOrderers.Clear();
            RpSelectedOrderer.Value = null;

            RpUnitPriceDistricts.Clear();
            RpSelectedUnitPriceDistrict.Value = null;

            if (RpSelectedLicenseDistrict.Value == null)
            {
                return;
            }

            // 選択している事業の契約世帯員リストを設定する
            SetOrderers();
        }

        /// <summary>
        /// Clears the unit price selection before refilling, so a district chosen under the
        /// previous orderer never stays selected.
        /// </summary>
        private void SelectedOrderer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RpUnitPriceDistricts.Clear();
            RpSelectedUnitPriceDistrict.Value = null;

            if (RpSelectedOrderer.Value == null)
            {
                return;
            }

            // 選択している契約世帯員の単価地区リストを設定する
            SetUnitPriceDistricts();
        }

        /// <summary>
        /// propertyが更新されたときのイベント
        /// </summary>
        private void IsRegistered_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //Falseの場合
            if (!((ReactiveProperty<bool>)sender).Value)
            {
                // An untick may remove the last ticked item, so the whole three-level tree is
                // scanned. With districts X and Y ticked, unticking X still finds Y, and the value
                // stays true.
                RpIsAnyItemSelected.Value =
                    this.ListItemViewModels.Any(
                        x => x.Children.Any(
                            y => y.Children.Any(z => z.IsRegistered.Value == true)));
            }
            else
            {
                // A tick alone proves at least one item is selected, so no scan is needed. The
                // change to RpIsAnyItemSelected then reaches SetError.
                RpIsAnyItemSelected.Value = true;
            }
        }



        #endregion

        #region ボタンイベント

        /// <summary>
        /// opkボタンクリック時の処理
        /// </summary>
        public void OnOkButton()
        {
            // ボタン処理中として判定する
            this.IsOkButtonProcessing = true;

            // DB更新処理
            Update();


            // 設定情報ファイル保存 
            SaveSettings();

            // 処理実施待ちのデータを更新する
            SetUpdateRequiredData();

            // 画面を閉じる
            Close();
        }

        /// <summary>
        /// Cancelボタンの実行処理
        /// </summary>
        public void OnCancelButton()
        {
            // Closes without calling Update or SaveSettings, so the database and saved settings
            // stay as they were. Tick changes remain only in these in-memory items.
            Close();
        }

        #region メソッド

        /// <summary>
        /// DB更新処理
        /// </summary>
        private void Update()
        {
            // Collects all three lists from the full tree, not only the visible filter, and passes
            // them together in a single DeleteInsert call.
            var list_LicenseDistrict = new List<AutoDownloadSettingLicenseDistrictDBEntity>();
            var list_Orderer = new List<AutoDownloadSettingOrdererDBEntity>();
            var list_UnitPriceDistrict = new List<AutoDownloadSettingUnitPriceDistrictDBEntity>();

            foreach (var licenseDistrictControl in ListItemViewModels)
            {
                // 契約世帯員が全て登録されているかどうか判定
                if (!licenseDistrictControl.Children.Any(x => !x.IsRegistered.Value))
                {
                    // 事業をリストに設定する
                    var datas = new AutoDownloadSettingLicenseDistrictDBEntity();
                    // A license district is written only when none of its orderer items has
                    // IsRegistered false. A district with no orderers also passes, because Any
                    // over an empty list is false.
                    datas.LicenseDistrictCode = licenseDistrictControl.Key;
                    datas.LicenseDistrictName = licenseDistrictControl.Value;
                    list_LicenseDistrict.Add(datas);
                }

                // 契約世帯員を処理
                foreach (var ordererDistrictControl in licenseDistrictControl.Children)
                {
                    // 単価地区が全て登録されているかどうか判定
                    if (!ordererDistrictControl.Children.Any(x => !x.IsRegistered.Value))
                    {
                        // 契約世帯員をリストに設定
                        var datas2 = new AutoDownloadSettingOrdererDBEntity();
                        // An orderer is written only when all of its unit price districts are
                        // ticked. For example, with two ticked out of three, the orderer row is
                        // left out and only the two district rows are written.
                        datas2.OrdererCode = ordererDistrictControl.Key;
                        datas2.OrdererName = ordererDistrictControl.Value;
                        list_Orderer.Add(datas2);
                    }

                    // 単価地区コントロールを処理
                    foreach (var unitPriceDistrictControl in ordererDistrictControl.Children)
                    {
                        // 単価地区がチェックされているどうか判定
                        if (unitPriceDistrictControl.IsRegistered.Value)
                        {
                            // 単価地区情報をリストに設定する。
                            var datas3 = new AutoDownloadSettingUnitPriceDistrictDBEntity();
                            // Unlike the two levels above, each unit price district is written
                            // according to its own tick.
                            datas3.UnitPriceDistrictCode = unitPriceDistrictControl.Key;
                            datas3.UnitPriceDistrictName = unitPriceDistrictControl.Value;
                            list_UnitPriceDistrict.Add(datas3);
                        }
                    }
                }
            }

            // DB更新処理
            this.autoDownloadSettingDBLibray.DeleteInsert(list_LicenseDistrict, list_Orderer, list_UnitPriceDistrict);
        }

        /// <summary>
        /// エラーメッセージの表示制御
        /// </summary>
        private void SetError(object sender, PropertyChangedEventArgs e)
        {
            // OK is enabled when automatic download is off or at least one district is ticked.
            // Only the case of download on with nothing ticked disables it. The sender and e
            // parameters let it serve as a PropertyChanged handler, and Initialize calls it with
            // nulls.
            if (this.RpIsAutoDataDownloadChecked.Value == false ||
                this.RpIsAnyItemSelected.Value == true)
            {
                this.RpIsErrorMessageVisible.Value = false;
                this.RpErrorMessage.Value = string.Empty;
                this.RpIsOkButtonEnabled.Value = true;
            }
            else
            {
                this.RpIsErrorMessageVisible.Value = true;
                this.RpErrorMessage.Value = "※自動でデータのダウンロードをする場合は単価地区を選択してください。";
                this.RpIsOkButtonEnabled.Value = false;
            }
        }

        /// <summary>
        /// 更新情報設定処理
        /// </summary>
        private void SetUpdateRequiredData()
        {
            // Reads the selection back from a new library instance rather than from the tree.
            // Update must run first, which OnOkButton ensures, or the queue would reflect the
            // previous selection.
            var datas = new List<UnitPriceYearsEntity>();

            using (var autoDownloadSettingDbLibrary = new AutoDownloadSettingDBLibrary())
            {
                // 自動ダウンロード設定単価地区テーブルから全件取得
                var autoDownloadSettingsUnitPriceDistricts = autoDownloadSettingDbLibrary.SelectAllUnitPriceDistricts();

                // 単価年情報を取得
                IEnumerable<UnitPriceYearsDBEntity> unitPriceYearsDBEntities = null;
                // When the license database file is absent, the list stays null and every
                // download-target year of a selected district is treated as not yet downloaded.
                if (System.IO.File.Exists(new LicenseDBFile().DatabaseFilePath))
                {
                    using (var unitPriceYearsDbLibrary = new UnitPriceYearsDBLibrary())
                    {
                        unitPriceYearsDBEntities = unitPriceYearsDbLibrary.Select();
                    }
                }

                // ライセンスから自動ダウンロードの対象データを取得する
                foreach (var licenseDistrict in LicenseData)
                {
                    foreach (OrdererEntity orderer in licenseDistrict.Orderers)
                    {
                        // Keeps only the unit price districts whose code appears in the stored
                        // auto-download table.
                        foreach (UnitPriceDistrictEntity unitPriceDistrict in orderer.UnitPriceDistricts
                            .Where(x => autoDownloadSettingsUnitPriceDistricts.Any(y => y.UnitPriceDistrictCode == x.UnitPriceDistrictCode)))
                        {
                            // Only years flagged with IsDownloadTarget equal to 1 are considered.
                            foreach (UnitPriceYearsEntity unitPriceYear in unitPriceDistrict.UnitPriceYears
                                .Where(x => x.IsDownloadTarget == 1))
                            {
                                // 未ダウンロードの単価地区年情報を取得する
                                if (unitPriceYearsDBEntities == null
                                    || !unitPriceYearsDBEntities.Any(x => x.UnitPriceDistrictCode == unitPriceYear.UnitPriceDistrictCode
                                                                       && x.UnitPriceYear == unitPriceYear.UnitPriceYear
                                                                       && x.UnitPriceMonth == unitPriceYear.UnitPriceMonth
                                                                       && x.UnitPriceRevision == unitPriceYear.UnitPriceRevision))
                                {
                                    // A year counts as downloaded only if district code, year,
                                    // month and revision all match a stored row. A new revision of
                                    // the same month is therefore queued. The finished list then
                                    // replaces App.UpdateRequiredDatas entirely.
                                    datas.Add(unitPriceYear);
                                }
                            }
                        }
                    }
                }

                // 取得時点で全件更新されているためここまでで削除する
                App.UpdateRequiredDatas.Clear();

                // 更新データを設定
                App.UpdateRequiredDatas.AddRange(datas);
            }
        }

        #region 設定情報ファイル保存

        /// <summary>
        /// 設定情報ファイルの保存
        /// </summary>
        public void SaveSettings()
        {
            // Only the automatic download flag goes to application settings. The district choices
            // are stored in the database by Update.
            Settings.Default.AutoDataDownload = this.RpIsAutoDataDownloadChecked.Value;

            // セーブ
            Settings.Default.Save();

        }
        #endregion
        #endregion

        #endregion

        /// <summary>
        /// リソースの破棄処理
        /// </summary>
        public void Dispose()
        {
            // Detaches the same handlers that drive the cascading lists and the OK button state,
            // so this instance no longer reacts after the screen closes.
            this.RpSelectedBusinessClassificationType.PropertyChanged -= this.SelectedBusinessClassificationType_PropertyChanged;
            this.RpSelectedLicenseDistrict.PropertyChanged -= this.SelectedLicenseDistrict_PropertyChanged;
            this.RpSelectedOrderer.PropertyChanged -= this.SelectedOrderer_PropertyChanged;

            this.RpIsAutoDataDownloadChecked.PropertyChanged -= this.SetError;
            this.RpIsAnyItemSelected.PropertyChanged -= this.SetError;

            // Walks only the third tree level, which is the only level whose IsRegistered has
            // IsRegistered_PropertyChanged attached.
            foreach (var ltiv in this.ListItemViewModels.SelectMany(x => x.Children.SelectMany(y => y.Children)))
            {
                ltiv.IsRegistered.PropertyChanged -= this.IsRegistered_PropertyChanged;
            }

            // Disposes whatever has been added to the composite.
            Disposable.Dispose();
        }

        /// <summary>
        /// Created with the instance and disposed at the end of Dispose.
        /// </summary>
        CompositeDisposable Disposable { get; } = new CompositeDisposable();
    }
}
