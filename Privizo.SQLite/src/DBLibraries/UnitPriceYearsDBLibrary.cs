/*
 * Lists unit price editions from the licence database file, whose path LicenseDBFile supplies
 * without parameters. The four Select overloads narrow the same lookup step by step. The first
 * returns all rows, the next filters by district code, the next adds year and the last adds month.
 * Each forwards its arguments unchanged to the matching UnitPriceYearsDao overload.
 */
using System.Collections.Generic;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// ライセンスデータベースの単価版テーブルのDBライブラリです。
    /// </summary>
    public sealed class UnitPriceYearsDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// 単価版テーブルのDBライブラリのコンストラクタです。
        /// </summary>
        public UnitPriceYearsDBLibrary()
            : base(new LicenseDBFile().DatabaseFilePath)
        {
        }

        /// <summary>
        /// 単価版テーブルからリストを選択します。
        /// </summary>
        /// <returns>単価版テーブルのリスト</returns>
        public IEnumerable<UnitPriceYearsDBEntity> Select()
        {
            // With no filter, every row is returned across all districts.
            var dao = new UnitPriceYearsDao(Connection);
            return dao.Select();
        }

        /// <summary>
        /// 単価版テーブルから単価地区コードを指定してリストを選択します。
        /// </summary>
        /// <param name="unitPriceDistrictCode">単価地区コード</param>
        /// <returns>単価版テーブルのリスト</returns>
        public IEnumerable<UnitPriceYearsDBEntity> Select(string unitPriceDistrictCode)
        {
            // All four overloads share the inherited Connection, which is fixed to the licence
            // file at construction, and each builds its own DAO.
            var dao = new UnitPriceYearsDao(Connection);
            return dao.Select(unitPriceDistrictCode);
        }

        /// <summary>
        /// 単価版テーブルから単価地区コードと単価年度を指定してリストを選択します。
        /// </summary>
        /// <param name="unitPriceDistrictCode">単価地区コード</param>
        /// <param name="unitPriceYear">単価年度</param>
        /// <returns>単価版テーブルのリスト</returns>
        public IEnumerable<UnitPriceYearsDBEntity> Select(string unitPriceDistrictCode, string unitPriceYear)
        {
            // Year is a string, so it is passed exactly as given, with no trimming, padding or
            // parsing in this class.
            var dao = new UnitPriceYearsDao(Connection);
            return dao.Select(unitPriceDistrictCode, unitPriceYear);
        }

        /// <summary>
        /// 単価版テーブルから単価地区コードと単価年度と単価月を指定してリストを選択します。
        /// </summary>
        /// <param name="unitPriceDistrictCode">単価地区コード</param>
        /// <param name="unitPriceYear">単価年度</param>
        /// <param name="unitPriceMonth">単価月</param>
        /// <returns>単価版テーブルのリスト</returns>
        public IEnumerable<UnitPriceYearsDBEntity> Select(string unitPriceDistrictCode, string unitPriceYear, string unitPriceMonth)
        {
            // Month is also passed as given. For example, a month written with or without a
            // leading zero reaches the DAO unchanged, so the caller must use the stored format.
            var dao = new UnitPriceYearsDao(Connection);
            return dao.Select(unitPriceDistrictCode, unitPriceYear, unitPriceMonth);
        }
    }
}
