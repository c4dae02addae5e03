/*
 * Refreshes the local SQLite data by running a fixed sequence of updater objects. Each updater is
 * built from Config plus keys that come either from the valid licenses or from rows already in the
 * local database. Update is the entry point: it creates a fresh cancellation source whose token
 * every step shares, awaits groups of steps in a fixed order, runs the steps inside a group
 * concurrently, and advances Progress once per finished reporting step. Later groups build their
 * keys from tables that earlier groups refresh, so the awaits between groups set the order.
 * Cancel, UpdateNotification and RestoreUnitPriceYearsBackup are separate public entry points.
 */
using NLog;
using Prism.Mvvm;
using Privizo.Model.Notifiers;
using Privizo.Properties;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries;
using Privizo.Types;
using Privizo.Updater;
using Privizo.WebAPI.Entities.Generals;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Pages.Start.ViewModel
{
    public class DataUpdaterViewModel : BindableBase
    {
        private readonly ILogger logger;
        /// <summary>
        /// Replaced on every Update call, so Cancel reaches only the latest run. It is null until
        /// the first Update, which Cancel tolerates through its null-conditional call.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Holds the current source's token. Every update step and the enumeration helper read this
        /// field instead of taking the token as an argument. Before the first Update it holds
        /// default(CancellationToken), which never signals.
        /// </summary>
        private CancellationToken cancellationToken;

        /// <summary>
        /// ReportUpdated adds one to RpValue per finished step. A full run with automatic download
        /// makes 19 calls and a run without it makes 6. UpdatePriceTable,
        /// UpdateConstructionPackage, UpdateYardstick and UpdateMachineOperation do not call
        /// ReportUpdated.
        /// </summary>
        public ProgressViewModel Progress { get; } = new ProgressViewModel(20);
        /// <summary>
        /// Only licenses whose LicenseStatus is Valid drive the license, district, year and
        /// notification steps.
        /// </summary>
        private readonly LicenseManager licenseManager;

        /// <summary>
        /// Stores the dependencies only; no work starts until Update or another public method is
        /// called.
        /// </summary>
        public DataUpdaterViewModel(ILogger logger, LicenseManager licenseManager, UpdaterConfiguration config)
        {
            this.logger = logger;
            this.licenseManager = licenseManager;
            Config = config;
        }

        /// <summary>
        /// The same instance is handed to every updater and restorer this class creates.
        /// </summary>
        public UpdaterConfiguration Config { get; }

        /// <summary>
        /// Each reporting step calls this only after all of its updater awaits have returned. A
        /// step that throws or is cancelled therefore never advances the counter. Steps in the
        /// Task.Run chain call it from thread-pool continuations.
        /// </summary>
        private void ReportUpdated([CallerMemberName] string memberName = "")
        {
            Progress.RpValue.Value++;
        }

        /// <summary>
        /// Runs one full refresh. Any exception, including OperationCanceledException from the
        /// shared token, leaves the awaited group and skips every later group, UpdateVersion
        /// included. Task.WhenAll waits for all members of a group before rethrowing, so sibling
        /// steps still run to their own end. Calling Update again replaces the cancellation source,
        /// and a later Cancel no longer reaches the earlier run.
        /// </summary>
        public async Task Update()
        {
            // Resets the counter so that each run counts its finished steps from zero.
            Progress.RpValue.Value = 0;
            var stopWatch = Stopwatch.StartNew();
            // A new source is created each run because a cancelled source cannot be reset. Its
            // token is cached in the field so that the private steps and the getters below can
            // read it.
            cancellationTokenSource = new CancellationTokenSource();
            cancellationToken = cancellationTokenSource.Token;

            // 独立しているまたはほかに先に依存されるので最初に更新させる
            await Task.WhenAll(
                UpdateLicense(),
                UpdateBasicUnitPriceAggregate(),
                UpdateMaster()
                );

            // 更新が必要かどうかに関わらず従属する
            await Task.WhenAll(
                UpdatePDF(),
                UpdateRoundSetting()
                );

            // DataDownloadが有効な場合
            if (Settings.Default.AutoDataDownload)
            {
                // The notifier wraps the whole download block, so Dispose runs even when a step
                // throws or is cancelled. Notify is raised before any download step starts.
                using (var dataDownloadAllowCancelNotifier = new DataDownloadAllowCancelNotifier())
                {
                    dataDownloadAllowCancelNotifier.Notify();

                    // The district and year steps work per valid license and run side by side.
                    // Both must finish before UpdateUnitPriceKind, which reads the UnitPriceYears
                    // table through GetUnitPriceYears.
                    await Task.WhenAll(
                        UpdateUnitPriceDistrict(),
                        UpdateUnitPriceYear()
                        );
                    // Awaited alone before the price table step. Every step after it derives its
                    // keys from UnitPriceKindTo... lookups keyed by the same unit price year rows.
                    await UpdateUnitPriceKind();
                    // Awaited before the next group because GetConstructionPackageKindOrderers and
                    // GetYardstickKindStandards look up PriceTableKind rows. PriceTableKindUpdater
                    // is run inside this step.
                    await UpdatePriceTable();
                    // Construction packages and basic unit prices run concurrently. They share
                    // only Config and the token, and each walks its own link tables.
                    await Task.WhenAll(
                        UpdateConstructionPackage(),
                        UpdateBasicUnitPrice()
                        );
                    // Three branches run concurrently: yardsticks, machine operations, and a
                    // sequential chain of the remaining steps. Passing the token to Task.Run means
                    // a token already cancelled at that point gives a cancelled task without
                    // starting the chain.
                    await Task.WhenAll(
                        UpdateYardstick(),
                        UpdateMachineOperation(),
                        Task.Run(async () =>
                        {
                            // Chain steps run strictly one after another. The first failure or
                            // cancellation stops the rest of the chain, while the yardstick and
                            // machine operation branches carry on until they end.
                            await UpdateMachineLoss();
                            await UpdateStackArea();
                            await UpdateCorrection();
                            await UpdateCorrectionCode();
                            await UpdateSiteClosingCorrectionAccomplishCode();
                            await UpdateSiteClosingCorrection();
                            await UpdateReport();
                            await UpdateExpenseKind();
                            await UpdateExpenseKindAggregate();
                        }, cancellationToken)
                        );
                }
            }

            // Runs whether or not automatic download is enabled, but only when every earlier group
            // completed without throwing. This makes the PrivizoData version update the last step of
            // a successful run.
            await UpdateVersion();
        }

        /// <summary>
        /// Independent first-group step with no key from the local database; reports progress once.
        /// </summary>
        private async Task UpdateMaster()
        {
            var updater = new MasterUpdater(Config);
            await updater.Update(cancellationToken);
            ReportUpdated();
        }

        /// <summary>
        /// Runs alongside the license and master steps; it takes no key from the local database.
        /// </summary>
        private async Task UpdateBasicUnitPriceAggregate()
        {
            var updater = new BasicUnitPriceAggregateUpdater(Config);
            await updater.Update(cancellationToken);
            ReportUpdated();
        }

        /// <summary>
        /// Runs in the sequential chain after UpdateCorrection and before the site closing
        /// correction steps. It needs no key from the local database.
        /// </summary>
        private async Task UpdateCorrectionCode()
        {
            var updater = new CorrectionCodeUpdater(Config);
            await updater.Update(cancellationToken);
            ReportUpdated();
        }

        /// <summary>
        /// Runs in the chain between UpdateCorrectionCode and UpdateSiteClosingCorrection, with
        /// Config as its only input.
        /// </summary>
        private async Task UpdateSiteClosingCorrectionAccomplishCode()
        {
            var updater = new SiteClosingCorrectionAccomplishCodeUpdater(Config);
            await updater.Update(cancellationToken);
            ReportUpdated();
        }

        #region Api.\\|Masterから取得する

        /// <summary>
        /// Updates each valid license one at a time, in the order the license manager lists them.
        /// The Where filter is deferred, so LicenseStatus is read when the loop starts. With no
        /// valid license the loop does nothing, but the step still reports progress.
        /// </summary>
        private async Task UpdateLicense()
        {
            var dataLicenses = licenseManager.DataLicenses.Where(x => x.LicenseStatus == LicenseStatus.Valid);
            foreach (var license in dataLicenses)
            {
                var updater = new LicenseUpdater(Config, license.ProductKey);
                await updater.Update(cancellationToken);
            }

            ReportUpdated();
        }


        /// <summary>
        /// Uses the same one-at-a-time, per-ProductKey pattern as UpdateLicense and runs
        /// concurrently with UpdateUnitPriceYear.
        /// </summary>
        private async Task UpdateUnitPriceDistrict()
        {
            var dataLicenses = licenseManager.DataLicenses.Where(x => x.LicenseStatus == LicenseStatus.Valid);
            foreach (var license in dataLicenses)
            {
                var updater = new UnitPriceDistrictUpdater(Config, license.ProductKey);
                await updater.Update(cancellationToken);
            }

            ReportUpdated();
        }

        /// <summary>
        /// Runs concurrently with UpdateUnitPriceDistrict. The steps after this group read the
        /// UnitPriceYears table through GetUnitPriceYears to build their keys.
        /// </summary>
        private async Task UpdateUnitPriceYear()
        {
            var dataLicenses = licenseManager.DataLicenses.Where(x => x.LicenseStatus == LicenseStatus.Valid);
            foreach (var license in dataLicenses)
            {
                var updater = new UnitPriceYearsUpdater(Config, license.ProductKey);
                await updater.Update(cancellationToken);
            }
            ReportUpdated();
        }

        #endregion

        /// <summary>
        /// Makes one UnitPriceKindUpdater call per UnitPriceYears row, keyed by district, year,
        /// month and revision. Rows arrive through the cancellation-checking enumerator, so a
        /// cancel stops the loop before the next row. For example, two districts with one revision
        /// each give two updater calls.
        /// </summary>
        private async Task UpdateUnitPriceKind()
        {
            foreach (var item in GetUnitPriceYears())
            {
                var updater = new UnitPriceKindUpdater(
                                    Config,
                                    item.UnitPriceDistrictCode,
                                    item.UnitPriceYear,
                                    item.UnitPriceMonth,
                                    item.UnitPriceRevision
                                    );
                await updater.Update(cancellationToken);
            }

            ReportUpdated();
        }

        /// <summary>
        /// Makes two passes over one set. The first pass runs a years-level update per group from
        /// GroupByYears. The second pass runs, for each category, the category update followed by
        /// the basic unit price update. Each call is awaited before the next, so no two calls of
        /// this step overlap.
        /// </summary>
        private async Task UpdateBasicUnitPrice()
        {
            // The set is built once and reused by both loops, so the link tables are read only
            // once per run of this step.
            var categories = GetUnitPriceKindsToBasicUnitPrices();
            foreach (var years in categories.GroupByYears())
            {
                var updater = new BasicUnitPriceYearsUpdater(
                                    Config,
                                    years.Year,
                                    years.Month,
                                    years.Revision);
                await updater.Update(cancellationToken);
            }

            foreach (var item in categories)
            {
                var updater = new BasicUnitPriceCategoryUpdater(
                                    Config,
                                    item.Year,
                                    item.Month,
                                    item.Revision,
                                    item.CategoryCode);
                await updater.Update(cancellationToken);
                var updater2 = new BasicUnitPriceUpdater(
                                    Config,
                                    item.Year,
                                    item.Month,
                                    item.Revision,
                                    item.CategoryCode);
                await updater2.Update(cancellationToken);
            }
            ReportUpdated();
        }

        /// <summary>
        /// Same two-pass shape as UpdateBasicUnitPrice. Its source set holds at most one machine
        /// loss key per unit price year row.
        /// </summary>
        private async Task UpdateMachineLoss()
        {
            var categories = GetUnitPriceKindsToMachineLosses();
            foreach (var years in categories.GroupByYears())
            {
                var updater = new MachineLossYearsUpdater(
                                    Config,
                                    years.Year,
                                    years.Month,
                                    years.Revision);
                await updater.Update(cancellationToken);
            }

            foreach (var item in categories)
            {
                var updater = new MachineLossCategoryUpdater(
                                    Config,
                                    item.Year,
                                    item.Month,
                                    item.Revision,
                                    item.CategoryCode);
                await updater.Update(cancellationToken);
                var updater2 = new MachineLossUpdater(
                                    Config,
                                    item.Year,
                                    item.Month,
                                    item.Revision,
                                    item.CategoryCode);
                await updater2.Update(cancellationToken);
            }
            ReportUpdated();
        }

        /// <summary>
        /// Makes three passes. First it runs the years-level updates per group. Then, for each
        /// orderer category, it runs the orderer category, standard category and kind updates in
        /// that order. Finally it runs one PriceTableUpdater per standard category key. This step
        /// makes no progress report.
        /// </summary>
        private async Task UpdatePriceTable()
        {
            var orderers = GetPriceTableKindOrderers();
            foreach (var years in orderers.GroupByYears())
            {
                var updater0 = new PriceTableYearsUpdater(
                                    Config,
                                    years.Year,
                                    years.Month,
                                    years.Revision);
                await updater0.Update(cancellationToken);
            }

            foreach (var item in orderers)
            {
                var updater1 = new PriceTableOrdererCategoryUpdater(
                                    Config,
                                    item.Year,
                                    item.Month,
                                    item.Revision,
                                    item.OrdererCategoryCode);
                await updater1.Update(cancellationToken);

                var updater2 = new PriceTableStandardCategoryUpdater(
                                    Config,
                                    item.Year,
                                    item.Month,
                                    item.Revision,
                                    item.OrdererCategoryCode);
                await updater2.Update(cancellationToken);

                var updater3 = new PriceTableKindUpdater(
                                    Config,
                                    item.Year,
                                    item.Month,
                                    item.Revision,
                                    item.OrdererCategoryCode);
                await updater3.Update(cancellationToken);
            }

            // GetPriceTableKindStandards rebuilds the orderer keys from the link tables instead of
            // reusing orderers. It then reads the PriceTableStandardCategory rows, which is why
            // this pass comes after the per-orderer updates.
            foreach (var item in GetPriceTableKindStandards())
            {
                var updater = new PriceTableUpdater(
                                    Config,
                                    item.Year,
                                    item.Month,
                                    item.Revision,
                                    item.OrdererCategoryCode,
                                    item.StandardCategoryCode);
                await updater.Update(cancellationToken);
            }
        }

        /// <summary>
        /// The years and orderer passes use the price table keys. The standard category, common
        /// table and yardstick passes use the yardstick year, month and revision taken from each
        /// PriceTableKind row. This step makes no progress report.
        /// </summary>
        private async Task UpdateYardstick()
        {
            var orderers = GetPriceTableOrderers();

            // Groups by a value tuple, which compares by value, so each distinct year, month and
            // revision combination gets exactly one years update.
            foreach (var years in orderers.GroupBy(x => (x.Year, x.Month, x.Revision)))
            {
                var updater = new YardstickYearsUpdater(
                                    Config,
                                    years.Key.Year,
                                    years.Key.Month,
                                    years.Key.Revision
                                    );
                await updater.Update(cancellationToken);
            }

            foreach (var item in orderers)
            {
                var updater = new YardstickOrdererCategoryUpdater(
                                    Config,
                                    item.Year,
                                    item.Month,
                                    item.Revision,
                                    item.OrdererCategoryCode
                                    );
                await updater.Update(cancellationToken);
            }

            // For example, an orderer whose kind row names a yardstick year and revision produces
            // one key per standard category of that price table, all carrying that yardstick year
            // and revision.
            foreach (var item in GetYardstickKindStandards())
            {
                var updater1 = new YardstickStandardCategoryUpdater(
                                    Config,
                                    item.Year,
                                    item.Month,
                                    item.Revision,
                                    item.OrdererCategoryCode,
                                    item.StandardCategoryCode
                                    );
                await updater1.Update(cancellationToken);

                var updater2 = new YardstickCommonTableUpdater(
                    Config,
                    item.Year,
                    item.Month,
                    item.Revision,
                    item.OrdererCategoryCode,
                    item.StandardCategoryCode
                    );
                await updater2.Update(cancellationToken);
                var updater3 = new YardstickUpdater(
                                    Config,
                                    item.Year,
                                    item.Month,
                                    item.Revision,
                                    item.OrdererCategoryCode,
                                    item.StandardCategoryCode
                                    );
                await updater3.Update(cancellationToken);
            }
        }

        /// <summary>
        /// Uses the same structure and keys as UpdateYardstick, including the yardstick-based
        /// standard keys. It runs concurrently with UpdateYardstick and makes no progress report.
        /// </summary>
        private async Task UpdateMachineOperation()
        {
            var orderers = GetPriceTableOrderers();
            foreach (var years in orderers.GroupByYears())
            {
                var updater = new MachineOperationYearsUpdater(
                                    Config,
                                    years.Year,
                                    years.Month,
                                    years.Revision
                                    );
                await updater.Update(cancellationToken);
            }

            foreach (var item in orderers)
            {
                var updater = new MachineOperationOrdererCategoryUpdater(
                                    Config,
                                    item.Year,
                                    item.Month,
                                    item.Revision,
                                    item.OrdererCategoryCode
                                    );
                await updater.Update(cancellationToken);
            }

            foreach (var item in GetYardstickKindStandards())
            {
                var updater1 = new MachineOperationStandardCategoryUpdater(
                                    Config,
                                    item.Year,
                                    item.Month,
                                    item.Revision,
                                    item.OrdererCategoryCode,
                                    item.StandardCategoryCode
                                    );
                await updater1.Update(cancellationToken);

                var updater2 = new MachineOperationCommonTableUpdater(
                    Config,
                    item.Year,
                    item.Month,
                    item.Revision,
                    item.OrdererCategoryCode,
                    item.StandardCategoryCode
                    );
                await updater2.Update(cancellationToken);
                var updater3 = new MachineOperationUpdater(
                                    Config,
                                    item.Year,
                                    item.Month,
                                    item.Revision,
                                    item.OrdererCategoryCode,
                                    item.StandardCategoryCode
                                    );
                await updater3.Update(cancellationToken);
            }
        }

        /// <summary>
        /// The years and orderer passes use the construction package year, month and revision from
        /// each PriceTableKind row. The standard pass rebuilds those orderers through
        /// GetConstructionPackageKindStandards. This step makes no progress report.
        /// </summary>
        private async Task UpdateConstructionPackage()
        {
            var orderers = GetConstructionPackageKindOrderers();
            foreach (var years in orderers.GroupByYears())
            {
                var updater = new ConstructionPackageYearsUpdater(
                                    Config,
                                    years.Year,
                                    years.Month,
                                    years.Revision
                                    );
                await updater.Update(cancellationToken);
            }

            foreach (var item in orderers)
            {
                var updater = new ConstructionPackageOrdererCategoryUpdater(
                                    Config,
                                    item.Year,
                                    item.Month,
                                    item.Revision,
                                    item.OrdererCategoryCode
                                    );
                await updater.Update(cancellationToken);
            }

            foreach (var item in GetConstructionPackageKindStandards())
            {
                var updater1 = new ConstructionPackageStandardCategoryUpdater(
                                    Config,
                                    item.Year,
                                    item.Month,
                                    item.Revision,
                                    item.OrdererCategoryCode,
                                    item.StandardCategoryCode
                                    );
                await updater1.Update(cancellationToken);

                var updater2 = new ConstructionPackageCommonTableUpdater(
                    Config,
                    item.Year,
                    item.Month,
                    item.Revision,
                    item.OrdererCategoryCode,
                    item.StandardCategoryCode
                    );
                await updater2.Update(cancellationToken);
                var updater3 = new ConstructionPackageUpdater(
                                    Config,
                                    item.Year,
                                    item.Month,
                                    item.Revision,
                                    item.OrdererCategoryCode,
                                    item.StandardCategoryCode
                                    );
                await updater3.Update(cancellationToken);
            }

        }

        /// <summary>
        /// Two passes like UpdateBasicUnitPrice. For each category it runs three updates in order:
        /// category, common table, then expense kind.
        /// </summary>
        private async Task UpdateExpenseKind()
        {
            var categories = GetUnitPriceKindsToExpenseKinds();
            foreach (var years in categories.GroupByYears())
            {
                var updater = new ExpenseKindYearsUpdater(
                                    Config,
                                    years.Year,
                                    years.Month,
                                    years.Revision);
                await updater.Update(cancellationToken);
            }

            foreach (var item in categories)
            {
                var updater = new ExpenseKindCategoryUpdater(
                                    Config,
                                    item.Year,
                                    item.Month,
                                    item.Revision,
                                    item.CategoryCode);
                await updater.Update(cancellationToken);
                var updater2 = new ExpenseKindCommonTableUpdater(
                                    Config,
                                    item.Year,
                                    item.Month,
                                    item.Revision,
                                    item.CategoryCode);
                await updater2.Update(cancellationToken);
                var updater3 = new ExpenseKindUpdater(
                                    Config,
                                    item.Year,
                                    item.Month,
                                    item.Revision,
                                    item.CategoryCode);
                await updater3.Update(cancellationToken);
            }
            ReportUpdated();
        }
        /// <summary>
        /// Has no grouping pass: each distinct year, month and revision gets its years update
        /// followed by its aggregate update. This is the last step of the chain.
        /// </summary>
        private async Task UpdateExpenseKindAggregate()
        {

            var categories = GetUnitPriceKindsToExpenseKindAggregate();
            foreach (var item in categories)
            {
                var aggregateUpdater = new ExpenseKindAggregateYearsUpdater(
                                    Config,
                                    item.Year,
                                    item.Month,
                                    item.Revision);
                await aggregateUpdater.Update(cancellationToken);

                var aggregateUpdater2 = new ExpenseKindAggregateUpdater(
                                    Config,
                                    item.Year,
                                    item.Month,
                                    item.Revision);
                await aggregateUpdater2.Update(cancellationToken);
            }
            ReportUpdated();
        }

        /// <summary>
        /// Holds at most one key per unit price year row, and the key's category code is the stack
        /// area orderer category code.
        /// </summary>
        private async Task UpdateStackArea()
        {
            var categories = GetUnitPriceKindsToStackArea();
            foreach (var years in categories.GroupByYears())
            {
                var updater = new StackAreaYearsUpdater(
                                    Config,
                                    years.Year,
                                    years.Month,
                                    years.Revision);
                await updater.Update(cancellationToken);
            }

            foreach (var item in categories)
            {
                var updater1 = new StackAreaOrdererCategoryUpdater(
                                    Config,
                                    item.Year,
                                    item.Month,
                                    item.Revision,
                                    item.CategoryCode);
                await updater1.Update(cancellationToken);
                var updater2 = new StackAreaUpdater(
                                    Config,
                                    item.Year,
                                    item.Month,
                                    item.Revision,
                                    item.CategoryCode);
                await updater2.Update(cancellationToken);
            }
            ReportUpdated();
        }

        /// <summary>
        /// Like UpdateExpenseKindAggregate, each distinct key gets its years update and then its
        /// correction update, with no separate grouping pass.
        /// </summary>
        private async Task UpdateCorrection()
        {
            var categories = GetUnitPriceKindsToCorrection();
            foreach (var item in categories)
            {
                var updater = new CorrectionYearsUpdater(
                                    Config,
                                    item.Year,
                                    item.Month,
                                    item.Revision);
                await updater.Update(cancellationToken);
                var updater2 = new CorrectionUpdater(
                                    Config,
                                    item.Year,
                                    item.Month,
                                    item.Revision);
                await updater2.Update(cancellationToken);
            }
            ReportUpdated();
        }

        /// <summary>
        /// Two passes: first the years update per group, then the orderer category update followed
        /// by the correction update for each key.
        /// </summary>
        private async Task UpdateSiteClosingCorrection()
        {
            var categories = GetUnitPriceKindsToSiteClosingCorrection();
            foreach (var years in categories.GroupByYears())
            {
                var updater = new SiteClosingCorrectionYearsUpdater(
                                    Config,
                                    years.Year,
                                    years.Month,
                                    years.Revision);
                await updater.Update(cancellationToken);
            }

            foreach (var item in categories)
            {
                var updater1 = new SiteClosingCorrectionOrdererCategoryUpdater(
                                    Config,
                                    item.Year,
                                    item.Month,
                                    item.Revision,
                                    item.CategoryCode);
                await updater1.Update(cancellationToken);
                var updater2 = new SiteClosingCorrectionUpdater(
                                    Config,
                                    item.Year,
                                    item.Month,
                                    item.Revision,
                                    item.CategoryCode);
                await updater2.Update(cancellationToken);
            }
            ReportUpdated();
        }

        /// <summary>
        /// Two passes: first the years update per group, then the category update followed by the
        /// report update for each key.
        /// </summary>
        private async Task UpdateReport()
        {
            var categories = GetUnitPriceKindsToReports();
            foreach (var years in categories.GroupByYears())
            {
                var updater = new ReportYearsUpdater(
                                    Config,
                                    years.Year,
                                    years.Month,
                                    years.Revision);
                await updater.Update(cancellationToken);
            }

            foreach (var item in categories)
            {
                var updater1 = new ReportCategoryUpdater(
                                    Config,
                                    item.Year,
                                    item.Month,
                                    item.Revision,
                                    item.CategoryCode);
                await updater1.Update(cancellationToken);
                var updater2 = new ReportUpdater(
                                    Config,
                                    item.Year,
                                    item.Month,
                                    item.Revision,
                                    item.CategoryCode);
                await updater2.Update(cancellationToken);
            }

            ReportUpdated();
        }

        /// <summary>
        /// Makes one PDFUpdater call per row of the local Orderer table, and runs in the second
        /// group after the first group completes. GetOrderers skips the cancellation-checking
        /// enumerator, so only the updaters see the token.
        /// </summary>
        private async Task UpdatePDF()
        {
            var orderers = GetOrderers();
            foreach (var item in orderers)
            {
                var updater1 = new PDFUpdater(
                                    Config,
                                    item.OrdererCode);
                await updater1.Update(cancellationToken);
            }

            ReportUpdated();
        }

        /// <summary>
        /// Reads the Orderer table separately from UpdatePDF and runs concurrently with it, one
        /// call per orderer code.
        /// </summary>
        private async Task UpdateRoundSetting()
        {
            var orderers = GetOrderers();
            foreach (var item in orderers)
            {
                var updater1 = new RoundSettingUpdater(
                                    Config,
                                    item.OrdererCode);
                await updater1.Update(cancellationToken);
            }

            ReportUpdated();
        }

        /// <summary>
        /// Uses the fixed key PrivizoData, while UpdateNotification uses PrivizoNotification for its
        /// own version.
        /// </summary>
        private async Task UpdateVersion()
        {
            var updater = new VersionUpdater(Config, "PrivizoData");
            await updater.Update(cancellationToken);
            
            ReportUpdated();
        }

        /// <summary>
        /// Refreshes notifications for every valid license, one at a time, and then the
        /// notification version. It passes CancellationToken.None, so Cancel never stops it and it
        /// does not need Update to have run. With no valid license, only the version update runs.
        /// </summary>
        public async Task UpdateNotification()
        {
            var dataLicenses = licenseManager.DataLicenses.Where(x => x.LicenseStatus == LicenseStatus.Valid);
            foreach (var license in dataLicenses)
            {
                //通知の更新
                var updater = new NotificationUpdater(Config, license.ProductKey);
                await updater.Update(CancellationToken.None);
            }

            //通知用データのバージョン情報の更新
            var updater2 = new VersionUpdater(Config, "PrivizoNotification");
            await updater2.Update(CancellationToken.None);
        }


        #region Sqliteから取得する

        /// <summary>
        /// Returns the library's result directly, without the per-row cancellation check that
        /// GetUnitPriceYears adds.
        /// </summary>
        private IEnumerable<OrdererDBEntity> GetOrderers()
        {
            var library = new OrdererDBLibrary();
            return library.Select();
        }

        /// <summary>
        /// library.Select() is called at once, but the wrapper is lazy: the token is checked each
        /// time the caller moves to the next row. Every getter calls this anew, so each one reads
        /// the table again.
        /// </summary>
        private IEnumerable<UnitPriceYearsDBEntity> GetUnitPriceYears()
        {
            var library = new UnitPriceYearsDBLibrary();
            return EnumerateThrowIfCancellationRequested(library.Select());
        }

        /// <summary>
        /// Collects the basic unit price keys linked from every unit price year row. The HashSet
        /// keeps entries that are equal under GeneralCategory's equality only once. For example,
        /// two districts linking to the same year, month, revision and category code give one key
        /// if that type compares by value.
        /// </summary>
        private IEnumerable<GeneralCategory> GetUnitPriceKindsToBasicUnitPrices()
        {
            var categories = new HashSet<GeneralCategory>();
            foreach (var item in GetUnitPriceYears())
            {
                // One library per unit price year row, disposed as soon as that row's links have
                // been read.
                using (var library = new UnitPriceKindToBasicUnitPriceDBLibrary(
                    item.UnitPriceDistrictCode,
                    item.UnitPriceYear,
                    item.UnitPriceMonth,
                    item.UnitPriceRevision))
                {
                    foreach (var item2 in library.Select())
                    {
                        categories.Add(new GeneralCategory(
                            item2.BasicUnitPriceYear,
                            item2.BasicUnitPriceMonth,
                            item2.BasicUnitPriceRevision,
                            item2.BasicUnitPriceCategoryCode
                            ));
                    }
                }
            }
            return categories;
        }

        /// <summary>
        /// The link library returns a single entity here, not a list. A null result adds no key for
        /// that row.
        /// </summary>
        private IEnumerable<GeneralCategory> GetUnitPriceKindsToMachineLosses()
        {
            var categories = new HashSet<GeneralCategory>();
            foreach (var item in GetUnitPriceYears())
            {
                using (var library = new UnitPriceKindToMachineLossDBLibrary(
                    item.UnitPriceDistrictCode,
                    item.UnitPriceYear,
                    item.UnitPriceMonth,
                    item.UnitPriceRevision))
                {
                    var item2 = library.Select();
                    if (item2 != null)
                    {
                        categories.Add(new GeneralCategory(
                            item2.MachineLossYear,
                            item2.MachineLossMonth,
                            item2.MachineLossRevision,
                            item2.MachineLossCategoryCode
                            ));
                    }
                }
            }
            return categories;
        }

        /// <summary>
        /// Returns library.Select() from inside the using block; the library is disposed when this
        /// method returns.
        /// </summary>
        private IEnumerable<UnitPriceKindToPriceTableDBEntity> GetUnitPriceKindsToPriceTables(string districtCode, string year, string month, short revision)
        {
            using (var library = new UnitPriceKindToPriceTableDBLibrary(
                districtCode,
                year,
                month,
                revision))
            {
                return library.Select();
            }
        }

        /// <summary>
        /// Collects expense kind keys from every unit price year row's link list into one set, as
        /// GetUnitPriceKindsToBasicUnitPrices does.
        /// </summary>
        private IEnumerable<GeneralCategory> GetUnitPriceKindsToExpenseKinds()
        {
            var categories = new HashSet<GeneralCategory>();
            foreach (var item in GetUnitPriceYears())
            {
                using (var library = new UnitPriceKindToExpenseKindDBLibrary(
                    item.UnitPriceDistrictCode,
                    item.UnitPriceYear,
                    item.UnitPriceMonth,
                    item.UnitPriceRevision))
                {
                    foreach (var item2 in library.Select())
                    {
                        categories.Add(new GeneralCategory(
                            item2.ExpenseKindYear,
                            item2.ExpenseKindMonth,
                            item2.ExpenseKindRevision,
                            item2.ExpenseKindCategoryCode
                            ));
                    }
                }
            }
            return categories;
        }

        /// <summary>
        /// Adds at most one stack area key per unit price year row and skips rows whose link lookup
        /// returns null.
        /// </summary>
        private IEnumerable<GeneralCategory> GetUnitPriceKindsToStackArea()
        {
            var categories = new HashSet<GeneralCategory>();
            foreach (var item in GetUnitPriceYears())
            {
                using (var library = new UnitPriceKindToStackAreaDBLibrary(
                    item.UnitPriceDistrictCode,
                    item.UnitPriceYear,
                    item.UnitPriceMonth,
                    item.UnitPriceRevision))
                {
                    var item2 = library.Select();
                    if (item2 != null)
                    {
                        categories.Add(new GeneralCategory(
                            item2.StackAreaYear,
                            item2.StackAreaMonth,
                            item2.StackAreaRevision,
                            item2.StackAreaOrdererCategoryCode
                            ));
                    }
                }
            }
            return categories;
        }

        /// <summary>
        /// Collects year, month and revision keys without a category code, so all categories of one
        /// correction revision share a single key.
        /// </summary>
        private IEnumerable<GeneralYears> GetUnitPriceKindsToCorrection()
        {
            var categories = new HashSet<GeneralYears>();
            foreach (var item in GetUnitPriceYears())
            {
                using (var library = new UnitPriceKindToCorrectionDBLibrary(
                    item.UnitPriceDistrictCode,
                    item.UnitPriceYear,
                    item.UnitPriceMonth,
                    item.UnitPriceRevision))
                {
                    var item2 = library.Select();

                    if (item2 != null)
                    {
                        categories.Add(new GeneralYears(
                            item2.CorrectionYear,
                            item2.CorrectionMonth,
                            item2.CorrectionRevision
                            ));
                    }
                }
            }
            return categories;
        }

        /// <summary>
        /// Adds at most one key per unit price year row and skips null results. The key's category
        /// code comes from the site closing correction orderer category.
        /// </summary>
        private IEnumerable<GeneralCategory> GetUnitPriceKindsToSiteClosingCorrection()
        {
            var categories = new HashSet<GeneralCategory>();
            foreach (var item in GetUnitPriceYears())
            {
                using (var library = new UnitPriceKindToSiteClosingCorrectionDBLibrary(
                    item.UnitPriceDistrictCode,
                    item.UnitPriceYear,
                    item.UnitPriceMonth,
                    item.UnitPriceRevision))
                {
                    var item2 = library.Select();

                    if (item2 != null)
                    {
                        categories.Add(new GeneralCategory(
                            item2.SiteClosingCorrectionYear,
                            item2.SiteClosingCorrectionMonth,
                            item2.SiteClosingCorrectionRevision,
                            item2.SiteClosingCorrectionOrdererCategoryCode
                            ));
                    }
                }
            }
            return categories;
        }

        /// <summary>
        /// Adds the single linked aggregate entity for each unit price year row as a year, month
        /// and revision key.
        /// </summary>
        private IEnumerable<GeneralYears> GetUnitPriceKindsToExpenseKindAggregate()
        {
            var categories = new HashSet<GeneralYears>();
            foreach (var item in GetUnitPriceYears())
            {
                using (var library = new UnitPriceKindToExpenseKindAggregateDBLibrary(
                    item.UnitPriceDistrictCode,
                    item.UnitPriceYear,
                    item.UnitPriceMonth,
                    item.UnitPriceRevision))
                {
                    var item2 = library.Select();

                    categories.Add(new GeneralYears(
                        item2.ExpenseKindAggregateYear,
                        item2.ExpenseKindAggregateMonth,
                        item2.ExpenseKindAggregateRevision
                        ));
                }
            }
            return categories;
        }

        /// <summary>
        /// Collects report keys from each row's link list into one set; both passes of UpdateReport
        /// reuse this set.
        /// </summary>
        private IEnumerable<GeneralCategory> GetUnitPriceKindsToReports()
        {
            var categories = new HashSet<GeneralCategory>();
            foreach (var item in GetUnitPriceYears())
            {
                using (var library = new UnitPriceKindToReportDBLibrary(item.UnitPriceDistrictCode, item.UnitPriceYear, item.UnitPriceMonth, item.UnitPriceRevision))
                {
                    foreach (var item2 in library.Select())
                    {
                        categories.Add(new GeneralCategory(
                            item2.ReportYear,
                            item2.ReportMonth,
                            item2.ReportRevision,
                            item2.ReportCategoryCode
                            ));
                    }
                }
            }
            return categories;
        }

        /// <summary>
        /// Returns one PriceTableKind row for a price table key. Callers read its construction
        /// package or yardstick year, month and revision from it.
        /// </summary>
        private PriceTableKindDBEntity GetPriceTableKinds(
            string priceTableYear,
            string priceTableMonth,
            short priceTableRevision,
            string priceTableOrdererCategoryCode)
        {
            using(var library = new PriceTableKindDBLibrary(
                priceTableYear,
                priceTableMonth,
                priceTableRevision,
                priceTableOrdererCategoryCode))
            {
                return library.Select();
            }
        }

        /// <summary>
        /// Returns the standard category rows for one price table key. All three standard-key
        /// getters use it.
        /// </summary>
        private IEnumerable<PriceTableStandardCategoryDBEntity> GetPriceTableStandardCategories(
            string priceTableYear,
            string priceTableMonth,
            short priceTableRevision,
            string priceTableOrdererCategoryCode)
        {
            using (var library = new PriceTableStandardCategoryDBLibrary(
                priceTableYear,
                priceTableMonth,
                priceTableRevision,
                priceTableOrdererCategoryCode))
            {
                return library.Select();
            }
        }

        /// <summary>
        /// Builds distinct price table keys (year, month, revision, orderer category) from the
        /// links of every unit price year row. UpdatePriceTable and GetPriceTableKindStandards use
        /// it.
        /// </summary>
        private IEnumerable<GeneralOrdererCategory> GetPriceTableKindOrderers()
        {
            var orderers = new HashSet<GeneralOrdererCategory>();
            foreach (var item in GetUnitPriceYears())
            {
                foreach (var item2 in GetUnitPriceKindsToPriceTables(
                    item.UnitPriceDistrictCode,
                    item.UnitPriceYear,
                    item.UnitPriceMonth,
                    item.UnitPriceRevision))
                {
                    orderers.Add(new GeneralOrdererCategory(
                        item2.PriceTableYear,
                        item2.PriceTableMonth,
                        item2.PriceTableRevision,
                        item2.PriceTableOrdererCategoryCode
                        ));
                }
            }
            return orderers;
        }

        /// <summary>
        /// Pairs each price table orderer key with each of its standard category codes, keeping the
        /// price table's own year, month and revision.
        /// </summary>
        private IEnumerable<GeneralStandardCategory> GetPriceTableKindStandards()
        {
            var standards = new HashSet<GeneralStandardCategory>();
            foreach (var item in GetPriceTableKindOrderers())
            {
                foreach (var item2 in GetPriceTableStandardCategories(item.Year, item.Month, item.Revision, item.OrdererCategoryCode))
                {
                    standards.Add(new GeneralStandardCategory(
                        item.Year,
                        item.Month,
                        item.Revision,
                        item.OrdererCategoryCode,
                        item2.PriceTableStandardCategoryCode,
                        ""
                        ));
                }
            }
            return standards;
        }

        /// <summary>
        /// Maps each linked price table to its PriceTableKind row. It keeps that row's construction
        /// package year, month and revision together with the price table's orderer category code.
        /// The token is also checked inside this inner loop, which queries the database once per
        /// link.
        /// </summary>
        private IEnumerable<GeneralOrdererCategory> GetConstructionPackageKindOrderers()
        {
            var orderers = new HashSet<GeneralOrdererCategory>();
            foreach (var item in GetUnitPriceYears())
            {
                foreach (var item2 in GetUnitPriceKindsToPriceTables(
                    item.UnitPriceDistrictCode,
                    item.UnitPriceYear,
                    item.UnitPriceMonth,
                    item.UnitPriceRevision))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    var priceTableKind = GetPriceTableKinds(
                    item2.PriceTableYear,
                    item2.PriceTableMonth,
                    item2.PriceTableRevision,
                    item2.PriceTableOrdererCategoryCode);
                    orderers.Add(new GeneralOrdererCategory(
                        priceTableKind.ConstructionPackageYear,
                        priceTableKind.ConstructionPackageMonth,
                        priceTableKind.ConstructionPackageRevision,
                        item2.PriceTableOrdererCategoryCode
                        ));
                }
            }
            return orderers;
        }

        /// <summary>
        /// Reruns GetConstructionPackageKindOrderers and pairs each result with the standard
        /// category codes returned for that same key.
        /// </summary>
        private IEnumerable<GeneralStandardCategory> GetConstructionPackageKindStandards()
        {
            var standards = new HashSet<GeneralStandardCategory>();
            foreach (var item in GetConstructionPackageKindOrderers())
            {
                foreach (var item2 in GetPriceTableStandardCategories(item.Year, item.Month, item.Revision, item.OrdererCategoryCode))
                {
                    standards.Add(new GeneralStandardCategory(
                        item.Year,
                        item.Month,
                        item.Revision,
                        item.OrdererCategoryCode,
                        item2.PriceTableStandardCategoryCode,
                        ""
                        ));
                }
            }
            return standards;
        }

        /// <summary>
        /// Builds the same keys as GetPriceTableKindOrderers. The yardstick and machine operation
        /// steps use it.
        /// </summary>
        private IEnumerable<GeneralOrdererCategory> GetPriceTableOrderers()
        {
            var orderers = new HashSet<GeneralOrdererCategory>();
            foreach (var item in GetUnitPriceYears())
            {
                foreach (var item2 in GetUnitPriceKindsToPriceTables(
                    item.UnitPriceDistrictCode,
                    item.UnitPriceYear,
                    item.UnitPriceMonth,
                    item.UnitPriceRevision))
                {
                    orderers.Add(new GeneralOrdererCategory(
                        item2.PriceTableYear,
                        item2.PriceTableMonth,
                        item2.PriceTableRevision,
                        item2.PriceTableOrdererCategoryCode
                        ));
                }
            }
            return orderers;
        }

        /// <summary>
        /// Makes one PriceTableKind lookup per orderer key. Every standard category of that price
        /// table is keyed with the kind's yardstick year, month and revision. For example, an
        /// orderer with three standard categories adds three keys that share the yardstick date.
        /// </summary>
        private IEnumerable<GeneralStandardCategory> GetYardstickKindStandards()
        {
            var standards = new HashSet<GeneralStandardCategory>();
            foreach (var item in GetPriceTableOrderers())
            {
                var priceTableKind = GetPriceTableKinds(item.Year, item.Month, item.Revision, item.OrdererCategoryCode);
                foreach (var item2 in GetPriceTableStandardCategories(item.Year, item.Month, item.Revision, item.OrdererCategoryCode))
                {
                    standards.Add(new GeneralStandardCategory(
                        priceTableKind.YardstickYear,
                        priceTableKind.YardstickMonth,
                        priceTableKind.YardstickRevision,
                        item.OrdererCategoryCode,
                        item2.PriceTableStandardCategoryCode,
                        ""
                        ));
                }
            }
            return standards;
        }
        #endregion

        /// <summary>
        /// <typeparamref name="T"/>のキャンセル可能な列挙
        /// </summary>
        /// <param name="list"><typeparamref name="T"/>の列挙</param>
        /// <typeparam name="T">テンプレート</typeparam>
        /// <returns><typeparamref name="T"/>の列挙</returns>
        private IEnumerable<T> EnumerateThrowIfCancellationRequested<T>(IEnumerable<T> list)
        {
            // Deferred iterator: nothing runs until the caller enumerates, and the token is
            // checked before each item is yielded. A cancel raised mid-loop therefore throws
            // OperationCanceledException on the next item, and items already handed out stay
            // processed.
            foreach (var item in list)
            {
                cancellationToken.ThrowIfCancellationRequested();
                yield return item;
            }
        }

        #region Control



        /// <summary>
        /// Runs one restore for the given BackupRestoreType with the cached token of the latest
        /// Update run. It creates no source of its own, so Cancel reaches it only through that
        /// token.
        /// </summary>
        public async Task RestoreUnitPriceYearsBackup(BackupRestoreType backupRestoreType)
        {
            var updater = new UnitPriceYearsRestorer(Config, backupRestoreType);
            await updater.Update(cancellationToken);
        }

        /// <summary>
        /// Signals the source created by the latest Update. Steps observe it through the shared
        /// token, and the row enumerator throws on its next item. Before any Update the source is
        /// null and nothing happens.
        /// </summary>
        public void Cancel()
        {
            cancellationTokenSource?.Cancel();
        }
        #endregion
    }
}
