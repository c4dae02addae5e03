/*
 * Reads, adds and removes rows of M_BasicUnitPriceCoefficients, the coefficients attached to one
 * base unit-price category in a given year, month and revision. Each method builds its SQL text in
 * a StringBuilder and runs it through Dapper on the Connection from BaseDao, binding values from
 * an anonymous object by property name. Select and Delete use the same four-key filter, so a
 * delete removes exactly what a select with the same arguments returns. Insert adds one row per
 * call, so replacing a category's coefficients means calling Delete first and then calling Insert
 * once for each row.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
  /// <summary>
  /// 基本単価係数データアクセスオブジェクト
  /// </summary>
  public class BasicUnitPriceCoefficientDao: BaseDao
  {
    /// <summary>
    /// Keeps no state besides the connection passed to the base class, which every statement below
    /// uses.
    /// </summary>
    public BasicUnitPriceCoefficientDao(MySqlConnection connection): base(connection)
    {
      //nop
    }

    /// <summary>
    /// 該当年度を取得する
    /// </summary>
    /// <param name="basicUnitPriceYear">基本単価年度</param>
    /// <param name="basicUnitPriceMonth">基本単価月</param>
    /// <param name="basicUnitPriceRevision">改定</param>
    /// <param name="basicUnitPriceCategoryCode">基本単価分類コード</param>
    public IEnumerable<BasicUnitPriceCoefficientDBEntity> Select(string basicUnitPriceYear, string basicUnitPriceMonth, short basicUnitPriceRevision, string basicUnitPriceCategoryCode)
    {
      // The selected column names match the properties of BasicUnitPriceCoefficientDBEntity so
      // that Dapper can map each row. A name that does not match leaves the property at its
      // default without any error.
      var builder = new StringBuilder();
      builder.Append("SELECT");
      builder.Append(" BasicUnitPriceYear,");
      builder.Append(" BasicUnitPriceMonth,");
      builder.Append(" BasicUnitPriceRevision,");
      builder.Append(" BasicUnitPriceCategoryCode,");
      builder.Append(" BasicUnitPriceCode,");
      builder.Append(" BasicUnitPriceSequence,");
      builder.Append(" CoefficientSymbol,");
      builder.Append(" CoefficientName,");
      builder.Append(" Coefficient,");
      builder.Append(" Enabled,");
      builder.Append(" UpdateUserCode,");
      builder.Append(" UpdateTimestamp");
      builder.Append(" FROM M_BasicUnitPriceCoefficients");
      // The filter narrows rows to a single category code within one year, month and revision.
      // Disabled coefficients are not filtered out.
      builder.Append(" WHERE BasicUnitPriceYear = @BasicUnitPriceYear");
      builder.Append(" AND BasicUnitPriceMonth = @BasicUnitPriceMonth");
      builder.Append(" AND BasicUnitPriceRevision = @BasicUnitPriceRevision");
      builder.Append(" AND BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode");

      // The property names here must stay identical to the @ placeholders, because Dapper matches
      // them by name when binding.
      var parameter = new
      {
        BasicUnitPriceYear = basicUnitPriceYear,
        BasicUnitPriceMonth = basicUnitPriceMonth,
        BasicUnitPriceRevision = basicUnitPriceRevision,
        BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode
      };

      // The result is materialized with ToArray and is empty when no row matches. With no ORDER
      // BY, the database decides the row order.
      return Connection.Query<BasicUnitPriceCoefficientDBEntity>(builder.ToString(), parameter).ToArray();
    }

    /// <summary>
    /// 基本単価係数を登録する
    /// </summary>
    /// <param name="entity">登録する内容</param>
    /// <returns>影響を受けた行数</returns>
    public int Insert(BasicUnitPriceCoefficientDBEntity entity)
    {
      // The column list fixes which placeholder fills which column, so both lists must keep the
      // same order and the same count of twelve.
      var builder = new StringBuilder();
      builder.Append("INSERT INTO M_BasicUnitPriceCoefficients(");
      builder.Append(" BasicUnitPriceYear,");
      builder.Append(" BasicUnitPriceMonth,");
      builder.Append(" BasicUnitPriceRevision,");
      builder.Append(" BasicUnitPriceCategoryCode,");
      builder.Append(" BasicUnitPriceCode,");
      builder.Append(" BasicUnitPriceSequence,");
      builder.Append(" CoefficientSymbol,");
      builder.Append(" CoefficientName,");
      builder.Append(" Coefficient,");
      builder.Append(" Enabled,");
      builder.Append(" UpdateUserCode,");
      builder.Append(" UpdateTimestamp) ");
      builder.Append(" VALUES (");
      builder.Append(" @BasicUnitPriceYear,");
      builder.Append(" @BasicUnitPriceMonth,");
      builder.Append(" @BasicUnitPriceRevision,");
      builder.Append(" @BasicUnitPriceCategoryCode,");
      builder.Append(" @BasicUnitPriceCode,");
      builder.Append(" @BasicUnitPriceSequence,");
      builder.Append(" @CoefficientSymbol,");
      builder.Append(" @CoefficientName,");
      builder.Append(" @Coefficient,");
      builder.Append(" @Enabled,");
      builder.Append(" @UpdateUserCode,");
      builder.Append(" @UpdateTimestamp)");

      // All values, including Enabled, UpdateUserCode and UpdateTimestamp, come from the entity,
      // so the caller is responsible for setting the audit fields before inserting.
      var parameter = new
      {
        BasicUnitPriceYear = entity.BasicUnitPriceYear,
        BasicUnitPriceMonth = entity.BasicUnitPriceMonth,
        BasicUnitPriceRevision = entity.BasicUnitPriceRevision,
        BasicUnitPriceCategoryCode = entity.BasicUnitPriceCategoryCode,
        BasicUnitPriceCode = entity.BasicUnitPriceCode,
        BasicUnitPriceSequence = entity.BasicUnitPriceSequence,
        CoefficientSymbol = entity.CoefficientSymbol,
        CoefficientName = entity.CoefficientName,
        Coefficient = entity.Coefficient,
        Enabled = entity.Enabled,
        UpdateUserCode = entity.UpdateUserCode,
        UpdateTimestamp = entity.UpdateTimestamp
      };
      // Returns 1 for the inserted row; a constraint violation is raised as an exception from the
      // driver rather than returned as 0.
      return Connection.Execute(builder.ToString(), parameter);
    }

    /// <summary>
    /// 各年度の基本単価分類に紐づく係数を削除します
    /// </summary>
    /// <param name="basicUnitPriceYear">基本単価年度</param>
    /// <param name="basicUnitPriceMonth">基本単価月</param>
    /// <param name="basicUnitPriceRevision">改訂</param>
    /// <param name="basicUnitPriceCategoryCode">基本単価分類コード</param>
    /// <returns>影響を受けた行数</returns>
    public int Delete(string basicUnitPriceYear, string basicUnitPriceMonth, short basicUnitPriceRevision, string basicUnitPriceCategoryCode)
    {
      // Deletes by the same four keys as Select, regardless of the Enabled flag.
      var builder = new StringBuilder();
      builder.Append("DELETE FROM M_BasicUnitPriceCoefficients");
      builder.Append(" WHERE BasicUnitPriceYear = @BasicUnitPriceYear");
      builder.Append(" AND BasicUnitPriceMonth = @BasicUnitPriceMonth");
      builder.Append(" AND BasicUnitPriceRevision = @BasicUnitPriceRevision");
      builder.Append(" AND BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode");

      var parameter = new
      {
        BasicUnitPriceYear = basicUnitPriceYear,
        BasicUnitPriceMonth = basicUnitPriceMonth,
        BasicUnitPriceRevision = basicUnitPriceRevision,
        BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode
      };
      // Returns the count of deleted rows; 0 means the category had no coefficients for that year,
      // month and revision.
      return Connection.Execute(builder.ToString(), parameter);
    }
  }
}
