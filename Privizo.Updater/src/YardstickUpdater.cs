/*
 * Downloads the full yardstick data set for a year, month, revision, orderer category and standard
 * category and bulk-inserts each of its lists, mapped to its DB entity, into the file keyed by the
 * same five values, all in the caller's transaction.
 */
using AutoMapper;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.WebAPI.Entities.Yardsticks;
using Privizo.WebClient;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Updater
{
    /// <summary>
    /// Derives from UpdaterBase and fills one file with the whole yardstick data set of a standard
    /// category: one API call returns every list, and Update then bulk-inserts 24 lists, each into
    /// its own table through its own DAO.
    /// </summary>
    public class YardstickUpdater : UpdaterBase
    {
        /// <summary>
        /// Unlike the two category updaters, this path takes all five keys, so each standard
        /// category gets a file of its own.
        /// </summary>
        protected override string RelativeDatabasePath => DBFilePath.GetYardstick(year, month, revision, ordererCategoryCode, standardCategoryCode);
        /// <summary>
        /// Mode has no initializer, so it keeps the zero value of UpdateMode, whereas the category
        /// and years updaters set UpdateInsert.
        /// </summary>
        protected override UpdateMode Mode { get; }

        private string year;
        private string month;
        private short revision;
        private string ordererCategoryCode;
        private string standardCategoryCode;

        /// <summary>
        /// The same five values are used for the file path and for the API call, so the downloaded
        /// data always lands in the file named by its own keys.
        /// </summary>
        public YardstickUpdater(UpdaterConfiguration config, string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode) : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.ordererCategoryCode = ordererCategoryCode;
            this.standardCategoryCode = standardCategoryCode;
        }

        /// <summary>
        /// Each insert is awaited before the next starts, and all 24 use the connection and
        /// transaction passed in, so every list is written within that one transaction.
        /// </summary>
        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            // The single call returns a result whose properties hold the 24 lists written below.
            var result = await this.Api<YardstickConnection>().GetYardstick(year, month, revision, ordererCategoryCode, standardCategoryCode);

            // These are plain inserts, not upserts, so the rows are added as new; mapping to IList
            // converts each element through the map registered for its type in the mapper below.
            await new YardstickDao(connection, transaction).Insert(mapper.Map<IList<YardstickDBEntity>>(result.Yardsticks), cancellationToken);

            await new YardstickRemarksDao(connection, transaction).Insert(mapper.Map<IList<YardstickRemarksDBEntity>>(result.YardstickRemarks), cancellationToken);

            // Condition rows come next, followed by six lists of condition details: selection
            // values, input values, material selections, disable conditions, inherited conditions
            // and deployments.
            await new YardstickConditionDao(connection, transaction).Insert(mapper.Map<IList<YardstickConditionDBEntity>>(result.YardstickConditions), cancellationToken);

            await new YardstickConditionSelectionValueDao(connection, transaction).Insert(mapper.Map<IList<YardstickConditionSelectionValueDBEntity>>(result.YardstickConditionSelectionValues), cancellationToken);

            await new YardstickConditionInputValueDao(connection, transaction).Insert(mapper.Map<IList<YardstickConditionInputValueDBEntity>>(result.YardstickConditionInputValues), cancellationToken);

            await new YardstickConditionMaterialSelectionDao(connection, transaction).Insert(mapper.Map<IList<YardstickConditionMaterialSelectionDBEntity>>(result.YardstickConditionMaterialSelections), cancellationToken);

            await new YardstickConditionDisableConditionDao(connection, transaction).Insert(mapper.Map<IList<YardstickConditionDisableConditionDBEntity>>(result.YardstickConditionDisableConditions), cancellationToken);

            await new YardstickConditionInheritedConditionDao(connection, transaction).Insert(mapper.Map<IList<YardstickConditionInheritedConditionDBEntity>>(result.YardstickConditionInheritedConditions), cancellationToken);

            await new YardstickConditionDeploymentDao(connection, transaction).Insert(mapper.Map<IList<YardstickConditionDeploymentDBEntity>>(result.YardstickConditionDeployments), cancellationToken);

            // Unit price tables are written with their remarks and constitutions, and then the
            // five constitution lists: quantities, unit prices, prices, rates and aggregates.
            await new YardstickUnitPriceTableDao(connection, transaction).Insert(mapper.Map<IList<YardstickUnitPriceTableDBEntity>>(result.YardstickUnitPriceTables), cancellationToken);

            await new YardstickUnitPriceTableRemarksDao(connection, transaction).Insert(mapper.Map<IList<YardstickUnitPriceTableRemarksDBEntity>>(result.YardstickUnitPriceTableRemarks), cancellationToken);

            await new YardstickUnitPriceTableConstitutionDao(connection, transaction).Insert(mapper.Map<IList<YardstickUnitPriceTableConstitutionDBEntity>>(result.YardstickUnitPriceTableConstitutions), cancellationToken);

            await new YardstickUnitPriceTableConstitutionQuantityDao(connection, transaction).Insert(mapper.Map<IList<YardstickUnitPriceTableConstitutionQuantityDBEntity>>(result.YardstickUnitPriceTableConstitutionQuantities), cancellationToken);

            await new YardstickUnitPriceTableConstitutionUnitPriceDao(connection, transaction).Insert(mapper.Map<IList<YardstickUnitPriceTableConstitutionUnitPriceDBEntity>>(result.YardstickUnitPriceTableConstitutionUnitPrices), cancellationToken);

            await new YardstickUnitPriceTableConstitutionPriceDao(connection, transaction).Insert(mapper.Map<IList<YardstickUnitPriceTableConstitutionPriceDBEntity>>(result.YardstickUnitPriceTableConstitutionPrices), cancellationToken);

            await new YardstickUnitPriceTableConstitutionRateDao(connection, transaction).Insert(mapper.Map<IList<YardstickUnitPriceTableConstitutionRateDBEntity>>(result.YardstickUnitPriceTableConstitutionRates), cancellationToken);

            await new YardstickUnitPriceTableConstitutionAggregateDao(connection, transaction).Insert(mapper.Map<IList<YardstickUnitPriceTableConstitutionAggregateDBEntity>>(result.YardstickUnitPriceTableConstitutionAggregates), cancellationToken);

            // Correction conditions, free-loan machine prices and supplied-goods selections each
            // go into their own table.
            await new YardstickCorrectionConditionDao(connection, transaction).Insert(mapper.Map<IList<YardstickCorrectionConditionDBEntity>>(result.YardstickCorrectionConditions), cancellationToken);

            await new YardstickFreeLoanMachinePriceDao(connection, transaction).Insert(mapper.Map<IList<YardstickFreeLoanMachinePriceDBEntity>>(result.YardstickFreeLoanMachinePrices), cancellationToken);

            await new YardstickSuppliedGoodsSelectionDao(connection, transaction).Insert(mapper.Map<IList<YardstickSuppliedGoodsSelectionDBEntity>>(result.YardstickSuppliedGoodsSelections), cancellationToken);

            // PDF conditions are written first and their detail rows after them.
            await new YardstickPDFConditionDao(connection, transaction).Insert(mapper.Map<IList<YardstickPDFConditionDBEntity>>(result.YardstickPDFConditions), cancellationToken);

            await new YardstickPDFConditionDetailDao(connection, transaction).Insert(mapper.Map<IList<YardstickPDFConditionDetailDBEntity>>(result.YardstickPDFConditionDetails), cancellationToken);

            // The last two lists link yardsticks to corrections and to expense-kind aggregates;
            // the result properties spell these with a plural Yardsticks, while the DAO and entity
            // names use the singular.
            await new YardstickToCorrectionDao(connection, transaction).Insert(mapper.Map<IList<YardstickToCorrectionDBEntity>>(result.YardsticksToCorrections), cancellationToken);

            await new YardstickToExpenseKindAggregateDao(connection, transaction).Insert(mapper.Map<IList<YardstickToExpenseKindAggregateDBEntity>>(result.YardsticksToExpenseKindAggregates), cancellationToken);
        }

        /// <summary>
        /// A single static mapper holds one map for each list in Update, 24 in all, each pairing a
        /// wire entity with its DB entity by property name. A list added to Update also needs its
        /// CreateMap here, because AutoMapper throws when it is asked to map a pair it has no map
        /// for.
        /// </summary>
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<YardstickEntity, YardstickDBEntity>();
            cfg.CreateMap<YardstickRemarksEntity, YardstickRemarksDBEntity>();
            cfg.CreateMap<YardstickConditionEntity, YardstickConditionDBEntity>();
            cfg.CreateMap<YardstickConditionSelectionValueEntity, YardstickConditionSelectionValueDBEntity>();
            cfg.CreateMap<YardstickConditionInputValueEntity, YardstickConditionInputValueDBEntity>();
            cfg.CreateMap<YardstickConditionMaterialSelectionEntity, YardstickConditionMaterialSelectionDBEntity>();
            cfg.CreateMap<YardstickConditionDisableConditionEntity, YardstickConditionDisableConditionDBEntity>();
            cfg.CreateMap<YardstickConditionInheritedConditionEntity, YardstickConditionInheritedConditionDBEntity>();
            cfg.CreateMap<YardstickConditionDeploymentEntity, YardstickConditionDeploymentDBEntity>();
            cfg.CreateMap<YardstickUnitPriceTableEntity, YardstickUnitPriceTableDBEntity>();
            cfg.CreateMap<YardstickUnitPriceTableRemarksEntity, YardstickUnitPriceTableRemarksDBEntity>();
            cfg.CreateMap<YardstickUnitPriceTableConstitutionEntity, YardstickUnitPriceTableConstitutionDBEntity>();
            cfg.CreateMap<YardstickUnitPriceTableConstitutionQuantityEntity, YardstickUnitPriceTableConstitutionQuantityDBEntity>();
            cfg.CreateMap<YardstickUnitPriceTableConstitutionUnitPriceEntity, YardstickUnitPriceTableConstitutionUnitPriceDBEntity>();
            cfg.CreateMap<YardstickUnitPriceTableConstitutionPriceEntity, YardstickUnitPriceTableConstitutionPriceDBEntity>();
            cfg.CreateMap<YardstickUnitPriceTableConstitutionRateEntity, YardstickUnitPriceTableConstitutionRateDBEntity>();
            cfg.CreateMap<YardstickUnitPriceTableConstitutionAggregateEntity, YardstickUnitPriceTableConstitutionAggregateDBEntity>();
            cfg.CreateMap<YardstickCorrectionConditionEntity, YardstickCorrectionConditionDBEntity>();
            cfg.CreateMap<YardstickFreeLoanMachinePriceEntity, YardstickFreeLoanMachinePriceDBEntity>();
            cfg.CreateMap<YardstickSuppliedGoodsSelectionEntity, YardstickSuppliedGoodsSelectionDBEntity>();
            cfg.CreateMap<YardstickPDFConditionEntity, YardstickPDFConditionDBEntity>();
            cfg.CreateMap<YardstickPDFConditionDetailEntity, YardstickPDFConditionDetailDBEntity>();
            cfg.CreateMap<YardstickToCorrectionEntity, YardstickToCorrectionDBEntity>();
            cfg.CreateMap<YardstickToExpenseKindAggregateEntity, YardstickToExpenseKindAggregateDBEntity>();
        }).CreateMapper();
    }
}
