using System.Data.SqlTypes;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace Privizo.TemporaryLicense.Databases
{
    /// <summary>
    /// テーブル定義クラス
    /// </summary>
    internal record struct TemporaryLicenseDbEntity
    {
        /// <summary>
        /// プロダクトキー
        /// </summary>
        public string ProductKey { get; set; }
        /// <summary>
        /// 暗号化された有効期限（開始）
        /// </summary>
        public string EncryptedStartDate { get; set; }
        /// <summary>
        /// 暗号化された期限切れ日
        /// </summary>
        public string EncryptedEndDate { get; set; }
    }
}
