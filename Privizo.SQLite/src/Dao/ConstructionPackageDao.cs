/*
 * Reads and bulk-inserts construction package master rows: code, display code, name, kana reading,
 * alias, standard name, unit, unit-price rounding formula, document, update date, statement
 * year-month, remarks and display order. SetSelectAllSQL writes the shared SELECT and FROM part,
 * and each lookup appends its own WHERE clause, so every read returns the same thirteen columns.
 * Select by code expects a single match and returns null otherwise. The display-code and name
 * lookups return every match, and SelectAll returns the whole table. Insert writes a prepared list
 * within the constructor's transaction.
 */
using Dapper;
using Privizo.SQLite.Dao.Bases;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 工事パッケージDao
    /// </summary>
    public class ConstructionPackageDao : BaseDao
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public ConstructionPackageDao(SQLiteConnection connection) :
            base(connection)
        { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="transaction">トランザクション</param>
        public ConstructionPackageDao(SQLiteConnection connection, SQLiteTransaction transaction) :
            base(connection, transaction)
        { }

        #endregion

        #region Select ALL
        /// <summary>
        /// 全選択のクエリを設定
        /// </summary>
        /// <param name="query">クエリ</param>
        void SetSelectAllSQL(StringBuilder query)
        {
            // Leaves the builder ending right after the table name with no WHERE. Any clause a
            // caller appends must start with a space, as the lookups below do.
            query.Append("SELECT");
            query.Append(" ConstructionPackageCode,");
            query.Append(" ConstructionPackageDisplayCode,");
            query.Append(" ConstructionPackageName,");
            query.Append(" ConstructionPackageNameKana,");
            query.Append(" ConstructionPackageNameAlias,");
            query.Append(" ConstructionPackageStandardName,");
            query.Append(" Unit,");
            query.Append(" UnitPriceRoundFormula,");
            query.Append(" Document,");
            query.Append(" UpdateDate,");
            query.Append(" StatementYearMonth,");
            query.Append(" Remarks,");
            query.Append(" DisplayOrder");
            // A selected column with no property of the same name on ConstructionPackageDBEntity
            // is not mapped to anything.
            query.Append(" FROM M_ConstructionPackages");

        }
        #endregion

        #region Select

        /// <summary>
        /// 指定した行を選択します
        /// </summary>
        /// <param name="constructionPackageCode">工事パッケージコード</param>
        /// <returns>行</returns>
        public ConstructionPackageDBEntity Select(string constructionPackageCode)
        {
            var query = new StringBuilder();
            // The helper must run before the WHERE clause is appended, because it writes the
            // SELECT and FROM parts.
            this.SetSelectAllSQL(query);

            query.Append(" WHERE ConstructionPackageCode = @ConstructionPackageCode");

            var param = new
            {
                ConstructionPackageCode = constructionPackageCode,
            };

            var values = this.Connection.Query<ConstructionPackageDBEntity>(query.ToString(), param).ToList();

            // Zero rows, or several rows with the same code, both give null. Only a single match
            // is returned.
            if (values.Count != 1) return null;

            return values[0];
        }

        /// <summary>
        /// 表示コード内で検索します
        /// </summary>
        /// <param name="displayCode">表示コード</param>
        /// <returns>一覧</returns>
        public IEnumerable<ConstructionPackageDBEntity> SelectFromDisplayCode(string displayCode)
        {
            // Display codes are not assumed to be unique. Every row with an equal display code is
            // returned, in no fixed order.
            var query = new StringBuilder();
            this.SetSelectAllSQL(query);

            query.Append(" WHERE ConstructionPackageDisplayCode = @ConstructionPackageDisplayCode");

            var param = new
            {
                ConstructionPackageDisplayCode = displayCode,
            };

            return this.Connection.Query<ConstructionPackageDBEntity>(query.ToString(), param);
        }

        /// <summary>
        /// 工事パッケージ名称内で検索します
        /// </summary>
        /// <param name="name">工事パッケージ名称</param>
        /// <returns>一覧</returns>
        public IEnumerable<ConstructionPackageDBEntity> SelectFromName(string name)
        {
            var query = new StringBuilder();
            this.SetSelectAllSQL(query);

            // The = operator matches the whole name exactly, not part of it, so a substring of a
            // name finds nothing.
            query.Append(" WHERE ConstructionPackageName = @ConstructionPackageName");

            var param = new
            {
                ConstructionPackageName = name,
            };

            return this.Connection.Query<ConstructionPackageDBEntity>(query.ToString(), param);
        }

        /// <summary>
        /// 全体検索します
        /// </summary>
        /// <returns>一覧</returns>
        public IEnumerable<ConstructionPackageDBEntity> SelectAll()
        {
            var query = new StringBuilder();
            this.SetSelectAllSQL(query);

            // There is no WHERE and no ORDER BY, so every package comes back in whatever order
            // SQLite yields. Sorting by DisplayOrder is left to the caller.
            return this.Connection.Query<ConstructionPackageDBEntity>(query.ToString()).ToList();
        }

        #endregion

        #region Insert

        /// <summary>
        /// 一覧を登録します
        /// </summary>
        /// <param name="entities">一覧</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>影響を受けた行</returns>
        public Task<int> Insert(IList<ConstructionPackageDBEntity> entities, CancellationToken cancellationToken)
        {
            StringBuilder query = new StringBuilder();

            query.Append("INSERT INTO M_ConstructionPackages");
            // No column list is given, so the thirteen parameters follow the table's column order.
            query.Append(" VALUES(");
            query.Append(" @ConstructionPackageCode,");
            query.Append(" @ConstructionPackageDisplayCode,");
            query.Append(" @ConstructionPackageName,");
            query.Append(" @ConstructionPackageNameKana,");
            query.Append(" @ConstructionPackageNameAlias,");
            query.Append(" @ConstructionPackageStandardName,");
            query.Append(" @Unit,");
            query.Append(" @UnitPriceRoundFormula,");
            query.Append(" @Document,");
            query.Append(" @UpdateDate,");
            query.Append(" @StatementYearMonth,");
            query.Append(" @Remarks,");
            query.Append(" @DisplayOrder)");

            // Executes once per entity. When every insert succeeds, the summed count equals the
            // list length; an empty list gives 0.
            return this.Connection.ExecuteAsync(query.ToString(), entities, this.Transaction, cancellationToken);
        }
        #endregion
    }
}
