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
        }
    }
}
