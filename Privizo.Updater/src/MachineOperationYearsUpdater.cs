/*
 * Fetches the years record for a year, month and revision and upserts it into one database file.
 * The mapped record is written through a DAO on the caller's connection and transaction.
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
    public class MachineOperationYearsUpdater : UpdaterBase
    {
        /// <summary>
        /// The path takes no arguments, so every year, month and revision writes into the same
        /// file. The fields affect only the API query.
        /// </summary>
        protected override string RelativeDatabasePath => DBFilePath.GetMachineOperationYears();
        protected override UpdateMode Mode { get; } = UpdateMode.UpdateInsert;

        private string year;
        private string month;
        private short revision;

        public MachineOperationYearsUpdater(UpdaterConfiguration config, string year, string month, short revision) : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
        }

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var api = this.Api<MachineOperationConnection>();
            var dao = new MachineOperationYearsDao(connection, transaction);

            var m = await api.GetMachineOperationYears(year, month, revision);

            // Upsert is called synchronously and is not awaited. The cancellation token is used
            // neither here nor in the API call.
            dao.Upsert(mapper.Map<MachineOperationYearsDBEntity>(m));
        }

        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            ///
            /// return Privizo.WebAPI.Entities.MachineOperations.MachineOperationYearsEntity
            ///
            cfg.CreateMap<MachineOperationYearsEntity, MachineOperationYearsDBEntity>();
        }).CreateMapper();
    }
}
