/*
 * Downloads the full list of site closing correction accomplish codes and writes it into a fixed
 * SQLite file in RemakeFile mode. It takes no period or category parameters: the whole list is
 * fetched and inserted in one bulk call.
 */
using AutoMapper;
using Privizo.WebClient;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.WebAPI.Entities.SiteClosingCorrections;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Updater
{
    public class SiteClosingCorrectionAccomplishCodeUpdater : UpdaterBase
    {
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<SiteClosingCorrectionAccomplishCodeEntity, SiteClosingCorrectionAccomplishCodeDBEntity>();
        }).CreateMapper();

        public SiteClosingCorrectionAccomplishCodeUpdater(UpdaterConfiguration config) : base(config)
        {
        }

        protected override string RelativeDatabasePath => DBFilePath.GetSiteClosingCorrectionAccomplishCode();
        /// <summary>
        /// The only updater here that sets RemakeFile explicitly; the others either upsert into an
        /// existing file or leave the mode at its default.
        /// </summary>
        protected override UpdateMode Mode { get; } = UpdateMode.RemakeFile;

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var api = Api<SiteClosingCorrectionConnection>();
            var dao = new SiteClosingCorrectionAccomplishCodeDao(connection, transaction);

            var entities = await api.GetSiteClosingCorrectionAccomplishCodes();
            // The list is mapped and inserted in one expression, with the cancellation token
            // passed through to the DAO.
            await dao.Insert(mapper.Map<IList<SiteClosingCorrectionAccomplishCodeDBEntity>>(entities), cancellationToken);
        }
    }
}
