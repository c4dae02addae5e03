/*
 * Reads the unit price kind to machine loss entity for one price edition from the file
 * UnitPriceKindDBFile resolves from district code, year, month and revision.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 単価種別-機械損料のDBです。
    /// </summary>
    public sealed class UnitPriceKindToMachineLossDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// 単価種別-機械損料のDBライブラリのコンストラクタです。
        /// </summary>
        public UnitPriceKindToMachineLossDBLibrary(
            string unitPriceDistrictCode,
            string unitPriceYear,
            string unitPriceMonth,
            short unitPriceRevision)
            : base(new UnitPriceKindDBFile(unitPriceDistrictCode, unitPriceYear, unitPriceMonth, unitPriceRevision).DatabaseFilePath)
        {
        }

        /// <summary>
        /// 単価種別-機械損料テーブルから行を選択します。
        /// </summary>
        /// <returns>単価種別-機械損料テーブルの行</returns>
        public UnitPriceKindToMachineLossDBEntity Select()
        {
            // No key is taken and one entity is returned, so the DAO alone decides which row of
            // the file this yields.
            var dao = new UnitPriceKindToMachineLossDao(Connection);
            return dao.Select();
        }
    }
}
