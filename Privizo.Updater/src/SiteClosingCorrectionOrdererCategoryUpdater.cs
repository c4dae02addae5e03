/*
 * Downloads the site closing correction record for one orderer category and upserts it into a
 * SQLite file keyed by year, month and revision only. The category code chooses which record the
 * API returns but is not part of the path, so every category of a period is kept as its own row in
 * one file.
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
    public class SiteClosingCorrectionOrdererCategoryUpdater : UpdaterBase
    {
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<SiteClosingCorrectionOrdererCategoryEntity, SiteClosingCorrectionOrdererCategoryDBEntity>();
        }).CreateMapper();

        private string year;
        private string month;
        private short revision;
        private string ordererCategoryCode;

        public SiteClosingCorrectionOrdererCategoryUpdater(UpdaterConfiguration config, string year, string month, short revision, string ordererCategoryCode)
            : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.ordererCategoryCode = ordererCategoryCode;
        }

        /// <summary>
        /// ordererCategoryCode is omitted, so all categories of the same period share this file.
        /// </summary>
        protected override string RelativeDatabasePath => DBFilePath.GetSiteClosingCorrectionOrdererCategory(year, month, revision);
        protected override UpdateMode Mode { get; } = UpdateMode.UpdateInsert;

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var api = Api<SiteClosingCorrectionConnection>();
            var dao = new SiteClosingCorrectionOrdererCategoryDao(connection, transaction);

            var entity = await api.GetSiteClosingCorrectionOrdererCategory(year, month, revision, ordererCategoryCode);
            // A null response means no row is written for this category.
            if (entity != null)
            {
                dao.Upsert(mapper.Map<SiteClosingCorrectionOrdererCategoryDBEntity>(entity));
            }
        }
    }
}
