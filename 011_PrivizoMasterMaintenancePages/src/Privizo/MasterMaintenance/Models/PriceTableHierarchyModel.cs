using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 代価表階層のモデル
    /// </summary>
    public class PriceTableHierarchyModel
    {
        public List<PriceTableHierarchyDBEntity> GetPriceTableHierarchies(string year, string month, short revision, string ordererCategoryCode, string standardCategoryCode)
        {
            return ModelHelper.Read(connection => new PriceTableHierarchyDao(connection).Select(year, month, revision, ordererCategoryCode, standardCategoryCode));
        }
    }
}
