/*
 * Fetches the list of available stack-area years for a given year, month and revision, and upserts
 * it as one record into a single fixed database file. The path takes no arguments, so every run
 * writes to the same file, whatever the period.
 */
using AutoMapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.Dao;
using Privizo.WebAPI.Entities.StackAreas;
using Privizo.WebClient;
using System.Data.SQLite;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Updater
{
    public class StackAreaYearsUpdater : UpdaterBase
    {
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<StackAreaYearsEntity, StackAreaYearsDBEntity>();
        }).CreateMapper();

        private string year;
        private string month;
        private short revision;

        protected override string RelativeDatabasePath
        {
            get
            {
                return DBFilePath.GetStackAreaYears();
            }
        }

        protected override UpdaterBase.UpdateMode Mode { get; } = UpdateMode.UpdateInsert;

        public StackAreaYearsUpdater(UpdaterConfiguration config, string year, string month, short revision) : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
        }

        // ===============================

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            // The year, month and revision fields are used only for this request and never for the
            // file path.
            StackAreaConnection conn = Api<StackAreaConnection>();
            StackAreaYearsDao dao = new StackAreaYearsDao(connection, transaction);
            StackAreaYearsEntity data = await conn.GetStackAreaYears(year, month, revision);
            // The whole response maps to one entity, not to a list.
            StackAreaYearsDBEntity entity = mapper.Map<StackAreaYearsDBEntity>(data);
            // The record is written with Upsert, so the single shared file receives it through an
            // update-or-insert rather than a plain insert.
            dao.Upsert(entity);
        }
    }
}
