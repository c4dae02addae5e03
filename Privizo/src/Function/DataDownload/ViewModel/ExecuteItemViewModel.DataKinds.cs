/*
 * Each class here is one kind of reference data that can be downloaded, and each has two jobs.
 * GetCondition lists the choices offered to the user: periods (year, month, revision) read from
 * the web API, unit-price districts, or a fixed list. Execute is called by the typed base class
 * once for each selected condition and runs updater objects one after another. Parent records are
 * updated before their children: the period-level updater runs first, then the category list for
 * that period is fetched from the server, and each category's updaters run before its detail
 * updater. Every updater gets the shared Config and the same cancellation token.
 */
using Reactive.Bindings;
using Privizo.Pages.Start.ViewModel;
using Privizo.Updater;
using Privizo.WebAPI.Entities;
using Privizo.WebAPI.Entities.Corrections;
using Privizo.WebAPI.Entities.ExpenseKindAggregates;
using Privizo.WebAPI.Entities.ExpenseKinds;
using Privizo.WebAPI.Entities.MachineLosses;
using Privizo.WebAPI.Entities.SiteClosingCorrections;
using Privizo.WebAPI.Entities.StackAreas;
using Privizo.WebClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Privizo.Function.DataDownload.ViewModel
{
    /// <summary>
    /// 機械損料アップデート実行単位モデル。
    /// </summary>
    public class MachineLossExecuteItemViewModel : ConditionExecuteItemViewModel<YearsConditionViewModel>
    {
        /// <summary>
        /// 機械損料アップデート実行単位モデルの新しいインスタンスを生成します。
        /// </summary>
        public MachineLossExecuteItemViewModel() : base("機械損料")
        {
        }

        /// <summary>
        /// アップデート対象を非同期的に取得します。
        /// </summary>
        /// <returns>アップデート対象。</returns>
        public override Task<IList<ExecuteConditionViewModel>> GetCondition()
        {
            // DynamicParse reads MachineLossYear, MachineLossMonth and MachineLossRevision by
            // reflection from each returned entity, so the prefix must match the entity's property
            // names exactly. The API task starts here and is awaited inside DynamicParse.
            return ConditionExecuteItemViewModel<YearsConditionViewModel>
                .DynamicParse<MachineLossYearsEntity>("MachineLoss", Api<MachineLossConnection>().GetAllMachineLossYears());
        }

        /// <summary>
        /// アップデートを非同期的に実行します。
        /// </summary>
        /// <param name="cancellationToken">中断通知。</param>
        /// <param name="cond">アップデート条件。</param>
        /// <returns>なし。</returns>
        public override async Task Execute(CancellationToken cancellationToken, YearsConditionViewModel cond)
        {
            // 機械損料
            var mudpater = new MachineLossYearsUpdater(Config, cond.Year,
                cond.Month, cond.Revision);
            // The period record is written before the categories are fetched and updated, so the
            // period exists locally when its children arrive.
            await mudpater.Update(cancellationToken);

            // The category list comes from the server for exactly this year, month and revision.
            // If it is empty, only the period-level updater runs.
            var categories = await Api<MachineLossConnection>().GetAllMachineLossCategories(cond.Year, cond.Month, cond.Revision);
            foreach (var category in categories)
            {
                // 機械損料分類
                var cudpater = new MachineLossCategoryUpdater(Config, cond.Year, cond.Month, cond.Revision, category.MachineLossCategoryCode);
                // Each category is written before the machine losses filed under its code. Each
                // category's pair of updates finishes before the next category starts.
                await cudpater.Update(cancellationToken);

                // 機械損料
                var lsudpater = new MachineLossUpdater(
                Config, cond.Year, cond.Month, cond.Revision, category.MachineLossCategoryCode);
                // The detail updater is limited to one category code, so a period with three
                // categories makes three category downloads and three detail downloads.
                await lsudpater.Update(cancellationToken);
            }

        }
    }

    /// <summary>
    /// 補正 アップデート実行単位モデル。
    /// </summary>
    public class CorrectionExecuteItemViewModel : ConditionExecuteItemViewModel<YearsConditionViewModel>
    {
        /// <summary>
        /// 補正アップデート実行単位モデルの新しいインスタンスを生成します。
        /// </summary>
        public CorrectionExecuteItemViewModel() : base("補正")
        {
        }

        /// <summary>
        /// アップデート対象を非同期的に取得します。
        /// </summary>
        /// <returns>アップデート対象。</returns>
        public override Task<IList<ExecuteConditionViewModel>> GetCondition()
        {
            // The prefix "Correction" selects CorrectionYear, CorrectionMonth and
            // CorrectionRevision on each CorrectionYearsEntity.
            return ConditionExecuteItemViewModel<YearsConditionViewModel>
                .DynamicParse<CorrectionYearsEntity>("Correction", Api<CorrectionConnection>().GetAllCorrectionYears());
        }

        /// <summary>
        /// アップデートを非同期的に実行します。
        /// </summary>
        /// <param name="cancellationToken">中断通知。</param>
        /// <param name="cond">アップデート条件。</param>
        /// <returns>なし。</returns>
        public override async Task Execute(CancellationToken cancellationToken, YearsConditionViewModel cond)
        {
            // 補正
            var udpater = new CorrectionYearsUpdater(Config, cond.Year,
                cond.Month, cond.Revision);
            // Corrections have no category level. The period updater and then the correction
            // updater run once each for the chosen condition.
            await udpater.Update(cancellationToken);
            var ls = new CorrectionUpdater(Config, cond.Year,
                cond.Month, cond.Revision);
            // This runs only after the period update has finished, because the awaits run the
            // updaters strictly in sequence.
            await ls.Update(cancellationToken);
        }
    }

    /// <summary>
    /// 現場閉所補正 アップデート実行単位モデル。
    /// </summary>
    public class SiteClosingCorrectionExecuteItemViewModel : ConditionExecuteItemViewModel<YearsConditionViewModel>
    {
        /// <summary>
        /// 現場閉所補正アップデート実行単位モデルの新しいインスタンスを生成します。
        /// </summary>
        public SiteClosingCorrectionExecuteItemViewModel() : base("現場閉所補正")
        {
        }

        /// <summary>
        /// アップデート対象を非同期的に取得します。
        /// </summary>
        /// <returns>アップデート対象。</returns>
        public override Task<IList<ExecuteConditionViewModel>> GetCondition()
        {
            // The prefix must match the SiteClosingCorrectionYear, Month and Revision property
            // names, or DynamicParse fails on the first entity.
            return ConditionExecuteItemViewModel<YearsConditionViewModel>
                .DynamicParse<SiteClosingCorrectionYearsEntity>("SiteClosingCorrection", Api<SiteClosingCorrectionConnection>().GetAllSiteClosingCorrectionYears());
        }

        /// <summary>
        /// アップデートを非同期的に実行します。
        /// </summary>
        /// <param name="cancellationToken">中断通知。</param>
        /// <param name="cond">アップデート条件。</param>
        /// <returns>なし。</returns>
        public override async Task Execute(CancellationToken cancellationToken, YearsConditionViewModel cond)
        {
            // 現場閉所補正
            var yspdater = new SiteClosingCorrectionYearsUpdater(Config, cond.Year,
                cond.Month, cond.Revision);
            // The period record is written first. The orderer categories are then read from the
            // server for the same period.
            await yspdater.Update(cancellationToken);

            // One iteration runs per orderer category returned. An empty list leaves only the
            // period updated.
            var categories = await Api<SiteClosingCorrectionConnection>().GetAllSiteClosingCorrectionOrdererCategories(cond.Year, cond.Month, cond.Revision);
            foreach (var category in categories)
            {
                // 現場閉所補正発注者区分
                var cudpater = new SiteClosingCorrectionOrdererCategoryUpdater(Config, cond.Year, cond.Month, cond.Revision, category.SiteClosingCorrectionOrdererCategoryCode);
                // The orderer category record is written before the corrections that use its code.
                await cudpater.Update(cancellationToken);

                // 現場閉所補正
                var ls = new SiteClosingCorrectionUpdater(Config, cond.Year, cond.Month, cond.Revision, category.SiteClosingCorrectionOrdererCategoryCode);
                // The corrections are limited to the current orderer category code.
                await ls.Update(cancellationToken);
            }

        }
    }

    /// <summary>
    /// 経費区分アップデート実行単位モデル。
    /// </summary>
    public class ExpenseKindExecuteItemViewModel : ConditionExecuteItemViewModel<YearsConditionViewModel>
    {
        /// <summary>
        /// 経費区分アップデート実行単位モデルの新しいインスタンスを生成します。
        /// </summary>
        public ExpenseKindExecuteItemViewModel() : base("経費区分")
        {
        }

        /// <summary>
        /// アップデート対象を非同期的に取得します。
        /// </summary>
        /// <returns>アップデート対象。</returns>
        public override Task<IList<ExecuteConditionViewModel>> GetCondition()
        {
            // The prefix "ExpenseKind" selects ExpenseKindYear, ExpenseKindMonth and
            // ExpenseKindRevision by reflection.
            return ConditionExecuteItemViewModel<YearsConditionViewModel>
                .DynamicParse<ExpenseKindYearsEntity>("ExpenseKind", Api<ExpenseKindConnection>().GetAllExpenseKindYears());
        }

        /// <summary>
        /// アップデートを非同期的に実行します。
        /// </summary>
        /// <param name="cancellationToken">中断通知。</param>
        /// <param name="cond">アップデート条件。</param>
        /// <returns>なし。</returns>
        public override async Task Execute(CancellationToken cancellationToken, YearsConditionViewModel cond)
        {
            // 経費区分
            var kudpater = new ExpenseKindYearsUpdater(Config, cond.Year,
                cond.Month, cond.Revision);
            // The period-level expense kind record goes first. The three per-category updaters
            // below depend on the category list for this period.
            await kudpater.Update(cancellationToken);

            // The categories are read from the server, not from local data, so the loop follows
            // what the server holds for this period.
            var categories = await Api<ExpenseKindConnection>().GetAllExpenseKindCategories(cond.Year, cond.Month, cond.Revision);
            foreach (var category in categories)
            {
                // 経費区分分類
                var cudpater = new ExpenseKindCategoryUpdater(Config, cond.Year, cond.Month, cond.Revision, category.ExpenseKindCategoryCode);
                // Three updaters run per category in a fixed order: the category, its common
                // table, then its expense kinds.
                await cudpater.Update(cancellationToken);

                // 経費区分テーブル
                var comudpater = new ExpenseKindCommonTableUpdater(Config, cond.Year, cond.Month, cond.Revision, category.ExpenseKindCategoryCode);
                // The common table for the category is written after the category itself and
                // before the expense kinds of that category.
                await comudpater.Update(cancellationToken);

                // 経費区分
                var es = new ExpenseKindUpdater(Config, cond.Year, cond.Month, cond.Revision, category.ExpenseKindCategoryCode);
                // This is the last step for the category. The next category starts only after this
                // await completes.
                await es.Update(cancellationToken);
            }

        }
    }

    /// <summary>
    /// 経費区分集計アップデート実行単位モデル。
    /// </summary>
    public class ExpenseKindAggregateExecuteItemViewModel : ConditionExecuteItemViewModel<YearsConditionViewModel>
    {
        /// <summary>
        /// 経費区分集計アップデート実行単位モデルの新しいインスタンスを生成します。
        /// </summary>
        public ExpenseKindAggregateExecuteItemViewModel() : base("経費区分集計")
        {
        }

        /// <summary>
        /// アップデート対象を非同期的に取得します。
        /// </summary>
        /// <returns>アップデート対象。</returns>
        public override Task<IList<ExecuteConditionViewModel>> GetCondition()
        {
            // The prefix "ExpenseKindAggregate" must match the aggregate entity's Year, Month and
            // Revision property names.
            return ConditionExecuteItemViewModel<YearsConditionViewModel>
                .DynamicParse<ExpenseKindAggregateYearsEntity>("ExpenseKindAggregate", Api<ExpenseKindAggregateConnection>().GetAllExpenseKindAggregateYears());
        }

        /// <summary>
        /// アップデートを非同期的に実行します。
        /// </summary>
        /// <param name="cancellationToken">中断通知。</param>
        /// <param name="cond">アップデート条件。</param>
        /// <returns>なし。</returns>
        public override async Task Execute(CancellationToken cancellationToken, YearsConditionViewModel cond)
        {
            // 経費区分集計
            var yspdater = new ExpenseKindAggregateYearsUpdater(Config, cond.Year,
                cond.Month, cond.Revision);
            // Aggregates have no category loop. The period updater runs, then the aggregate
            // updater, for the same year, month and revision.
            await yspdater.Update(cancellationToken);
            // 経費区分集計
            var ls = new ExpenseKindAggregateUpdater(Config, cond.Year,
                cond.Month, cond.Revision);
            // This is awaited after the period update, so aggregates are written only once their
            // period record exists.
            await ls.Update(cancellationToken);

        }
    }

    /// <summary>
    /// 積上領域 アップデート実行単位モデル。
    /// </summary>
    public class StackAreaExecuteItemViewModel : ConditionExecuteItemViewModel<YearsConditionViewModel>
    {
        /// <summary>
        /// 積上領域アップデート実行単位モデルの新しいインスタンスを生成します。
        /// </summary>
        public StackAreaExecuteItemViewModel() : base("積上領域")
        {
        }

        /// <summary>
        /// アップデート対象を非同期的に取得します。
        /// </summary>
        /// <returns>アップデート対象。</returns>
        public override Task<IList<ExecuteConditionViewModel>> GetCondition()
        {
            // The prefix "StackArea" selects StackAreaYear, StackAreaMonth and StackAreaRevision
            // on each entity.
            return ConditionExecuteItemViewModel<YearsConditionViewModel>
                .DynamicParse<StackAreaYearsEntity>("StackArea", Api<StackAreaConnection>().GetAllStackAreaYears());
        }

        /// <summary>
        /// アップデートを非同期的に実行します。
        /// </summary>
        /// <param name="cancellationToken">中断通知。</param>
        /// <param name="cond">アップデート条件。</param>
        /// <returns>なし。</returns>
        public override async Task Execute(CancellationToken cancellationToken, YearsConditionViewModel cond)
        {
            // 積上領域
            var yspdater = new StackAreaYearsUpdater(Config, cond.Year,
                cond.Month, cond.Revision);
            // The period record is written first. The orderer categories for the same period are
            // fetched next.
            await yspdater.Update(cancellationToken);

            // Each returned orderer category drives two updaters. An empty result updates the
            // period only.
            var categories = await Api<StackAreaConnection>().GetAllStackAreaOrdererCategories(cond.Year, cond.Month, cond.Revision);
            foreach (var category in categories)
            {
                // 積上領域発注者区分
                var cudpater = new StackAreaOrdererCategoryUpdater(Config, cond.Year, cond.Month, cond.Revision, category.StackAreaOrdererCategoryCode);
                // The orderer category is written before the stack areas keyed by its code.
                await cudpater.Update(cancellationToken);

                // 積上領域
                var ls = new StackAreaUpdater(Config, cond.Year, cond.Month, cond.Revision, category.StackAreaOrdererCategoryCode);
                // The stack areas are limited to the current orderer category code.
                await ls.Update(cancellationToken);
            }

        }
    }

    /// <summary>
    /// 代価表アップデート実行単位モデル。
    /// </summary>
    public class PriceTableExecuteItemViewModel : ConditionExecuteItemViewModel<YearsConditionViewModel>
    {
        /// <summary>
        /// 代価表アップデート実行単位モデルの新しいインスタンスを生成します。
        /// </summary>
        public PriceTableExecuteItemViewModel() : base("代価表")
        {
        }

        /// <summary>
        /// アップデート対象を非同期的に取得します。
        /// </summary>
        /// <returns>アップデート対象。</returns>
        public override Task<IList<ExecuteConditionViewModel>> GetCondition()
        {
            // The entity type is written out with its namespace. The prefix "PriceTable" selects
            // its Year, Month and Revision properties.
            return ConditionExecuteItemViewModel<YearsConditionViewModel>
                .DynamicParse<WebAPI.Entities.PriceTables.PriceTableYearsEntity>("PriceTable", Api<PriceTableConnection>().GetAllPriceTableYears());
        }

        /// <summary>
        /// アップデートを非同期的に実行します。
        /// </summary>
        /// <param name="cancellationToken">中断通知。</param>
        /// <param name="cond">アップデート条件。</param>
        /// <returns>なし。</returns>
        public override async Task Execute(CancellationToken cancellationToken, YearsConditionViewModel cond)
        {
            // 代価表
            var yspdater = new PriceTableYearsUpdater(Config, cond.Year,
                cond.Month, cond.Revision);
            // The period record is written before any of the nested category levels below.
            await yspdater.Update(cancellationToken);

            // A single connection serves both the orderer list and every per-orderer
            // standard-category list.
            var connection = Api<PriceTableConnection>();

            // The outer loop runs per orderer category for this period. Each orderer gets three
            // category-level updaters and then a nested loop.
            var ordererCategories = await connection.GetAllPriceTableOrdererCategories(cond.Year, cond.Month, cond.Revision);
            foreach (var ordererCategory in ordererCategories)
            {
                // 代価表発注者区分
                var ud1pater = new PriceTableOrdererCategoryUpdater(Config, cond.Year, cond.Month, cond.Revision, ordererCategory.PriceTableOrdererCategoryCode);
                // The orderer category is written first, then the standard categories, then the
                // kinds, all keyed by the same orderer code.
                await ud1pater.Update(cancellationToken);

                // 代価表標準区分
                var ud2pater = new PriceTableStandardCategoryUpdater(Config, cond.Year, cond.Month, cond.Revision, ordererCategory.PriceTableOrdererCategoryCode);
                // Standard categories are written before the standard-category list is read back
                // from the server for the inner loop.
                await ud2pater.Update(cancellationToken);

                // 代価表種別
                var ud3pater = new PriceTableKindUpdater(Config, cond.Year, cond.Month, cond.Revision, ordererCategory.PriceTableOrdererCategoryCode);
                // Kinds for this orderer are written before the price tables themselves.
                await ud3pater.Update(cancellationToken);

                // 代価表
                var standardCategories = await connection.GetAllPriceTableStandardCategories(cond.Year, cond.Month, cond.Revision, ordererCategory.PriceTableOrdererCategoryCode);
                foreach (var standardCategory in standardCategories)
                {
                    // Both codes are taken from the standard-category entity, so the pair sent to
                    // the updater is the one the server returned.
                    var ls = new PriceTableUpdater(Config, cond.Year, cond.Month, cond.Revision, standardCategory.PriceTableOrdererCategoryCode, standardCategory.PriceTableStandardCategoryCode);
                    // Tables are downloaded one standard category at a time, and each is awaited
                    // before the next begins.
                    await ls.Update(cancellationToken);
                }
            }
        }
    }

    /// <summary>
    /// 単価区分アップデート実行単位モデル。
    /// </summary>
    public class UnitPriceKindExecuteItemViewModel : ConditionExecuteItemViewModel<UnitPriceDistrictConditionViewModel>
    {
        /// <summary>
        /// 単価区分アップデート実行単位モデルの新しいインスタンスを生成します。
        /// </summary>
        public UnitPriceKindExecuteItemViewModel() : base("単価区分")
        {
        }

        /// <summary>
        /// アップデート対象を非同期的に取得します。
        /// </summary>
        /// <returns>アップデート対象。</returns>
        public override async Task<IList<ExecuteConditionViewModel>> GetCondition()
        {
            // Unlike the period-based items, the choices here are districts. Each district entity
            // becomes a condition named after the district, with its code kept for Execute.
            return (await Api<UnitPriceKindConnection>().GetAllUnitPriceDistricts())
                .Select(x => new UnitPriceDistrictConditionViewModel(x))
                .Cast<ExecuteConditionViewModel>()
                .ToList();
        }

        /// <summary>
        /// A district condition downloads every period the server lists for it. The user chooses
        /// districts, not individual periods.
        /// </summary>
        public override async Task Execute(CancellationToken cancelToken, UnitPriceDistrictConditionViewModel cond)
        {
            // The periods are fetched for the chosen district code. An empty result means no
            // updater runs.
            var years = await Api<UnitPriceKindConnection>().GetUnitPriceYears(cond.UnitPriceDistrictCode);
            foreach (var year in years)
            {
                // District code and period come from each returned entity, and one updater runs
                // per period, strictly in sequence.
                await new UnitPriceKindUpdater(Config, year.UnitPriceDistrictCode, year.UnitPriceYear, year.UnitPriceMonth, year.UnitPriceRevision).Update(cancelToken);
            }
        }
    }

    /// <summary>
    /// 帳票アップデート実行単位モデル。
    /// </summary>
    public class ReportExecuteItemViewModel : ConditionExecuteItemViewModel<YearsConditionViewModel>
    {
        /// <summary>
        /// 帳票アップデート実行単位モデルの新しいインスタンスを生成します。
        /// </summary>
        public ReportExecuteItemViewModel() : base("帳票")
        {
        }

        /// <summary>
        /// アップデート対象を非同期的に取得します。
        /// </summary>
        /// <returns>アップデート対象。</returns>
        public override Task<IList<ExecuteConditionViewModel>> GetCondition()
        {
            // The prefix "Report" selects ReportYear, ReportMonth and ReportRevision on each
            // ReportYearsEntity.
            return ConditionExecuteItemViewModel<YearsConditionViewModel>
                .DynamicParse<WebAPI.Entities.Reports.ReportYearsEntity>("Report", Api<ReportConnection>().GetAllReportYears());
        }

        /// <summary>
        /// アップデートを非同期的に実行します。
        /// </summary>
        /// <param name="cancellationToken">中断通知。</param>
        /// <param name="cond">アップデート条件。</param>
        /// <returns>なし。</returns>
        public override async Task Execute(CancellationToken cancellationToken, YearsConditionViewModel cond)
        {
            // The category list for the period is fetched before any report updater runs. With no
            // categories, nothing at all is updated.
            var categories = await Api<ReportConnection>().GetAllReportCategories(cond.Year, cond.Month, cond.Revision);
            foreach (var category in categories)
            {
                // 帳票年度
                var ud1pater = new ReportYearsUpdater(Config, cond.Year, cond.Month, cond.Revision);
                await ud1pater.Update(cancellationToken);

                // 帳票区分
                var ud2pater = new ReportCategoryUpdater(Config, cond.Year, cond.Month, cond.Revision, category.ReportCategoryCode);
                // The report category is written before the reports filed under its code.
                await ud2pater.Update(cancellationToken);

                // 帳票
                var ls = new ReportUpdater(Config, cond.Year, cond.Month, cond.Revision, category.ReportCategoryCode);
                // Reports are limited to the current category code. The next category starts after
                // this completes.
                await ls.Update(cancellationToken);
            }
        }
    }

    /// <summary>
    /// 条件なしアップデート実行単位モデル。
    /// </summary>
    public class NoConditionExecuteItemViewModel : ConditionExecuteItemViewModel<ExecuteConditionViewModel>
    {
        /// <summary>
        /// These conditions are static, so every instance shares them. Execute compares conditions
        /// with ==, which is reference identity here because ExecuteConditionViewModel does not
        /// overload it, so only these exact objects are recognised.
        /// </summary>
        private readonly static ExecuteConditionViewModel License = new ExecuteConditionViewModel("ライセンス");
        private readonly static ExecuteConditionViewModel PDF = new ExecuteConditionViewModel("PDF");
        private readonly static ExecuteConditionViewModel Master = new ExecuteConditionViewModel("マスター");
        private readonly static ExecuteConditionViewModel BasicUnitPriceAggregate = new ExecuteConditionViewModel("基礎単価集計");
        private readonly static ExecuteConditionViewModel RoundSetting = new ExecuteConditionViewModel("端数処理設定");
        private readonly static ExecuteConditionViewModel CorrectionCode = new ExecuteConditionViewModel("補正コード");
        private readonly static ExecuteConditionViewModel SiteClosingCorrectionAccomplishCode = new ExecuteConditionViewModel("現場閉所補正達成種別コード");
        private readonly static ExecuteConditionViewModel Notification = new ExecuteConditionViewModel("お知らせ");

        /// <summary>
        /// This supplies ValidDataLicenses, whose product keys and orderers decide what the
        /// licence, notice, PDF and rounding downloads fetch.
        /// </summary>
        private readonly LicenseManager licenseManager;

        /// <summary>
        /// 条件なしアップデート実行単位モデルの新しいインスタンスを生成します。
        /// </summary>
        public NoConditionExecuteItemViewModel(LicenseManager licenseManager) : base("条件なし")
        {
            this.licenseManager = licenseManager;
        }

        /// <summary>
        /// アップデート対象を非同期的に取得します。
        /// </summary>
        /// <returns>アップデート対象。</returns>
        public override Task<IList<ExecuteConditionViewModel>> GetCondition()
        {
            // Each call builds a new list that holds the same shared instances, in a fixed order.
            return Task.FromResult<IList<ExecuteConditionViewModel>>(new System.Collections.Generic.List<ExecuteConditionViewModel>
            {
                License, PDF, Master, BasicUnitPriceAggregate, RoundSetting, CorrectionCode, SiteClosingCorrectionAccomplishCode, Notification
            });
        }

        /// <summary>
        /// アップデートを非同期的に実行します。
        /// </summary>
        /// <param name="cancellationToken">中断通知。</param>
        /// <param name="cond">アップデート条件。</param>
        /// <returns>なし。</returns>
        public override async Task Execute(CancellationToken cancellationToken, ExecuteConditionViewModel cond)
        {
            // Licence and notice downloads repeat once per valid licence, each using that
            // licence's product key.
            if (cond == License || cond == Notification)
            {
                // With no valid licences, this branch updates nothing and returns normally.
                foreach (var license in licenseManager.ValidDataLicenses)
                {
                    UpdaterBase pater;
                    if (cond == License)
                    {
                        // The type of updater is chosen by which shared condition is running. Both
                        // licence-based kinds use the same key.
                        pater = new LicenseUpdater(Config, license.ProductKey);
                    }
                    else if (cond == Notification)
                    {
                        pater = new NotificationUpdater(Config, license.ProductKey);
                    }
                    else
                    {
                        throw new ArgumentException();
                    }

                    // ライセンス/お知らせ
                    await pater.Update(cancellationToken);

                    // Licence downloads are followed, for the same product key, by that licence's
                    // unit-price districts and then its unit-price periods. Notices skip this
                    // step.
                    if (cond == License)
                    {
                        // 単価地区
                        var uudpater = new UnitPriceDistrictUpdater(Config, license.ProductKey);
                        // Districts are written before periods for each licence.
                        await uudpater.Update(cancellationToken);

                        // 単価年度
                        var uyudpater = new UnitPriceYearsUpdater(Config, license.ProductKey);
                        await uyudpater.Update(cancellationToken);
                    }
                }
            }
            else if (cond == PDF || cond == RoundSetting)
            {
                // PDF and rounding settings are keyed by orderer rather than by licence, so all
                // orderers are gathered first.
                var api = Api<LicenseConnection>();
                var orderers = new System.Collections.Generic.List<WebAPI.Entities.Licenses.OrdererEntity>();
                // One district lookup runs per valid licence, in sequence. Orderers are appended
                // without removing duplicates, so an orderer listed under two licences is updated
                // twice.
                foreach (var license in licenseManager.ValidDataLicenses)
                {
                    // Each licence's district information supplies its list of orderers.
                    var districtInfo = await api.GetLicenseDistrict(license.ProductKey);
                    orderers.AddRange(districtInfo.Orderers);
                }
                // With no licences or no orderers, no updater runs.
                foreach (var orderer in orderers)
                {
                    UpdaterBase pater;
                    if (cond == PDF)
                    {
                        // PDF
                        pater = new PDFUpdater(Config, orderer.OrdererCode);
                    }
                    else if (cond == RoundSetting)
                    {
                        // 端数処理設定
                        pater = new RoundSettingUpdater(Config, orderer.OrdererCode);
                    }
                    else
                    {
                        throw new ArgumentException();
                    }

                    // PDF/端数処理設定
                    await pater.Update(cancellationToken);
                }
            }
            else
            {
                // The remaining conditions each map to one updater that needs only Config, with no
                // licence or orderer key.
                UpdaterBase pater;
                if (cond == Master)
                {
                    // マスターセット
                    pater = new MasterUpdater(Config);
                }
                else if (cond == BasicUnitPriceAggregate)
                {
                    // 基礎単価集計
                    pater = new BasicUnitPriceAggregateUpdater(Config);
                }
                else if (cond == CorrectionCode)
                {
                    // 補正コード
                    pater = new CorrectionCodeUpdater(Config);
                }
                else if (cond == SiteClosingCorrectionAccomplishCode)
                {
                    // 現場閉所補正達成種別コード
                    pater = new SiteClosingCorrectionAccomplishCodeUpdater(Config);
                }
                else
                {
                    // A condition that is not one of the shared instances reaches this line and
                    // throws before any update is made.
                    throw new ArgumentException();
                }

                // マスターセット/基礎単価集計/補正コード/現場閉所補正達成種別コード
                await pater.Update(cancellationToken);
            }
        }
    }
}
