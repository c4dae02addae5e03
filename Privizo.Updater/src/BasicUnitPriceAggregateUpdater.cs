/*
 * Fetches the whole basic unit price aggregate data set from the service and writes it into one
 * database file. The file path takes no parameters, so there is only ever one such file. Update
 * makes a single API call, then inserts the aggregate rows followed by the rows that link original
 * basic unit prices to aggregates. Both inserts use the connection and transaction it is given.
 * The static mapper turns each web entity list into its database entity list.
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
    public class BasicUnitPriceAggregateUpdater : UpdaterBase
    {
        protected override string RelativeDatabasePath => DBFilePath.GetBasicUnitPriceAggregate();

        protected override UpdateMode Mode { get; } = UpdateMode.RemakeFile;

        public BasicUnitPriceAggregateUpdater(UpdaterConfiguration config)
             : base(config)
        {}

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var result = await Api<BasicUnitPriceConnection>().GetBasicUnitPriceAggregate();
            // The aggregates are inserted before the link rows, and each insert is awaited, so an
            // exception here stops the second insert.
            await new BasicUnitPriceAggregateDao(connection, transaction).Insert(mapper.Map<System.Collections.Generic.IList<BasicUnitPriceAggregateDBEntity>>(result.BasicUnitPriceAggregates), cancellationToken);
            await new OriginalBasicUnitPriceToAggregateDao(connection, transaction).Insert(mapper.Map<System.Collections.Generic.IList<OriginalBasicUnitPriceToAggregateDBEntity>>(result.OriginalBasicUnitPricesToAggregates), cancellationToken);
        }

        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<short, Types.BasicUnitPriceType>().ConvertUsing(type => (Types.BasicUnitPriceType)type);
            cfg.CreateMap<BasicUnitPriceAggregateEntity, BasicUnitPriceAggregateDBEntity>();
            cfg.CreateMap<OriginalBasicUnitPriceToAggregateEntity, OriginalBasicUnitPriceToAggregateDBEntity>();
        }).CreateMapper();
    }
}
