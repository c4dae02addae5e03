/*
 * Holds one process-wide instance that carries the session's settings between screens: the
 * administrator, login time, project name, unit-price and expense conditions, base year, work
 * period and the chosen expense condition items. Callers reach it through GetInstance, which
 * creates it lazily under a lock, and then call the Set methods. Each Set method replaces the
 * stored property with a newly built model rather than editing the old one. Properties stay null
 * until their setter runs, except the project name, which starts as a default text, and the
 * expense condition list, which exists from the start and is filled in place.
 */
using System;
using Privizo.MasterMaintenance.DataStore.Models.Components;

namespace Privizo.MasterMaintenance.DataStore.Models
{
    /// <summary>
    /// DataManagerModel
    /// </summary>
    public class DataManagerModel
    {
        #region フィールド

        /// <summary>
        /// 静的自身変数
        /// </summary>
        private static DataManagerModel _self = null;

        /// <summary>
        /// インスタンス生成用ロックオブジェクト
        /// </summary>
        private static readonly object _lockObject = new object();

        #endregion

        #region プロパティ

        /// <summary>
        /// 管理者ユーザー情報
        /// </summary>
        public ManagemenetUserModel ManagemenetUser { get; private set; }

        /// <summary>
        /// 管理者ユーザーコード
        /// </summary>
        public static int ManagementUserCode
        {
            get
            {
                // Reads through the shared instance, so SetManagemenetUser must have run first;
                // until then ManagemenetUser is null and this getter throws
                // NullReferenceException.
                return GetInstance().ManagemenetUser.ManagementUserCode;
            }
        }

        /// <summary>
        /// 工事名称情報
        /// </summary>
        public string ConstructionName { get; private set; } = "名称未設定";

        /// <summary>
        /// ログイン日時のモデル
        /// </summary>
        public LoginInformationModel LoginInformation { get; private set; }

        /// <summary>
        /// 施工条件
        /// </summary>
        public UnitPriceKindModel UnitPriceKind { get; private set; } = null;

        /// <summary>
        /// 経費条件基準年次
        /// </summary>
        public YearsModel ExpenseKindYears { get; private set; } = null;

        /// <summary>
        /// 経費条件分類
        /// </summary>
        public ExpenseKindModel ExpenseKind { get; private set; } = null;

        /// <summary>
        /// 工期設定
        /// </summary>
        public WorkPeriodModel WorkPeriod { get; private set; }

        /// <summary>
        /// 選択された経費リストの確定後格納用モデル
        /// </summary>
        public ExpenseKindConditionListModel ExpenseKindCondition { get; private set; } = new ExpenseKindConditionListModel();

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private DataManagerModel() {}

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~DataManagerModel() { }

        #endregion

        #region メソッド

        /// <summary>
        /// インスタンスを取得
        /// </summary>
        /// <returns></returns>
        public static DataManagerModel GetInstance()
        {
            // Checks without the lock first so that calls made after the instance exists skip
            // locking entirely; only the earliest calls pay for the lock.
            if (_self == null)
            {
                // Serializes creation so that two threads arriving together before the instance
                // exists cannot each build one.
                lock (_lockObject)
                {
                    // Full fence so that the re-read of _self below cannot be reordered ahead of
                    // this point.
                    System.Threading.Thread.MemoryBarrier();

                    // Re-checks inside the lock: a thread that waited here while another created
                    // the instance must reuse that one, since replacing it would discard any state
                    // already set on it.
                    if (_self == null)
                    {
                        _self = new DataManagerModel();
                    }
                }
            }

            // Every caller gets the same object, so values set through any reference are seen by
            // all callers of GetInstance.
            return _self;
        }

        /// <summary>
        /// 管理者ユーザー設定
        /// </summary>
        /// <param name="managementUserCode">管理者ユーザーコード</param>
        /// <param name="managementUserId">管理者ユーザーID</param>
        /// <param name="managementUserName">管理者ユーザー名</param>
        public void SetManagemenetUser(int managementUserCode, string managementUserId, string managementUserName)
        {
            // Builds a new user model on each call; a later call replaces the earlier one as a
            // whole, and ManagementUserCode then returns the new code.
            ManagemenetUser = new ManagemenetUserModel(managementUserCode, managementUserId, managementUserName);
        }

