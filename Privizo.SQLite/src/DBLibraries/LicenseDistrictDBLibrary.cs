/*
 * Reads licensing districts from the license database. LicenseDBFile builds that path with no
 * year, month or revision, so every instance opens the same file. SelectList returns the districts
 * tied to a project kind code and Select returns one district by its code, each through a new
 * LicenseDistrictDao on the connection owned by BaseDBLibrary.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 「許可地区」DBライブラリ
    /// Libraries to manipulate the 「License District」 database.
    /// </summary>
    public sealed class LicenseDistrictDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// コンストラクタ
        /// Constructor.
        /// </summary>
        public LicenseDistrictDBLibrary ()
            : base (new LicenseDBFile ().DatabaseFilePath)
        { }

        /// <summary>
        /// 許可区分に関連する許可地区の選択肢の取得.
        /// </summary>
        /// <param name="projectKindCode">許可区分</param>
        /// <returns>許可区分に関連する許可地区のリスト</returns>
        public IEnumerable<LicenseDistrictDBEntity> SelectList (short projectKindCode)
        {
            LicenseDistrictDao dao = new LicenseDistrictDao (this.Connection);
            return dao.SelectList (projectKindCode);
        }

        /// <summary>
        /// 許可地区の取得.
        /// Select License District.
        /// </summary>
        /// <param name="licenseDistrictCode">許可地区コード License district Code</param>
        public LicenseDistrictDBEntity Select (string licenseDistrictCode)
        {
            // This returns a single entity rather than a list, so a missing code yields whatever
            // the DAO returns for no row.
            var dao = new LicenseDistrictDao (this.Connection);
            return dao.Select (licenseDistrictCode);
        }
    }
}
