/*
 * Checks a management user's password against a salted PBKDF2 hash stored in MariaDB. On success,
 * it records the user and login time in the shared DataManagerModel instance.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Privizo.MariaDB.Dao;
using Privizo.MasterMaintenance.DataStore.Models;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// ログインのモデル
    /// </summary>
    public class LoginModel
    {
        /// <summary>
        /// ハッシュの長さ（バイト）
        /// </summary>
        private const int HashLength = 32;

        /// <summary>
        /// 管理ユーザーとパスワードを照合し、正しければログインユーザーを保持します。
        /// </summary>
        public bool CanLogin(string managementUserId, string password)
        {
            return ModelHelper.Read(connection =>
            {
                // An unknown user id, a missing salt row and a wrong password all end the same
                // way, with false.
                var user = new ManagementUserDao(connection).Select(managementUserId);
                if (user == null)
                {
                    return false;
                }

                var salt = new ManagementUserSaltDao(connection).Select(user.ManagementUserCode);
                if (salt == null || CreateHashedPassword(password, salt.Salt, salt.Iteration) != user.HashedPassword)
                {
                    return false;
                }

                // Session state is set only after the hash matches: user code, id and name first,
                // then the current time.
                var dataManager = DataManagerModel.GetInstance();
                dataManager.SetManagemenetUser(user.ManagementUserCode, user.ManagementUserId, user.ManagementUserName);
                dataManager.SetLoginInformation(DateTime.Now);
                return true;
            });
        }

        /// <summary>
        /// パスワードのハッシュ（PBKDF2、ソルトはUTF-8のバイト列、結果はBase64）を作成します。
        /// </summary>
        public static string CreateHashedPassword(string password, string salt, int iteration)
        {
            // This Rfc2898DeriveBytes constructor uses HMAC-SHA1, and an iteration count below 1
            // throws. A null salt hashes as an empty one. The 32 derived bytes become a
            // 44-character Base64 string, which CanLogin compares to the stored value with
            // ordinary string equality.
            using (var pbkdf2 = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(password), Encoding.UTF8.GetBytes(salt ?? string.Empty), iteration))
            {
                return Convert.ToBase64String(pbkdf2.GetBytes(HashLength));
            }
        }
    }
}
