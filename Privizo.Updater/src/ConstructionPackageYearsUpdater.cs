/*
 * Fetches the construction package years record for one year, month and revision and upserts it
 * into the construction package years database. That path takes no parameters, so every period
 * writes into the same file. Update maps the single web entity, not a list, with a type-level
 * mapper and passes it to the DAO's Upsert on the supplied connection and transaction.
 */
using AutoMapper;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using System.Data.SQLite;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Updater
{
    public class ConstructionPackageYearsUpdater : UpdaterBase
    {
        protected override string RelativeDatabasePath => DBFilePath.GetConstructionPackageYears();
        /// <summary>
        /// Set explicitly to UpdateInsert, whereas the per-period updaters leave Mode at its
        /// default.
        /// </summary>
        protected override UpdateMode Mode { get; } = UpdateMode.UpdateInsert;

        private string year;
        private string month;
        private short revision;

        public ConstructionPackageYearsUpdater(
            UpdaterConfiguration config, 
            string year,
            string month,
            short revision
            ) : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
        }

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var dao = new ConstructionPackageYearsDao(connection, transaction);
            var entity = await Api<WebClient.ConstructionPackageConnection>().GetConstructionPackageYears(year, month, revision);
            dao.Upsert(mapper.Map<ConstructionPackageYearsDBEntity>(entity));
        }

        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<WebAPI.Entities.ConstructionPackages.ConstructionPackageYearsEntity, ConstructionPackageYearsDBEntity>();
        }).CreateMapper();
    }
}
