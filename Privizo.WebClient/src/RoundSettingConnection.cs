/*
 * Fetches the round setting for one orderer code: the inherited WebApi builds the route, and Get
 * receives the code as a property named ordererCode.
 */
using Privizo.WebAPI.Entities.RoundSettings;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Privizo.WebClient
{
    public class RoundSettingConnection : ConnectionBase
    {
        public Task<RoundSettingResultEntity> GetRoundSetting(string ordererCode)
        {
            return Get<RoundSettingResultEntity>(this.WebApi("RoundSetting/GetRoundSetting"),
                new
                {
                    ordererCode
                });
        }
    }
}
