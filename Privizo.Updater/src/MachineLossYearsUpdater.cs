/*
 * Fetches the yearly machine ownership-cost record for a year, month and revision and upserts it
 * as one row. The database path takes no arguments, so the file does not change with the requested
 * revision. Update builds the client and DAO and awaits the record. It then maps the record with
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
    /// 機械損料項目年度更新クラス
    /// </summary>
    public class MachineLossYearsUpdater
        : UpdaterBase
    {
        protected override string RelativeDatabasePath
        {
            get => DBFilePath.GetMachineLossYears();
        }

        protected override UpdateMode Mode { get; } = UpdateMode.UpdateInsert;

        /// <summary>
        /// Year, month and revision are used only for the web request.
        /// </summary>
        private string year;
        private string month;
        private short revision;

        /// <summary>
        /// 機械損料項目年度更新クラスのコンストラクタ
        /// </summary>
        public MachineLossYearsUpdater(UpdaterConfiguration config, string year, string month, short revision) : base(config)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
        }

        protected async override Task Update(System.Data.SQLite.SQLiteConnection connection, System.Data.SQLite.SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var api = Api<MachineLossConnection>();
            var dao = new MachineLossYearsDao(connection, transaction);
            var result = await api.GetMachineLossYears(year, month, revision);
            // The cancellation token is not used in this method, so once the request has returned,
            // the mapping and Upsert run to completion.
            var dbEntity = mapper.Map<SQLite.DBEntities.MachineLossYearsDBEntity>(result);

            dao.Upsert(dbEntity);
        }

        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<WebAPI.Entities.MachineLosses.MachineLossYearsEntity, SQLite.DBEntities.MachineLossYearsDBEntity>();
        }).CreateMapper();
    }
}
