namespace Privizo.Types
{
    /// <summary>
    /// 率の内訳タイプです。
    /// 本クラスはデータ操作に関係することに注意してください。また画面での利用はありません。
    /// 画面経由での操作ないし方針・業務整合性がずれる可能性があるので十分注意してください。
    /// </summary>
    public sealed class RateDetailType
    {
        /// <summary>
        /// 率の内訳タイプの列挙型です。
        /// </summary>
        public enum EnumRateDetailType
        {
            /// <summary>
            /// 事業損失防止施設費
            /// </summary>
            BusinessLossPrevention = 0,

            /// <summary>
            /// 仮設費率詳細
            /// </summary>
            TemporaryCost = 1,

        }
    }
}
