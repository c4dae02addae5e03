/*
 * Reads, appends and removes rows of M_BasicUnitPriceCategories, scoped to one unit-price year,
 * month and revision. Each method builds its SQL in a StringBuilder and runs it through Dapper on
 * the inherited Connection. Insert numbers DisplayOrder per year, month and revision set, and
 * Select returns that set's enabled rows in that order. Delete clears the whole set at once. Its
 * SQL touches only this table, while coefficient and addition-rate rows are removed through their
 * own Delete calls.
 */
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;

namespace Privizo.MariaDB.Dao
{
  /// <summary>
  /// 基本単価分類データアクセスオブジェクト
  /// </summary>
  public sealed class BasicUnitPriceCategoryDao: BaseDao
  {
    public BasicUnitPriceCategoryDao(MySqlConnection connection): base(connection)
    {
      //nop
    }

    /// <summary>
    /// 基本単価分類情報を取得する
    /// </summary>
    /// <param name="basicUnitPriceYear">単価年度</param>
    /// <param name="basicUnitPriceMonth">単価月</param>
    /// <param name="basicUnitPriceRevision">改定</param>
    public List<BasicUnitPriceCategoryDBEntity> Select(string basicUnitPriceYear, string basicUnitPriceMonth, short basicUnitPriceRevision)
    {
      var builder = new StringBuilder();

      builder.Append("SELECT");
      builder.Append(" MBUPC.BasicUnitPriceYear AS BasicUnitPriceYear,");
      builder.Append(" MBUPC.BasicUnitPriceMonth AS BasicUnitPriceMonth,");
      builder.Append(" MBUPC.BasicUnitPriceRevision AS BasicUnitPriceRevision,");
      builder.Append(" MBUPC.BasicUnitPriceCategoryCode AS BasicUnitPriceCategoryCode,");
      builder.Append(" MBUPC.BasicUnitPriceCategoryName AS BasicUnitPriceCategoryName,");
      builder.Append(" MBUPC.DisplayOrder AS DisplayOrder,");
      builder.Append(" MBUPC.Enabled AS Enabled,");
      builder.Append(" MBUPC.UpdateUserCode AS UpdateUserCode,");
      builder.Append(" MBUPC.UpdateTimestamp AS UpdateTimestamp");

      builder.Append(" FROM M_BasicUnitPriceCategories MBUPC");

      // Only enabled categories are returned, unlike the coefficient and addition-rate selects,
      // which also return disabled rows.
      builder.Append(" WHERE MBUPC.Enabled = True");
      builder.Append(" AND MBUPC.BasicUnitPriceRevision = @BasicUnitPriceRevision");
      builder.Append(" AND MBUPC.BasicUnitPriceMonth = @BasicUnitPriceMonth");
      builder.Append(" AND MBUPC.BasicUnitPriceYear = @BasicUnitPriceYear");

      builder.Append(" ORDER BY MBUPC.DisplayOrder");

      var parameter = new
      {
        BasicUnitPriceRevision = basicUnitPriceRevision,
        BasicUnitPriceMonth = basicUnitPriceMonth,
        BasicUnitPriceYear = basicUnitPriceYear
      };

      // ToList reads every row before returning, so the List is empty, not null, when the set has
      // no enabled categories.
      return Connection.Query<BasicUnitPriceCategoryDBEntity>(builder.ToString(), parameter).ToList();
    }

    /// <summary>
    /// 基本単価分類を登録する
    /// </summary>
    /// <param name="entity">登録したい内容</param>
    /// <returns>影響を受けた行数</returns>
    public int Insert(BasicUnitPriceCategoryDBEntity entity)
    {
      var builder = new StringBuilder();

      // No column list is given, so the placeholders must stay in the table's column order, with
      // the DisplayOrder subquery in sixth position.
      builder.Append("INSERT INTO M_BasicUnitPriceCategories");
      builder.Append(" VALUES(");
      builder.Append(" @BasicUnitPriceYear,");
      builder.Append(" @BasicUnitPriceMonth,");
      builder.Append(" @BasicUnitPriceRevision,");
      builder.Append(" @BasicUnitPriceCategoryCode,");
      builder.Append(" @BasicUnitPriceCategoryName,");

      builder.Append(" (SELECT");
      // Numbering restarts for each year, month and revision. With orders 1 and 2 already in one
      // revision the new category gets 3, while the first category of a new revision gets 1
      // because MAX over no rows is NULL and COALESCE turns that into 1.
      builder.Append(" COALESCE(MAX(MBUPC.DisplayOrder) + 1, 1) AS DisplayOrder");
      builder.Append(" FROM M_BasicUnitPriceCategories MBUPC");
      builder.Append(" WHERE MBUPC.BasicUnitPriceRevision = @BasicUnitPriceRevision");
      builder.Append(" AND MBUPC.BasicUnitPriceMonth = @BasicUnitPriceMonth");
      builder.Append(" AND MBUPC.BasicUnitPriceYear = @BasicUnitPriceYear),");

      builder.Append(" @Enabled,");
      builder.Append(" @UpdateUserCode,");
      builder.Append(" @UpdateTimestamp)");

      // The subquery reuses the same year, month and revision placeholders, so the entity's key
      // values also pick the DisplayOrder scope.
      var parameter = new
      {
        BasicUnitPriceYear = entity.BasicUnitPriceYear,
        BasicUnitPriceMonth = entity.BasicUnitPriceMonth,
        BasicUnitPriceRevision = entity.BasicUnitPriceRevision,
        BasicUnitPriceCategoryCode = entity.BasicUnitPriceCategoryCode,
        BasicUnitPriceCategoryName = entity.BasicUnitPriceCategoryName,
        Enabled = entity.Enabled,
        UpdateUserCode = entity.UpdateUserCode,
        UpdateTimestamp = entity.UpdateTimestamp,
      };

      return Connection.Execute(builder.ToString(), parameter);
    }

    /// <summary>
    /// 各年度の基本単価分類を削除する
    /// </summary>
    /// <param name="basicUnitPriceYear">単価年度</param>
    /// <param name="basicUnitPriceMonth">単価月</param>
    /// <param name="basicUnitPriceRevision">単価改訂</param>
    /// <returns>影響を受けた行数</returns>
    public int Delete(string basicUnitPriceYear, string basicUnitPriceMonth, short basicUnitPriceRevision)
    {
      var builder = new StringBuilder();

      // Removes every category of the given year, month and revision, disabled ones included, so a
      // rewrite of the set must call this before re-inserting.
      builder.Append("DELETE FROM M_BasicUnitPriceCategories");
      builder.Append(" WHERE BasicUnitPriceRevision = @BasicUnitPriceRevision");
      builder.Append(" AND BasicUnitPriceMonth = @BasicUnitPriceMonth");
      builder.Append(" AND BasicUnitPriceYear = @BasicUnitPriceYear");

      var parameter = new
      {
        BasicUnitPriceYear = basicUnitPriceYear,
        BasicUnitPriceMonth = basicUnitPriceMonth,
        BasicUnitPriceRevision = basicUnitPriceRevision
      };

      // Returns the number of rows deleted, or 0 when the set has no categories.
      return Connection.Execute(builder.ToString(), parameter);
    }
  }
}
