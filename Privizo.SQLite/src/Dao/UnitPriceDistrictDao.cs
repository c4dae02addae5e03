/*
 * Manages pricing districts in M_UnitPriceDistricts. SelectList returns the districts linked to
 * one ordering body through C_OrderersToUnitPriceDistricts, Select looks up one district by code,
 * and Upsert writes a district. Upsert tries an UPDATE keyed on the district code first and only
 * INSERTs when no row matched, and a new row is placed after the current highest DisplayOrder. The
 * reads pass no transaction, while both writes use the Transaction given to the constructor, so an
 * upsert built with the transactional constructor commits or rolls back with the caller's other
 * writes.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

using Dapper;

using Privizo.SQLite.Dao.Bases;
using Privizo.SQLite.DBEntities;

namespace Privizo.SQLite.Dao
{
    public sealed class UnitPriceDistrictDao : BaseDao {
        /// <summary>
        /// コンストラクタです。
        /// <para>ライフタイム：トランザクションを伴わない場合</para>
        /// </summary>
        /// <param name="connection">接続情報</param>
        public UnitPriceDistrictDao(SQLiteConnection connection) : base(connection) {
        }

        /// <summary>
        /// コンストラクタです。
        /// <para>ライフタイム：トランザクション内の場合</para>
        /// </summary>
        /// <param name="connection">接続情報</param>
        /// <param name="transaction">トランザクション情報</param>
        public UnitPriceDistrictDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) {
        }

        /// <summary>
        /// 発注者情報に紐づく積算地区情報を全て取得する。
        /// </summary>
        /// <param name="ordererCode">発注者情報</param>
        /// <returns><see cref="UnitPriceDistrictDBEntity"/>のリスト</returns>
        public IEnumerable<UnitPriceDistrictDBEntity> SelectList(string ordererCode) {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" MUPD.UnitPriceDistrictCode AS UnitPriceDistrictCode,");
            query.Append(" MUPD.UnitPriceDistrictName AS UnitPriceDistrictName,");
            query.Append(" MUPD.DisplayOrder AS DisplayOrder");
            query.Append(" FROM M_UnitPriceDistricts MUPD");
            // The orderer filter sits in the join condition; with an inner join this drops every
            // district that has no link row for that orderer, exactly as a WHERE clause would.
            query.Append(" INNER JOIN C_OrderersToUnitPriceDistricts COTUPD");
            query.Append(" ON COTUPD.UnitPriceDistrictCode = MUPD.UnitPriceDistrictCode");
            // A null ordererCode makes this comparison never true in SQL, so the result is empty
            // rather than all districts.
            query.Append(" AND COTUPD.OrdererCode = @OrdererCode");
            // Districts come back in ascending DisplayOrder, the same order that Insert extends.
            query.Append(" ORDER BY MUPD.DisplayOrder");

            var param = new {
                OrdererCode = ordererCode
            };

            // An unknown orderer, or one with no linked districts, yields an empty sequence, not
            // null.
            return Connection.Query<UnitPriceDistrictDBEntity>(query.ToString(), param);
        }

        /// <summary>
        /// 積算地区情報を取得する。
        /// <para>一意の積算地区情報が無い場合は <c>null</c> を返却する。</para>
        /// </summary>
        /// <param name="unitPriceDistrictCode">積算地区情報のコード</param>
        /// <returns><see cref="UnitPriceDistrictDBEntity"/></returns>
        public UnitPriceDistrictDBEntity Select(string unitPriceDistrictCode) {
            StringBuilder query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" MUPD.UnitPriceDistrictCode AS UnitPriceDistrictCode,");
            query.Append(" MUPD.UnitPriceDistrictName AS UnitPriceDistrictName,");
            query.Append(" MUPD.DisplayOrder AS DisplayOrder");
            query.Append(" FROM M_UnitPriceDistricts MUPD");
            // Matches on the district code alone; the orderer links play no part in this lookup.
            query.Append(" WHERE MUPD.UnitPriceDistrictCode = @UnitPriceDistrictCode");

            var param = new {
                UnitPriceDistrictCode = unitPriceDistrictCode
            };

            var result = Connection.Query<UnitPriceDistrictDBEntity>(query.ToString(), param);

            // Both zero rows and more than one row give null, so callers cannot tell a missing
            // code from a duplicated one; Count() walks the already buffered list and does not
            // query again.
            if(result.Count() != 1) {
                // 一意の積算地区情報が取得できない場合は、nullを返却
                return null;
            }

            // Only reached with exactly one row, so this always returns that row.
            return result.FirstOrDefault();
        }

        /// <summary>
        /// 積算地区マスターの情報を更新する。
        /// <para>既存情報が無い場合は新規で登録を行う。</para>
        /// </summary>
        /// <param name="entity"><see cref="UnitPriceDistrictDBEntity"/></param>
        public void Upsert(UnitPriceDistrictDBEntity entity) {
            // The update runs first, and its affected-row count decides whether an insert is
            // needed.
            var affected = Update(entity);

            // 0 means no row has this code yet. When a row already exists, only its name changes
            // and its DisplayOrder stays as it was.
            if(affected == 0) {
                Insert(entity);
            }
        }

        #region Private

        /// <summary>
        /// 積算地区マスターの情報を挿入します。
        /// </summary>
        /// <param name="entity"><see cref="UnitPriceDistrictDBEntity"/></param>
        /// <returns>クエリの影響数</returns>
        private int Insert(UnitPriceDistrictDBEntity entity) {
            StringBuilder query = new StringBuilder();
            query.Append("INSERT INTO M_UnitPriceDistricts");
            // Positional VALUES: the table's columns must be code, name and display order, in that
            // order.
            query.Append(" VALUES");
            query.Append(" (@UnitPriceDistrictCode,");
            query.Append(" @UnitPriceDistrictName,");
            // DisplayOrder is computed from the table and ignores the entity's own value: with
            // existing orders 1, 2 and 5, the new row gets 6.
            query.Append(" (SELECT");
            // On an empty table MAX returns NULL and NULL + 1 stays NULL, so COALESCE falls back
            // to 1 for the first district.
            query.Append(" COALESCE(MAX(MUPD.DisplayOrder) + 1, 1) AS DisplayOrder");
            query.Append(" FROM M_UnitPriceDistricts MUPD))");

            return Connection.Execute(query.ToString(), entity, Transaction);
        }

        /// <summary>
        /// 積算地区マスターの情報を更新します。
        /// </summary>
        /// <param name="entity"><see cref="UnitPriceDistrictDBEntity"/></param>
        /// <returns>クエリの影響数</returns>
        private int Update(UnitPriceDistrictDBEntity entity) {
            StringBuilder query = new StringBuilder();
            query.Append("UPDATE M_UnitPriceDistricts");
            // Setting the code to the same value it is matched on leaves the code unchanged, so in
            // effect only the name is updated.
            query.Append(" SET UnitPriceDistrictCode = @UnitPriceDistrictCode,");
            query.Append(" UnitPriceDistrictName = @UnitPriceDistrictName");
            query.Append(" WHERE UnitPriceDistrictCode = @UnitPriceDistrictCode");

            return Connection.Execute(query.ToString(), entity, Transaction);
        }

        #endregion
    }
}
