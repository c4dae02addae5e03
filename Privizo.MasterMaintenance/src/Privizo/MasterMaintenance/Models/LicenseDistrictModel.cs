/*
 * Returns the license district rows from LicenseDistrictDao.Select through ModelHelper.Read, with
 * no filter or version key.
 */
using System.Collections.Generic;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// ライセンス地域のモデル
    /// </summary>
    public class LicenseDistrictModel
    {
        public IEnumerable<LicenseDistrictDBEntity> Get()
        {
            return ModelHelper.Read(connection => new LicenseDistrictDao(connection).Select());
        }
    }
}
