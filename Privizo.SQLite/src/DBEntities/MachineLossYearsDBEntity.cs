/*
 * Holds one yearly edition of the machine rental-loss data, identified by a year, a month and a
 * revision number. Year and month are stored as text in whatever form the caller supplies.
 */
namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 機械損料年度別データベースエンティティです。
    /// </summary>
    public sealed class MachineLossYearsDBEntity : BaseDBEntity
    {
        /// <summary>
        /// 機械損料年度を取得または設定します。
        /// </summary>
        /// <returns>機械損料年度</returns>
        public string MachineLossYear { get; set; }
        /// <summary>
        /// 機械損料月を取得または設定します。
        /// </summary>
        /// <returns>機械損料月</returns>
        public string MachineLossMonth { get; set; }
        /// <summary>
        /// 機械損料版数を取得または設定します。
        /// </summary>
        /// <returns>機械損料版数</returns>
        public short MachineLossRevision { get; set; }

        /// <summary>
        /// 機械損料年度別データベースエンティティを初期化します。
        /// </summary>
        public MachineLossYearsDBEntity()
        {
        }

        /// <summary>
        /// 【機械損料年度】【機械損料月】【機械損料版数】から値をセットした機械損料年度別データベースエンティティを初期化します。
        /// </summary>
        /// <param name="machineLossYear">機械損料年度</param>
        /// <param name="machineLossMonth">機械損料月</param>
        /// <param name="machineLossRevision">機械損料版数</param>
        public MachineLossYearsDBEntity(string machineLossYear, string machineLossMonth, short machineLossRevision)
        {
            // A record made with the parameterless constructor starts with null, null and 0 and is
            // filled through the setters. This constructor sets all three values at once and does
            // not validate them.
            this.MachineLossYear = machineLossYear;
            this.MachineLossMonth = machineLossMonth;
            this.MachineLossRevision = machineLossRevision;
        }
    }
}
