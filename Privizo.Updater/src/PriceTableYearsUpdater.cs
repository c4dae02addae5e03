/*
 * Downloads the price table years record for a year, month and revision and upserts it into one
 * fixed SQLite file. The path takes no arguments, so every period writes into the same file, and
 * the three fields only feed the API call.
 */
using AutoMapper;
using Privizo.WebClient;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.WebAPI.Entities.PriceTables;
using System;
using System.Data.SQLite;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Updater
{
    public class PriceTableYearsUpdater : UpdaterBase
    {
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<PriceTableYearsEntity, PriceTableYearsDBEntity>();
        }).CreateMapper();

        private string year;
        private string month;
        private short revision;

        public PriceTableYearsUpdater(UpdaterConfiguration config, string year, string month, short revision)
            : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
        }

        /// <summary>
        /// The path is fixed, so updaters built for different periods all target the same file.
        /// </summary>
        protected override string RelativeDatabasePath => DBFilePath.GetPriceTableYears();
        protected override UpdateMode Mode { get; } = UpdateMode.UpdateInsert;

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var api = Api<PriceTableConnection>();
            var dao = new PriceTableYearsDao(connection, transaction);

            var entity = await api.GetPriceTableYears(year, month, revision);
            // The response goes to the mapper and DAO as returned, with no null check, unlike the
            // category updaters.
            dao.Upsert(mapper.Map<PriceTableYearsDBEntity>(entity));
        }
    }
}
