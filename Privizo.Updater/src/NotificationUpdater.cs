/*
 * Fetches every notification for one product key and upserts each into the notification database
 * file on the caller's connection and transaction. The file path does not depend on the product
 * key, so notifications fetched for different keys share one file.
 */
using AutoMapper;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.WebAPI.Entities.Notifications;
using Privizo.WebClient;
using System;
using System.Data.SQLite;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Updater
{
    public class NotificationUpdater : UpdaterBase
    {
        protected override string RelativeDatabasePath => DBFilePath.GetNotification();
        protected override UpdateMode Mode { get; } = UpdateMode.UpdateInsert;

        private string productKey;

        public NotificationUpdater(UpdaterConfiguration config, string productKey) : base(config)
        {
            this.productKey = productKey;
        }

        protected override async Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            var api = this.Api<NotificationConnection>();
            var dao = new NotificationDao(connection, transaction);

            var result = await api.GetNotifications(productKey);

            // Each item is mapped and upserted in turn, without awaiting and without checking the
            // token. An empty result writes nothing. An item that throws stops the loop, and the
            // rows already upserted stay in the caller's transaction.
            foreach (var m in result)
            {
                dao.Upsert(mapper.Map<NotificationDBEntity>(m));
            }
        }

        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            ///
            /// return Privizo.WebAPI.Entities.Notifications.NotificationEntity
            /// 
            cfg.CreateMap<NotificationEntity, NotificationDBEntity>();
        }).CreateMapper();
    }
}
