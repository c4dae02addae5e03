/*
 * Requests the version entity for one file name from Version/GetVersion, sending the name as a
 * property called fileName.
 */
using Privizo.WebAPI.Entities.Versions;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Privizo.WebClient
{
    public class VersionConnection : ConnectionBase
    {
        public Task<VersionEntity> GetVersion(string fileName)
        {
            return Get<VersionEntity>(this.WebApi("Version/GetVersion"),
                new
                {
                    fileName
                });
        }
    }
}
