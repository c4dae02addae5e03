/*
 * Holds a year, month and revision. Values are set only by the constructor, as given and
 * unchecked; DataManagerModel builds a new one on each Set call.
 */
namespace Privizo.MasterMaintenance.DataStore.Models.Components
{
    /// <summary>
    /// 年次（年・月・改訂次）モデル
    /// </summary>
    public class YearsModel
    {
        /// <summary>
        /// 年号
        /// </summary>
        public string Year { get; private set; }

        /// <summary>
        /// 基準月
        /// </summary>
        public string Month { get; private set; }

        /// <summary>
        /// 改訂次
        /// </summary>
        public short Revision { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="year">年号</param>
        /// <param name="month">基準月</param>
        /// <param name="revision">改訂次</param>
        public YearsModel(string year, string month, short revision)
        {
            this.Year = year;
            this.Month = month;
            this.Revision = revision;
        }
    }
}
