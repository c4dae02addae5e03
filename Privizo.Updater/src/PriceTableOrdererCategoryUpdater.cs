/*
 * Downloads the price table record for one orderer category and upserts it into a SQLite file
 * keyed only by year, month and revision. Every orderer category of a period therefore lands in
 * the same file, and ordererCategoryCode only picks which record the API call returns. The flow is
 * the same as for the other single-record updaters: download, map with the static mapper, upsert.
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
    public class PriceTableOrdererCategoryUpdater : UpdaterBase
    {
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<PriceTableOrdererCategoryEntity, PriceTableOrdererCategoryDBEntity>();
        }).CreateMapper();

        private string year;
        private string month;
        private short revision;
        private string ordererCategoryCode;

        public PriceTableOrdererCategoryUpdater(UpdaterConfiguration config, string year, string month, short revision, string ordererCategoryCode)
            : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.ordererCategoryCode = ordererCategoryCode;
        }

        /// <summary>
        /// The orderer category code is left out of the path, so successive runs for different
        /// categories add rows to one shared file instead of creating separate files.
        /// </summary>
        protected override string RelativeDatabasePath => DBFilePath.GetPriceTableOrdererCategory(year, month, revision);
        protected override UpdateMode Mode { get; } = UpdateMode.UpdateInsert;

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var api = Api<PriceTableConnection>();
            var dao = new PriceTableOrdererCategoryDao(connection, transaction);

            var entity = await api.GetPriceTableOrdererCategory(year, month, revision, ordererCategoryCode);
            // A null response leaves the file untouched; no row is written.
            if (entity != null)
            {
                dao.Upsert(mapper.Map<PriceTableOrdererCategoryDBEntity>(entity));
            }
        }
    }
}
