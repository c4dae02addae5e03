/*
 * Fetches one orderer-category record for a year, month, revision and orderer category code, and
 * upserts it into a database file whose path uses only year, month and revision. Records fetched
 * for different orderer category codes therefore land in the same file. A null response leaves the
 * file untouched.
 */
using AutoMapper;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.WebAPI.Entities.MachineOperations;
using Privizo.WebClient;
using System;
using System.Data.SQLite;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Updater
{
    public class MachineOperationOrdererCategoryUpdater : UpdaterBase
    {
        protected override string RelativeDatabasePath => DBFilePath.GetMachineOperationOrdererCategory(year, month, revision);
        protected override UpdateMode Mode { get; } = UpdateMode.UpdateInsert;

        private string year;
        private string month;
        private short revision;
        private string ordererCategoryCode;

        public MachineOperationOrdererCategoryUpdater(UpdaterConfiguration config, string year, string month, short revision, string ordererCategoryCode) : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.ordererCategoryCode = ordererCategoryCode;
        }

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var api = this.Api<MachineOperationConnection>();
            var dao = new MachineOperationOrdererCategoryDao(connection, transaction);
            // The orderer category code narrows the server query but is not part of
            // RelativeDatabasePath. The cancellation token is not passed to this call or to
            // Upsert.
            var m = await api.GetMachineOperationOrdererCategory(year, month, revision, ordererCategoryCode);
            if (m != null)
            {
                // AutoMapper copies the members with matching names into a new DB entity. The
                // entity is then upserted synchronously on the shared transaction; the call is not
                // awaited.
                dao.Upsert(mapper.Map<MachineOperationOrdererCategoryDBEntity>(m));
            }
        }

        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            ///
            /// return Privizo.WebAPI.Entities.MachineOperations.MachineOperationOrdererCategoryEntity
            ///
            cfg.CreateMap<MachineOperationOrdererCategoryEntity, MachineOperationOrdererCategoryDBEntity>();
        }).CreateMapper();
    }
}
