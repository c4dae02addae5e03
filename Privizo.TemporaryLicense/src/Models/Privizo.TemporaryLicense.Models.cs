using System;

namespace Privizo.TemporaryLicense.Models
{
    /// <summary>
    /// 不正な有効期限付きライセンスファイルの例外
    /// </summary>
    public class IllegalTemporaryLicenseFileException : Exception
    {
        /// <summary>
        /// ライセンスファイルが破損しているのでエラー
        /// </summary>
        /// <param name="message">メッセージ</param>
        public IllegalTemporaryLicenseFileException(string message) : base(message) { }

        /// <summary>
        /// ライセンスファイルが破損しているのでエラー
        /// </summary>
        /// <param name="message">メッセージ</param>
        /// <param name="innerException">破損箇所の内部例外</param>
        public IllegalTemporaryLicenseFileException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// 不正な有効期限付きライセンスの例外
    /// </summary>
    public class IllegalTemporaryLicenseDataException : Exception
    {
        /// <summary>
        /// ライセンスファイルが破損しているのでエラー
        /// </summary>
        /// <param name="message">メッセージ</param>
        public IllegalTemporaryLicenseDataException(string message) : base(message) { }

        /// <summary>
        /// ライセンスが破損しているのでエラー
        /// </summary>
        /// <param name="message">メッセージ</param>
        /// <param name="innerException">破損箇所の内部例外</param>
        public IllegalTemporaryLicenseDataException(string message, Exception innerException) : base(message, innerException) { }
    }
}
