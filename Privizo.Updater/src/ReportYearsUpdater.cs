/*
 * Downloads the report years record for a year, month and revision and upserts it into one fixed
 * SQLite file shared by all periods. The three fields only feed the API call.
 */
using AutoMapper;
using Privizo.WebClient;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.WebAPI.Entities.Reports;
using System;
using System.Data.SQLite;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Updater
{
    public class ReportYearsUpdater : UpdaterBase
    {
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<ReportYearsEntity, ReportYearsDBEntity>();
        }).CreateMapper();

        private string year;
        private string month;
        private short revision;

        public ReportYearsUpdater(UpdaterConfiguration config, string year, string month, short revision)
            : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
        }

        /// <summary>
        /// The path takes no arguments, so every period's record goes into this one file.
        /// </summary>
        protected override string RelativeDatabasePath => DBFilePath.GetReportYears();
        protected override UpdateMode Mode { get; } = UpdateMode.UpdateInsert;

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var api = Api<ReportConnection>();
            var dao = new ReportYearsDao(connection, transaction);

            var entity = await api.GetReportYears(year, month, revision);
            // The response is mapped and upserted as returned, with no null check.
            dao.Upsert(mapper.Map<ReportYearsDBEntity>(entity));
        }
    }
}
