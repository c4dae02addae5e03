using System.Collections.Generic;

namespace Privizo.Types
{
    /// <summary>
    /// ドキュメント表示部種類
    /// </summary>
    public enum DocumentViewType
    {
        /// <summary>
        /// なし
        /// </summary>
        None = 0,

        /// <summary>
        /// ホーム
        /// </summary>
        Home = 1,

        /// <summary>
        /// 積算
        /// </summary>
        Stack = 2,

        /// <summary>
        /// 経費
        /// </summary>
        Expense = 3,
    }
}
