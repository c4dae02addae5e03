/*
 * Holds the login time. Values are set only by the constructor, as given and unchecked;
 * DataManagerModel builds a new one on each Set call.
 */
namespace Privizo.MasterMaintenance.DataStore.Models.Components
{
    /// <summary>
    /// ログイン日時のモデル
    /// </summary>
    public class LoginInformationModel
    {
        /// <summary>
        /// ログイン日時
        /// </summary>
        public System.DateTime LoginTimestamp { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="loginTimestamp">ログイン日時</param>
        public LoginInformationModel(System.DateTime loginTimestamp)
        {
            this.LoginTimestamp = loginTimestamp;
        }
    }
}
