/*
 * Downloads the site closing correction years record for a year, month and revision and upserts it
 * into one fixed SQLite file shared by all periods. The three fields are used only to form the API
 * request.
 */
using AutoMapper;
using Privizo.WebClient;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.WebAPI.Entities.SiteClosingCorrections;
using System;
using System.Data.SQLite;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Updater
{
    public class SiteClosingCorrectionYearsUpdater : UpdaterBase
    {
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<SiteClosingCorrectionYearsEntity, SiteClosingCorrectionYearsDBEntity>();
        }).CreateMapper();

        private string year;
        private string month;
        private short revision;

        public SiteClosingCorrectionYearsUpdater(UpdaterConfiguration config, string year, string month, short revision)
            : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
        }

        /// <summary>
        /// The path takes no arguments, so each period's record is upserted into the same file.
        /// </summary>
        protected override string RelativeDatabasePath => DBFilePath.GetSiteClosingCorrectionYears();
        protected override UpdateMode Mode { get; } = UpdateMode.UpdateInsert;

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var api = Api<SiteClosingCorrectionConnection>();
            var dao = new SiteClosingCorrectionYearsDao(connection, transaction);

            var entity = await api.GetSiteClosingCorrectionYears(year, month, revision);
            // The response is mapped and upserted as returned, without the null check that the
            // category updaters make.
            dao.Upsert(mapper.Map<SiteClosingCorrectionYearsDBEntity>(entity));
        }
    }
}
