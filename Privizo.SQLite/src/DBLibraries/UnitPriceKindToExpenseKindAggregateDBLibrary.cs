/*
 * Reads the unit price kind to aggregate target table of one price edition from the file
 * UnitPriceKindDBFile resolves from district code, year, month and revision.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 単価種別-割合対象テーブルのデータベースライブラリです。
    /// </summary>
    public sealed class UnitPriceKindToExpenseKindAggregateDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// 単価種別-割合対象テーブルのデータベースライブラリのコンストラクタです。
        /// </summary>
        public UnitPriceKindToExpenseKindAggregateDBLibrary(
            string unitPriceDistrictCode,
            string unitPriceYear,
            string unitPriceMonth,
            short unitPriceRevision)
            : base(new UnitPriceKindDBFile(unitPriceDistrictCode, unitPriceYear, unitPriceMonth, unitPriceRevision).DatabaseFilePath)
        {
        }

        /// <summary>
        /// 単価種別-割合対象テーブルから行を選択します。
        /// </summary>
        /// <returns>単価種別-割合対象テーブルの行</returns>
        public UnitPriceKindToExpenseKindAggregateDBEntity Select()
        {
            // No key is passed and one entity comes back, so the DAO alone decides which row of
            // the file this yields. The DAO is rebuilt on each call over the inherited Connection.
            var dao = new UnitPriceKindToExpenseKindAggregateDao(Connection);
            return dao.Select();
        }
    }
}
