/*
 * Downloads the machine ownership-cost data for one category of a year, month and revision. It
 * bulk-inserts the hierarchy, items and item details into a database file chosen by all four
 * values. Update makes one web call and then runs three blocks in a fixed order. Each block maps
 * one collection with the static mapper and awaits its DAO's Insert on the shared connection and
 * transaction. Mode keeps the enum's default value, while the Years and Category updaters set
 * UpdateInsert.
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
    /// 機械損料項目リビジョン更新クラス
    /// </summary>
    public class MachineLossUpdater
        : UpdaterBase
    {
        protected override string RelativeDatabasePath
        {
            get => DBFilePath.GetMachineLoss(year, month, revision, categoryCode);
        }

        protected override UpdateMode Mode { get; }

        private string year;
        private string month;
        private short revision;
        private string categoryCode;

        /// <summary>
        /// 機械損料項目リビジョン更新クラスのコンストラクタ
        /// </summary>
        public MachineLossUpdater(UpdaterConfiguration config, string year, string month, short revision, string categoryCode)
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
            // The token is not handed to the request; only the three Insert calls receive it.
            var result = await api.GetMachineLoss(year, month, revision, categoryCode);

            // 機械損料項目系統
            {
                var dao = new MachineLossHierarchyDao(connection, transaction);
                // Mapping to an IList converts each element through the map registered for its
                // type. A missing registration makes Map throw.
                var dbEntities = mapper.Map<System.Collections.Generic.IList<SQLite.DBEntities.MachineLossHierarchyDBEntity>>(result.MachineLossHierarchies);

                await dao.Insert(dbEntities, cancellationToken);
            }

            // 機械損料項目
            {
                // Runs only after the hierarchy Insert has finished, since each block awaits
                // before the next one starts. An exception stops the blocks after it.
                var dao = new MachineLossDao(connection, transaction);
                var dbEntities = mapper.Map<System.Collections.Generic.IList<SQLite.DBEntities.MachineLossDBEntity>>(result.MachineLosses);

                await dao.Insert(dbEntities, cancellationToken);
            }

            // 機械損料項目明細
            {
                var dao = new MachineLossDetailDao(connection, transaction);
                var dbEntities = mapper.Map<System.Collections.Generic.IList<SQLite.DBEntities.MachineLossDetailDBEntity>>(result.MachineLossDetails);

                await dao.Insert(dbEntities, cancellationToken);
            }
        }

        /// <summary>
        /// The maps are registered in a different order from the blocks in Update; registration
        /// order has no effect on mapping.
        /// </summary>
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<WebAPI.Entities.MachineLosses.MachineLossEntity, SQLite.DBEntities.MachineLossDBEntity>();
            cfg.CreateMap<WebAPI.Entities.MachineLosses.MachineLossHierarchyEntity, SQLite.DBEntities.MachineLossHierarchyDBEntity>();
            cfg.CreateMap<WebAPI.Entities.MachineLosses.MachineLossDetailEntity, SQLite.DBEntities.MachineLossDetailDBEntity>();
        }).CreateMapper();
    }
}
