/*
 * Holds the work period as entered: a month count and, when built with the five-argument
 * constructor, a calendar flag and bid, start and end dates. All of these are kept as the strings
 * given, with no parsing or checking. Values are set only by a constructor, so a change means
 * building a new model.
 */
namespace Privizo.MasterMaintenance.DataStore.Models.Components
{
    /// <summary>
    /// 工期計算モデル
    /// </summary>
    public class WorkPeriodModel
    {
        /// <summary>
        /// 工期計算(月数)プロパティ
        /// </summary>
        public string WorkPeriodMonth { get; private set; }

        /// <summary>
        /// カレンダーフラグ
        /// </summary>
        public bool IsCalender { get; private set; }

        /// <summary>
        /// 入札日プロパティ
        /// </summary>
        public string BidOpenDate { get; private set; }

        /// <summary>
        /// 契約工期(始)
        /// </summary>
        public string StartDate { get; private set; }

        /// <summary>
        /// 契約工期(終)
        /// </summary>
        public string EndDate { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="workPeriodMonth">工期計算(月数)</param>
        public WorkPeriodModel(string workPeriodMonth)
        {
            // The other properties keep their defaults: IsCalender false and the three dates null.
            this.WorkPeriodMonth = workPeriodMonth;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="workPeriodMonth">工期計算(月数)</param>
        /// <param name="bidOpenDate">入札日</param>
        public WorkPeriodModel(string workPeriodMonth, bool isCalender, string bidOpenDate, string startDate, string endDate)
        {
            // Values are taken as they come; the month count is not derived from the dates here,
            // so the caller must keep them consistent.
            this.WorkPeriodMonth = workPeriodMonth;
            this.IsCalender = isCalender;
            this.BidOpenDate = bidOpenDate;
            this.StartDate = startDate;
            this.EndDate = endDate;
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~WorkPeriodModel() { }
    }
}
