/*
 * Reads all rows of the unit table from the master database file, whose path MasterDBFile supplies
 * without parameters, so every instance opens the same file.
 */
using System.Collections.Generic;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 単位テーブルのDBライブラリです。
    /// </summary>
    public class UnitDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// 単位テーブルのDBライブラリのコンストラクタです。
        /// </summary>
        public UnitDBLibrary()
            : base(new MasterDBFile().DatabaseFilePath)
        {
        }

        /// <summary>
        /// 単位テーブルの行を選択します。
        /// </summary>
        /// <returns>単位テーブルの行</returns>
        public IEnumerable<UnitDBEntity> Select()
        {
            // The DAO is created fresh on each call over the inherited Connection.
            var dao = new UnitDao(Connection);
            return dao.Select();
        }
    }
}
