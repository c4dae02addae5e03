using Privizo.MariaDB.DBEntities.Bases;
using System.Dynamic;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 管理ユーザソルトDBエンティティクラス
    /// </summary>
    public class ManagementUserSaltDBEntity : CommonColumnDBEntity
    {
        #region プロパティ

        /// <summary>
        /// 管理ユーザコード
        /// </summary>
        public int ManagementUserCode { get; set; }

        /// <summary>
        /// ソルト
        /// </summary>
        public string Salt { get; set; }

        /// <summary>
        /// 反復回数
        /// </summary>
        public int Iteration { get; set; }

        #endregion プロパティ
    }
}
