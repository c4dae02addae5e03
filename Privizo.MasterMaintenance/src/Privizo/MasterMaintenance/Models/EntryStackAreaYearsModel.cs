/*
 * Inserts one stack area version row. The constructor builds the entity from the version key, the
 * enabled flag, the updating user and a timestamp supplied by the caller. Execute then writes that
 * entity through StackAreaYearsDao.Insert inside ModelHelper.Write.
 */
using System;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 積上領域年月の登録
    /// </summary>
    public class EntryStackAreaYearsModel
    {
        private readonly StackAreaYearsDBEntity entity;

        public EntryStackAreaYearsModel(string year, string month, short revision, bool enabled, int userCode, DateTime now)
        {
            entity = new StackAreaYearsDBEntity { StackAreaYear = year, StackAreaMonth = month, StackAreaRevision = revision, Enabled = enabled, UpdateUserCode = userCode, UpdateTimestamp = now };
        }

        public void Execute()
        {
            ModelHelper.Write((connection, transaction) => new StackAreaYearsDao(connection).Insert(entity));
        }
    }
}
