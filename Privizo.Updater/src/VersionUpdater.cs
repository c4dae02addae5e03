/*
 * Stores the web service's version record for one file name in the version database: Update
 * requests the record and upserts the mapped entity on the base class's transaction. The mode is
 * UpdateInsert, so an existing database is updated in place rather than rebuilt.
 */
using AutoMapper;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.WebAPI.Entities.Versions;
using Privizo.WebClient;
using System;
using System.Data.SQLite;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Updater
{
    /// <summary>
    /// バージョン情報を更新する機能
    /// </summary>
    public class VersionUpdater : UpdaterBase
    {
        #region フィールド

        /// <summary>ファイル名</summary>
        private string fileName;

        /// <summary>マッパー</summary>
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<VersionEntity, VersionDBEntity>();
        }).CreateMapper();

        #endregion

        #region プロパティ

        /// <summary>
        /// DBファイルへの相対パスを取得する
        /// </summary>
        protected override string RelativeDatabasePath => DBFilePath.GetVersion();

        /// <summary>
        /// 更新機のモードを取得する
        /// </summary>
        protected override UpdateMode Mode { get; } = UpdateMode.UpdateInsert;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// インスタンスを生成する
        /// </summary>
        /// <param name="config">更新機設定</param>
        /// <param name="fileName">ファイル名</param>
        public VersionUpdater(UpdaterConfiguration config, string fileName) : base(config)
        {
            // The name is sent unchanged in the web request on every Update call.
            this.fileName = fileName;
        }

        #endregion

        #region メソッド

        /// <summary>
        /// DBの更新時処理をいう実装する
        /// </summary>
        protected async override Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var api = this.Api<VersionConnection>();

            // DAOの準備
            var dao = new VersionDao(connection, transaction);

            // A failed request here writes nothing, and the base class retries the whole call.
            var info = await api.GetVersion(fileName);

            // UpSertする
            // 挿入する情報の作成
            dao.Upsert(mapper.Map<VersionDBEntity>(info));
        }
        #endregion
    }
}
