/*
 * Downloads one standard rate table, with its cells and remarks, into a database file of its own
 * whose path is built from year, month, revision, orderer category and standard category. Update
 * makes a single web request and then inserts the three lists in order on the base class's
 * transaction. Mode is never assigned, so it keeps the enum's first value, InsertOnly. An existing
 * file is therefore left untouched unless the configuration forces a rebuild, and a failed run
 * deletes the file it started.
 */
using AutoMapper;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.WebAPI.Entities.Yardsticks;
using Privizo.WebClient;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Updater
{
    /// <summary>
    /// 歩掛り標準表情報を更新する機能
    /// </summary>
    public class YardstickCommonTableUpdater : UpdaterBase
    {
        #region フィールド

        /// <summary>年</summary>
        private string year;

        /// <summary>月</summary>
        private string month;

        /// <summary>改訂番号</summary>
        private short revision;

        /// <summary>発注者区分コード</summary>
        private string ordererCategoryCode;

        /// <summary>歩掛り表標準単価区分コード</summary>
        private string standardCategoryCode;

        /// <summary>マッパー</summary>
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<YardstickCommonTableEntity, YardstickCommonTableDBEntity>();
            cfg.CreateMap<YardstickCommonTableCellEntity, YardstickCommonTableCellDBEntity>();
            cfg.CreateMap<YardstickCommonTableRemarksEntity, YardstickCommonTableRemarksDBEntity>();
        }).CreateMapper();

        #endregion

        #region プロパティ

        /// <summary>
        /// DBファイルへの相対パスを取得する
        /// </summary>
        protected override string RelativeDatabasePath => DBFilePath.GetYardstickCommonTable(year, month, revision, ordererCategoryCode, standardCategoryCode);

        /// <summary>
        /// 更新機のモードを取得する
        /// </summary>
        protected override UpdateMode Mode { get; }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// インスタンスを生成する
        /// </summary>
        /// <param name="config">更新機設定</param>
        /// <param name="year">年</param>
        /// <param name="month">月</param>
        /// <param name="revision">改正番号</param>
        /// <param name="ordererCategoryCode">発注者</param>
        /// <param name="standardCategoryCode">標準単価区分コード</param>
        public YardstickCommonTableUpdater(UpdaterConfiguration config, string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode) : base(config)
        {
            // These values both choose the file path and form the web request, so one instance
            // always reads and writes the same table.
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.ordererCategoryCode = ordererCategoryCode;
            this.standardCategoryCode = standardCategoryCode;
        }

        #endregion

        #region メソッド

        /// <summary>
        /// DBの更新時処理をいう実装する
        /// </summary>
        protected async override Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            // The single request comes before any insert, so a request failure that the base class
            // retries leaves nothing written.
            var api = this.Api<YardstickConnection>();

            // 情報の取得
            var info = await api.GetYardstickCommonTable(year, month, revision, ordererCategoryCode, standardCategoryCode);

            // DAOの準備
            var dao = new YardstickCommonTableDao(connection, transaction);

            // 挿入する
            // 挿入する情報の作成
            await dao.Insert(mapper.Map<IList<YardstickCommonTableDBEntity>>(info.YardstickCommonTables), cancellationToken);

            // Cells and remarks go in after the tables, each list mapped as a whole. The token is
            // passed to each Insert, and any exception here rolls back all three lists and deletes
            // the file.
            await (new YardstickCommonTableCellDao(connection, transaction)).Insert(mapper.Map<IList<YardstickCommonTableCellDBEntity>>(info.YardstickCommonTableCells), cancellationToken);
            await (new YardstickCommonTableRemarksDao(connection, transaction)).Insert(mapper.Map<IList<YardstickCommonTableRemarksDBEntity>>(info.YardstickCommonTableRemarks), cancellationToken);
        }
        #endregion
    }
}
