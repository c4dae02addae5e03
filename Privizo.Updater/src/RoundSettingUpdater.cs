/*
 * Downloads the rounding settings for one orderer and upserts them into a single fixed SQLite file
 * shared by all orderers. The API returns three lists at once: round settings, their details, and
 * the links from orderers to settings. Each list is upserted element by element through its own
 * DAO, in that order. All three DAOs share the connection and transaction passed to Update.
 */
using System;
using System.Data.SQLite;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Privizo.WebClient;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.WebAPI.Entities.RoundSettings;

namespace Privizo.Updater
{
    public class RoundSettingUpdater : UpdaterBase
    {
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<RoundSettingEntity, RoundSettingDBEntity>();
            cfg.CreateMap<RoundSettingDetailEntity, RoundSettingDetailDBEntity>();
            cfg.CreateMap<OrdererToRoundSettingEntity, OrdererToRoundSettingDBEntity>();
        }).CreateMapper();

        /// <summary>
        /// Only passed to the API call; the file path does not depend on it.
        /// </summary>
        private readonly string ordererCode;

        public RoundSettingUpdater(UpdaterConfiguration config, string ordererCode) : base(config)
        {
            this.ordererCode = ordererCode;
        }

        /// <summary>
        /// One file for every orderer, so running this for several orderers merges their settings
        /// into the same tables.
        /// </summary>
        protected override string RelativeDatabasePath => DBFilePath.GetRoundSetting();
        protected override UpdateMode Mode { get; } = UpdateMode.UpdateInsert;

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var api = Api<RoundSettingConnection>();
            var roundSettingDao = new RoundSettingDao(connection, transaction);
            var roundSettingDetailDao = new RoundSettingDetailDao(connection, transaction);
            var ordererToRoundSettingDao = new OrdererToRoundSettingDao(connection, transaction);

            // mapping
            var result = await api.GetRoundSetting(ordererCode);
            // Settings are written first, then details, then orderer links; each loop finishes
            // before the next begins, and an empty list simply skips its loop.
            foreach (var entity in result.RoundSettings)
            {
                roundSettingDao.Upsert(mapper.Map<RoundSettingDBEntity>(entity));
            }
            foreach (var entity in result.RoundSettingDetails)
            {
                roundSettingDetailDao.Upsert(mapper.Map<RoundSettingDetailDBEntity>(entity));
            }
            foreach (var entity in result.OrdererToRoundSettings)
            {
                ordererToRoundSettingDao.Upsert(mapper.Map<OrdererToRoundSettingDBEntity>(entity));
            }
        }
    }
}
