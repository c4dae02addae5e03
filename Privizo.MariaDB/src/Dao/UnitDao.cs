/*
 * Keeps the master list of units: it lists them in display order, appends one at the end of that
 * order, or clears the table. Replacing the list means a Delete followed by Inserts, and the
 * display numbering then restarts from 1.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 単位テーブルを取得するDaoクラスです
    /// </summary>
    public class UnitDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">MySqlの接続情報</param>
        public UnitDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// 単位テーブルを取得します
        /// </summary>
        /// <returns>単位の情報</returns>
        public IEnumerable<UnitDBEntity> Select()
        {
            var query = @"
                SELECT
                  MU.Unit,
                  MU.DisplayOrder,
                  MU.Enabled,
                  MU.UpdateUserCode,
                  MU.UpdateTimestamp
                FROM M_Units MU
                ORDER BY DisplayOrder
            ";
            return Connection.Query<UnitDBEntity>(query).ToList();
        }

        /// <summary>
        /// 単位テーブルにインサートします
        /// </summary>
        /// <param name="entity">単位テーブルにインサートする情報</param>
        /// <returns>登録した数</returns>
        public int Insert(UnitDBEntity entity)
        {
            // DisplayOrder is computed as one past the current maximum, so the first unit after a
            // Delete gets 1 and the next gets 2. UpdateTimestamp comes from the server clock
            // through NOW().
            var query = @"
                INSERT INTO M_Units
                VALUES(
                  @Unit,
                  (SELECT COALESCE(MAX(MU.DisplayOrder) + 1, 1) FROM M_Units MU),
                  @Enabled,
                  @UpdateUserCode,
                  NOW()
                )
            ";

            // The entity itself is the parameter object, so Dapper binds @Unit, @Enabled and
            // @UpdateUserCode from its properties of those names.
            return Connection.Execute(query, entity);
        }

        /// <summary>
        /// 全ての単位テーブルを削除します
        /// </summary>
        /// <returns>削除した件数</returns>
        public int Delete()
        {
            // There is no WHERE clause, so every unit row is removed.
            var query = @"DELETE FROM M_Units";

            return Connection.Execute(query);
        }
    }
}
