/*
 * A test that opens SQLite: skipped on linux-arm64, where the SQLite package has no native library.
 */
using System.Runtime.InteropServices;
using Xunit;

namespace Privizo.Tests
{
    public sealed class SQLiteFactAttribute : FactAttribute
    {
        public SQLiteFactAttribute()
        {
            if (RuntimeInformation.ProcessArchitecture == Architecture.Arm64)
            {
                Skip = "The SQLite package has no native library for linux-arm64.";
            }
        }
    }
}
