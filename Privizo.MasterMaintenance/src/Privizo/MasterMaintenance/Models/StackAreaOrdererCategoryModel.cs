/*
 * Returns the stack area orderer categories stored under one year, month and revision, copied into
 * a list inside the read callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 積上領域発注元分類のモデル
    /// </summary>
    public class StackAreaOrdererCategoryModel
    {
        public List<StackAreaOrdererCategoryDBEntity> Select(string year, string month, short revision)
        {
            return ModelHelper.Read(connection => new StackAreaOrdererCategoryDao(connection).Select(year, month, revision).ToList());
        }
    }
}
