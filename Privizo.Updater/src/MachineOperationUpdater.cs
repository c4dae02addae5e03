/*
 * Downloads the full machine-operation data set for a year, month, revision, orderer category and
 * standard category, and writes it into the database file that is keyed by the same five values.
 * One API call returns a result that holds twenty-two lists. Update maps each list to its DB
 * entity type and bulk-inserts it through its own DAO. All the DAOs share the caller's connection
 * and transaction, so every insert belongs to one transaction that the caller owns. The lists are
 * written strictly one after another, in the order shown.
 */
using AutoMapper;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.WebAPI.Entities.MachineOperations;
using Privizo.WebClient;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Updater
{
    public class MachineOperationUpdater : UpdaterBase
    {
        /// <summary>
        /// Rebuilt from all five key fields on every read; the same values select the data in
        /// Update.
        /// </summary>
        protected override string RelativeDatabasePath => DBFilePath.GetMachineOperation(year, month, revision, ordererCategoryCode, standardCategoryCode);
        /// <summary>
        /// Never assigned, so it always holds the default value of UpdateMode.
        /// </summary>
        protected override UpdateMode Mode { get; }

        private string year;
        private string month;
        private short revision;
        private string ordererCategoryCode;
        private string standardCategoryCode;

        public MachineOperationUpdater(UpdaterConfiguration config, string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode) : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.ordererCategoryCode = ordererCategoryCode;
            this.standardCategoryCode = standardCategoryCode;
        }

        /// <summary>
        /// If the API call or any insert throws, the method stops there and the later lists are not
        /// written. Rows inserted before the failure remain part of the caller's transaction, to be
        /// kept or rolled back there.
        /// </summary>
        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            // The whole data set comes from this one request. The token is handed only to the
            // inserts, not to the request.
            var result = await this.Api<MachineOperationConnection>().GetMachineOperation(year, month, revision, ordererCategoryCode, standardCategoryCode);

            // Each line follows one pattern: it builds a fresh DAO on the shared connection and
            // transaction, maps one list from the result through its element map in the mapper
            // below, and awaits the insert before the next line starts. Only one insert touches
            // the connection at any moment.
            await new MachineOperationDao(connection, transaction).Insert(mapper.Map<IList<MachineOperationDBEntity>>(result.MachineOperations), cancellationToken);

            await new MachineOperationRemarksDao(connection, transaction).Insert(mapper.Map<IList<MachineOperationRemarksDBEntity>>(result.MachineOperationRemarks), cancellationToken);

            // The seven condition lists come next: the condition rows themselves, then selection
            // values, input values, material selections, disable conditions, inherited conditions
            // and deployments. Moving a line changes the order in which rows reach the file.
            await new MachineOperationConditionDao(connection, transaction).Insert(mapper.Map<IList<MachineOperationConditionDBEntity>>(result.MachineOperationConditions), cancellationToken);

            await new MachineOperationConditionSelectionValueDao(connection, transaction).Insert(mapper.Map<IList<MachineOperationConditionSelectionValueDBEntity>>(result.MachineOperationConditionSelectionValues), cancellationToken);

            await new MachineOperationConditionInputValueDao(connection, transaction).Insert(mapper.Map<IList<MachineOperationConditionInputValueDBEntity>>(result.MachineOperationConditionInputValues), cancellationToken);

            await new MachineOperationConditionMaterialSelectionDao(connection, transaction).Insert(mapper.Map<IList<MachineOperationConditionMaterialSelectionDBEntity>>(result.MachineOperationConditionMaterialSelections), cancellationToken);

            await new MachineOperationConditionDisableConditionDao(connection, transaction).Insert(mapper.Map<IList<MachineOperationConditionDisableConditionDBEntity>>(result.MachineOperationConditionDisableConditions), cancellationToken);

            await new MachineOperationConditionInheritedConditionDao(connection, transaction).Insert(mapper.Map<IList<MachineOperationConditionInheritedConditionDBEntity>>(result.MachineOperationConditionInheritedConditions), cancellationToken);

            await new MachineOperationConditionDeploymentDao(connection, transaction).Insert(mapper.Map<IList<MachineOperationConditionDeploymentDBEntity>>(result.MachineOperationConditionDeployments), cancellationToken);

            // The unit-price table constitution rows are followed by their quantity, unit price,
            // price, rate and aggregate lists. Together they form a block of six inserts that each
            // go through a separate DAO.
            await new MachineOperationUnitPriceTableConstitutionDao(connection, transaction).Insert(mapper.Map<IList<MachineOperationUnitPriceTableConstitutionDBEntity>>(result.MachineOperationUnitPriceTableConstitutions), cancellationToken);

            await new MachineOperationUnitPriceTableConstitutionQuantityDao(connection, transaction).Insert(mapper.Map<IList<MachineOperationUnitPriceTableConstitutionQuantityDBEntity>>(result.MachineOperationUnitPriceTableConstitutionQuantities), cancellationToken);

            await new MachineOperationUnitPriceTableConstitutionUnitPriceDao(connection, transaction).Insert(mapper.Map<IList<MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity>>(result.MachineOperationUnitPriceTableConstitutionUnitPrices), cancellationToken);

            await new MachineOperationUnitPriceTableConstitutionPriceDao(connection, transaction).Insert(mapper.Map<IList<MachineOperationUnitPriceTableConstitutionPriceDBEntity>>(result.MachineOperationUnitPriceTableConstitutionPrices), cancellationToken);

            await new MachineOperationUnitPriceTableConstitutionRateDao(connection, transaction).Insert(mapper.Map<IList<MachineOperationUnitPriceTableConstitutionRateDBEntity>>(result.MachineOperationUnitPriceTableConstitutionRates), cancellationToken);

            await new MachineOperationUnitPriceTableConstitutionAggregateDao(connection, transaction).Insert(mapper.Map<IList<MachineOperationUnitPriceTableConstitutionAggregateDBEntity>>(result.MachineOperationUnitPriceTableConstitutionAggregates), cancellationToken);

            // The correction conditions, free-loan machine prices, supplied-goods selections and
            // the two PDF condition lists are independent inserts that follow the same pattern.
            await new MachineOperationCorrectionConditionDao(connection, transaction).Insert(mapper.Map<IList<MachineOperationCorrectionConditionDBEntity>>(result.MachineOperationCorrectionConditions), cancellationToken);

            await new MachineOperationFreeLoanMachinePriceDao(connection, transaction).Insert(mapper.Map<IList<MachineOperationFreeLoanMachinePriceDBEntity>>(result.MachineOperationFreeLoanMachinePrices), cancellationToken);

            await new MachineOperationSuppliedGoodsSelectionDao(connection, transaction).Insert(mapper.Map<IList<MachineOperationSuppliedGoodsSelectionDBEntity>>(result.MachineOperationSuppliedGoodsSelections), cancellationToken);

            await new MachineOperationPDFConditionDao(connection, transaction).Insert(mapper.Map<IList<MachineOperationPDFConditionDBEntity>>(result.MachineOperationPDFConditions), cancellationToken);

            await new MachineOperationPDFConditionDetailDao(connection, transaction).Insert(mapper.Map<IList<MachineOperationPDFConditionDetailDBEntity>>(result.MachineOperationPDFConditionDetails), cancellationToken);

            // The last two result properties are named MachineOperationsTo…, with a plural first
            // word, unlike their entity and DAO type names.
            await new MachineOperationToCorrectionDao(connection, transaction).Insert(mapper.Map<IList<MachineOperationToCorrectionDBEntity>>(result.MachineOperationsToCorrections), cancellationToken);

            await new MachineOperationToExpenseKindAggregateDao(connection, transaction).Insert(mapper.Map<IList<MachineOperationToExpenseKindAggregateDBEntity>>(result.MachineOperationsToExpenseKindAggregates), cancellationToken);

        }

        /// <summary>
        /// Built once when the type is initialized and shared by every instance. Each CreateMap
        /// pairs an API element type with its DB entity, and members are copied by matching names.
        /// The configuration is never validated, so a DB entity property with no matching source
        /// member is left at its default. A list whose element type has no map here makes Map throw
        /// at run time.
        /// </summary>
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            ///
            /// return Privizo.WebAPI.Entities.MachineOperations.MachineOperationResultEntity
            ///
            cfg.CreateMap<MachineOperationEntity, MachineOperationDBEntity>();
            cfg.CreateMap<MachineOperationRemarksEntity, MachineOperationRemarksDBEntity>();
            cfg.CreateMap<MachineOperationConditionEntity, MachineOperationConditionDBEntity>();
            cfg.CreateMap<MachineOperationConditionSelectionValueEntity, MachineOperationConditionSelectionValueDBEntity>();
            cfg.CreateMap<MachineOperationConditionInputValueEntity, MachineOperationConditionInputValueDBEntity>();
            cfg.CreateMap<MachineOperationConditionMaterialSelectionEntity, MachineOperationConditionMaterialSelectionDBEntity>();
            cfg.CreateMap<MachineOperationConditionDisableConditionEntity, MachineOperationConditionDisableConditionDBEntity>();
            cfg.CreateMap<MachineOperationConditionInheritedConditionEntity, MachineOperationConditionInheritedConditionDBEntity>();
            cfg.CreateMap<MachineOperationConditionDeploymentEntity, MachineOperationConditionDeploymentDBEntity>();
            cfg.CreateMap<MachineOperationUnitPriceTableConstitutionEntity, MachineOperationUnitPriceTableConstitutionDBEntity>();
            cfg.CreateMap<MachineOperationUnitPriceTableConstitutionQuantityEntity, MachineOperationUnitPriceTableConstitutionQuantityDBEntity>();
            cfg.CreateMap<MachineOperationUnitPriceTableConstitutionUnitPriceEntity, MachineOperationUnitPriceTableConstitutionUnitPriceDBEntity>();
            cfg.CreateMap<MachineOperationUnitPriceTableConstitutionPriceEntity, MachineOperationUnitPriceTableConstitutionPriceDBEntity>();
            cfg.CreateMap<MachineOperationUnitPriceTableConstitutionRateEntity, MachineOperationUnitPriceTableConstitutionRateDBEntity>();
            cfg.CreateMap<MachineOperationUnitPriceTableConstitutionAggregateEntity, MachineOperationUnitPriceTableConstitutionAggregateDBEntity>();
            cfg.CreateMap<MachineOperationCorrectionConditionEntity, MachineOperationCorrectionConditionDBEntity>();
            cfg.CreateMap<MachineOperationFreeLoanMachinePriceEntity, MachineOperationFreeLoanMachinePriceDBEntity>();
            cfg.CreateMap<MachineOperationSuppliedGoodsSelectionEntity, MachineOperationSuppliedGoodsSelectionDBEntity>();
            cfg.CreateMap<MachineOperationPDFConditionEntity, MachineOperationPDFConditionDBEntity>();
            cfg.CreateMap<MachineOperationPDFConditionDetailEntity, MachineOperationPDFConditionDetailDBEntity>();
            cfg.CreateMap<MachineOperationToCorrectionEntity, MachineOperationToCorrectionDBEntity>();
            // Adding a table takes three matching edits: a map here, an insert in Update, and the
            // list property on the result.
            cfg.CreateMap<MachineOperationToExpenseKindAggregateEntity, MachineOperationToExpenseKindAggregateDBEntity>();
        }).CreateMapper();
    }
}
