/*
 * Holds the logged-in administrator: code, id and name. Values are set only by the constructor, as
 * given and unchecked; DataManagerModel builds a new one on each Set call.
 */
namespace Privizo.MasterMaintenance.DataStore.Models.Components
{
    /// <summary>
    /// 管理者ユーザーモデル
    /// </summary>
    public class ManagemenetUserModel
    {
        /// <summary>
        /// 管理者ユーザーコード
        /// </summary>
        public int ManagementUserCode { get; private set; }

        /// <summary>
        /// 管理者ユーザーID
        /// </summary>
        public string ManagementUserId { get; private set; }

        /// <summary>
        /// 管理者ユーザー名
        /// </summary>
        public string ManagementUserName { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="managementUserCode">管理者ユーザーコード</param>
        /// <param name="managementUserId">管理者ユーザーID</param>
        /// <param name="managementUserName">管理者ユーザー名</param>
        public ManagemenetUserModel(int managementUserCode, string managementUserId, string managementUserName)
        {
            this.ManagementUserCode = managementUserCode;
            this.ManagementUserId = managementUserId;
            this.ManagementUserName = managementUserName;
        }
    }
}
