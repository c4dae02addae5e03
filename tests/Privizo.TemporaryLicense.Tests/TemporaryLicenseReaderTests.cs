using System.IO;
using Privizo.Tests;
using Xunit;

namespace Privizo.TemporaryLicense.Tests
{
    public class TemporaryLicenseReaderTests
    {
        [Fact]
        public void Read_FileThatDoesNotExist_ThrowsFileNotFound()
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".sqlite3");

            var error = Assert.Throws<FileNotFoundException>(() => new TemporaryLicenseReader(path).Read("ABCDE-12345"));

            // Thrown by the reader's own check, before SQLite is touched.
            Assert.Null(error.FileName);
        }

        [SQLiteFact]
        public void Read_FileThatIsNoLicenceDatabase_GivesNoTermAndFailsOnTheFilePassword()
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, "not a licence database");
            try
            {
                // The licence file is opened with its password (key + "sc"). The served
                // System.Data.SQLite has no encryption of its own: a password needs the SEE licence
                // assembly, which is not there, so the read fails and no temporary licence is found.
                var error = Assert.Throws<FileNotFoundException>(() => new TemporaryLicenseReader(path).Read("ABCDE-12345"));

                Assert.Contains("System.Data.SQLite.SEE.License", error.Message);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
