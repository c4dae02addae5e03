/*
 * Defines four download items, each a ConditionExecuteItemViewModel<YearsConditionViewModel> that
 * gives its base a display name. GetCondition hands the service's year list and a key to
 * DynamicParse. Execute downloads one revision by walking the service's category tree from the top
 * down. At each level the parent's updater runs before the lists and updaters beneath it, and
 * every call is awaited in turn. Each updater gets Config, the condition's Year, Month and
 * Revision, and the category codes that lead to it.
 */
using Privizo.Updater;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Function.DataDownload.ViewModel
{
    /// <summary>
    /// Two-level tree: the revision, then each base unit price category.
    /// </summary>
    public class BasicUnitPriceExecuteItemViewModel : ConditionExecuteItemViewModel<YearsConditionViewModel>
    {
        public BasicUnitPriceExecuteItemViewModel() : base("基礎単価")
        { }

        public override Task<IList<ExecuteConditionViewModel>> GetCondition()
        {
            return DynamicParse("BasicUnitPrice", this.Api<WebClient.BasicUnitPriceConnection>().GetAllBasicUnitPriceYears());
        }

        /// <summary>
        /// Runs the revision record first, then for each category its category record followed by
        /// its prices. An exception from any updater ends the call and leaves later categories
        /// undone.
        /// </summary>
        public override async Task Execute(CancellationToken cancellationToken, YearsConditionViewModel cond)
        {
            var yearUpdater = new BasicUnitPriceYearsUpdater(Config, cond.Year, cond.Month, cond.Revision);
            await yearUpdater.Update(cancellationToken);

            // The category list is fetched only after the year updater finishes and is given no
            // cancellation token.
            var categories = await this.Api<WebClient.BasicUnitPriceConnection>().GetAllBasicUnitPriceCategories(cond.Year, cond.Month, cond.Revision);
            foreach (var cate in categories)
            {
                var cateUpdater = new BasicUnitPriceCategoryUpdater(Config, cond.Year, cond.Month, cond.Revision, cate.BasicUnitPriceCategoryCode);
                await cateUpdater.Update(cancellationToken);

                var updater = new BasicUnitPriceUpdater(Config, cond.Year, cond.Month, cond.Revision, cate.BasicUnitPriceCategoryCode);
                await updater.Update(cancellationToken);
            }
        }
    }

    /// <summary>
    /// Three-level tree: the revision, its orderer categories, and the standard categories within
    /// each orderer.
    /// </summary>
    public class ConstructionPackageExecuteItemViewModel : ConditionExecuteItemViewModel<YearsConditionViewModel>
    {
        public ConstructionPackageExecuteItemViewModel() : base("施工パッケージ")
        { }

        public override Task<IList<ExecuteConditionViewModel>> GetCondition()
        {
            return DynamicParse("ConstructionPackage", this.Api<WebClient.ConstructionPackageConnection>().GetAllConstructionPackageYears());
        }

        /// <summary>
        /// Only the updaters receive the cancellation token, so the list queries in between run to
        /// completion once started.
        /// </summary>
        public override async Task Execute(CancellationToken cancellationToken, YearsConditionViewModel cond)
        {
            var yearUpdater = new ConstructionPackageYearsUpdater(Config, cond.Year, cond.Month, cond.Revision);
            await yearUpdater.Update(cancellationToken);

            var api = this.Api<WebClient.ConstructionPackageConnection>();

            var orderers = await api.GetAllConstructionPackageOrdererCategories(cond.Year, cond.Month, cond.Revision);

            foreach (var orderer in orderers)
            {
                var ordererUpdater = new ConstructionPackageOrdererCategoryUpdater(Config, cond.Year, cond.Month, cond.Revision, orderer.ConstructionPackageOrdererCategoryCode);
                await ordererUpdater.Update(cancellationToken);

                // Standards are listed once per orderer code, so the number of requests grows with
                // orderers times standards.
                var standards = await api.GetAllConstructionPackageStandardCategories(cond.Year, cond.Month, cond.Revision, orderer.ConstructionPackageOrdererCategoryCode);

                foreach (var standard in standards)
                {
                    // For each standard category three updaters run in order: the category record,
                    // its common table, then the packages. The orderer code is read from the
                    // standard entry, not from the outer loop variable.
                    var updater1 = new ConstructionPackageStandardCategoryUpdater(Config, cond.Year, cond.Month, cond.Revision, standard.ConstructionPackageOrdererCategoryCode, standard.ConstructionPackageStandardCategoryCode);
                    await updater1.Update(cancellationToken);

                    var updater2 = new ConstructionPackageCommonTableUpdater(Config, cond.Year, cond.Month, cond.Revision, standard.ConstructionPackageOrdererCategoryCode, standard.ConstructionPackageStandardCategoryCode);
                    await updater2.Update(cancellationToken);

                    var updater3 = new ConstructionPackageUpdater(Config, cond.Year, cond.Month, cond.Revision, standard.ConstructionPackageOrdererCategoryCode, standard.ConstructionPackageStandardCategoryCode);
                    await updater3.Update(cancellationToken);
                }
            }
        }
    }

    /// <summary>
    /// Same three-level walk as ConstructionPackageExecuteItemViewModel, using the yardstick
    /// connection and updaters.
    /// </summary>
    public class YardstickExecuteItemViewModel : ConditionExecuteItemViewModel<YearsConditionViewModel>
    {
        public YardstickExecuteItemViewModel() : base("歩掛")
        { }

        public override Task<IList<ExecuteConditionViewModel>> GetCondition()
        {
            return DynamicParse("Yardstick", this.Api<WebClient.YardstickConnection>().GetAllYardstickYears());
        }

        /// <summary>
        /// The order is revision, orderer, standard category, common table, then yardsticks; each
        /// step is awaited before the next one starts.
        /// </summary>
        public override async Task Execute(CancellationToken cancellationToken, YearsConditionViewModel cond)
        {
            var yearUpdater = new YardstickYearsUpdater(Config, cond.Year, cond.Month, cond.Revision);
            await yearUpdater.Update(cancellationToken);

            var api = this.Api<WebClient.YardstickConnection>();

            var orderers = await api.GetAllYardstickOrdererCategories(cond.Year, cond.Month, cond.Revision);

            foreach (var orderer in orderers)
            {
                var ordererUpdater = new YardstickOrdererCategoryUpdater(Config, cond.Year, cond.Month, cond.Revision, orderer.YardstickOrdererCategoryCode);
                await ordererUpdater.Update(cancellationToken);

                var standards = await api.GetAllYardstickStandardCategories(cond.Year, cond.Month, cond.Revision, orderer.YardstickOrdererCategoryCode);

                foreach (var standard in standards)
                {
                    // Orderer and standard codes both come from the standard entry returned for
                    // this orderer.
                    var updater1 = new YardstickStandardCategoryUpdater(Config, cond.Year, cond.Month, cond.Revision, standard.YardstickOrdererCategoryCode, standard.YardstickStandardCategoryCode);
                    await updater1.Update(cancellationToken);

                    var updater2 = new YardstickCommonTableUpdater(Config, cond.Year, cond.Month, cond.Revision, standard.YardstickOrdererCategoryCode, standard.YardstickStandardCategoryCode);
                    await updater2.Update(cancellationToken);

                    var updater3 = new YardstickUpdater(Config, cond.Year, cond.Month, cond.Revision, standard.YardstickOrdererCategoryCode, standard.YardstickStandardCategoryCode);
                    await updater3.Update(cancellationToken);
                }
            }
        }
    }

    /// <summary>
    /// Same three-level walk again, for machine operation data.
    /// </summary>
    public class MachineOperationExecuteItemViewModel : ConditionExecuteItemViewModel<YearsConditionViewModel>
    {
        public MachineOperationExecuteItemViewModel() : base("機械運転")
        { }

        public override Task<IList<ExecuteConditionViewModel>> GetCondition()
        {
            return DynamicParse("MachineOperation", this.Api<WebClient.MachineOperationConnection>().GetAllMachineOperationYears());
        }

        /// <summary>
        /// A failure partway leaves earlier categories processed and later ones untouched for this
        /// revision.
        /// </summary>
        public override async Task Execute(CancellationToken cancellationToken, YearsConditionViewModel cond)
        {
            var yearUpdater = new MachineOperationYearsUpdater(Config, cond.Year, cond.Month, cond.Revision);
            await yearUpdater.Update(cancellationToken);

            var api = this.Api<WebClient.MachineOperationConnection>();

            var orderers = await api.GetAllMachineOperationOrdererCategories(cond.Year, cond.Month, cond.Revision);

            foreach (var orderer in orderers)
            {
                var ordererUpdater = new MachineOperationOrdererCategoryUpdater(Config, cond.Year, cond.Month, cond.Revision, orderer.MachineOperationOrdererCategoryCode);
                await ordererUpdater.Update(cancellationToken);

                // The standard list depends on the current orderer code, so it is fetched again
                // for each orderer.
                var standards = await api.GetAllMachineOperationStandardCategories(cond.Year, cond.Month, cond.Revision, orderer.MachineOperationOrdererCategoryCode);

                foreach (var standard in standards)
                {
                    var updater1 = new MachineOperationStandardCategoryUpdater(Config, cond.Year, cond.Month, cond.Revision, standard.MachineOperationOrdererCategoryCode, standard.MachineOperationStandardCategoryCode);
                    await updater1.Update(cancellationToken);

                    var updater2 = new MachineOperationCommonTableUpdater(Config, cond.Year, cond.Month, cond.Revision, standard.MachineOperationOrdererCategoryCode, standard.MachineOperationStandardCategoryCode);
                    await updater2.Update(cancellationToken);

                    // Runs last for each standard category, after its category record and common
                    // table updaters have finished.
                    var updater3 = new MachineOperationUpdater(Config, cond.Year, cond.Month, cond.Revision, standard.MachineOperationOrdererCategoryCode, standard.MachineOperationStandardCategoryCode);
                    await updater3.Update(cancellationToken);
                }
            }
        }
    }
}
