/*
 * Downloads every table that makes up the basic unit prices of one category for a given year,
 * month and revision, and writes them into a database file of their own. The four constructor
 * values both select that file and form the single API request, so one instance covers exactly one
 * category of one revision. Update fetches one response object and then writes fifteen record
 * lists from it, one DAO per table. Each list is mapped from its web entity list by the static
 * mapper and inserted in a fixed order through the shared connection and transaction.
 */
using AutoMapper;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.WebAPI.Entities.BasicUnitPrices;
using Privizo.WebClient;
using System.Data.SQLite;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Updater
{
    public class BasicUnitPriceUpdater : UpdaterBase
    {
        /// <summary>
        /// Year, month, revision and category code are stored once and used both to build the file
        /// path and as the query for the API call, so the downloaded data always matches the file
        /// it lands in.
        /// </summary>
        private string year;
        private string month;
        private short revision;
        private string categoryCode;

        /// <summary>
        /// All four values are part of the path, so for example a different categoryCode for the
        /// same revision yields a separate file.
        /// </summary>
        protected override string RelativeDatabasePath => DBFilePath.GetBasicUnitPrice(year, month, revision, categoryCode);

        /// <summary>
        /// This property has no initializer, so Mode holds the default value of UpdateMode rather
        /// than an explicitly chosen member.
        /// </summary>
        protected override UpdateMode Mode { get; }

        public BasicUnitPriceUpdater(UpdaterConfiguration config, string year, string month, short revision, string categoryCode)
             : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.categoryCode = categoryCode;
        }

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            // A single request returns all tables, and nothing is written until it completes, so a
            // failed download makes this method write no rows at all.
            var result = await Api<BasicUnitPriceConnection>().GetBasicUnitPrice(year, month, revision, categoryCode);
            // Each line maps one list from the response to its DB entity type and awaits its
            // insert before the next one starts. Tables therefore fill strictly in this order, and
            // an exception stops the remaining inserts. Every insert uses the same connection and
            // transaction, so they share that transaction's outcome.
            await new BasicUnitPriceHierarchyDao(connection, transaction).Insert(mapper.Map<System.Collections.Generic.IList<BasicUnitPriceHierarchyDBEntity>>(result.BasicUnitPriceHierarchies), cancellationToken);
            await new BasicUnitPriceDao(connection, transaction).Insert(mapper.Map<System.Collections.Generic.IList<BasicUnitPriceDBEntity>>(result.BasicUnitPrices), cancellationToken);
            await new BasicUnitPriceDetailDao(connection, transaction).Insert(mapper.Map<System.Collections.Generic.IList<BasicUnitPriceDetailDBEntity>>(result.BasicUnitPriceDetails), cancellationToken);
            await new BasicUnitPriceRoundSettingDao(connection, transaction).Insert(mapper.Map<System.Collections.Generic.IList<BasicUnitPriceRoundSettingDBEntity>>(result.BasicUnitPriceRoundSettings), cancellationToken);
            await new BasicUnitPriceUnitConversionDao(connection, transaction).Insert(mapper.Map<System.Collections.Generic.IList<BasicUnitPriceUnitConversionDBEntity>>(result.BasicUnitPriceUnitConversions), cancellationToken);
            await new RateDetailDao(connection, transaction).Insert(mapper.Map<System.Collections.Generic.IList<RateDetailDBEntity>>(result.RateDetails), cancellationToken);
            await new SundryExpenseRateDao(connection, transaction).Insert(mapper.Map<System.Collections.Generic.IList<SundryExpenseRateDBEntity>>(result.SundryExpenseRates), cancellationToken);
            await new BasicUnitPriceToCorrectionDao(connection, transaction).Insert(mapper.Map<System.Collections.Generic.IList<BasicUnitPriceToCorrectionDBEntity>>(result.BasicUnitPricesToCorrections), cancellationToken);
            await new BasicUnitPriceToExpenseKindAggregateDao(connection, transaction).Insert(mapper.Map<System.Collections.Generic.IList<BasicUnitPriceToExpenseKindAggregateDBEntity>>(result.BasicUnitPricesToExpenseKindAggregates), cancellationToken);
            await new BasicUnitPriceToAggregateDao(connection, transaction).Insert(mapper.Map<System.Collections.Generic.IList<BasicUnitPriceToAggregateDBEntity>>(result.BasicUnitPricesToAggregates), cancellationToken);
            await new BasicUnitPriceAdditionRateDao(connection, transaction).Insert(mapper.Map<System.Collections.Generic.IList<BasicUnitPriceAdditionRateDBEntity>>(result.BasicUnitPriceAdditionRates), cancellationToken);
            await new BasicUnitPriceCoefficientDao(connection, transaction).Insert(mapper.Map<System.Collections.Generic.IList<BasicUnitPriceCoefficientDBEntity>>(result.BasicUnitPriceCoefficients), cancellationToken);
            await new MarketUnitPriceSiteClosingCoefficientDao(connection, transaction).Insert(mapper.Map<System.Collections.Generic.IList<MarketUnitPriceSiteClosingCoefficientDBEntity>>(result.MarketUnitPriceSiteClosingCoefficients), cancellationToken);
            await new MarketUnitPriceSiteClosingCorrectionDao(connection, transaction).Insert(mapper.Map<System.Collections.Generic.IList<MarketUnitPriceSiteClosingCorrectionDBEntity>>(result.MarketUnitPriceSiteClosingCorrections), cancellationToken);
            await new StandardUnitPriceDao(connection, transaction).Insert(mapper.Map<System.Collections.Generic.IList<StandardUnitPriceDBEntity>>(result.StandardUnitPrices), cancellationToken);
        }

        /// <summary>
        /// The mapper is built once, when the class is first used, and shared by all instances. It
        /// holds one map per table, and AutoMapper maps each IList element by element through these
        /// element maps, so a table added to Update also needs its pair registered here.
        /// </summary>
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<BasicUnitPriceHierarchyEntity, BasicUnitPriceHierarchyDBEntity>();
            cfg.CreateMap<BasicUnitPriceEntity, BasicUnitPriceDBEntity>();
            cfg.CreateMap<BasicUnitPriceDetailEntity, BasicUnitPriceDetailDBEntity>();
            cfg.CreateMap<BasicUnitPriceRoundSettingEntity, BasicUnitPriceRoundSettingDBEntity>();
            cfg.CreateMap<BasicUnitPriceUnitConversionEntity, BasicUnitPriceUnitConversionDBEntity>();
            cfg.CreateMap<RateDetailEntity, RateDetailDBEntity>();
            cfg.CreateMap<SundryExpenseRateEntity, SundryExpenseRateDBEntity>();
            cfg.CreateMap<BasicUnitPriceToCorrectionEntity, BasicUnitPriceToCorrectionDBEntity>();
            cfg.CreateMap<BasicUnitPriceToExpenseKindAggregateEntity, BasicUnitPriceToExpenseKindAggregateDBEntity>();
            cfg.CreateMap<BasicUnitPriceToAggregateEntity, BasicUnitPriceToAggregateDBEntity>();
            cfg.CreateMap<BasicUnitPriceAdditionRateEntity, BasicUnitPriceAdditionRateDBEntity>();
            cfg.CreateMap<BasicUnitPriceCoefficientEntity, BasicUnitPriceCoefficientDBEntity>();
            cfg.CreateMap<MarketUnitPriceSiteClosingCoefficientEntity, MarketUnitPriceSiteClosingCoefficientDBEntity>();
            cfg.CreateMap<MarketUnitPriceSiteClosingCorrectionEntity, MarketUnitPriceSiteClosingCorrectionDBEntity>();
            cfg.CreateMap<StandardUnitPriceEntity, StandardUnitPriceDBEntity>();
        }).CreateMapper();
    }
}
