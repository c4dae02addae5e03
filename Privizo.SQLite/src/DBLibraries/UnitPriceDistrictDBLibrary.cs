/*
 * Reads unit price district rows from the licence database file, whose path LicenseDBFile supplies
 * without parameters. SelectList filters by orderer code and Select fetches one row by district
 * code, and each method wraps the inherited Connection in its own DAO.
 */
using System.Collections.Generic;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// ライセンスデータベースの単価地区テーブルのDBライブラリです。
    /// </summary>
    public sealed class UnitPriceDistrictDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// 単価地区テーブルのDBライブラリのコンストラクタです。
        /// </summary>
        public UnitPriceDistrictDBLibrary()
            : base(new LicenseDBFile().DatabaseFilePath)
        {
        }

        /// <summary>
        /// 単価地区テーブルからリストを選択します。
        /// </summary>
        /// <returns>単価地区テーブルのリスト</returns>
        public IEnumerable<UnitPriceDistrictDBEntity> SelectList(string ordererCode)
        {
            // The orderer code goes straight to the DAO, and no null or empty check is made in
            // this class.
            var dao = new UnitPriceDistrictDao(Connection);
            return dao.SelectList(ordererCode);
        }

        /// <summary>
        /// 単価地区テーブルから単価地区コードを指定して行を選択します。
        /// </summary>
        /// <param name="unitPriceDistrictCode">単価地区コード</param>
        /// <returns>単価地区テーブルの行</returns>
        public UnitPriceDistrictDBEntity Select(string unitPriceDistrictCode)
        {
            var dao = new UnitPriceDistrictDao(Connection);
            return dao.Select(unitPriceDistrictCode);
        }
    }
}
