/*
 * Downloads one construction package data set for a given year, month, revision, orderer category
 * code and standard category code, and writes it into the SQLite file whose relative path is built
 * from those same five values. Update makes a single web request. For each of the twenty-four
 * collections in the response, it maps the web entities to database entities with a shared static
 * mapper and inserts them through a matching DAO. Every DAO is created on the connection and
 * transaction passed in, and the inserts are awaited one after another, so the writes happen
 * strictly in the order written.
 */
using AutoMapper;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Updater
{
    /// <summary>
    /// Overrides three members of UpdaterBase: the database path, the update mode and Update.
    /// Api&lt;T&gt;() used below is inherited from that base as well.
    /// </summary>
    public class ConstructionPackageUpdater : UpdaterBase
    {
        /// <summary>
        /// Evaluated on every read rather than stored, but the five fields are set only in the
        /// constructor, so the path is fixed for each instance. DBFilePath turns the five values
        /// into the relative path.
        /// </summary>
        protected override string RelativeDatabasePath => DBFilePath.GetConstructionPackage(year, month, revision, ordererCategoryCode, standardCategoryCode);
        /// <summary>
        /// Has no initializer and is never assigned, so it holds the default value of UpdateMode,
        /// unlike the years updaters, which set UpdateInsert explicitly.
        /// </summary>
        protected override UpdateMode Mode { get; }

        /// <summary>
        /// Request parameters set once in the constructor. They serve both as the web query and as
        /// the path inputs, so the file written always matches the data requested.
        /// </summary>
        private string year;
        private string month;
        private short revision;
        private string ordererCategoryCode;
        private string standardCategoryCode;

        /// <summary>
        /// Stores the parameters without checking them, so null or empty codes reach both the path
        /// builder and the web request unchanged.
        /// </summary>
        public ConstructionPackageUpdater(
            UpdaterConfiguration config,
            string year,
            string month,
            short revision,
            string ordererCategoryCode,
            string standardCategoryCode
            ) : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.ordererCategoryCode = ordererCategoryCode;
            this.standardCategoryCode = standardCategoryCode;
        }

        /// <summary>
        /// Within this method the cancellation token is passed only to the Insert calls. The web
        /// request takes none, so the download itself runs to completion before any cancellation is
        /// observed.
        /// </summary>
        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            // One call returns every collection used below in a single result object, so the whole
            // download finishes before anything is written.
            var result = await Api<WebClient.ConstructionPackageConnection>().GetConstructionPackage(
                year,
                month,
                revision,
                ordererCategoryCode,
                standardCategoryCode);

            // Each block follows the same pattern: map a response collection to an IList of
            // database entities with the shared mapper, then insert it with a new DAO bound to the
            // same connection and transaction. AutoMapper maps the list element by element using
            // the CreateMap registrations at the bottom. A collection whose element types have no
            // registration throws here, when it is mapped, not when the mapper is built.
            await new ConstructionPackageDao(connection, transaction).Insert(
                mapper.Map<IList<ConstructionPackageDBEntity>>(result.ConstructionPackages),
                cancellationToken);

            // Each insert is awaited before the next DAO is created, so two DAOs never write on
            // the shared SQLite connection at the same time.
            await new ConstructionPackageRemarksDao(connection, transaction).Insert(
                mapper.Map<IList<ConstructionPackageRemarksDBEntity>>(result.ConstructionPackageRemarks),
                cancellationToken);

            // Adding a table means adding a block here and a CreateMap line below. The two lists
            // are in different orders, so check both.
            await new ConstructionPackageConditionDao(connection, transaction).Insert(
                mapper.Map<IList<ConstructionPackageConditionDBEntity>>(result.ConstructionPackageConditions),
                cancellationToken);

            await new ConstructionPackageConditionSelectionValueDao(connection, transaction).Insert(
                mapper.Map<IList<ConstructionPackageConditionSelectionValueDBEntity>>(result.ConstructionPackageConditionSelectionValues),
                cancellationToken);

            await new ConstructionPackageConditionInputValueDao(connection, transaction).Insert(
                mapper.Map<IList<ConstructionPackageConditionInputValueDBEntity>>(result.ConstructionPackageConditionInputValues),
                cancellationToken);

            await new ConstructionPackageConditionMaterialSelectionDao(connection, transaction).Insert(
                mapper.Map<IList<ConstructionPackageConditionMaterialSelectionDBEntity>>(result.ConstructionPackageConditionMaterialSelections),
                cancellationToken);

            await new ConstructionPackageConditionDisableConditionDao(connection, transaction).Insert(
                mapper.Map<IList<ConstructionPackageConditionDisableConditionDBEntity>>(result.ConstructionPackageConditionDisableConditions),
                cancellationToken);

            // Correction conditions are inserted between the disable conditions and the inherited
            // conditions, while their CreateMap line sits lower in the configuration. Registration
            // order has no effect on mapping; only the order of these blocks decides the order of
            // the writes.
            await new ConstructionPackageCorrectionConditionDao(connection, transaction).Insert(
                mapper.Map<IList<ConstructionPackageCorrectionConditionDBEntity>>(result.ConstructionPackageCorrectionConditions),
                cancellationToken);

            await new ConstructionPackageConditionInheritedConditionDao(connection, transaction).Insert(
                mapper.Map<IList<ConstructionPackageConditionInheritedConditionDBEntity>>(result.ConstructionPackageConditionInheritedConditions),
                cancellationToken);

            await new ConstructionPackageConditionPathValidDao(connection, transaction).Insert(
                mapper.Map<IList<ConstructionPackageConditionPathValidDBEntity>>(result.ConstructionPackageConditionPathValids),
                cancellationToken);

            await new ConstructionPackageConditionPathDao(connection, transaction).Insert(
                mapper.Map<IList<ConstructionPackageConditionPathDBEntity>>(result.ConstructionPackageConditionPaths),
                cancellationToken);

            // Rate tables are inserted before rate items.
            await new ConstructionPackageContitutionRateTableDao(connection, transaction).Insert(
                mapper.Map<IList<ConstructionPackageContitutionRateTableDBEntity>>(result.ConstructionPackageContitutionRateTables),
                cancellationToken);

            await new ConstructionPackageContitutionRateItemDao(connection, transaction).Insert(
                mapper.Map<IList<ConstructionPackageContitutionRateItemDBEntity>>(result.ConstructionPackageContitutionRateItems),
                cancellationToken);

            await new ConstructionPackageFreeLoanMachineValuationDao(connection, transaction).Insert(
                mapper.Map<IList<ConstructionPackageFreeLoanMachineValuationDBEntity>>(result.ConstructionPackageFreeLoanMachineValuations),
                cancellationToken);

            await new ConstructionPackageFreeLoanMachineSelectionDao(connection, transaction).Insert(
                mapper.Map<IList<ConstructionPackageFreeLoanMachineSelectionDBEntity>>(result.ConstructionPackageFreeLoanMachineSelections),
                cancellationToken);

            await new ConstructionPackageSuppliedGoodsSelectionDao(connection, transaction).Insert(
                mapper.Map<IList<ConstructionPackageSuppliedGoodsSelectionDBEntity>>(result.ConstructionPackageSuppliedGoodsSelections),
                cancellationToken);

            await new ConstructionPackageStandardAreaBasicUnitPriceDao(connection, transaction).Insert(
                mapper.Map<IList<ConstructionPackageStandardAreaBasicUnitPriceDBEntity>>(result.ConstructionPackageStandardAreaBasicUnitPrices),
                cancellationToken);

            // Formula types are inserted before formulas, and PDF conditions before their details
            // further down.
            await new ConstructionPackageFormulaTypeDao(connection, transaction).Insert(
                mapper.Map<IList<ConstructionPackageFormulaTypeDBEntity>>(result.ConstructionPackageFormulaTypes),
                cancellationToken);

            await new ConstructionPackageFormulaDao(connection, transaction).Insert(
                mapper.Map<IList<ConstructionPackageFormulaDBEntity>>(result.ConstructionPackageFormulas),
                cancellationToken);

            await new ConstructionPackagePDFConditionDao(connection, transaction).Insert(
                mapper.Map<IList<ConstructionPackagePDFConditionDBEntity>>(result.ConstructionPackagePDFConditions),
                cancellationToken);

            await new ConstructionPackagePDFConditionDetailDao(connection, transaction).Insert(
                mapper.Map<IList<ConstructionPackagePDFConditionDetailDBEntity>>(result.ConstructionPackagePDFConditionDetails),
                cancellationToken);

            await new ConstructionPackageConditionDeploymentDao(connection, transaction).Insert(
                mapper.Map<IList<ConstructionPackageConditionDeploymentDBEntity>>(result.ConstructionPackageConditionDeployments),
                cancellationToken);

            // The two link tables, to corrections and to expense kind aggregates, are written
            // last. The corrections and expense kind aggregates themselves are written by separate
            // updaters, through their own DBFilePath methods that take only year, month and
            // revision.
            await new ConstructionPackageToCorrectionDao(connection, transaction).Insert(
                mapper.Map<IList<ConstructionPackageToCorrectionDBEntity>>(result.ConstructionPackagesToCorrections),
                cancellationToken);

            // Last insert. When it completes, Update returns, and every collection has been handed
            // to its DAO on the one transaction.
            await new ConstructionPackageToExpenseKindAggregateDao(connection, transaction).Insert(
                mapper.Map<IList<ConstructionPackageToExpenseKindAggregateDBEntity>>(result.ConstructionPackagesToExpenseKindAggregates),
                cancellationToken);
        }

        /// <summary>
        /// Static readonly, so the configuration is built once when the type is initialized and is
        /// shared by every instance and every call.
        /// </summary>
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            // Each line registers one web entity type against its database entity. With no member
            // configuration, AutoMapper copies properties whose names match, and destination
            // members with no matching source keep their defaults.
            cfg.CreateMap<WebAPI.Entities.ConstructionPackages.ConstructionPackageEntity, ConstructionPackageDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ConstructionPackages.ConstructionPackageRemarksEntity, ConstructionPackageRemarksDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ConstructionPackages.ConstructionPackageConditionEntity, ConstructionPackageConditionDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ConstructionPackages.ConstructionPackageConditionSelectionValueEntity, ConstructionPackageConditionSelectionValueDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ConstructionPackages.ConstructionPackageConditionInputValueEntity, ConstructionPackageConditionInputValueDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ConstructionPackages.ConstructionPackageConditionMaterialSelectionEntity, ConstructionPackageConditionMaterialSelectionDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ConstructionPackages.ConstructionPackageConditionDisableConditionEntity, ConstructionPackageConditionDisableConditionDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ConstructionPackages.ConstructionPackageConditionInheritedConditionEntity, ConstructionPackageConditionInheritedConditionDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ConstructionPackages.ConstructionPackageConditionPathValidEntity, ConstructionPackageConditionPathValidDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ConstructionPackages.ConstructionPackageConditionPathEntity, ConstructionPackageConditionPathDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ConstructionPackages.ConstructionPackageConditionDeploymentEntity, ConstructionPackageConditionDeploymentDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ConstructionPackages.ConstructionPackageContitutionRateTableEntity, ConstructionPackageContitutionRateTableDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ConstructionPackages.ConstructionPackageContitutionRateItemEntity, ConstructionPackageContitutionRateItemDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ConstructionPackages.ConstructionPackageCorrectionConditionEntity, ConstructionPackageCorrectionConditionDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ConstructionPackages.ConstructionPackageFreeLoanMachineSelectionEntity, ConstructionPackageFreeLoanMachineSelectionDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ConstructionPackages.ConstructionPackageFreeLoanMachineValuationEntity, ConstructionPackageFreeLoanMachineValuationDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ConstructionPackages.ConstructionPackageSuppliedGoodsSelectionEntity, ConstructionPackageSuppliedGoodsSelectionDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ConstructionPackages.ConstructionPackageStandardAreaBasicUnitPriceEntity, ConstructionPackageStandardAreaBasicUnitPriceDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ConstructionPackages.ConstructionPackageFormulaTypeEntity, ConstructionPackageFormulaTypeDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ConstructionPackages.ConstructionPackageFormulaEntity, ConstructionPackageFormulaDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ConstructionPackages.ConstructionPackagePDFConditionEntity, ConstructionPackagePDFConditionDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ConstructionPackages.ConstructionPackagePDFConditionDetailEntity, ConstructionPackagePDFConditionDetailDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ConstructionPackages.ConstructionPackageToCorrectionEntity, ConstructionPackageToCorrectionDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ConstructionPackages.ConstructionPackageToExpenseKindAggregateEntity, ConstructionPackageToExpenseKindAggregateDBEntity>();
        }).CreateMapper();
    }
}
