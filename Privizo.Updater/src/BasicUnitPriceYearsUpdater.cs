/*
 * Downloads the basic unit price year entry for one year, month and revision, and upserts it into
 * a single shared years database file. Because the file path takes no parameters, the entries for
 * every revision accumulate in that one file. That is why the mode updates or inserts instead of
 * rebuilding the file.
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
    public class BasicUnitPriceYearsUpdater : UpdaterBase
    {
        private string year;
        private string month;
        private short revision;

        protected override string RelativeDatabasePath => DBFilePath.GetBasicUnitPriceYears();

        protected override UpdateMode Mode { get; } = UpdateMode.UpdateInsert;

        public BasicUnitPriceYearsUpdater(UpdaterConfiguration config, string year, string month, short revision)
             : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
        }

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var api = Api<BasicUnitPriceConnection>();
            var dao = new BasicUnitPriceYearsDao(connection, transaction);

            var result = await api.GetBasicUnitPriceYears(year, month, revision);
            // One entity comes back and is written as one record through Upsert, which runs
            // synchronously once the fetch has completed.
            dao.Upsert(mapper.Map<BasicUnitPriceYearsDBEntity>(result));
        }

        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<BasicUnitPriceYearsEntity, BasicUnitPriceYearsDBEntity>();
        }).CreateMapper();
    }
}
