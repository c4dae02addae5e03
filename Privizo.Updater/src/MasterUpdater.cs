/*
 * Downloads the master data and writes its unit list into the master database file. The write is
 * one awaited bulk insert through UnitDao on the caller's connection and transaction. Only the
 * Units list of the result is used.
 */
using AutoMapper;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.WebAPI.Entities.Masters;
using Privizo.WebClient;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Updater
{
    public class MasterUpdater : UpdaterBase
    {
        protected override string RelativeDatabasePath => DBFilePath.GetMaster();
        /// <summary>
        /// This is the only updater among these that uses RemakeFile; the others set UpdateInsert
        /// or leave Mode at its default.
        /// </summary>
        protected override UpdateMode Mode { get; } = UpdateMode.RemakeFile;

        public MasterUpdater(UpdaterConfiguration config) : base(config) {}

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var api = this.Api<MasterConnection>();
            var dao = new UnitDao(connection, transaction);

            // Takes no arguments and receives no cancellation token; only the insert below gets
            // the token.
            var result = await api.GetMaster();

            await dao.Insert(mapper.Map<IList<UnitDBEntity>>(result.Units), cancellationToken);
        }

        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            ///
            /// return Privizo.WebAPI.Entities.Masters.MasterResultEntity
            ///
            cfg.CreateMap<UnitEntity, UnitDBEntity>();
        }).CreateMapper();
    }
}
