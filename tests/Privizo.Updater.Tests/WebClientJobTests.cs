using Privizo.WebClient;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace Privizo.Updater.Tests
{
    /// <summary>The 001 jobs that write no SQLite file: the licence server stand-in and the installer download.</summary>
    [Collection(WebApiServerFixture.Name)]
    public sealed class WebClientJobTests
    {
        [Fact]
        public async Task LicenceActivationStartOfUseAndDeactivationAreRefused()
        {
            var connection = new WebClientFactory { ProductKey = "TEST-KEY" }.Create<LicenseConnection>();

            // A refused activation comes back as a result with IsSuccess false, while start-of-use
            // and deactivation report refusal by throwing ApiRequestException.
            var activation = await connection.ActivateLicense("TEST-KEY", "MACHINE");
            Assert.False(activation.IsSuccess);

            var start = await Assert.ThrowsAsync<ApiRequestException>(() => connection.StartUsingLicense("TEST-KEY", "MACHINE"));
            Assert.Equal(HttpStatusCode.Unauthorized, start.StatusCode);
            // Only the start-of-use refusal is pinned to HTTP 401; deactivation only has to throw,
            // whatever the status code.
            await Assert.ThrowsAsync<ApiRequestException>(() => connection.DeactivateLicense("TEST-KEY"));
        }

        [Fact]
        public async Task TheLatestInstallerVersionIsReadAndTheInstallerDownloadedWithProgress()
        {
            var baseUrl = ConfigurationManager.AppSettings["InstallerBaseUrl"];
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            // Seeding Random with 1 gives the same 3 MiB every run, and the size lets the download
            // report progress more than once.
            var installer = new byte[3 * 1024 * 1024];
            new Random(1).NextBytes(installer);
            File.WriteAllText(Path.Combine(folder, "Version.txt"), "2.3.4.5");
            File.WriteAllBytes(Path.Combine(folder, "PrivizoUpdate2.3.4.5.exe"), installer);
            var target = Path.Combine(folder, "UpdateTemporary", "PrivizoUpdate.exe");

            // Disposing the listener at the end of the block stops it, which ends the serving
            // loop.
            using (ServeFolder(baseUrl, folder))
            {
                var connection = new ClientAppConnection(baseUrl);
                var progress = new List<double>();
                connection.ProgressChanged += (total, read, percentage) => progress.Add(percentage);

                var version = await connection.GetLatestVersion();
                await connection.Download(version, target);

                Assert.Equal(new Version(2, 3, 4, 5), version);
                Assert.Equal(installer, File.ReadAllBytes(target));
                Assert.True(progress.Count > 1);
                // The last report must be exactly 100, and there must be more than one report.
                Assert.Equal(100.0, progress.Last());
            }
        }

        /// <summary>A plain HTTP file server for one folder.</summary>
        private static HttpListener ServeFolder(string url, string folder)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            // The serving loop runs on the thread pool without being awaited and checks
            // IsListening before each wait.
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var context = await listener.GetContextAsync();
                    // Path.GetFileName keeps only the last URL segment, so /a/b/Version.txt maps
                    // to Version.txt in the folder.
                    var path = Path.Combine(folder, Path.GetFileName(context.Request.Url.AbsolutePath));
                    if (File.Exists(path))
                    {
                        var bytes = File.ReadAllBytes(path);
                        // Setting the length before writing tells the client the total size up
                        // front.
                        context.Response.ContentLength64 = bytes.Length;
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                    }
                    // Closing the response ends each request, so the client sees the end of the
                    // body.
                    context.Response.Close();
                }
            });
            // The caller owns the started listener.
            return listener;
        }
    }
}
