/*
 * Reads every row of the standard variant of the unit price kind to price table. The path comes
 * from UnitPriceKindDBFile, built from district code, year, month and revision, the same path the
 * other unit price kind libraries use.
 */
using System.Collections.Generic;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 単価種別-価格表(標準)テーブルのDBです。
    /// </summary>
    public sealed class UnitPriceKindToPriceTableStandardDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// 単価種別-価格表(標準)テーブルのDBライブラリのコンストラクタです。
        /// </summary>
        public UnitPriceKindToPriceTableStandardDBLibrary(
            string unitPriceDistrictCode,
            string unitPriceYear,
            string unitPriceMonth,
            short unitPriceRevision)
            : base(new UnitPriceKindDBFile(unitPriceDistrictCode, unitPriceYear, unitPriceMonth, unitPriceRevision).DatabaseFilePath)
        {
        }

        /// <summary>
        /// 単価種別-価格表(標準)テーブルから行を選択します。
        /// </summary>
        /// <returns>単価種別-価格表(標準)テーブルの行</returns>
        public IEnumerable<UnitPriceKindToPriceTableStandardDBEntity> Select()
        {
            // Only the DAO differs from UnitPriceKindToPriceTableDBLibrary, so the choice of
            // library decides which table is read.
            var dao = new UnitPriceKindToPriceTableStandardDao(Connection);
            return dao.Select();
        }
    }
}
