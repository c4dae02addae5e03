/*
 * Exposes a single call with no arguments, so Get receives only the path.
 */
using Privizo.WebAPI.Entities.Masters;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Privizo.WebClient
{
    public class MasterConnection : ConnectionBase
    {
        public Task<MasterResultEntity> GetMaster()
        {
            return Get<MasterResultEntity>(this.WebApi("Master/GetMaster"));
        }
    }
}
