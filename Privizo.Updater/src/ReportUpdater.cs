/*
 * Downloads the report definitions for one period and category, and inserts three related lists
 * into the SQLite file for that period and category: reports, report constitutions and report
 * templates. One API call returns all three. Each list is mapped with its own element map, then
 * written through its own DAO. All three DAOs get the same connection and transaction, and the
 * inserts are awaited one after another, never at the same time.
 */
using AutoMapper;
using Privizo.WebClient;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.WebAPI.Entities.Reports;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Updater
{
    public class ReportUpdater : UpdaterBase
    {
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<ReportEntity, ReportDBEntity>();
            cfg.CreateMap<ReportConstitutionEntity, ReportConstitutionDBEntity>();
            cfg.CreateMap<ReportTemplateEntity, ReportTemplateDBEntity>();
        }).CreateMapper();

        private string year;
        private string month;
        private short revision;
        private string categoryCode;

        public ReportUpdater(UpdaterConfiguration config, string year, string month, short revision, string categoryCode)
            : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.categoryCode = categoryCode;
        }

        protected override string RelativeDatabasePath => DBFilePath.GetReport(year, month, revision, categoryCode);
        /// <summary>
        /// With no initializer, the mode is default(UpdateMode), the enum member with value zero,
        /// not UpdateInsert.
        /// </summary>
        protected override UpdateMode Mode { get; }

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var api = Api<ReportConnection>();
            var reportDao = new ReportDao(connection, transaction);
            var reportConstitutionDao = new ReportConstitutionDao(connection, transaction);
            var reportTemplateDao = new ReportTemplateDao(connection, transaction);

            // mapping
            var result = await api.GetReport(year, month, revision, categoryCode);
            // Each list is mapped from its own element map above; a response type without a
            // registered map would fail here, before any insert runs.
            var reports = mapper.Map<IList<ReportDBEntity>>(result.Reports);
            var reportConstitutions = mapper.Map<IList<ReportConstitutionDBEntity>>(result.ReportConstitutions);
            var reportTemplates = mapper.Map<IList<ReportTemplateDBEntity>>(result.ReportTemplates);
            // insert
            await reportDao.Insert(reports, cancellationToken);
            await reportConstitutionDao.Insert(reportConstitutions, cancellationToken);
            await reportTemplateDao.Insert(reportTemplates, cancellationToken);
        }
    }
}
