/*
 * Downloads one basic unit price category for a given year, month, revision and category code, and
 * upserts it as a single record. The file is chosen by year, month and revision only, so every
 * category of one revision shares a file. That is why the mode merges rows in place instead of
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
    public class BasicUnitPriceCategoryUpdater : UpdaterBase
    {
        private string year;
        private string month;
        private short revision;
        private string categoryCode;

        protected override string RelativeDatabasePath => DBFilePath.GetBasicUnitPriceCategory(year, month, revision);

        protected override UpdateMode Mode { get; } = UpdateMode.UpdateInsert;

        public BasicUnitPriceCategoryUpdater(UpdaterConfiguration config, string year, string month, short revision, string categoryCode)
             : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.categoryCode = categoryCode;
        }

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var api = Api<BasicUnitPriceConnection>();
            var dao = new BasicUnitPriceCategoryDao(connection, transaction);

            var result = await api.GetBasicUnitPriceCategory(year, month, revision, categoryCode);
            // The response is one entity rather than a list, mapped straight to one record; Upsert
            // is called synchronously after the awaited fetch.
            dao.Upsert(mapper.Map<BasicUnitPriceCategoryDBEntity>(result));
        }

        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<BasicUnitPriceCategoryEntity, BasicUnitPriceCategoryDBEntity>();
        }).CreateMapper();
    }
}
