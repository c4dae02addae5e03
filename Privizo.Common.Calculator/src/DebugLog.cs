/*
 * A logging hook whose calls are compiled in only when DEBUG is defined, and whose body is empty.
 */
using System.Diagnostics;

namespace Privizo.Common.Calculator
{
    public static class DebugLog
    {
        private static readonly bool isOutputLog = false;
        [Conditional("DEBUG")]
        public static void Log(string value)
        {
        }
    }
}
