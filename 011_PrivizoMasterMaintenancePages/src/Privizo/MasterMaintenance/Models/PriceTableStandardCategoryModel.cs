using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 代価表基準分類のモデル
    /// </summary>
    public class PriceTableStandardCategoryModel
    {
        public List<PriceTableStandardCategoryDBEntity> GetPriceTableStandardCategories(string year, string month, short revision, string ordererCategoryCode)
        {
            return ModelHelper.Read(connection => new PriceTableStandardCategoryDao(connection).Select(year, month, revision, ordererCategoryCode));
        }
    }
}
