/*
 * Downloads one common-table data set for a single year, month, revision, orderer category and
 * standard category, and writes it into the database file whose path is built from those same five
 * values. Update gets everything with one API call. It then maps the table, cell and remarks lists
 * with the class's static mapper and inserts them through three DAOs. All three DAOs share the
 * connection and transaction that the caller hands in.
 */
using AutoMapper;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.WebAPI.Entities.MachineOperations;
using Privizo.WebClient;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Updater
{
    public class MachineOperationCommonTableUpdater : UpdaterBase
    {
        /// <summary>
        /// Recomputed from the fields on every read, so it always matches the five values set in
        /// the constructor, which also select the data in Update.
        /// </summary>
        protected override string RelativeDatabasePath => DBFilePath.GetMachineOperationCommonTable(year, month, revision, ordererCategoryCode, standardCategoryCode);
        /// <summary>
        /// Has no initializer and no setter, and the constructor never assigns it, so it always
        /// holds the default value of UpdateMode.
        /// </summary>
        protected override UpdateMode Mode { get; }

        private string year;
        private string month;
        private short revision;
        private string ordererCategoryCode;
        private string standardCategoryCode;

        public MachineOperationCommonTableUpdater(UpdaterConfiguration config, string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode) : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.ordererCategoryCode = ordererCategoryCode;
            this.standardCategoryCode = standardCategoryCode;
        }

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var result = await this.Api<MachineOperationConnection>().GetMachineOperationCommonTable(year, month, revision, ordererCategoryCode, standardCategoryCode);

            // The three inserts run one after another in this order, and each is awaited before
            // the next, so only one statement uses the connection at a time. The cancellation
            // token reaches the inserts but not the API call.
            await new MachineOperationCommonTableDao(connection, transaction).Insert(mapper.Map<IList<MachineOperationCommonTableDBEntity>>(result.MachineOperationCommonTables), cancellationToken);

            await new MachineOperationCommonTableCellDao(connection, transaction).Insert(mapper.Map<IList<MachineOperationCommonTableCellDBEntity>>(result.MachineOperationCommonTableCells), cancellationToken);

            await new MachineOperationCommonTableRemarksDao(connection, transaction).Insert(mapper.Map<IList<MachineOperationCommonTableRemarksDBEntity>>(result.MachineOperationCommonTableRemarks), cancellationToken);
        }

        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            ///
            /// return Privizo.WebAPI.Entities.MachineOperations.MachineOperationCommonTableResultEntity
            ///
            cfg.CreateMap<MachineOperationCommonTableEntity, MachineOperationCommonTableDBEntity>();
            cfg.CreateMap<MachineOperationCommonTableCellEntity, MachineOperationCommonTableCellDBEntity>();
            cfg.CreateMap<MachineOperationCommonTableRemarksEntity, MachineOperationCommonTableRemarksDBEntity>();
        }).CreateMapper();

    }
}
