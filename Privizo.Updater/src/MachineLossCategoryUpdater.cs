/*
 * Downloads the machine ownership-cost category for one category code within a year, month and
 * revision, and upserts it as a single row. The database file is picked from year, month and
 * revision alone, so categoryCode only narrows the web request. Update creates the DAO and then
 * awaits the service. When the answer is null, it returns without writing anything.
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
    /// 機械損料項目カテゴリ更新クラス
    /// </summary>
    public class MachineLossCategoryUpdater
        : UpdaterBase
    {
        protected override string RelativeDatabasePath
        {
            get => DBFilePath.GetMachineLossCategory(year, month, revision);
        }

        protected override UpdateMode Mode { get; } = UpdateMode.UpdateInsert;

        private string year;
        private string month;
        private short revision;
        private string categoryCode;

        /// <summary>
        /// 機械損料項目カテゴリ更新クラスのコンストラクタ
        /// </summary>
        public MachineLossCategoryUpdater(UpdaterConfiguration config, string year, string month, short revision, string categoryCode)
            : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.categoryCode = categoryCode;
        }

        protected async override Task Update(System.Data.SQLite.SQLiteConnection connection, System.Data.SQLite.SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var api = Api<MachineLossConnection>();
            var dao = new MachineLossCategoryDao(connection, transaction);
            var result = await api.GetMachineLossCategory(year, month, revision, categoryCode);

            // Null means no category came back. Skipping keeps null away from the mapper and from
            // Upsert, and the update still completes normally.
            if (result != null)
            {
                var dbEntity = mapper.Map<SQLite.DBEntities.MachineLossCategoryDBEntity>(result);
                dao.Upsert(dbEntity);
            }
        }

        /// <summary>
        /// A single map, built once for the class and shared by all instances.
        /// </summary>
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<WebAPI.Entities.MachineLosses.MachineLossCategoryEntity, SQLite.DBEntities.MachineLossCategoryDBEntity>();
        }).CreateMapper();
    }
}
