/*
 * Downloads the shared rate-table data for one category of a year, month and revision. It
 * bulk-inserts the three parts, the tables, their cells and their remarks, into a database file
 * chosen by all four values. Update makes one web call and then runs three blocks in a fixed
 * order. Each block maps one list with the static mapper and awaits its DAO's Insert on the same
 * connection and transaction. Mode is left at the enum's default value, unlike the year and
 * category updaters, which set UpdateInsert.
 */
using AutoMapper;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBFiles;
using Privizo.WebClient;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Updater
{
    /// <summary>
    /// 諸経費歩掛共通テーブル更新クラス
    /// </summary>
    public class ExpenseKindCommonTableUpdater
        : UpdaterBase
    {
        protected override string RelativeDatabasePath
        {
            get => DBFilePath.GetExpenseKindCommonTable(year, month, revision, categoryCode);
        }

        protected override UpdateMode Mode { get; }

        private string year;
        private string month;
        private short revision;
        private string categoryCode;

        /// <summary>
        /// 諸経費歩掛共通テーブル更新クラスのコンストラクタ
        /// </summary>
        public ExpenseKindCommonTableUpdater(UpdaterConfiguration config, string year, string month, short revision, string categoryCode)
            : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.categoryCode = categoryCode;
        }

        protected async override Task Update(System.Data.SQLite.SQLiteConnection connection, System.Data.SQLite.SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var api = Api<ExpenseKindConnection>();
            // The cancellation token is not handed to this request; only the three Insert calls
            // receive it.
            var result = await api.GetExpenseKindCommonTable(year, month, revision, categoryCode);

            // 歩掛共通
            {
                var dao = new ExpenseKindCommonTableDao(connection, transaction);
                // Mapping to an IList converts each element through the CreateMap registered below
                // for its source type. Every collection used here therefore needs a registration,
                // or Map throws.
                var dbEntities = mapper.Map<System.Collections.Generic.IList<SQLite.DBEntities.ExpenseKindCommonTableDBEntity>>(result.ExpenseKindCommonTables);

                await dao.Insert(dbEntities, cancellationToken);
            }

            // 歩掛共通セル
            {
                // Runs only after the table Insert has finished, because each block awaits its
                // Insert before the next starts. An exception in any block leaves the later blocks
                // unrun.
                var dao = new ExpenseKindCommonTableCellDao(connection, transaction);
                var dbEntities = mapper.Map<System.Collections.Generic.IList<SQLite.DBEntities.ExpenseKindCommonTableCellDBEntity>>(result.ExpenseKindCommonTableCells);

                await dao.Insert(dbEntities, cancellationToken);
            }

            // 歩掛共通備考
            {
                var dao = new ExpenseKindCommonTableRemarksDao(connection, transaction);
                var dbEntities = mapper.Map<System.Collections.Generic.IList<SQLite.DBEntities.ExpenseKindCommonTableRemarksDBEntity>>(result.ExpenseKindCommonTableRemarks);

                await dao.Insert(dbEntities, cancellationToken);
            }
        }

        /// <summary>
        /// Three element maps, one per collection written in Update. A new collection needs both a
        /// map here and a block there.
        /// </summary>
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<WebAPI.Entities.ExpenseKinds.ExpenseKindCommonTableEntity, SQLite.DBEntities.ExpenseKindCommonTableDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ExpenseKinds.ExpenseKindCommonTableCellEntity, SQLite.DBEntities.ExpenseKindCommonTableCellDBEntity>();
            cfg.CreateMap<WebAPI.Entities.ExpenseKinds.ExpenseKindCommonTableRemarksEntity, SQLite.DBEntities.ExpenseKindCommonTableRemarksDBEntity>();
        }).CreateMapper();
    }
}
