/*
 * Downloads one report category record and upserts it into a SQLite file keyed by year, month and
 * revision. The category code is passed to the API but is not part of the path, so all categories
 * of a period share one file.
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
    public class ReportCategoryUpdater : UpdaterBase
    {
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<ReportCategoryEntity, ReportCategoryDBEntity>();
        }).CreateMapper();

        private string year;
        private string month;
        private short revision;
        private string categoryCode;

        public ReportCategoryUpdater(UpdaterConfiguration config, string year, string month, short revision, string categoryCode)
            : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.categoryCode = categoryCode;
        }

        /// <summary>
        /// categoryCode is absent here, so each category of a period is stored as its own row in
        /// one file.
        /// </summary>
        protected override string RelativeDatabasePath => DBFilePath.GetReportCategory(year, month, revision);
        protected override UpdateMode Mode { get; } = UpdateMode.UpdateInsert;

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var api = Api<ReportConnection>();
            var dao = new ReportCategoryDao(connection, transaction);

            var entity = await api.GetReportCategory(year, month, revision, categoryCode);
            // Nothing is written when the service has no record for this category.
            if (entity != null)
            {
                dao.Upsert(mapper.Map<ReportCategoryDBEntity>(entity));
            }
        }
    }
}
