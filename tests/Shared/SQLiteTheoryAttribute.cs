/*
 * A theory that opens SQLite: skipped on linux-arm64, like SQLiteFactAttribute.
 */
using System.Runtime.InteropServices;
using Xunit;

namespace Privizo.Tests
{
    public sealed class SQLiteTheoryAttribute : TheoryAttribute
    {
        public SQLiteTheoryAttribute()
        {
            if (RuntimeInformation.ProcessArchitecture == Architecture.Arm64)
            {
                Skip = "The SQLite package has no native library for linux-arm64.";
            }
        }
    }
}
