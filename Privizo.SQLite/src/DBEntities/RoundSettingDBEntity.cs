/*
 * Holds one named rounding setting: its code and name, four int flags, a bool flag for rounding
 * over multiple sundry expenses, a rounding direction for negative numbers, remarks and a display
 * order. The ten-argument constructor copies every value unchanged. The parameterless one leaves
 * the strings null, the numbers 0 and the bool false. RoundSettingDetailDBEntity rows carry the
 * same RoundSettingCode column.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 端数処理設定のデータベースエンティティクラス
	/// </summary>
	public sealed class RoundSettingDBEntity
		: BaseDBEntity
	{
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RoundSettingDBEntity()
        {
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="roundSettingCode">端数処理設定コード</param>
        /// <param name="roundSettingName">端数処理設定名称</param>
        /// <param name="isAdvancedSetting">水準設定フラグ</param>
        /// <param name="isDivideLevel">水準ごと設定フラグ</param>
        /// <param name="isAddUp1Yen">合計1円加算フラグ</param>
        /// <param name="isRateOnlyCalculation">率のみ計算フラグ</param>
        /// <param name="isEnableMultiSundryExpenseRound">複数諸経費端数調整適用フラグ</param>
        /// <param name="minusRoundDirection">負数端数調整処理方向</param>
        /// <param name="remarks">備考</param>
        /// <param name="displayOrder">表示順序</param>
        public RoundSettingDBEntity(string roundSettingCode, string roundSettingName, int isAdvancedSetting, int isDivideLevel, int isAddUp1Yen, int isRateOnlyCalculation, bool isEnableMultiSundryExpenseRound, int minusRoundDirection, string remarks, long displayOrder)
        {
            this.RoundSettingCode = roundSettingCode;
            this.RoundSettingName = roundSettingName;
            // IsAdvancedSetting through IsRateOnlyCalculation are ints rather than bools and are
            // stored as passed, so a value such as 2 is kept instead of being reduced to yes or
            // no.
            this.IsAdvancedSetting = isAdvancedSetting;
            this.IsDivideLevel = isDivideLevel;
            this.IsAddUp1Yen = isAddUp1Yen;
            this.IsRateOnlyCalculation = isRateOnlyCalculation;
            // This flag alone is a bool. Because it sits between int parameters, passing it in an
            // int's place fails to compile rather than storing crossed values.
            this.IsEnableMultiSundryExpenseRound = isEnableMultiSundryExpenseRound;
            // The direction is an int with no range check, so any value, negative ones included,
            // is stored.
            this.MinusRoundDirection = minusRoundDirection;
            this.Remarks = remarks;
            this.DisplayOrder = displayOrder;
        }

        /// <summary>
        /// 端数処理設定コード
        /// </summary>
        public string RoundSettingCode { get; set; }

        /// <summary>
        /// 端数処理設定名称
        /// </summary>
        public string RoundSettingName { get; set; }

        /// <summary>
        /// 水準設定フラグ
        /// </summary>
        public int IsAdvancedSetting { get; set; }

        /// <summary>
        /// 水準ごと設定フラグ
        /// </summary>
        public int IsDivideLevel { get; set; }

        /// <summary>
        /// 合計1円加算フラグ
        /// </summary>
        public int IsAddUp1Yen { get; set; }

        /// <summary>
        /// 率のみ計算フラグ
        /// </summary>
        public int IsRateOnlyCalculation { get; set; }

        /// <summary>
        /// 複数諸経費端数調整適用フラグ
        /// </summary>
        public bool IsEnableMultiSundryExpenseRound { get; set; }

        /// <summary>
        /// 負数端数調整処理方向
        /// </summary>
        public int MinusRoundDirection { get; set; }

        /// <summary>
        /// 備考
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 表示順序
        /// </summary>
        public long DisplayOrder { get; set; }
    }
}
