/*
 * Downloads one older price dataset into the local SQLite files and reports its progress to a WPF
 * view through reactive properties. Download runs sixteen step methods in a fixed order. Each step
 * reads link rows from local tables keyed by the selected district, year, month and revision, then
 * awaits updater objects that all share one configuration and one cancellation token. Before the
 * steps it copies a database file to a backup path and deletes that copy on success. On
 * cancellation it runs a restorer for the unit-price years data, deletes the copy and returns to
 * the selection view. Network, maintenance and other failures only set an error message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Reactive.Disposables;
using Prism.Mvvm;
using Reactive.Bindings;
using System.Net.Http;
using System.IO;
using System.Net;
using System.Reactive.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Data;
using Privizo.WebClient;
using Privizo.Updater;
using Privizo.SQLite.DBLibraries;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.Configurations;
using Privizo.Types;
using Privizo.Pages.Start.ViewModel;
using Privizo.Model.Notifiers;
using Privizo.WebAPI.Entities.Licenses;
using Privizo.WebAPI.Entities.Generals;
using Privizo.SQLite.DBEntities;
using Privizo.Function.OldDataDownload.Model;

namespace Privizo.Function.OldDataDownload.ViewModel
{
    public class OldDataDownloadProgressBarViewModel : BindableBase, IDisposable
    {
        /// <summary>
        /// Created anew by each Download call and signalled by Cancel; while it is still null,
        /// before the first download, Cancel does nothing.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Token of the current source, read by every step and every updater, so one cancel reaches
        /// the whole chain.
        /// </summary>
        private CancellationToken cancellationToken;

        /// <summary>
        /// Headline status text: the downloading text during a run, then the completion text or the
        /// cancelling text.
        /// </summary>
        public ReactivePropertySlim<string> RpStatusMessage { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<string> RpDetailMessage01 { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<string> RpDetailMessage02 { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<string> RpDetailMessage03 { get; } = new ReactivePropertySlim<string>();
        /// <summary>
        /// Set only by Download's failure handlers, and cleared at the start of each run.
        /// </summary>
        public ReactivePropertySlim<string> RpErrorMessage { get; } = new ReactivePropertySlim<string>();
        
        /// <summary>
        /// True while Download is running; set false on success and on cancellation.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsTaskRunning { get; } = new ReactivePropertySlim<bool>(false);
        /// <summary>
        /// Download enables this only after the backup step has run; Cancel disables it again so
        /// the button cannot be pressed a second time.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsCancelButtonEnabled { get; } = new ReactivePropertySlim<bool>(false);

        /// <summary>
        /// Holds one ProgressViewModel for the life of the instance; Download resets its value to 0
        /// and its maximum to 16 on each run.
        /// </summary>
        public ReactivePropertySlim<ProgressViewModel> RpProgress { get; } = new ReactivePropertySlim<ProgressViewModel>();

        public ReactiveCommand RcInitialize { get; } = new ReactiveCommand();
        public ReactiveCommand RcReturnSelectionView { get; } = new ReactiveCommand();
        public ReactiveCommand RcCancel { get; } = new ReactiveCommand();
        public AsyncReactiveCommand RcExecuteDownload { get; } = new AsyncReactiveCommand();

        public OldDataDownloadViewModel OldDataDownloadViewModel { get; set; }
        /// <summary>
        /// Shared by every updater and restorer built here; the constructor fills it from the
        /// parent view model's client factory and the SQLite initial directory.
        /// </summary>
        public UpdaterConfiguration Config { get; }

        /// <summary>
        /// Creates a new web API connection of the requested type from the configured factory on
        /// each call; UpdateBasicUnitPrice uses it to fetch the unit-price kind.
        /// </summary>
        protected T Api<T>() where T : ConnectionBase, new()
        {
            return this.Config.WebClientFactory.Create<T>();
        }

        /// <summary>
        /// Copies the parent's client factory into Config before any command can run, then binds
        /// each command to its handler; RcExecuteDownload awaits Download, so the async command
        /// stays busy until the whole chain ends.
        /// </summary>
        public OldDataDownloadProgressBarViewModel(OldDataDownloadViewModel oldDataDownloadViewModel)
        {
            
            Config = new UpdaterConfiguration();
            Config.WebClientFactory = oldDataDownloadViewModel.WebClientFactory;
            Config.DatabaseRootDirectory = SQLiteConfiguration.InitialDirectory;
            Config.IsForceRemakeFile = true;

            this.OldDataDownloadViewModel = oldDataDownloadViewModel;

            RpProgress.Value = new ProgressViewModel();

            RcExecuteDownload.Subscribe(Download);
            RcInitialize.Subscribe(RetryDownload);
            RcReturnSelectionView.Subscribe(ShowSelectionView);
            RcCancel.Subscribe(Cancel);
        }

        /// <summary>
        /// ダウンロードを行います。
        /// </summary>
        public async Task Download()
        {
            // Each catch below ends the run in its own way: network and API failures only set an
            // error message, cancellation restores data and leaves the view, and any other
            // exception sets a generic message.
            try
            {
                // Clearing the previous error first means a retried run starts with no stale
                // message on screen.
                this.RpErrorMessage.Value = null;
                this.RpIsTaskRunning.Value = true;
                this.RpStatusMessage.Value = "ダウンロード中";

                // Reset before each run so a retry does not keep counting from the last attempt.
                this.RpProgress.Value.RpValue.Value = 0;
                this.cancellationTokenSource = new CancellationTokenSource();
                this.cancellationToken = cancellationTokenSource.Token;


                // Sixteen equals the number of step methods awaited below. Each of them calls
                // ReportUpdated once at its end, so a full run ends at 16 of 16.
                RpProgress.Value.RpMaximum.Value = 16;

                // Every later lookup and updater is keyed on these district, year, month and
                // revision values, so they are fixed here before any step runs.
                this.UpdatingYears = OldDataDownloadViewModel.downloadTargetInformation.DownloadTargetYears;

                // For example, a district named A with year 2019, month 04 and revision 1 shows as
                // "A 2019年 04月 rev.1".
                this.RpDetailMessage01.Value = $"{OldDataDownloadViewModel.downloadTargetInformation.DownloadTargetUnitPriceDistrictName} {UpdatingYears.UnitPriceYear}年 {UpdatingYears.UnitPriceMonth}月 rev.{UpdatingYears.UnitPriceRevision}";

                // 単価年度をバックアップします。
                CreateUnitPriceYearsBackup();

                // Cancel is offered only after the backup step has run, so a cancel never starts
                // before the copy is attempted.
                this.RpIsCancelButtonEnabled.Value = true;
                await UpdateUnitPriceYears();


                // Runs before every table-group step, and all of those steps select their targets
                // from the local UnitPriceKindTo link tables for the same four keys.
                await UpdateUnitPriceKind();

                await UpdatePriceTable();
                await UpdateConstructionPackage();

                await UpdateBasicUnitPrice();

                await UpdateYardstick();
                await UpdateMachineOperation();
                await UpdateMachineLoss();
                await UpdateStackArea();
                await UpdateCorrection();
                await UpdateCorrectionCode();
                await UpdateSiteClosingCorrectionAccomplishCode();
                await UpdateSiteClosingCorrection();
                await UpdateReport();

                await UpdateExpenseKind();
                await UpdateExpenseKindAggregate();

                // バックアップを消します。
                DeleteUnitPriceYearsBackup();

                this.RpIsTaskRunning.Value = false;
                this.RpStatusMessage.Value = "ダウンロードが完了しました。";
                this.RpDetailMessage01.Value = "";
                this.RpDetailMessage02.Value = "";
                this.RpDetailMessage03.Value = "";

                // Removes the entry that matches all four keys of the downloaded dataset from the
                // application's update-required list; when none matches, FirstOrDefault gives null
                // and the list stays unchanged.
                var year = App.UpdateRequiredDatas.FirstOrDefault(x => x.UnitPriceDistrictCode == UpdatingYears.UnitPriceDistrictCode && x.UnitPriceYear == UpdatingYears.UnitPriceYear && x.UnitPriceMonth == UpdatingYears.UnitPriceMonth && x.UnitPriceRevision == UpdatingYears.UnitPriceRevision);
                if (year != null)
                {
                    App.UpdateRequiredDatas.Remove(year);
                }

                // Keeps the completion message on screen for 2.5 seconds before switching back to
                // the selection view.
                await Task.Delay(2500);
                this.OldDataDownloadViewModel.RpOldDataDownloadManager.Value.ShowSelection();
            }
            catch (HttpRequestException e)
            {
                // A WebException inside the HttpRequestException supplies its status name, such as
                // NameResolutionFailure or Timeout. Otherwise the inner exception's message is
                // used, falling back to the outer message when there is no inner exception.
                var webException = e.InnerException as WebException;
                string message;
                if (webException != null)
                {
                    message = webException.Status.ToString();
                }
                else
                {
                    message = e.InnerException?.Message ?? e.Message;
                }
                this.RpErrorMessage.Value = $"ネットワークの不調により処理を中断しました。\n詳細:{message}";
            }
            catch (ApiRequestException e)
            {
                // The maintenance text is shown only when the status is 503 and the message
                // matches exactly. Any other API failure, including a 503 with a different
                // message, gets the generic connection text with the message appended.
                if (e.StatusCode == HttpStatusCode.ServiceUnavailable && e.Message == "メンテナンス中...")
                {
                    //サーバーメンテナンス通知
                    this.RpErrorMessage.Value = "サーバーメンテナンス中です。";
                    return;
                }
                this.RpErrorMessage.Value = "ネットワークの接続に失敗しました。 " + e.Message;
            }
            catch (OperationCanceledException e)
            {
                // Reached when a step method's explicit IsCancellationRequested check throws after
                // Cancel has signalled the token.
                this.RpIsTaskRunning.Value = false;

                // 単価年度のバックアップから取り込む。
                await RestoreUnitPriceYearsBackup();
                // The backup copy is removed after the restore, so the next run's
                // CreateUnitPriceYearsBackup makes a fresh copy instead of keeping this one.
                DeleteUnitPriceYearsBackup();

                // ダウンロード選択画面に戻ります。
                this.ShowSelectionView();

                // キャンセル終了報告通知を送信する
                using (var notifier = new DataDownloadCancelCompletedNotifier())
                {
                    notifier.Notify();
                }
            }
            catch (Exception e)
            {
                // Only the message is set here. The backup file stays on disk, so the next run's
                // backup step keeps that older copy.
                this.RpErrorMessage.Value = $"異常が発生したため処理を中断しました。";
            }
        }

        /// <summary>
        /// Step 1 of 16: runs the old-data variant of the unit-price updater with the licence key,
        /// orderer code and district taken from the selection, together with the target years
        /// entity.
        /// </summary>
        private async Task UpdateUnitPriceYears()
        {
            this.RpDetailMessage02.Value = "単価年度";
            this.RpDetailMessage03.Value = "";

            var downloadTargetInformation = this.OldDataDownloadViewModel.downloadTargetInformation;
            var updater = new UnitPriceKindUpdaterForOldDataDownload(
                this.Config,
                downloadTargetInformation.DownloadTargetLicenceKey,
                downloadTargetInformation.DownloadTargetOrdererCode,
                downloadTargetInformation.DownloadTargetUnitPriceDistrictCode,
                this.UpdatingYears,
                true
                );
            await updater.Update(this.cancellationToken);
            ReportUpdated();
        }

        /// <summary>
        /// Step 2: updates the unit-price kind for the exact district, year, month and revision
        /// held in UpdatingYears.
        /// </summary>
        private async Task UpdateUnitPriceKind()
        {
            this.RpDetailMessage02.Value = "単価区分";
            this.RpDetailMessage03.Value = "";

            var updater = new UnitPriceKindUpdater(this.Config, this.UpdatingYears.UnitPriceDistrictCode, this.UpdatingYears.UnitPriceYear, this.UpdatingYears.UnitPriceMonth, this.UpdatingYears.UnitPriceRevision);
            await updater.Update(this.cancellationToken);
            ReportUpdated();
        }

        /// <summary>
        /// Step 3 works in three layers, each awaited one item at a time. First one years updater
        /// per grouped period, then the orderer, standard and kind updaters for each orderer key,
        /// then one PriceTableUpdater for each standard key.
        /// </summary>
        private async Task UpdatePriceTable()
        {
            this.RpDetailMessage02.Value = "代価表";
            this.RpDetailMessage03.Value = "";

            // 発注者区分を取得する
            var orderers = GetPriceTableKindOrderers();

            // 代価表年度を作る
            {
                // Grouping gives one years update per distinct year, month and revision, even when
                // several orderer keys share that period.
                var years = orderers.GroupByYears();
                foreach (var year in years)
                {
                    // Checked before each item, so a cancel stops the loop between updates and
                    // reaches Download's cancellation handler.
                    if (this.cancellationToken.IsCancellationRequested) { throw new OperationCanceledException(); }
                    var updater = new PriceTableYearsUpdater(this.Config, year.Year, year.Month, year.Revision);
                    await updater.Update(this.cancellationToken);
                }
            }

            // 代価表を作る
            foreach (var orderer in orderers)
            {
                if (this.cancellationToken.IsCancellationRequested) { throw new OperationCanceledException(); }
                // 発注者区分
                var updater = new PriceTableOrdererCategoryUpdater(this.Config, orderer.Year, orderer.Month, orderer.Revision, orderer.OrdererCategoryCode);
                await updater.Update(this.cancellationToken);

                // 基準区分
                var updater2 = new PriceTableStandardCategoryUpdater(this.Config, orderer.Year, orderer.Month, orderer.Revision, orderer.OrdererCategoryCode);
                await updater2.Update(this.cancellationToken);

                // 代価表
                var updater3 = new PriceTableKindUpdater(this.Config, orderer.Year, orderer.Month, orderer.Revision, orderer.OrdererCategoryCode);
                await updater3.Update(this.cancellationToken);
            }

            // 基準区分を取得する
            var standards = this.GetPriceTableKindStandards();

            // 代価を作る
            foreach (var standard in standards)
            {
                if (this.cancellationToken.IsCancellationRequested) { throw new OperationCanceledException(); }
                // Each standard key carries its orderer's year, month, revision and orderer code
                // plus its own standard code, as built by GetPriceTableKindStandards after the
                // orderer loop above has finished.
                var updater = new PriceTableUpdater(this.Config, standard.Year, standard.Month, standard.Revision, standard.OrdererCategoryCode, standard.StandardCategoryCode);
                await updater.Update(this.cancellationToken);
            }

            ReportUpdated();
        }

        /// <summary>
        /// Turns the local price-table link rows for the target period into orderer keys. The
        /// HashSet merges keys that compare equal under the type's equality, so each such key is
        /// updated only once.
        /// </summary>
        private IEnumerable<GeneralOrdererCategory> GetPriceTableKindOrderers()
        {
            var result = new HashSet<GeneralOrdererCategory>();
            var select = GetUnitPriceKindsToPriceTables(this.UpdatingYears.UnitPriceDistrictCode, this.UpdatingYears.UnitPriceYear, this.UpdatingYears.UnitPriceMonth, this.UpdatingYears.UnitPriceRevision);
            foreach (var item in select)
            {
                result.Add(new GeneralOrdererCategory(item.PriceTableYear, item.PriceTableMonth, item.PriceTableRevision, item.PriceTableOrdererCategoryCode));
            }

            return result;
        }

        /// <summary>
        /// Queries the standard categories locally for each orderer key and pairs every row with
        /// that orderer's year, month, revision and code. It calls GetPriceTableKindOrderers again,
        /// so it reflects the link table at the time of this call.
        /// </summary>
        private IEnumerable<GeneralStandardCategory> GetPriceTableKindStandards()
        {
            var result = new HashSet<GeneralStandardCategory>();
            var orderers = this.GetPriceTableKindOrderers();
            foreach (var orderer in orderers)
            {
                var select = GetPriceTableStandardCategories(orderer.Year, orderer.Month, orderer.Revision, orderer.OrdererCategoryCode);
                foreach (var item in select)
                {
                    result.Add(new GeneralStandardCategory(orderer.Year, orderer.Month, orderer.Revision, orderer.OrdererCategoryCode, item.PriceTableStandardCategoryCode));
                }
            }

            return result;
        }

        /// <summary>
        /// Wraps one library query for a single price-table key; the library instance is disposed
        /// when the method returns.
        /// </summary>
        private IEnumerable<PriceTableStandardCategoryDBEntity> GetPriceTableStandardCategories(string priceTableYear, string priceTableMonth, short priceTableRevision, string priceTableOrdererCategoryCode)
        {
            using (var select = new PriceTableStandardCategoryDBLibrary(priceTableYear, priceTableMonth, priceTableRevision, priceTableOrdererCategoryCode))
            {
                return select.Select();
            }
        }

        /// <summary>
        /// Step 4: shaped like the price-table step, but keyed by the construction-package year,
        /// month and revision named by each linked price-table kind, with a progress counter on the
        /// third detail line.
        /// </summary>
        private async Task UpdateConstructionPackage()
        {
            this.RpDetailMessage02.Value = "施工パッケージ";
            this.RpDetailMessage03.Value = "";

            // 発注者区分・基準区分を取得する
            var orderers = GetConstructionPackageKindOrderers();

            // 施工パッケージ年度を作る
            {
                var years = orderers.GroupByYears();
                foreach (var year in years)
                {
                    if (this.cancellationToken.IsCancellationRequested) { throw new OperationCanceledException(); }
                    var updater = new ConstructionPackageYearsUpdater(this.Config, year.Year, year.Month, year.Revision);
                    await updater.Update(this.cancellationToken);
                }
            }
            
            foreach (var orderer in orderers)
            {
                if (this.cancellationToken.IsCancellationRequested) { throw new OperationCanceledException(); }
                // 発注者区分
                var updater = new ConstructionPackageOrdererCategoryUpdater(this.Config, orderer.Year, orderer.Month, orderer.Revision, orderer.OrdererCategoryCode);
                await updater.Update(this.cancellationToken);
            }

            // 基準区分を取得する
            var standards = this.GetConstructionPackageKindStandards();

            // The counter starts at 1, so the first item reads "1 / N"; with 12 standards the last
            // item shows "12 / 12".
            int count = 1;
            // 施工パッケージを作る
            foreach (var standard in standards)
            {
                if (this.cancellationToken.IsCancellationRequested) { throw new OperationCanceledException(); }
                // Replaces the step title set at the top of the method with the standard's year,
                // month, revision, code and name for each item.
                this.RpDetailMessage02.Value = $"施工パッケージ {standard.Year}年 {standard.Month}月 rev.{standard.Revision} - {standard.StandardCategoryCode}：{standard.StandardCategoryName}";
                this.RpDetailMessage03.Value = $"{count} / {standards.Count()}";

                // The three updaters run in sequence for each standard: standard category first,
                // then the common table, then the package data.
                var updater = new ConstructionPackageStandardCategoryUpdater(this.Config, standard.Year, standard.Month, standard.Revision, standard.OrdererCategoryCode, standard.StandardCategoryCode);
                await updater.Update(this.cancellationToken);

                var updater2 = new ConstructionPackageCommonTableUpdater(this.Config, standard.Year, standard.Month, standard.Revision, standard.OrdererCategoryCode, standard.StandardCategoryCode);
                await updater2.Update(this.cancellationToken);

                var updater3 = new ConstructionPackageUpdater(this.Config, standard.Year, standard.Month, standard.Revision, standard.OrdererCategoryCode, standard.StandardCategoryCode);
                await updater3.Update(this.cancellationToken);

                count++;
            }

            ReportUpdated();
        }

        /// <summary>
        /// For each linked price-table row, reads that price-table kind locally and takes its
        /// construction-package year, month and revision, keeping the orderer code from the link
        /// row. Two rows that point to the same package period and orderer merge in the HashSet
        /// when they compare equal.
        /// </summary>
        private IEnumerable<GeneralOrdererCategory> GetConstructionPackageKindOrderers()
        {
            var result = new HashSet<GeneralOrdererCategory>();
            var select = GetUnitPriceKindsToPriceTables(this.UpdatingYears.UnitPriceDistrictCode, this.UpdatingYears.UnitPriceYear, this.UpdatingYears.UnitPriceMonth, this.UpdatingYears.UnitPriceRevision);
            foreach (var item in select)
            {
                var priceTableKind = this.GetPriceTableKinds(item.PriceTableYear, item.PriceTableMonth, item.PriceTableRevision, item.PriceTableOrdererCategoryCode);
                result.Add(new GeneralOrdererCategory(priceTableKind.ConstructionPackageYear, priceTableKind.ConstructionPackageMonth, priceTableKind.ConstructionPackageRevision, item.PriceTableOrdererCategoryCode));
            }

            return result;
        }

        /// <summary>
        /// Pairs each construction-package orderer key with the standard-category rows fetched
        /// through GetPriceTableStandardCategories for that key's year, month, revision and orderer
        /// code. It also keeps each category name for the detail line.
        /// </summary>
        private IEnumerable<GeneralStandardCategory> GetConstructionPackageKindStandards()
        {
            var result = new HashSet<GeneralStandardCategory>();
            var orderers = this.GetConstructionPackageKindOrderers();
            foreach (var orderer in orderers)
            {
                var select = GetPriceTableStandardCategories(orderer.Year, orderer.Month, orderer.Revision, orderer.OrdererCategoryCode);
                foreach (var item in select)
                {
                    result.Add(new GeneralStandardCategory(orderer.Year, orderer.Month, orderer.Revision, orderer.OrdererCategoryCode, item.PriceTableStandardCategoryCode, item.PriceTableStandardCategoryName));
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the single price-table kind for one key; the construction-package and Yardstick
        /// lookups both take their period values from it.
        /// </summary>
        private PriceTableKindDBEntity GetPriceTableKinds(string priceTableYear, string priceTableMonth, short priceTableRevision, string priceTableOrdererCategoryCode)
        {
            using (var select = new PriceTableKindDBLibrary(priceTableYear, priceTableMonth, priceTableRevision, priceTableOrdererCategoryCode))
            {
                return select.Select();
            }
        }

        /// <summary>
        /// Step 5: unlike the other steps, its targets come from the web API rather than a local
        /// link table. It runs one years update for the unit-price period, then the category and
        /// price updaters for each linked basic unit price.
        /// </summary>
        private async Task UpdateBasicUnitPrice()
        {
            this.RpDetailMessage02.Value = "基礎単価";
            this.RpDetailMessage03.Value = "";

            // Uses the selection's district code with the UpdatingYears period; an exception here
            // ends the run in one of Download's handlers.
            var unitPriceKind = await this.Api<UnitPriceKindConnection>().GetUnitPriceKind(this.OldDataDownloadViewModel.downloadTargetInformation.DownloadTargetUnitPriceDistrictCode, this.UpdatingYears.UnitPriceYear, this.UpdatingYears.UnitPriceMonth, this.UpdatingYears.UnitPriceRevision);

            {
                // 基礎単価年度
                var updater = new BasicUnitPriceYearsUpdater(this.Config, this.UpdatingYears.UnitPriceYear, this.UpdatingYears.UnitPriceMonth, this.UpdatingYears.UnitPriceRevision);
                await updater.Update(this.cancellationToken);
            }


            // Counts items for the "n / total" detail line; the total is counted again from the
            // API list on each pass.
            int count = 1;
            foreach (var item in unitPriceKind.UnitPriceKindsToBasicUnitPrices)
            {
                if (this.cancellationToken.IsCancellationRequested) { throw new OperationCanceledException(); }
                this.RpDetailMessage02.Value = $"基礎単価 {item.BasicUnitPriceYear}年 {item.BasicUnitPriceMonth}月 rev.{item.BasicUnitPriceRevision} - {item.BasicUnitPriceCategoryCode}：{item.BasicUnitPriceCategoryName}";
                this.RpDetailMessage03.Value = $"{count} / {unitPriceKind.UnitPriceKindsToBasicUnitPrices.Count()}";

                {
                    // 基礎単価区分
                    var updater = new BasicUnitPriceCategoryUpdater(this.Config, item.BasicUnitPriceYear, item.BasicUnitPriceMonth, item.BasicUnitPriceRevision, item.BasicUnitPriceCategoryCode);
                    await updater.Update(this.cancellationToken);

                    // 基礎単価
                    var updater2 = new BasicUnitPriceUpdater(this.Config, item.BasicUnitPriceYear, item.BasicUnitPriceMonth, item.BasicUnitPriceRevision, item.BasicUnitPriceCategoryCode);
                    await updater2.Update(this.cancellationToken);
                }
                count++;
            }

            ReportUpdated();
        }

        /// <summary>
        /// Step 6: the years and orderer updates use the price-table periods from the link rows,
        /// while the standard updates use the Yardstick period that each price-table kind names.
        /// </summary>
        private async Task UpdateYardstick()
        {
            this.RpDetailMessage02.Value = "歩掛";
            this.RpDetailMessage03.Value = "";

            // 発注者区分を取得する
            var orderers = GetPriceTableOrderers();

            // 歩掛年度を作る
            {
                // Groups by a tuple of year, month and revision, so each distinct period gets one
                // YardstickYearsUpdater; year.Key holds that tuple.
                var years = orderers.GroupBy(x => (x.Year, x.Month, x.Revision));
                foreach (var year in years)
                {
                    if (this.cancellationToken.IsCancellationRequested) { throw new OperationCanceledException(); }
                    var updater = new YardstickYearsUpdater(this.Config, year.Key.Year, year.Key.Month, year.Key.Revision);
                    await updater.Update(this.cancellationToken);
                }
            }

            foreach (var orderer in orderers)
            {
                if (this.cancellationToken.IsCancellationRequested) { throw new OperationCanceledException(); }
                // 発注者区分
                var updater = new YardstickOrdererCategoryUpdater(this.Config, orderer.Year, orderer.Month, orderer.Revision, orderer.OrdererCategoryCode);
                await updater.Update(this.cancellationToken);
            }

            // 基準区分を取得する
            var standards = this.GetYardstickKindStandards();

            int count = 1;
            // 歩掛を作る
            foreach (var standard in standards)
            {
                if (this.cancellationToken.IsCancellationRequested) { throw new OperationCanceledException(); }
                this.RpDetailMessage02.Value = $"歩掛 {standard.Year}年 {standard.Month}月 rev.{standard.Revision} - {standard.StandardCategoryCode}";
                this.RpDetailMessage03.Value = $"{count} / {standards.Count()}";

                var updater = new YardstickStandardCategoryUpdater(this.Config, standard.Year, standard.Month, standard.Revision, standard.OrdererCategoryCode, standard.StandardCategoryCode);
                await updater.Update(this.cancellationToken);

                var updater2 = new YardstickCommonTableUpdater(this.Config, standard.Year, standard.Month, standard.Revision, standard.OrdererCategoryCode, standard.StandardCategoryCode);
                await updater2.Update(this.cancellationToken);

                var updater3 = new YardstickUpdater(this.Config, standard.Year, standard.Month, standard.Revision, standard.OrdererCategoryCode, standard.StandardCategoryCode);
                await updater3.Update(this.cancellationToken);

                count++;
            }

            ReportUpdated();
        }

        /// <summary>
        /// Builds the same keys as GetPriceTableKindOrderers: one orderer key per linked
        /// price-table row, merged in the HashSet when equal.
        /// </summary>
        private IEnumerable<GeneralOrdererCategory> GetPriceTableOrderers()
        {
            var result = new HashSet<GeneralOrdererCategory>();
            var select = GetUnitPriceKindsToPriceTables(this.UpdatingYears.UnitPriceDistrictCode, this.UpdatingYears.UnitPriceYear, this.UpdatingYears.UnitPriceMonth, this.UpdatingYears.UnitPriceRevision);
            foreach (var item in select)
            {
                result.Add(new GeneralOrdererCategory(item.PriceTableYear, item.PriceTableMonth, item.PriceTableRevision, item.PriceTableOrdererCategoryCode));
            }

            return result;
        }

        /// <summary>
        /// Looks up standard categories by the price-table key but labels each result with the
        /// Yardstick year, month and revision from that price-table kind, keeping the orderer and
        /// standard codes. The machine-operation step reuses this list.
        /// </summary>
        private IEnumerable<GeneralStandardCategory> GetYardstickKindStandards()
        {
            var result = new HashSet<GeneralStandardCategory>();
            var orderers = this.GetPriceTableOrderers();
            foreach (var orderer in orderers)
            {
                var priceTableKind = this.GetPriceTableKinds(orderer.Year, orderer.Month, orderer.Revision, orderer.OrdererCategoryCode);
                var select = GetPriceTableStandardCategories(orderer.Year, orderer.Month, orderer.Revision, orderer.OrdererCategoryCode);
                foreach (var item in select)
                {
                    result.Add(new GeneralStandardCategory(priceTableKind.YardstickYear, priceTableKind.YardstickMonth, priceTableKind.YardstickRevision, orderer.OrdererCategoryCode, item.PriceTableStandardCategoryCode));
                }
            }

            return result;
        }

        /// <summary>
        /// Step 7: mirrors the Yardstick step. It uses the same price-table orderer keys for the
        /// years and orderer updates and the same Yardstick-period standards from
        /// GetYardstickKindStandards.
        /// </summary>
        private async Task UpdateMachineOperation()
        {
            this.RpDetailMessage02.Value = "機械運転";
            this.RpDetailMessage03.Value = "";

            // 発注者区分を取得する
            var orderers = GetPriceTableOrderers();

            // 機械運転年度を作る
            {
                var years = orderers.GroupByYears();
                foreach (var year in years)
                {
                    if (this.cancellationToken.IsCancellationRequested) { throw new OperationCanceledException(); }
                    var updater = new MachineOperationYearsUpdater(this.Config, year.Year, year.Month, year.Revision);
                    await updater.Update(this.cancellationToken);
                }
            }

            foreach (var orderer in orderers)
            {
                if (this.cancellationToken.IsCancellationRequested) { throw new OperationCanceledException(); }
                // 発注者区分
                var updater = new MachineOperationOrdererCategoryUpdater(this.Config, orderer.Year, orderer.Month, orderer.Revision, orderer.OrdererCategoryCode);
                await updater.Update(this.cancellationToken);
            }

            // 基準区分を取得する
            var standards = this.GetYardstickKindStandards();

            int count = 1;
            // 機械運転を作る
            foreach (var standard in standards)
            {
                if (this.cancellationToken.IsCancellationRequested) { throw new OperationCanceledException(); }
                this.RpDetailMessage02.Value = $"機械運転 {standard.Year}年 {standard.Month}月 rev.{standard.Revision} - {standard.StandardCategoryCode}";
                this.RpDetailMessage03.Value = $"{count} / {standards.Count()}";

                var updater = new MachineOperationStandardCategoryUpdater(this.Config, standard.Year, standard.Month, standard.Revision, standard.OrdererCategoryCode, standard.StandardCategoryCode);
                await updater.Update(this.cancellationToken);

                var updater2 = new MachineOperationCommonTableUpdater(this.Config, standard.Year, standard.Month, standard.Revision, standard.OrdererCategoryCode, standard.StandardCategoryCode);
                await updater2.Update(this.cancellationToken);

                var updater3 = new MachineOperationUpdater(this.Config, standard.Year, standard.Month, standard.Revision, standard.OrdererCategoryCode, standard.StandardCategoryCode);
                await updater3.Update(this.cancellationToken);

                count++;
            }

            ReportUpdated();
        }

        /// <summary>
        /// Step 8: the link lookup yields at most one category, so the set is either empty or holds
        /// one key. An empty set skips both loops, and the step then only advances the progress
        /// bar.
        /// </summary>
        private async Task UpdateMachineLoss()
        {
            this.RpDetailMessage02.Value = "機械損料";
            this.RpDetailMessage03.Value = "";

            var categories = GetUnitPriceKindsToMachineLosses();

            // 機械損料年度を作る
            {
                var years = categories.GroupByYears();
                foreach (var year in years)
                {
                    if (this.cancellationToken.IsCancellationRequested) { throw new OperationCanceledException(); }
                    var updater = new MachineLossYearsUpdater(this.Config, year.Year, year.Month, year.Revision);
                    await updater.Update(this.cancellationToken);
                }
            }


            foreach (var category in categories)
            {
                if (this.cancellationToken.IsCancellationRequested) { throw new OperationCanceledException(); }
                // 機械損料
                var updater = new MachineLossCategoryUpdater(this.Config, category.Year, category.Month, category.Revision, category.CategoryCode);
                await updater.Update(this.cancellationToken);
                var updater2 = new MachineLossUpdater(this.Config, category.Year, category.Month, category.Revision, category.CategoryCode);
                await updater2.Update(this.cancellationToken);
            }

            ReportUpdated();
        }

        /// <summary>
        /// Step 9: same shape as the machine-loss step, with at most one stack-area category from
        /// the link lookup.
        /// </summary>
        private async Task UpdateStackArea()
        {
            this.RpDetailMessage02.Value = "積上領域";
            this.RpDetailMessage03.Value = "";

            var categories = GetUnitPriceKindsToStackArea();

            // 積上領域年度を作る
            {
                var years = categories.GroupByYears();
                foreach (var year in years)
                {
                    if (this.cancellationToken.IsCancellationRequested) { throw new OperationCanceledException(); }
                    var updater = new StackAreaYearsUpdater(this.Config, year.Year, year.Month, year.Revision);
                    await updater.Update(this.cancellationToken);
                }
            }


            foreach (var category in categories)
            {
                if (this.cancellationToken.IsCancellationRequested) { throw new OperationCanceledException(); }
                // 積上領域
                var updater = new StackAreaOrdererCategoryUpdater(this.Config, category.Year, category.Month, category.Revision, category.CategoryCode);
                await updater.Update(this.cancellationToken);

                var updater2 = new StackAreaUpdater(this.Config, category.Year, category.Month, category.Revision, category.CategoryCode);
                await updater2.Update(this.cancellationToken);
            }

            ReportUpdated();
        }

        /// <summary>
        /// Step 10: for each correction period, the years table is updated before the correction
        /// data; the lookup gives zero or one period.
        /// </summary>
        private async Task UpdateCorrection()
        {
            this.RpDetailMessage02.Value = "補正";
            this.RpDetailMessage03.Value = "";

            var years = GetUnitPriceKindsToCorrection();

            // 補正年度を作る
            foreach (var year in years)
            {
                if (this.cancellationToken.IsCancellationRequested) { throw new OperationCanceledException(); }
                var updater = new CorrectionYearsUpdater(this.Config, year.Year, year.Month, year.Revision);
                await updater.Update(this.cancellationToken);
                var updater2 = new CorrectionUpdater(this.Config, year.Year, year.Month, year.Revision);
                await updater2.Update(this.cancellationToken);
            }

            ReportUpdated();
        }

        /// <summary>
        /// Step 11: updates the code master with no period or district key, so it runs the same way
        /// for every selection.
        /// </summary>
        private async Task UpdateCorrectionCode()
        {
            this.RpDetailMessage02.Value = "補正コードマスタ";
            this.RpDetailMessage03.Value = "";

            {
                var updater = new CorrectionCodeUpdater(this.Config);
                await updater.Update(this.cancellationToken);
            }

            ReportUpdated();
        }

        /// <summary>
        /// Step 12: another master update with no key, placed before the site-closing correction
        /// step that follows it.
        /// </summary>
        private async Task UpdateSiteClosingCorrectionAccomplishCode()
        {
            this.RpDetailMessage02.Value = "現場閉所補正達成種別コードマスタ";
            this.RpDetailMessage03.Value = "";

            {
                var updater = new SiteClosingCorrectionAccomplishCodeUpdater(this.Config);
                await updater.Update(this.cancellationToken);
            }

            ReportUpdated();
        }

        /// <summary>
        /// Step 13: takes at most one category from the link lookup, runs the years update, then
        /// runs the category updater and the data updater.
        /// </summary>
        private async Task UpdateSiteClosingCorrection()
        {
            this.RpDetailMessage02.Value = "現場閉所補正";
            this.RpDetailMessage03.Value = "";

            var categories = GetUnitPriceKindsToSiteClosingCorrection();
            // 現場閉所補正年度を作る
            {
                var years = categories.GroupByYears();
                foreach (var year in years)
                {
                    if (this.cancellationToken.IsCancellationRequested) { throw new OperationCanceledException(); }
                    var updater = new SiteClosingCorrectionYearsUpdater(this.Config, year.Year, year.Month, year.Revision);
                    await updater.Update(this.cancellationToken);
                }
            }
            
            foreach (var category in categories)
            {
                if (this.cancellationToken.IsCancellationRequested) { throw new OperationCanceledException(); }
                // 現場閉所補正
                var updater = new SiteClosingCorrectionOrdererCategoryUpdater(this.Config, category.Year, category.Month, category.Revision, category.CategoryCode);
                await updater.Update(this.cancellationToken);
                var updater2 = new SiteClosingCorrectionUpdater(this.Config, category.Year, category.Month, category.Revision, category.CategoryCode);
                await updater2.Update(this.cancellationToken);
            }

            ReportUpdated();
        }

        /// <summary>
        /// Step 14: unlike the single-record lookups, the report link can return several rows, and
        /// each row becomes a category key.
        /// </summary>
        private async Task UpdateReport()
        {
            this.RpDetailMessage02.Value = "帳票";
            this.RpDetailMessage03.Value = "";

            var categories = GetUnitPriceKindsToReports();

            // 帳票年度を作る
            {
                var years = categories.GroupByYears();
                foreach (var year in years)
                {
                    if (this.cancellationToken.IsCancellationRequested) { throw new OperationCanceledException(); }
                    var updater = new ReportYearsUpdater(this.Config, year.Year, year.Month, year.Revision);
                    await updater.Update(this.cancellationToken);
                }
            }
            
            foreach (var category in categories)
            {
                if (this.cancellationToken.IsCancellationRequested) { throw new OperationCanceledException(); }
                // 帳票
                var updater = new ReportCategoryUpdater(this.Config, category.Year, category.Month, category.Revision, category.CategoryCode);
                await updater.Update(this.cancellationToken);

                var updater2 = new ReportUpdater(this.Config, category.Year, category.Month, category.Revision, category.CategoryCode);
                await updater2.Update(this.cancellationToken);
            }

            ReportUpdated();
        }

        /// <summary>
        /// Collects every linked report row for the target period into a set of category keys;
        /// equal keys merge in the HashSet.
        /// </summary>
        private IEnumerable<GeneralCategory> GetUnitPriceKindsToReports()
        {
            var result = new HashSet<GeneralCategory>();
            using (var select = new UnitPriceKindToReportDBLibrary(this.UpdatingYears.UnitPriceDistrictCode, this.UpdatingYears.UnitPriceYear, this.UpdatingYears.UnitPriceMonth, this.UpdatingYears.UnitPriceRevision))
            {
                var records = select.Select();
                foreach (var item in records)
                {
                    result.Add(new GeneralCategory(item.ReportYear, item.ReportMonth, item.ReportRevision, item.ReportCategoryCode));
                }
                return result;
            }
        }

        /// <summary>
        /// Step 15: sets no detail text of its own, so the previous step's title stays visible. For
        /// each category it runs the category, common-table and data updaters in that order.
        /// </summary>
        private async Task UpdateExpenseKind()
        {
            var categories = GetUnitPriceKindsToExpenseKinds();

            {
                var years = categories.GroupByYears();
                foreach (var year in years)
                {
                    if (this.cancellationToken.IsCancellationRequested) { throw new OperationCanceledException(); }
                    var updater = new ExpenseKindYearsUpdater(this.Config, year.Year, year.Month, year.Revision);
                    await updater.Update(this.cancellationToken);
                }
            }

            foreach (var category in categories)
            {
                if (this.cancellationToken.IsCancellationRequested) { throw new OperationCanceledException(); }
                // 経費区分
                var updater = new ExpenseKindCategoryUpdater(this.Config, category.Year, category.Month, category.Revision, category.CategoryCode);
                await updater.Update(this.cancellationToken);

                var updater2 = new ExpenseKindCommonTableUpdater(this.Config, category.Year, category.Month, category.Revision, category.CategoryCode);
                await updater2.Update(this.cancellationToken);

                var updater3 = new ExpenseKindUpdater(this.Config, category.Year, category.Month, category.Revision, category.CategoryCode);
                await updater3.Update(this.cancellationToken);
            }

            ReportUpdated();
        }

        /// <summary>
        /// Step 16: for each period from the link lookup, runs one years update followed by the
        /// aggregate data update.
        /// </summary>
        private async Task UpdateExpenseKindAggregate()
        {
            var years = GetUnitPriceKindsToExpenseKindAggregate();

            foreach (var year in years)
            {
                if (this.cancellationToken.IsCancellationRequested) { throw new OperationCanceledException(); }

                {
                    var updater = new ExpenseKindAggregateYearsUpdater(this.Config, year.Year, year.Month, year.Revision);
                    await updater.Update(this.cancellationToken);
                }

                // 経費区分（集計表）
                {
                    var updater = new ExpenseKindAggregateUpdater(this.Config, year.Year, year.Month, year.Revision);
                    await updater.Update(this.cancellationToken);
                }
            }

            ReportUpdated();
        }


        /// <summary>
        /// Shared source of the price-table link rows used by the price-table,
        /// construction-package, Yardstick and machine-operation lookups.
        /// </summary>
        private IEnumerable<UnitPriceKindToPriceTableDBEntity> GetUnitPriceKindsToPriceTables(string districtCode, string year, string month, short revision)
        {
            using (var select = new UnitPriceKindToPriceTableDBLibrary(districtCode, year, month, revision))
            {
                return select.Select();
            }
        }
        /// <summary>
        /// Builds basic-unit-price category keys from the local link table for the target period.
        /// </summary>
        private IEnumerable<GeneralCategory> GetUnitPriceKindsToBasicUnitPrices()
        {
            var result = new HashSet<GeneralCategory>();
            using (var select = new UnitPriceKindToBasicUnitPriceDBLibrary(this.UpdatingYears.UnitPriceDistrictCode, this.UpdatingYears.UnitPriceYear, this.UpdatingYears.UnitPriceMonth, this.UpdatingYears.UnitPriceRevision))
            {
                var records = select.Select();
                foreach (var item in records)
                {
                    result.Add(new GeneralCategory(item.BasicUnitPriceYear, item.BasicUnitPriceMonth, item.BasicUnitPriceRevision, item.BasicUnitPriceCategoryCode));
                }
                return result;
            }
        }

        /// <summary>
        /// Select returns a single record here; a null record leaves the set empty.
        /// </summary>
        private IEnumerable<GeneralCategory> GetUnitPriceKindsToMachineLosses()
        {
            var result = new HashSet<GeneralCategory>();
            using (var select = new UnitPriceKindToMachineLossDBLibrary(this.UpdatingYears.UnitPriceDistrictCode, this.UpdatingYears.UnitPriceYear, this.UpdatingYears.UnitPriceMonth, this.UpdatingYears.UnitPriceRevision))
            {
                var record = select.Select();
                if (record != null)
                {
                    result.Add(new GeneralCategory(record.MachineLossYear, record.MachineLossMonth, record.MachineLossRevision, record.MachineLossCategoryCode));
                }
                return result;
            }
        }

        /// <summary>
        /// Same pattern as the machine-loss lookup: one record at most, and none gives an empty
        /// set.
        /// </summary>
        private IEnumerable<GeneralCategory> GetUnitPriceKindsToStackArea()
        {
            var result = new HashSet<GeneralCategory>();
            using (var select = new UnitPriceKindToStackAreaDBLibrary(this.UpdatingYears.UnitPriceDistrictCode, this.UpdatingYears.UnitPriceYear, this.UpdatingYears.UnitPriceMonth, this.UpdatingYears.UnitPriceRevision))
            {
                var record = select.Select();
                if (record != null)
                {
                    result.Add(new GeneralCategory(record.StackAreaYear, record.StackAreaMonth, record.StackAreaRevision, record.StackAreaOrdererCategoryCode));
                }
                return result;
            }
        }
        /// <summary>
        /// Yields zero or one correction period, depending on whether a link record exists.
        /// </summary>
        private IEnumerable<GeneralYears> GetUnitPriceKindsToCorrection()
        {
            var result = new HashSet<GeneralYears>();
            using (var select = new UnitPriceKindToCorrectionDBLibrary(this.UpdatingYears.UnitPriceDistrictCode, this.UpdatingYears.UnitPriceYear, this.UpdatingYears.UnitPriceMonth, this.UpdatingYears.UnitPriceRevision))
            {
                var record = select.Select();
                if (record != null)
                {
                    result.Add(new GeneralYears(record.CorrectionYear, record.CorrectionMonth, record.CorrectionRevision));
                }
                return result;
            }
        }

        /// <summary>
        /// Yields zero or one site-closing correction category from the single linked record.
        /// </summary>
        private IEnumerable<GeneralCategory> GetUnitPriceKindsToSiteClosingCorrection()
        {
            var result = new HashSet<GeneralCategory>();
            using (var select = new UnitPriceKindToSiteClosingCorrectionDBLibrary(this.UpdatingYears.UnitPriceDistrictCode, this.UpdatingYears.UnitPriceYear, this.UpdatingYears.UnitPriceMonth, this.UpdatingYears.UnitPriceRevision))
            {
                var record = select.Select();
                if (record != null)
                {
                    result.Add(new GeneralCategory(record.SiteClosingCorrectionYear, record.SiteClosingCorrectionMonth, record.SiteClosingCorrectionRevision, record.SiteClosingCorrectionOrdererCategoryCode));
                }
                return result;
            }
        }

        /// <summary>
        /// Collects every linked expense-kind row into category keys for the target period.
        /// </summary>
        private IEnumerable<GeneralCategory> GetUnitPriceKindsToExpenseKinds()
        {
            var result = new HashSet<GeneralCategory>();
            using (var select = new UnitPriceKindToExpenseKindDBLibrary(this.UpdatingYears.UnitPriceDistrictCode, this.UpdatingYears.UnitPriceYear, this.UpdatingYears.UnitPriceMonth, this.UpdatingYears.UnitPriceRevision))
            {
                var records = select.Select();
                foreach (var item in records)
                {
                    result.Add(new GeneralCategory(item.ExpenseKindYear, item.ExpenseKindMonth, item.ExpenseKindRevision, item.ExpenseKindCategoryCode));
                }
                return result;
            }
        }

        /// <summary>
        /// Adds one period from the single linked record; the aggregate step loops over this set.
        /// </summary>
        private IEnumerable<GeneralYears> GetUnitPriceKindsToExpenseKindAggregate()
        {
            var result = new HashSet<GeneralYears>();
            using (var select = new UnitPriceKindToExpenseKindAggregateDBLibrary(this.UpdatingYears.UnitPriceDistrictCode, this.UpdatingYears.UnitPriceYear, this.UpdatingYears.UnitPriceMonth, this.UpdatingYears.UnitPriceRevision))
            {
                var record = select.Select();
                if (record != null)
                {
                    result.Add(new GeneralYears(record.ExpenseKindAggregateYear, record.ExpenseKindAggregateMonth, record.ExpenseKindAggregateRevision));
                }
                return result;
            }
        }

        /// <summary>
        /// Asks the parent's manager to show the selection view; the return command and the
        /// cancellation handler both use it.
        /// </summary>
        private void ShowSelectionView()
        {
            this.OldDataDownloadViewModel.RpOldDataDownloadManager.Value.ShowSelection();
        }

        /// <summary>
        /// Only signals the token. The running steps stop at their next check, and Download's
        /// cancellation handler then does the restore and the navigation.
        /// </summary>
        public void Cancel()
        {
            if (this.cancellationTokenSource != null)
            {
                this.RpIsCancelButtonEnabled.Value = false;
                this.RpStatusMessage.Value = "キャンセル中";
                this.RpDetailMessage01.Value = "";
                this.RpDetailMessage02.Value = "";
                this.RpDetailMessage03.Value = "";
                this.cancellationTokenSource.Cancel();
            }
        }

        /// <summary>
        /// Set from the selection at the start of each Download and read by every step afterwards;
        /// it is null until the first run.
        /// </summary>
        UnitPriceYearsEntity UpdatingYears;

        /// <summary>
        /// 単価年度テーブルのバックアップを作ります。
        /// </summary>
        private void CreateUnitPriceYearsBackup()
        {
            // Copies the file named by GetLicense to the backup path only when the source exists
            // and no backup is there yet, so an existing backup is kept rather than overwritten.
            var license = new FileInfo(Path.Combine(SQLiteConfiguration.InitialDirectory, DBFilePath.GetLicense()));
            string backupPath = Path.Combine(SQLiteConfiguration.InitialDirectory, DBFilePath.GetLicenseBackup());
            var backup = new FileInfo(backupPath);

            if (license.Exists && !backup.Exists)
            {
                license.CopyTo(backupPath);
            }
        }

        /// <summary>
        /// 単価年度テーブルのバックアップを削除します。
        /// </summary>
        private void DeleteUnitPriceYearsBackup()
        {
            // The Exists check skips a file that is not there, so this can run after both success
            // and cancellation.
            string backupPath = Path.Combine(SQLiteConfiguration.InitialDirectory, DBFilePath.GetLicenseBackup());
            var backup = new FileInfo(backupPath);

            if (backup.Exists)
            {
                backup.Delete();
            }
        }

        /// <summary>
        /// 単価年度テーブルのバックアップを復元します。
        /// </summary>
        private async Task RestoreUnitPriceYearsBackup()
        {
            // Runs the restorer with the shared configuration in Restore mode; Download awaits it
            // before deleting the backup copy.
            var updater = new UnitPriceYearsRestorer(
                this.Config,
                BackupRestoreType.Restore
                );
            await updater.Update(this.cancellationToken);
        }

        /// <summary>
        /// プログレスバーを更新します。
        /// </summary>
        /// <param name="memberName"></param>
        private void ReportUpdated([CallerMemberName] string memberName = "")
        {
            // Adds one to the bar. With the maximum at 16, each finished step moves it by one
            // sixteenth, about 6.25 percent.
            this.RpProgress.Value.RpValue.Value++;
        }


        /// <summary>
        /// Switches the parent manager to its retry-download view type; bound to RcInitialize.
        /// </summary>
        private void RetryDownload()
        {
            this.OldDataDownloadViewModel.RpOldDataDownloadManager.Value.RpViewType.Value = OldDataDownloadManager.TypeView.RETRY_DOWNLOAD;
        }


        CompositeDisposable Disposable { get; } = new CompositeDisposable();

        /// <summary>
        /// Disposes everything registered in Disposable.
        /// </summary>
        public void Dispose()
        {
            Disposable.Dispose();
        }
    }
}
