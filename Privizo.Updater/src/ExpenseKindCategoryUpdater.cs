/*
 * Downloads the category record for one category code within a year, month and revision, and
 * upserts it as a single row. The database file is picked from year, month and revision alone, so
 * the category code only narrows the web request. Update creates the DAO and then awaits the
 * service. When the answer is null, it returns without writing anything and completes normally,
 * leaving the file as it was.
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
    /// 諸経費項目カテゴリ更新クラス
    /// </summary>
    public class ExpenseKindCategoryUpdater
        : UpdaterBase
    {
        protected override string RelativeDatabasePath
        {
            get => DBFilePath.GetExpenseKindCategory(year, month, revision);
        }

        protected override UpdateMode Mode { get; } = UpdateMode.UpdateInsert;

        private string year;
        private string month;
        private short revision;
        /// <summary>
        /// Passed to the web call but not to RelativeDatabasePath.
        /// </summary>
        private string categoryCode;

        /// <summary>
        /// 諸経費項目カテゴリ更新クラスのコンストラクタ
        /// </summary>
        public ExpenseKindCategoryUpdater(UpdaterConfiguration config, string year, string month, short revision, string categoryCode)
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
            var dao = new ExpenseKindCategoryDao(connection, transaction);
            var result = await api.GetExpenseKindCategory(year, month, revision, categoryCode);

            // A null result means the service sent no category. Skipping here keeps null away from
            // both the mapper and Upsert.
            if (result != null)
            {
                var dbEntity = mapper.Map<SQLite.DBEntities.ExpenseKindCategoryDBEntity>(result);
                dao.Upsert(dbEntity);
            }
        }

        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<WebAPI.Entities.ExpenseKinds.ExpenseKindCategoryEntity, SQLite.DBEntities.ExpenseKindCategoryDBEntity>();
        }).CreateMapper();
    }
}
