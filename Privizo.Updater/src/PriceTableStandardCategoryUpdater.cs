/*
 * Downloads every standard category of one price table period and orderer category, and upserts
 * each into a SQLite file whose path uses all four of those values. Unlike the single-record
 * updaters, the API returns a collection, and each element is mapped and upserted on its own
 * inside the same transaction that Update is given.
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
    public class PriceTableStandardCategoryUpdater : UpdaterBase
    {
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<PriceTableStandardCategoryEntity, PriceTableStandardCategoryDBEntity>();
        }).CreateMapper();

        private string year;
        private string month;
        private short revision;
        private string ordererCategoryCode;

        public PriceTableStandardCategoryUpdater(UpdaterConfiguration config, string year, string month, short revision, string ordererCategoryCode)
            : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.ordererCategoryCode = ordererCategoryCode;
        }

        protected override string RelativeDatabasePath => DBFilePath.GetPriceTableStandardCategory(year, month, revision, ordererCategoryCode);
        protected override UpdateMode Mode { get; } = UpdateMode.UpdateInsert;

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var api = Api<PriceTableConnection>();
            var dao = new PriceTableStandardCategoryDao(connection, transaction);

            var entities = await api.GetAllPriceTableStandardCategories(year, month, revision, ordererCategoryCode);
            // One upsert per element, in the order the service returned them; an empty collection
            // writes nothing.
            foreach (var entity in entities)
            {
                // Each element is mapped on its own, because the mapper only knows the
                // single-entity map and no list map is needed for this call.
                dao.Upsert(mapper.Map<PriceTableStandardCategoryDBEntity>(entity));
            }
        }
    }
}
