/*
 * Reads the unit price kind to correction rate table of one price edition, choosing the file
 * through UnitPriceKindDBFile with district code, year, month and revision in that order.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 単価種別-補正率テーブルのDBです。
    /// </summary>
    public sealed class UnitPriceKindToCorrectionDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// 単価種別-補正率テーブルのDBライブラリのコンストラクタです。
        /// </summary>
        public UnitPriceKindToCorrectionDBLibrary(
            string unitPriceDistrictCode,
            string unitPriceYear,
            string unitPriceMonth,
            short unitPriceRevision)
            : base(new UnitPriceKindDBFile(unitPriceDistrictCode, unitPriceYear, unitPriceMonth, unitPriceRevision).DatabaseFilePath)
        {
        }

        /// <summary>
        /// 単価種別-補正率テーブルから行を選択します。
        /// </summary>
        /// <returns>単価種別-補正率テーブルの行</returns>
        public UnitPriceKindToCorrectionDBEntity Select()
        {
            // Unlike the collection-returning siblings, this passes no key and the DAO yields a
            // single entity for the whole file.
            var dao = new UnitPriceKindToCorrectionDao(Connection);
            return dao.Select();
        }
    }
}
