/*
 * Holds an immutable start and end time for a temporary license, built by the reader from the
 * decrypted stored dates.
 */
using System;

namespace Privizo.TemporaryLicense.Databases
{
    /// <summary>
    /// 一時ライセンスの有効期限をもつデータです。
    /// </summary>
    public class TemporaryLicenseTerm
    {
        #region プロパティ

        /// <summary>
        /// 有効開始日時。
        /// </summary>
        public DateTime StartDate { get; }

        /// <summary>
        /// 有効終了日時。
        /// </summary>
        public DateTime EndDate { get; }

        #endregion プロパティ

        #region メソッド

        /// <summary>
        /// Both values are stored as given, and nothing checks that the start comes before the end.
        /// </summary>
        public TemporaryLicenseTerm(DateTime startDate, DateTime endDate)
        {
            this.StartDate = startDate;
            this.EndDate = endDate;
        }

        #endregion メソッド
    }
}
