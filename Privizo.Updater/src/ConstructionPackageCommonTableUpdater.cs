/*
 * Downloads the construction package common table data for one year, month, revision, orderer
 * category and standard category, and inserts it into a file chosen by those same five values.
 * Update makes one request and writes three record lists from it in order: the tables, then their
 * cells, then their remarks. A static mapper converts each web entity list into its database
 * entity list.
 */
using AutoMapper;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.WebAPI.Entities.ConstructionPackages;
using Privizo.WebClient;
using System.Data.SQLite;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Updater
{
    public class ConstructionPackageCommonTableUpdater : UpdaterBase
    {
        private string year;
        private string month;
        private short revision;
        private string ordererCategoryCode;
        private string standardCategoryCode;

        /// <summary>
        /// All five values select the file, so each standard category within an orderer category
        /// gets a file of its own.
        /// </summary>
        protected override string RelativeDatabasePath => DBFilePath.GetConstructionPackageCommonTable(year, month, revision, ordererCategoryCode, standardCategoryCode);

        /// <summary>
        /// This property has no initializer, so Mode is the default value of UpdateMode.
        /// </summary>
        protected override UpdateMode Mode { get; }

        public ConstructionPackageCommonTableUpdater(UpdaterConfiguration config, string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode)
             : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.ordererCategoryCode = ordererCategoryCode;
            this.standardCategoryCode = standardCategoryCode;
        }

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var result = await Api<ConstructionPackageConnection>().GetConstructionPackageCommonTable(year, month, revision, ordererCategoryCode, standardCategoryCode);
            // Inserts are awaited one after another on the shared connection and transaction.
            // Tables are written before cells and remarks, and an exception in one insert stops
            // the ones after it.
            await new ConstructionPackageCommonTableDao(connection, transaction).Insert(mapper.Map<System.Collections.Generic.IList<ConstructionPackageCommonTableDBEntity>>(result.ConstructionPackageCommonTables), cancellationToken);
            await new ConstructionPackageCommonTableCellDao(connection, transaction).Insert(mapper.Map<System.Collections.Generic.IList<ConstructionPackageCommonTableCellDBEntity>>(result.ConstructionPackageCommonTableCells), cancellationToken);
            await new ConstructionPackageCommonTableRemarksDao(connection, transaction).Insert(mapper.Map<System.Collections.Generic.IList<ConstructionPackageCommonTableRemarksDBEntity>>(result.ConstructionPackageCommonTableRemarks), cancellationToken);
        }

        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<ConstructionPackageCommonTableEntity, ConstructionPackageCommonTableDBEntity>();
            cfg.CreateMap<ConstructionPackageCommonTableCellEntity, ConstructionPackageCommonTableCellDBEntity>();
            cfg.CreateMap<ConstructionPackageCommonTableRemarksEntity, ConstructionPackageCommonTableRemarksDBEntity>();
        }).CreateMapper();
    }
}
