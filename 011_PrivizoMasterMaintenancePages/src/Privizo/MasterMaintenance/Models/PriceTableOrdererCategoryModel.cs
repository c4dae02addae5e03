using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 代価表発注元分類のモデル
    /// </summary>
    public class PriceTableOrdererCategoryModel
    {
        public List<PriceTableOrdererCategoryDBEntity> GetPriceTableOrdererCategories(string year, string month, short revision)
        {
            return ModelHelper.Read(connection => new PriceTableOrdererCategoryDao(connection).Select(year, month, revision));
        }
    }
}
