/*
 * Reads, appends and wholly clears the M_BasicUnitPriceAggregates table, whose rows are not keyed
 * by year. Select returns every row in display order. Insert gives each new row the next display
 * order after the current maximum. Delete removes all rows.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
  /// <summary>
  /// 基本単価集計データアクセスオブジェクト
  /// </summary>
  public sealed class BasicUnitPriceAggregateDao: BaseDao
  {
    public BasicUnitPriceAggregateDao(MySqlConnection connection): base(connection)
    {
      //nop
    }

    /// <summary>
    /// 取得します
    /// </summary>
    public IEnumerable<DBEntities.BasicUnitPriceAggregateDBEntity> Select()
    {
      var builder = new StringBuilder();
      builder.Append("SELECT");
      builder.Append(" MBUPA.BasicUnitPriceAggregateCategoryCode AS BasicUnitPriceAggregateCategoryCode,");
      builder.Append(" MBUPA.BasicUnitPriceAggregateCategoryName AS BasicUnitPriceAggregateCategoryName,");
      builder.Append(" MBUPA.BasicUnitPriceType AS BasicUnitPriceType,");
      builder.Append(" MBUPA.DisplayOrder AS DisplayOrder,");
      builder.Append(" MBUPA.Enabled AS Enabled,");
      builder.Append(" MBUPA.UpdateUserCode AS UpdateUserCode,");
      builder.Append(" MBUPA.UpdateTimestamp AS UpdateTimestamp");
      builder.Append(" FROM M_BasicUnitPriceAggregates MBUPA");
      builder.Append(" ORDER BY MBUPA.DisplayOrder");

      // Disabled rows are included, because the query has no WHERE clause.
      return Connection.Query<DBEntities.BasicUnitPriceAggregateDBEntity>(builder.ToString());
    }

    /// <summary>
    /// 基本単価集計を登録する
    /// </summary>
    public int Insert(DBEntities.BasicUnitPriceAggregateDBEntity entity)
    {
      // No column list is given, so the values must follow the table's own column order. The
      // fourth value, DisplayOrder, is computed by the subquery rather than taken from the entity.
      var builder = new StringBuilder();
      builder.Append("INSERT INTO M_BasicUnitPriceAggregates");
      builder.Append(" VALUES(");
      builder.Append(" @BasicUnitPriceAggregateCategoryCode,");
      builder.Append(" @BasicUnitPriceAggregateCategoryName,");
      builder.Append(" @BasicUnitPriceType,");
      builder.Append(" (SELECT");
      // Picks one past the largest existing order, or 1 when the table is empty and MAX yields
      // NULL. For example, with orders 1, 2 and 5 present the new row gets 6.
      builder.Append(" COALESCE(MAX(MBUPA.DisplayOrder) + 1, 1) AS DisplayOrder");
      builder.Append(" FROM M_BasicUnitPriceAggregates MBUPA),");
      builder.Append(" @Enabled,");
      builder.Append(" @UpdateUserCode,");
      builder.Append(" @UpdateTimestamp)");

      var parameter = new
      {
        BasicUnitPriceAggregateCategoryCode = entity.BasicUnitPriceAggregateCategoryCode,
        BasicUnitPriceAggregateCategoryName = entity.BasicUnitPriceAggregateCategoryName,
        BasicUnitPriceType = entity.BasicUnitPriceType,
        Enabled = entity.Enabled,
        UpdateUserCode = entity.UpdateUserCode,
        UpdateTimestamp = entity.UpdateTimestamp
      };

      return Connection.Execute(builder.ToString(), parameter);
    }

    /// <summary>
    /// 基本単価集計全削除
    /// </summary>
    public int Delete()
    {
      var builder = new StringBuilder();
      // Has no WHERE clause, so every aggregate row is deleted; the return value is the number
      // removed.
      builder.Append("DELETE FROM M_BasicUnitPriceAggregates");

      return Connection.Execute(builder.ToString());
    }
  }
}