        /// <summary>
        /// ログイン日時設定
        /// </summary>
        /// <param name="loginTimestamp"></param>
        public void SetLoginInformation(DateTime loginTimestamp)
        {
            LoginInformation = new LoginInformationModel(loginTimestamp);
        }

        /// <summary>
        /// 工事名称を更新する。
        /// </summary>
        /// <param name="constructionName">工事名称</param>
        public void SetConstructionName(string constructionName)
        {
            // Stored as given with no check, so a null or empty name also replaces the default.
            ConstructionName = constructionName;
        }

        /// <summary>
        /// 施工条件設定
        /// </summary>
        /// <param name="projectKindCode">工事種別コード</param>
        /// <param name="licenseDistrictCode">契約管轄区分コード</param>
        /// <param name="ordererCode">発注者コード</param>
        /// <param name="unitPriceDistrictCode">単価地区区分コード</param>
        /// <param name="unitPriceDistrictYear">単価地区年号</param>
        /// <param name="unitPriceDistrictMonth">単価地区基準月</param>
        /// <param name="unitPriceDistrictRevision">単価地区改訂次</param>
        public void SetUnitPriceKind(
            int projectKindCode,
            int licenseDistrictCode,
            int ordererCode,
            int unitPriceDistrictCode,
            string unitPriceDistrictYear,
            string unitPriceDistrictMonth,
            short unitPriceDistrictRevision)
        {
            // All seven values are replaced together; changing one of them means passing the other
            // six again.
            UnitPriceKind = new UnitPriceKindModel(projectKindCode, licenseDistrictCode, ordererCode, unitPriceDistrictCode, unitPriceDistrictYear, unitPriceDistrictMonth, unitPriceDistrictRevision);
        }

        /// <summary>
        /// 経費基準年号設定
        /// </summary>
        /// <param name="expenseKindYear">経費基準年号</param>
        /// <param name="expenseKindMonth">経費基準月</param>
        /// <param name="expenseKindRevision">経費基準改訂次</param>
        public void SetExpenseKindYears(string expenseKindYear, string expenseKindMonth, short expenseKindRevision)
        {
            ExpenseKindYears = new YearsModel(expenseKindYear, expenseKindMonth, expenseKindRevision);
        }

        /// <summary>
        /// 経費分類設定
        /// </summary>
        /// <param name="expenseKindCategoryCode">経費分類区分コード</param>
        /// <param name="expenseKindInternalCode">経費内訳分類コード</param>
        /// <param name="expenseKindName">経費名称</param>
        /// <param name="expenseKindStandardName">経費標準名称</param>
        public void SetExpenseKind(
            long expenseKindCategoryCode,
            string expenseKindInternalCode,
            string expenseKindName,
            string expenseKindStandardName)
        {
            // Replaces the whole classification; ExpenseKindCondition is not touched here, so
            // previously chosen items stay until the list is cleared.
            ExpenseKind = new ExpenseKindModel(expenseKindCategoryCode, expenseKindInternalCode, expenseKindName, expenseKindStandardName);
        }

        /// <summary>
        /// 工期設定
        /// </summary>
        /// <param name="workPeriodMonth"></param>
        public void SetWorkPeriod(string workPeriodMonth)
        {
            // Uses the one-argument WorkPeriodModel constructor, so the stored model has
            // IsCalender false and null dates.
            WorkPeriod = new WorkPeriodModel(workPeriodMonth);
        }

        /// <summary>
        /// 工期設定
        /// </summary>
        /// <param name="workPeriodMonth"></param>
        /// <param name="isCalender"></param>
        public void SetWorkPeriod(string workPeriodMonth, bool isCalender, string bidOpenDate, string startDate, string endDate)
        {
            // Replaces any earlier work period, including one set through the other overload.
            WorkPeriod = new WorkPeriodModel(workPeriodMonth, isCalender, bidOpenDate, startDate, endDate);
        }

        #endregion
    }
}
