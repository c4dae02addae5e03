/*
 * Reads all unit price kind to expense group rows for one price edition from the file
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
    /// 単価種別-費目グループテーブルのDBライブラリです。
    /// </summary>
    public sealed class UnitPriceKindToExpenseKindDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// 単価種別-費目グループテーブルのDBライブラリのコンストラクタです。
        /// </summary>
        public UnitPriceKindToExpenseKindDBLibrary(
            string unitPriceDistrictCode,
            string unitPriceYear,
            string unitPriceMonth,
            short unitPriceRevision)
            : base(new UnitPriceKindDBFile(unitPriceDistrictCode, unitPriceYear, unitPriceMonth, unitPriceRevision).DatabaseFilePath)
        {
        }

        /// <summary>
        /// 単価種別-費目グループテーブルから行を選択します。
        /// </summary>
        /// <returns>単価種別-費目グループテーブルの行</returns>
        public IEnumerable<UnitPriceKindToExpenseKindDBEntity> Select()
        {
            // The whole table comes back as a collection. A fresh DAO is made over the inherited
            // Connection on every call, so repeated calls repeat the DAO query.
            var dao = new UnitPriceKindToExpenseKindDao(Connection);
            return dao.Select();
        }
    }
}
