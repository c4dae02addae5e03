/*
 * Reads the unit price kind correction applied at site closing for one price edition, from the
 * file UnitPriceKindDBFile resolves from district code, year, month and revision. Unlike most
 * libraries here, the class is not sealed.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 単価種別-現場終了時の補正テーブルのデータベースライブラリです。
    /// </summary>
    public class UnitPriceKindToSiteClosingCorrectionDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// 単価種別-現場終了時の補正テーブルのデータベースライブラリのコンストラクタです。
        /// </summary>
        public UnitPriceKindToSiteClosingCorrectionDBLibrary(
            string unitPriceDistrictCode,
            string unitPriceYear,
            string unitPriceMonth,
            short unitPriceRevision)
            : base(new UnitPriceKindDBFile(unitPriceDistrictCode, unitPriceYear, unitPriceMonth, unitPriceRevision).DatabaseFilePath)
        {
        }

        /// <summary>
        /// 単価種別-現場終了時の補正テーブルから行を選択します。
        /// </summary>
        /// <returns>単価種別-現場終了時の補正テーブルの行</returns>
        public UnitPriceKindToSiteClosingCorrectionDBEntity Select()
        {
            // One entity comes back with no key, as with the other single-entity unit price kind
            // reads.
            var dao = new UnitPriceKindToSiteClosingCorrectionDao(Connection);
            return dao.Select();
        }
    }
}
