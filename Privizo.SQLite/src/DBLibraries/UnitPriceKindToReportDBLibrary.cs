/*
 * Reads every unit price kind to report row for one price edition from the file
 * UnitPriceKindDBFile resolves from district code, year, month and revision.
 */
using System.Collections.Generic;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 単価種別-帳票テーブルのDBです。
    /// </summary>
    public sealed class UnitPriceKindToReportDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// 単価種別-帳票テーブルのDBライブラリのコンストラクタです。
        /// </summary>
        public UnitPriceKindToReportDBLibrary(
            string unitPriceDistrictCode,
            string unitPriceYear,
            string unitPriceMonth,
            short unitPriceRevision)
            : base(new UnitPriceKindDBFile(unitPriceDistrictCode, unitPriceYear, unitPriceMonth, unitPriceRevision).DatabaseFilePath)
        {
        }

        /// <summary>
        /// 単価種別-帳票テーブルから行を選択します。
        /// </summary>
        /// <returns>単価種別-帳票テーブルの行</returns>
        public IEnumerable<UnitPriceKindToReportDBEntity> Select()
        {
            // Select takes no key, so the collection covers the whole table and any filtering is
            // left to the caller.
            var dao = new UnitPriceKindToReportDao(Connection);
            return dao.Select();
        }
    }
}
