/*
 * Fetches the yearly expense-item record for a year, month and revision and upserts it as one row.
 * The database path takes no arguments, so the file does not vary with the requested revision.
 * Update creates the DAO before the web call and awaits the record. It then maps the record with
 * the class's single-type mapper and calls the synchronous Upsert.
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
    /// 諸経費項目年度更新クラス
    /// </summary>
    public class ExpenseKindYearsUpdater
        : UpdaterBase
    {
        protected override string RelativeDatabasePath
        {
            get => DBFilePath.GetExpenseKindYears();
        }

        protected override UpdateMode Mode { get; } = UpdateMode.UpdateInsert;

        /// <summary>
        /// These three fields feed only the web request, not the file path.
        /// </summary>
        private string year;
        private string month;
        private short revision;

        /// <summary>
        /// 諸経費項目年度更新クラスのコンストラクタ
        /// </summary>
        public ExpenseKindYearsUpdater(UpdaterConfiguration config, string year, string month, short revision) : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
        }

        protected async override Task Update(System.Data.SQLite.SQLiteConnection connection, System.Data.SQLite.SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var api = Api<ExpenseKindConnection>();
            var dao = new ExpenseKindYearsDao(connection, transaction);
            var result = await api.GetExpenseKindYears(year, month, revision);
            var dbEntity = mapper.Map<SQLite.DBEntities.ExpenseKindYearsDBEntity>(result);

            dao.Upsert(dbEntity);
        }

        /// <summary>
        /// A single map, built once for the class and shared across instances.
        /// </summary>
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<WebAPI.Entities.ExpenseKinds.ExpenseKindYearsEntity, SQLite.DBEntities.ExpenseKindYearsDBEntity>();
        }).CreateMapper();
    }
}
