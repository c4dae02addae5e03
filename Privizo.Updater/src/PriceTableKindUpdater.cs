/*
 * Downloads one price table kind record for a given year, month, revision and orderer category,
 * and upserts it into a local SQLite file whose path is built from those same four values. Update
 * receives an open connection and transaction, gets the web client from the inherited Api<T>(),
 * maps the downloaded entity to its database form and writes it through the DAO.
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
    public class PriceTableKindUpdater : UpdaterBase
    {
        /// <summary>
        /// Built once for the type and shared by every instance; it holds only this one
        /// entity-to-database map.
        /// </summary>
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<PriceTableKindEntity, PriceTableKindDBEntity>();
        }).CreateMapper();

        private string year;
        private string month;
        private short revision;
        private string ordererCategoryCode;

        public PriceTableKindUpdater(UpdaterConfiguration config, string year, string month, short revision, string ordererCategoryCode)
            : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.ordererCategoryCode = ordererCategoryCode;
        }

        protected override string RelativeDatabasePath => DBFilePath.GetPriceTableKind(year, month, revision, ordererCategoryCode);
        protected override UpdateMode Mode { get; } = UpdateMode.UpdateInsert;

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var api = Api<PriceTableConnection>();
            var dao = new PriceTableKindDao(connection, transaction);

            var entity = await api.GetPriceTableKind(year, month, revision, ordererCategoryCode);
            // When the service returns null, nothing is written.
            if (entity != null)
            {
                dao.Upsert(mapper.Map<PriceTableKindDBEntity>(entity));
            }
        }
    }
}
