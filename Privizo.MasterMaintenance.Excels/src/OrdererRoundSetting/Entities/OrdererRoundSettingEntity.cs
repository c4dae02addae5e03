/*
 * Immutable pairing of an orderer code with a round-setting code; both elements are set once in
 * the constructor and exposed read-only.
 */
using Privizo.Elements;

namespace Privizo.MasterMaintenance.Excels.OrdererRoundSetting.Entities
{
    /// <summary>
    /// 発注元と端数設定の対応
    /// </summary>
    public sealed class OrdererRoundSettingEntity
    {
        public RoundSettingCodeElement RoundSettingCode { get; }

        public OrdererCodeElement OrdererCode { get; }

        public OrdererRoundSettingEntity(RoundSettingCodeElement roundSettingCode, OrdererCodeElement ordererCode)
        {
            RoundSettingCode = roundSettingCode;
            OrdererCode = ordererCode;
        }
    }
}
