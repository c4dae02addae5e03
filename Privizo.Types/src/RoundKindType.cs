namespace Privizo.Types
{
    /// <summary>
    /// 丸め方式タイプクラスです。
    /// </summary>
    public sealed class RoundKindType
    {
        /// <summary>
        /// 丸め方式タイプの列挙型です。
        /// </summary>
        public enum EnumRoundKind
        {
            /// <summary>
            /// 0:何もしない
            /// </summary>
            None,

            /// <summary>
            /// 1:全体端数設定を継承する
            /// </summary>
            InheritOverallSettings,

            /// <summary>
            /// 2:個別に端数設定する
            /// </summary>
            IndividualSettings,

            // 009 spells the kinds its own way: aliases.
            /// <summary>None の別名（009 RoundFormulaParser）</summary>
            SET_NONE = None,
            /// <summary>None の別名（009 PartialFormula）</summary>
            ROUNDKIND_NONE = None,
            /// <summary>InheritOverallSettings の別名（009）</summary>
            APPLY_GLOBAL_SETTING = InheritOverallSettings,
            /// <summary>InheritOverallSettings の別名（009: 往復計算しない）</summary>
            ROUNDKIND_RESERVED = InheritOverallSettings,
            /// <summary>IndividualSettings の別名（009）</summary>
            SET_INDIVIDUAL = IndividualSettings,
            /// <summary>IndividualSettings の別名（009: 個別の端数処理）</summary>
            ROUNDKIND_ROUND = IndividualSettings,
        }
    }
}
