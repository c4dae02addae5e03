/*
 * Reads and saves notices in M_Notifications. Select returns every notice, enabled or not and
 * regardless of publication dates, with the highest DisplayOrder first. InsertOnDuplicateKeyUpdate
 * adds a notice at the next display position. When the notice's key already exists, it overwrites
 * the content instead and keeps the notice's position.
 */
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;
using Dapper;
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    public sealed class NotificationDao : BaseDao
    {
        public NotificationDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// お知らせを取得する。
        /// </summary>
        public IEnumerable<NotificationDBEntity> Select()
        {
            var sql = new StringBuilder();

            sql.Append("SELECT");
            sql.Append(" NotificationCode,");
            sql.Append(" DisplayDate,");
            sql.Append(" PublicationStartDate,");
            sql.Append(" PublicationEndDate,");
            sql.Append(" Subject,");
            sql.Append(" Contents,");
            sql.Append(" DisplayOrder,");
            sql.Append(" Enabled,");
            sql.Append(" UpdateUserCode,");
            sql.Append(" UpdateTimestamp");
            sql.Append(" FROM M_Notifications");
            // New notices receive the largest DisplayOrder, so this sort lists the most recently
            // added notice first.
            sql.Append(" ORDER BY DisplayOrder DESC");

            return Connection.Query<NotificationDBEntity>(sql.ToString()).ToList();
        }

        /// <summary>
        /// MySQL reports 1 affected row for a new notice, 2 when an existing notice was changed,
        /// and 0 when the update left it identical.
        /// </summary>
        public int InsertOnDuplicateKeyUpdate(NotificationDBEntity entity)
        {
            var sql = new StringBuilder();

            sql.Append("INSERT INTO M_Notifications");
            // No column list is given, so the ten values fill the table's columns by position.
            sql.Append(" VALUES(");
            sql.Append(" @NotificationCode,");
            sql.Append(" @DisplayDate,");
            sql.Append(" @PublicationStartDate,");
            sql.Append(" @PublicationEndDate,");
            sql.Append(" @Subject,");
            sql.Append(" @Contents,");
            sql.Append(" (SELECT");
            // The new position is one past the current maximum, or 1 for an empty table where MAX
            // is NULL. For example, with positions 1, 2 and 5 the new row gets 6.
            sql.Append(" COALESCE(MAX(MN.DisplayOrder) + 1, 1) AS DisplayOrder");
            sql.Append(" FROM M_Notifications MN),");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");
            // NotificationCode and DisplayOrder are not in the update list, so saving an existing
            // notice again never moves it in the list.
            sql.Append(" ON DUPLICATE KEY UPDATE");
            sql.Append(" DisplayDate = @DisplayDate,");
            sql.Append(" PublicationStartDate = @PublicationStartDate,");
            sql.Append(" PublicationEndDate = @PublicationEndDate,");
            sql.Append(" Subject = @Subject,");
            sql.Append(" Contents = @Contents,");
            sql.Append(" Enabled = @Enabled,");
            sql.Append(" UpdateUserCode = @UpdateUserCode,");
            sql.Append(" UpdateTimestamp = @UpdateTimestamp");

            return Connection.Execute(sql.ToString(),
                              new
                              {
                                  NotificationCode = entity.NotificationCode,
                                  DisplayDate = entity.DisplayDate,
                                  PublicationStartDate = entity.PublicationStartDate,
                                  PublicationEndDate = entity.PublicationEndDate,
                                  Subject = entity.Subject,
                                  Contents = entity.Contents,
                                  DisplayOrder = entity.DisplayOrder,
                                  Enabled = entity.Enabled,
                                  UpdateUserCode = entity.UpdateUserCode,
                                  UpdateTimestamp = entity.UpdateTimestamp
                              });
        }
    }
}
