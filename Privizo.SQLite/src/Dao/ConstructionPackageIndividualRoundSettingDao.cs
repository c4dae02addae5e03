/*
 * Reads the individual rounding settings of one construction package; each row holds a
 * round-setting sequence, an item key and a rounding formula. The class has only a connection
 * constructor and a single read method, so it takes no transaction and writes nothing.
 */
using Dapper;
using Privizo.SQLite.Dao.Bases;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 工事パッケージ個別端数処理設定Dao
    /// </summary>
    public class ConstructionPackageIndividualRoundSettingDao : BaseDao
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public ConstructionPackageIndividualRoundSettingDao(SQLiteConnection connection) :
            base(connection)
        { }

        #endregion

        #region Select

        /// <summary>
        /// 一覧検索します
        /// </summary>
        /// <param name="constructionPackageCode">工事パッケージコード</param>
        /// <returns>DB行一覧</returns>
        public IEnumerable<ConstructionPackageIndividualRoundSettingDBEntity> SelectList(string constructionPackageCode)
        {
            StringBuilder query = new StringBuilder();

            query.Append("SELECT");
            query.Append(" MCPIRS.ConstructionPackageCode AS ConstructionPackageCode,");
            query.Append(" MCPIRS.RoundSettingSequence AS RoundSettingSequence,");
            query.Append(" MCPIRS.RoundSettingItemKey AS RoundSettingItemKey,");
            query.Append(" MCPIRS.RoundFormula AS RoundFormula");
            query.Append(" FROM M_ConstructionPackageIndividualRoundSettings MCPIRS");
            // Filters on the package code alone with no ORDER BY, so settings come back in no
            // fixed sequence order. An unknown code gives an empty sequence.
            query.Append(" WHERE MCPIRS.ConstructionPackageCode = @ConstructionPackageCode");

            var param = new
            {
                ConstructionPackageCode = constructionPackageCode,
            };

            // The rounding formula text is returned as stored; nothing here applies the rounding.
            return this.Connection.Query<ConstructionPackageIndividualRoundSettingDBEntity>(query.ToString(), param);
        }
        #endregion
    }
}
