/*
 * Downloads every unit-price-kind table for one district, period and revision, and writes them
 * into a database file chosen by those four values. One web-service call returns a result holding
 * ten parts. Each part is mapped to its database entity and inserted through its own DAO, in a
 * fixed order, on the caller's connection and transaction. Every insert receives the cancellation
 * token. Only the site-closing corrections are treated as optional; when they are null, that table
 * is skipped.
 */
using AutoMapper;
using Privizo.SQLite.Configurations;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.Dao;
using Privizo.WebAPI.Entities.UnitPriceKinds;
using Privizo.WebClient;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Updater
{
    public class UnitPriceKindUpdater : UpdaterBase
    {
        /// <summary>
        /// Configured once for all instances. Each pair maps a web-service entity type onto the
        /// database type of the same name with a DBEntity suffix.
        /// </summary>
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<UnitPriceKindToBasicUnitPriceEntity, UnitPriceKindToBasicUnitPriceDBEntity>();
            cfg.CreateMap<UnitPriceKindToMachineLossEntity, UnitPriceKindToMachineLossDBEntity>();
            cfg.CreateMap<UnitPriceKindToPriceTableStandardEntity, UnitPriceKindToPriceTableStandardDBEntity>();
            cfg.CreateMap<UnitPriceKindToPriceTableEntity, UnitPriceKindToPriceTableDBEntity>();
            cfg.CreateMap<UnitPriceKindToExpenseKindEntity, UnitPriceKindToExpenseKindDBEntity>();
            cfg.CreateMap<UnitPriceKindToStackAreaEntity, UnitPriceKindToStackAreaDBEntity>();
            cfg.CreateMap<UnitPriceKindToCorrectionEntity, UnitPriceKindToCorrectionDBEntity>();
            cfg.CreateMap<UnitPriceKindToSiteClosingCorrectionEntity, UnitPriceKindToSiteClosingCorrectionDBEntity>();
            cfg.CreateMap<UnitPriceKindToExpenseKindAggregateEntity, UnitPriceKindToExpenseKindAggregateDBEntity>();
            cfg.CreateMap<UnitPriceKindToReportEntity, UnitPriceKindToReportDBEntity>();
        }).CreateMapper();

        private readonly string districtCode;
        private readonly string year;
        private readonly string month;
        private readonly short revision;

        protected override string RelativeDatabasePath
        {
            get
            {
                // Each district and period gets its own file; for example, two districts for the
                // same period give two separate files.
                return DBFilePath.GetUnitPriceKind(districtCode, year, month, revision);
            }
        }

        /// <summary>
        /// There is no initializer, so the mode is the enum's default value rather than
        /// UpdateInsert.
        /// </summary>
        protected override UpdaterBase.UpdateMode Mode { get; }

        public UnitPriceKindUpdater(UpdaterConfiguration config, string districtCode, string year, string month, short revision) : base(config)
        {
            this.districtCode = districtCode;
            this.year = year;
            this.month = month;
            this.revision = revision;
        }

        // ===============================

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            UnitPriceKindConnection ws = Api<UnitPriceKindConnection>();

            // This one request supplies every table below, and nothing is written until it
            // returns.
            UnitPriceKindResultEntity result = await ws.GetUnitPriceKind(districtCode, year, month, revision);

            UnitPriceKindToBasicUnitPriceDao dao1 = new UnitPriceKindToBasicUnitPriceDao(connection, transaction);
            // Basic unit prices, price-table standards, price tables, expense kinds and reports
            // are mapped as lists. The other five parts are each mapped to a single database
            // entity.
            IList<UnitPriceKindToBasicUnitPriceDBEntity> entity1 = mapper.Map<IList<UnitPriceKindToBasicUnitPriceDBEntity>>(result.UnitPriceKindsToBasicUnitPrices);
            // Each insert is awaited before the next DAO is built, so the tables are written
            // strictly one after another.
            await dao1.Insert(entity1, cancellationToken);

            UnitPriceKindToMachineLossDao dao2 = new UnitPriceKindToMachineLossDao(connection, transaction);
            // This maps to one entity, so the DAO receives a single object for this table.
            UnitPriceKindToMachineLossDBEntity entity2 = mapper.Map<UnitPriceKindToMachineLossDBEntity>(result.UnitPriceKindsToMachineLoss);
            await dao2.Insert(entity2, cancellationToken);

            UnitPriceKindToPriceTableStandardDao dao3 = new UnitPriceKindToPriceTableStandardDao(connection, transaction);
            IList<UnitPriceKindToPriceTableStandardDBEntity> entity3 = mapper.Map<IList<UnitPriceKindToPriceTableStandardDBEntity>>(result.UnitPriceKindsToPriceTableStandards);
            await dao3.Insert(entity3, cancellationToken);

            UnitPriceKindToPriceTableDao dao4 = new UnitPriceKindToPriceTableDao(connection, transaction);
            IList<UnitPriceKindToPriceTableDBEntity> entity4 = mapper.Map<IList<UnitPriceKindToPriceTableDBEntity>>(result.UnitPriceKindsToPriceTables);
            await dao4.Insert(entity4, cancellationToken);

            UnitPriceKindToExpenseKindDao dao5 = new UnitPriceKindToExpenseKindDao(connection, transaction);
            IList<UnitPriceKindToExpenseKindDBEntity> entity5 = mapper.Map<IList<UnitPriceKindToExpenseKindDBEntity>>(result.UnitPriceKindsToExpenseKinds);
            await dao5.Insert(entity5, cancellationToken);

            UnitPriceKindToStackAreaDao dao6 = new UnitPriceKindToStackAreaDao(connection, transaction);
            UnitPriceKindToStackAreaDBEntity entity6 = mapper.Map<UnitPriceKindToStackAreaDBEntity>(result.UnitPriceKindsToStackArea);
            await dao6.Insert(entity6, cancellationToken);

            UnitPriceKindToCorrectionDao dao7 = new UnitPriceKindToCorrectionDao(connection, transaction);
            UnitPriceKindToCorrectionDBEntity entity7 = mapper.Map<UnitPriceKindToCorrectionDBEntity>(result.UnitPriceKindsToCorrection);
            await dao7.Insert(entity7, cancellationToken);

            UnitPriceKindToSiteClosingCorrectionDao dao8 = new UnitPriceKindToSiteClosingCorrectionDao(connection, transaction);
            // This is the only part checked for null. When it is absent, no site-closing row is
            // inserted and the remaining tables are still written.
            if (result.UnitPriceKindsToSiteClosingCorrections != null)
            {
                UnitPriceKindToSiteClosingCorrectionDBEntity entity8 = mapper.Map<UnitPriceKindToSiteClosingCorrectionDBEntity>(result.UnitPriceKindsToSiteClosingCorrections);
                await dao8.Insert(entity8, cancellationToken);
            }

            UnitPriceKindToExpenseKindAggregateDao dao9 = new UnitPriceKindToExpenseKindAggregateDao(connection, transaction);
            UnitPriceKindToExpenseKindAggregateDBEntity entity9 = mapper.Map<UnitPriceKindToExpenseKindAggregateDBEntity>(result.UnitPriceKindsToExpenseKindAggregate);
            await dao9.Insert(entity9, cancellationToken);

            // Reports are written last, so if any earlier insert fails or is cancelled, this one
            // does not run.
            UnitPriceKindToReportDao dao10 = new UnitPriceKindToReportDao(connection, transaction);
            IList<UnitPriceKindToReportDBEntity> entity10 = mapper.Map<IList<UnitPriceKindToReportDBEntity>>(result.UnitPriceKindsToReports);
            await dao10.Insert(entity10, cancellationToken);
        }
    }
}
