/*
 * Reads the stack area version list and the highest revision for a given year and month. Both are
 * read-only calls through ModelHelper.Read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 積上領域年月のモデル
    /// </summary>
    public class StackAreaYearsModel
    {
        public List<StackAreaYearsDBEntity> Select()
        {
            return ModelHelper.Read(connection => new StackAreaYearsDao(connection).Select().ToList());
        }

        public short SelectMaxRevision(string year, string month)
        {
            return ModelHelper.Read(connection => new StackAreaYearsDao(connection).SelectMaxRevision(year, month));
        }
    }
}
