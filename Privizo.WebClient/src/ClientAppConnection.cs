/*
 * Checks for and downloads a newer client installer from a plain base URL instead of the WebApi
 * paths. GetLatestVersion reads a text file under the base URL and parses it as a Version.
 * Download first deletes the files in the target folder, then fetches the installer whose name
 * embeds that version. It streams the installer to disk through ProcessContentStream, which raises
 * ProgressChanged with the total size, the bytes so far and a rounded percentage.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Privizo.WebClient
{
    public class ClientAppConnection : ConnectionBase
    {
        private readonly string baseUrl;
        public delegate void ProgressChangedHandler(long? totalFileSize, long totalBytesDownloaded, double progressPercentage);
        public event ProgressChangedHandler ProgressChanged;
        public ClientAppConnection(string baseUrl)
        {
            // Only one trailing slash is trimmed, so "base/" becomes "base" and "base//" becomes
            // "base/". Later paths start with a slash. A null baseUrl throws here.
            this.baseUrl= baseUrl.EndsWith("/")? baseUrl.Substring(0, baseUrl.Length - 1) : baseUrl;
        }

        public async Task<Version> GetLatestVersion()
        {
            Version version;
            using (var response = await Client.GetAsync(this.baseUrl + "/Version.txt"))
            {
                this.EnsureSuccessStatusCode(response);
                // The whole body must be a version string such as 1.2.3, or Version.Parse throws.
                // A non-200 response throws ApiRequestException before parsing.
                version = Version.Parse(await response.Content.ReadAsStringAsync());
            }
            return version;
        }

        public async Task Download(Version version, string saveFilePath)
        {
            var saveDir = Path.GetDirectoryName(saveFilePath);
            if (!Directory.Exists(saveDir))
            {
                Directory.CreateDirectory(saveDir);
            }
            var root = new DirectoryInfo(saveDir);
            // Every file directly in the save folder is deleted, not only an older installer, and
            // subfolders are left alone. A file that cannot be deleted, such as one in use, stays
            // in place and the download continues.
            foreach (var fileInfo in root.GetFiles())
            {
                try
                {
                    fileInfo.Delete();
                }
                catch
                {
                    // ignored
                }
            }
            // The name is the fixed prefix followed by Version.ToString(), so version 1.2.3
            // requests "<prefix>1.2.3.exe" under the base URL.
            using (var response = await Client.GetAsync(string.Format("{0}/PrivizoUpdate{1}.exe", this.baseUrl, version)))
            using (var contentStream = await response.Content.ReadAsStreamAsync())
            {
                //発生する例外はHttpRequestExceptionのみ
                response.EnsureSuccessStatusCode();
                // ContentLength is null when the server omits the header, and the reported
                // percentage then stays 0.
                var totalDownloadSize = response.Content.Headers.ContentLength;
                await this.ProcessContentStream(saveFilePath, totalDownloadSize, contentStream);
            }
        }

        /// <summary>
        /// Method that reads incoming stream of bytes and copies them to file stream.
        /// In the meantime it calls an event to update the progress.
        /// </summary>
        protected async Task ProcessContentStream(string destinationFilePath, long? totalDownloadSize, Stream contentStream)
        {
            long totalBytesRead = 0L;
            long readCount = 0L;
            var buffer = new byte[8192];
            var isMoreToRead = true;
            using (var fileStream = new FileStream(destinationFilePath, FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None, 8192, true))
            {
                do
                {
                    var bytesRead = await contentStream.ReadAsync(buffer, 0, buffer.Length);
                    // A zero-byte read marks the end of the stream. The final progress is reported
                    // once, then continue jumps to the while test, which now ends the loop.
                    if (bytesRead == 0)
                    {
                        isMoreToRead = false;
                        this.TriggerProgressChanged(totalDownloadSize, totalBytesRead);
                        continue;
                    }

                    await fileStream.WriteAsync(buffer, 0, bytesRead);

                    totalBytesRead += bytesRead;
                    readCount++;

                    // Progress is reported only on every 100th non-empty read. Reads return at
                    // most 8192 bytes, so at most 819,200 bytes are written between reports.
                    if (readCount % 100 != 0)
                        continue;
                    TriggerProgressChanged(totalDownloadSize, totalBytesRead);
                } while (isMoreToRead);
            }
        }

        private void TriggerProgressChanged(long? totalDownloadSize, long totalBytesRead)
        {
            // Returns early when there are no subscribers, which skips the percentage calculation.
            if (ProgressChanged == null)
                return;

            double progressPercentage = 0.0;
            if (totalDownloadSize.HasValue)
                progressPercentage = Math.Round((double)totalBytesRead / (long)totalDownloadSize * 100, 2);

            ProgressChanged?.Invoke(totalDownloadSize, totalBytesRead, progressPercentage);

        }
    }
}
