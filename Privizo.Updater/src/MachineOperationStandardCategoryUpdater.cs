/*
 * Fetches one standard-category record, chosen by year, month, revision, orderer category code and
 * standard category code, and upserts it into a database file keyed by the first four. When the
 * API returns null, nothing is written. The DAO is bound to the caller's connection and
 * transaction, so the upsert joins whatever unit of work the caller controls.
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
    public class MachineOperationStandardCategoryUpdater : UpdaterBase
    {
        /// <summary>
        /// The standard category code is left out of the path, so records for every standard
        /// category under one orderer category share a single file.
        /// </summary>
        protected override string RelativeDatabasePath => DBFilePath.GetMachineOperationStandardCategory(year, month, revision, ordererCategoryCode);
        protected override UpdateMode Mode { get; } = UpdateMode.UpdateInsert;

        private string year;
        private string month;
        private short revision;
        private string ordererCategoryCode;
        private string standardCategoryCode;

        public MachineOperationStandardCategoryUpdater(UpdaterConfiguration config, string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode) : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.ordererCategoryCode = ordererCategoryCode;
            this.standardCategoryCode = standardCategoryCode;
        }

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var api = this.Api<MachineOperationConnection>();
            var dao = new MachineOperationStandardCategoryDao(connection, transaction);
            // Both codes go to the server, but the cancellation token does not; neither this call
            // nor the synchronous Upsert below can be cancelled from here.
            var m = await api.GetMachineOperationStandardCategory(year, month, revision, ordererCategoryCode, standardCategoryCode);
            if (m != null)
            {
                dao.Upsert(mapper.Map<MachineOperationStandardCategoryDBEntity>(m));
            }
        }

        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            ///
            /// return Privizo.WebAPI.Entities.MachineOperations.MachineOperationStandardCategoryEntity
            ///
            cfg.CreateMap<MachineOperationStandardCategoryEntity, MachineOperationStandardCategoryDBEntity>();
        }).CreateMapper();
    }
}
