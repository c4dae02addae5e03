/*
 * Reads the notices whose publication window covers a given day, and writes notices by their code.
 * Upsert tries an Update keyed on NotificationCode and inserts only when no row had that code. The
 * base class Transaction is passed to each write.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;

namespace Privizo.SQLite.Dao
{
    public sealed class NotificationDao : Bases.BaseDao
    {
        public NotificationDao(SQLiteConnection connection) :
            base(connection)
        { }

        public NotificationDao(SQLiteConnection connection, SQLiteTransaction transaction) :
            base(connection, transaction)
        { }

        /// <summary>
        /// The date is sent as yyyy-MM-dd, and both sides go through SQLite's date(). As a result,
        /// any time of day is ignored, and BETWEEN includes both the start day and the end day. A
        /// row whose stored dates date() cannot parse yields NULL and is never returned. Higher
        /// DisplayOrder values are listed first.
        /// </summary>
        public IEnumerable<NotificationDBEntity> Select(DateTime currentDate)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" NotificationCode,");
            sql.Append(" DisplayDate,");
            sql.Append(" PublicationStartDate,");
            sql.Append(" PublicationEndDate,");
            sql.Append(" Subject,");
            sql.Append(" Contents,");
            sql.Append(" DisplayOrder");
            sql.Append(" FROM M_Notifications");
            sql.Append(" WHERE date(@CurrentDate) BETWEEN date(PublicationStartDate) AND date(PublicationEndDate)");
            sql.Append(" ORDER BY DisplayOrder DESC");

            var param = new
            {
                CurrentDate = currentDate.ToString("yyyy-MM-dd"),
            };

            return Connection.Query<NotificationDBEntity>(sql.ToString(), param);
        }

        /// <summary>
        /// Update returns the number of rows with the entity's NotificationCode. Zero means the
        /// code is new, so Insert adds it, and Insert's row count is discarded.
        /// </summary>
        public void Upsert(NotificationDBEntity entity)
        {
            if (Update(entity) == 0)
            {
                Insert(entity);
            }
        }

        public int Insert(NotificationDBEntity entity)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("INSERT INTO M_Notifications");
            sql.Append(" VALUES");
            sql.Append(" (@NotificationCode,");
            sql.Append(" @DisplayDate,");
            sql.Append(" @PublicationStartDate,");
            sql.Append(" @PublicationEndDate,");
            sql.Append(" @Subject,");
            sql.Append(" @Contents,");
            sql.Append(" @DisplayOrder)");
            return Connection.Execute(sql.ToString(), entity, Transaction);
        }

        /// <summary>
        /// Setting NotificationCode to the same value used in the WHERE leaves the key unchanged,
        /// while every other column is overwritten from the entity.
        /// </summary>
        public int Update(NotificationDBEntity entity)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("UPDATE M_Notifications");
            sql.Append(" SET NotificationCode = @NotificationCode,");
            sql.Append(" DisplayDate = @DisplayDate,");
            sql.Append(" PublicationStartDate = @PublicationStartDate,");
            sql.Append(" PublicationEndDate = @PublicationEndDate,");
            sql.Append(" Subject = @Subject,");
            sql.Append(" Contents = @Contents,");
            sql.Append(" DisplayOrder = @DisplayOrder");
            sql.Append(" WHERE NotificationCode = @NotificationCode");
            return Connection.Execute(sql.ToString(), entity, Transaction);
        }
    }
}
