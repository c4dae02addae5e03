/*
 * Returns the stack area hierarchy rows, with area names and kinds, for one version and orderer
 * category, copied into a list inside the read callback.
 */
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 積上領域階層（領域の名称・種別つき）のモデル
    /// </summary>
    public class StackAreaHierarchyExtensionModel
    {
        public List<StackAreaHierarchyExtensionDBEntity> Select(string year, string month, short revision, string ordererCategoryCode)
        {
            return ModelHelper.Read(connection => new StackAreaHierarchyExtensionDao(connection).Select(year, month, revision, ordererCategoryCode).ToList());
        }
    }
}
