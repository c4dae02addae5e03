/*
 * Asks the System/GetNow route for a DateTime through the inherited Get, with no arguments.
 */
using System;
using System.Threading.Tasks;

namespace Privizo.WebClient
{
    public class SystemConnection : ConnectionBase
    {
        public Task<DateTime> GetNow()
        {
            return Get<DateTime>(this.WebApi("System/GetNow"));
        }
    }
}
