/*
 * Reads the unit price kind to stack area entity for one price edition from the file
 * UnitPriceKindDBFile resolves from district code, year, month and revision.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 単価種別-重複検査テーブルのデータベースライブラリです。
    /// </summary>
    public sealed class UnitPriceKindToStackAreaDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// 単価種別-重複検査テーブルのデータベースライブラリのコンストラクタです。
        /// </summary>
        public UnitPriceKindToStackAreaDBLibrary(
            string unitPriceDistrictCode, string unitPriceYear, string unitPriceMonth, short unitPriceRevision)
            : base(new UnitPriceKindDBFile(unitPriceDistrictCode, unitPriceYear, unitPriceMonth, unitPriceRevision).DatabaseFilePath)
        {
        }

        /// <summary>
        /// 単価種別-重複検査テーブルから行を選択します。
        /// </summary>
        /// <returns>単価種別-重複検査テーブルの行</returns>
        public UnitPriceKindToStackAreaDBEntity Select()
        {
            // The constructor takes the four values in the same order as the other unit price kind
            // libraries, with district code first, which differs from the year-first order
            // StackAreaDBFile takes.
            var dao = new UnitPriceKindToStackAreaDao(Connection);
            return dao.Select();
        }
    }
}
