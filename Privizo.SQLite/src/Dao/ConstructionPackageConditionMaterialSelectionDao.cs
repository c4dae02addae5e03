/*
 * Reads and bulk-inserts the material selections of a construction package in
 * M_ConstructionPackageConditionMaterialSelections. Each row links a condition and condition item
 * to a basic unit price code, with a recommendation formula, remarks and display order. SelectAll
 * returns a package's rows, and Insert writes a list under the base class's Transaction.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;

using Privizo.SQLite.Dao.Bases;
using System.Threading.Tasks;
using System.Threading;

namespace Privizo.SQLite.Dao
{
  /// <summary>
  /// 施工条件材料選択データアクセスクラス
  /// </summary>
  public class ConstructionPackageConditionMaterialSelectionDao : BaseDao
  {
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="connection"></param>
    public ConstructionPackageConditionMaterialSelectionDao(SQLiteConnection connection) : base(connection) { }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="connection"></param>
    /// <param name="transaction"></param>
    public ConstructionPackageConditionMaterialSelectionDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) { }

    /// <summary>
    /// 施工条件材料選択を取得する
    /// </summary>
    /// <param name="constructionPackageCode">施工条件パッケージコード</param>
    /// <returns>施工条件材料選択データ</returns>
    public IEnumerable<ConstructionPackageConditionMaterialSelectionDBEntity> SelectAll(string constructionPackageCode)
    {
      var sb = new StringBuilder();
      sb.Append(@"SELECT");
      sb.Append(@" ConstructionPackageCode,");
      sb.Append(@" ConditionCode,");
      sb.Append(@" ConditionItemCode,");
      sb.Append(@" BasicUnitPriceCode,");
      sb.Append(@" RecommendFormula,");
      sb.Append(@" Remarks,");
      sb.Append(@" DisplayOrder");
      sb.Append(@" FROM M_ConstructionPackageConditionMaterialSelections");
      // No ORDER BY is applied even though DisplayOrder is selected, so callers that need display
      // order must sort the rows themselves.
      sb.Append(@" WHERE ConstructionPackageCode = @ConstructionPackageCode");

      var param = new
      {
        ConstructionPackageCode = constructionPackageCode
      };

      // Returns a buffered sequence, empty for an unknown package code.
      return Connection.Query<ConstructionPackageConditionMaterialSelectionDBEntity>(sb.ToString(), param);
    }

    /// <summary>
    /// 施工条件選択Insertメソッド
    /// </summary>
    /// <param name="entities"></param>
    /// <param name="cancellationToken"></param>
    public Task<int> Insert(IList<ConstructionPackageConditionMaterialSelectionDBEntity> entities, CancellationToken cancellationToken)
    {
      // Parameters bind by position to the seven columns. Dapper executes once per entity, and the
      // task yields the total inserted rows.
      var sb = new StringBuilder();
      sb.Append(@"INSERT INTO M_ConstructionPackageConditionMaterialSelections");
      sb.Append(@" VALUES(");
      sb.Append(@" @ConstructionPackageCode,");
      sb.Append(@" @ConditionCode,");
      sb.Append(@" @ConditionItemCode,");
      sb.Append(@" @BasicUnitPriceCode,");
      sb.Append(@" @RecommendFormula,");
      sb.Append(@" @Remarks,");
      sb.Append(@" @DisplayOrder)");

      return Connection.ExecuteAsync(sb.ToString(), entities, Transaction, cancellationToken);
    }
  }
}
