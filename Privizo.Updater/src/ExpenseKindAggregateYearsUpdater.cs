/*
 * Fetches one yearly record of expense aggregate-table data for a given year, month and revision
 * from the web service and writes it as a single row. The database path takes no arguments, so the
 * same file is used whatever revision is requested. Update builds the client and awaits the
 * record. It then maps the record with this class's own mapper and passes it to the DAO's
 * synchronous Upsert, using the connection and transaction it was given.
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
    /// 諸経費内訳集計表年度更新クラス
    /// </summary>
    public class ExpenseKindAggregateYearsUpdater
        : UpdaterBase
    {
        protected override string RelativeDatabasePath
        {
            get => DBFilePath.GetExpenseKindAggregateYears();
        }

        protected override UpdateMode Mode { get; } = UpdateMode.UpdateInsert;

        /// <summary>
        /// Year, month and revision only form the web request here. Unlike the category and table
        /// updaters, they do not pick the database file.
        /// </summary>
        private string year;
        private string month;
        private short revision;

        /// <summary>
        /// 諸経費内訳集計表年度更新クラスのコンストラクタ
        /// </summary>
        public ExpenseKindAggregateYearsUpdater(UpdaterConfiguration config, string year, string month, short revision) : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
        }

        protected async override Task Update(System.Data.SQLite.SQLiteConnection connection, System.Data.SQLite.SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var api = Api<ExpenseKindAggregateConnection>();
            var dao = new ExpenseKindAggregateYearsDao(connection, transaction);
            var result = await api.GetExpenseKindAggregateYears(year, month, revision);
            var dbEntity = mapper.Map<SQLite.DBEntities.ExpenseKindAggregateYearsDBEntity>(result);

            dao.Upsert(dbEntity);
        }

        /// <summary>
        /// Built once for the class and shared by every instance. Its only map is the yearly entity
        /// to its DB row.
        /// </summary>
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<WebAPI.Entities.ExpenseKindAggregates.ExpenseKindAggregateYearsEntity, SQLite.DBEntities.ExpenseKindAggregateYearsDBEntity>();
        }).CreateMapper();
    }
}
