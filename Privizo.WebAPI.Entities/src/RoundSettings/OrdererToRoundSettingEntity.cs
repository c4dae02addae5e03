/*
 * Maps an orderer code to a round setting code.
 */
namespace Privizo.WebAPI.Entities.RoundSettings
{
    public class OrdererToRoundSettingEntity
    {
        public string OrdererCode { get; set; }

        public string RoundSettingCode { get; set; }
    }
}
