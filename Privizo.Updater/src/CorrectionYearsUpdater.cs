/*
 * Fetches the correction years record for one year, month and revision and upserts it into the
 * correction years database. That path takes no parameters, so every period writes into the same
 * file. The mapped entity is a single object rather than a list, and Mode is set to UpdateInsert.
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
    public class CorrectionYearsUpdater : UpdaterBase
    {
        protected override string RelativeDatabasePath => DBFilePath.GetCorrectionYears();
        protected override UpdateMode Mode { get; } = UpdateMode.UpdateInsert;

        /// <summary>
        /// Used only as request parameters. Unlike in the per-period updaters, they play no part in
        /// the file path.
        /// </summary>
        private string year;
        private string month;
        private short revision;

        public CorrectionYearsUpdater(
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
            var dao = new CorrectionYearsDao(connection, transaction);
            var entity = await Api<WebClient.CorrectionConnection>().GetCorrectionYears(year, month, revision);
            dao.Upsert(mapper.Map<CorrectionYearsDBEntity>(entity));
        }

        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<WebAPI.Entities.Corrections.CorrectionYearsEntity, CorrectionYearsDBEntity>();
        }).CreateMapper();
    }
}
