/*
 * Reads every unit price kind to basic unit price row from the database file that
 * UnitPriceKindDBFile resolves from district code, year, month and revision. Libraries built with
 * the same four values open the same file.
 */
using System.Collections.Generic;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 単価種別-基本単価テーブルのDBです。
    /// </summary>
    public sealed class UnitPriceKindToBasicUnitPriceDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// 単価種別-基本単価テーブルのDBライブラリのコンストラクタです。
        /// </summary>
        public UnitPriceKindToBasicUnitPriceDBLibrary(
            string unitPriceDistrictCode,
            string unitPriceYear,
            string unitPriceMonth,
            short unitPriceRevision)
            : base(new UnitPriceKindDBFile(unitPriceDistrictCode, unitPriceYear, unitPriceMonth, unitPriceRevision).DatabaseFilePath)
        {
        }

        /// <summary>
        /// 単価種別-基本単価テーブルから行を選択します。
        /// </summary>
        /// <returns>単価種別-基本単価テーブルの行</returns>
        public IEnumerable<UnitPriceKindToBasicUnitPriceDBEntity> Select()
        {
            // Select takes no key, so the whole table comes back as a collection built by a
            // per-call DAO.
            var dao = new UnitPriceKindToBasicUnitPriceDao(Connection);
            return dao.Select();
        }
    }
}
