/*
 * Reads every unit price kind to price table row for one price edition, locating the file through
 * UnitPriceKindDBFile with district code, year, month and revision.
 */
using System.Collections.Generic;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 単価種別-価格表テーブルのDBです。
    /// </summary>
    public sealed class UnitPriceKindToPriceTableDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// 単価種別-価格表テーブルのDBライブラリのコンストラクタです。
        /// </summary>
        public UnitPriceKindToPriceTableDBLibrary(
            string unitPriceDistrictCode,
            string unitPriceYear,
            string unitPriceMonth,
            short unitPriceRevision)
            : base(new UnitPriceKindDBFile(unitPriceDistrictCode, unitPriceYear, unitPriceMonth, unitPriceRevision).DatabaseFilePath)
        {
        }

        /// <summary>
        /// 単価種別-価格表テーブルから行を選択します。
        /// </summary>
        /// <returns>単価種別-価格表テーブルの行</returns>
        public IEnumerable<UnitPriceKindToPriceTableDBEntity> Select()
        {
            // This returns a collection. The standard price table variant lives in a separate
            // library with its own DAO, but it opens the same file when given equal arguments.
            var dao = new UnitPriceKindToPriceTableDao(Connection);
            return dao.Select();
        }
    }
}
