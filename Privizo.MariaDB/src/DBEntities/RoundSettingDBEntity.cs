using Privizo.MariaDB.DBEntities.Bases;
using System.Dynamic;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 端数設定テーブルデータエンティティ
    /// </summary>
    public class RoundSettingDBEntity : CommonColumnDBEntity
    {
        #region プロパティ

        /// <summary>
        /// 端数設定コード
        /// </summary>
        public string RoundSettingCode { get; set; }

        /// <summary>
        /// 端数設定名
        /// </summary>
        public string RoundSettingName { get; set; }

        /// <summary>
        /// 端数処理詳細設定フラグ
        /// </summary>
        public int IsAdvancedSetting { get; set; }

        /// <summary>
        /// レベル毎分割フラグ
        /// </summary>
        public int IsDivideLevel { get; set; }

        /// <summary>
        /// 追加機能_端数区分に+1円加減算機能実行結果を使用するか
        /// </summary>
        public int IsAddUp1Yen { get; set; }

        /// <summary>
        /// 追加機能_端数区分に率のみ機能実行結果を使用するか
        /// </summary>
        public int IsRateOnlyCalculation { get; set; }

        /// <summary>
        /// 追加機能_雑費明細設定フラグ
        /// </summary>
        public bool IsEnableMultiSundryExpenseRound { get; set; }

        /// <summary>
        /// マイナス端数処理区分
        /// </summary>
        public int MinusRoundDirection { get; set; }

        /// <summary>
        /// 備考
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 表示順
        /// </summary>
        public long DisplayOrder { get; set; }

        #endregion プロパティ
    }
}
