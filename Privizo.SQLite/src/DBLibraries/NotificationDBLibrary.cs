/*
 * Reads notices from the notification database file, filtered by a date that the caller supplies.
 */
using Privizo.SQLite.Dao;
using System;
using System.Collections.Generic;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;

namespace Privizo.SQLite.DBLibraries
{

    public sealed class NotificationDBLibrary : BaseDBLibrary
    {

        public NotificationDBLibrary() : base(new NotificationDBFile().DatabaseFilePath) { }

        /// <summary>
        /// 現在の日付を検索条件にして、通知情報テーブルから検索する
        /// </summary>
        /// <param name="currentDate"></param>
        /// <returns></returns>
        public IEnumerable<NotificationDBEntity> Select(DateTime currentDate)
        {
            // The date is passed through unchanged, so the caller decides which day the notices
            // are selected for.
            var dao = new NotificationDao(Connection);
            return dao.Select(currentDate);
        }
    }
}
