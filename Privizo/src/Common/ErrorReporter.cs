/*
 * Reports exceptions to the data-collection connection along with the file version, local time and
 * current construction details, and stores any report that cannot be sent as a JSON .err file to
 * retry later. AddError builds the text and tries an immediate send. UploadLoop, started by the
 * constructor, resends stored files every five seconds while a network is available and deletes
 * each one that succeeds. Both paths go through Upload and share one cancellation source, which
 * Dispose cancels.
 */
using NLog;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Privizo.Core;
using Privizo.Core.Entities.Construction;
using Privizo.Pages.Start.ViewModel;
using Privizo.WebClient;

namespace Privizo.Common
{
    /// <summary>
    /// エラー送信クラス
    /// </summary>
    public class ErrorReporter : IDisposable
    {
        /// <summary>
        /// One report as uploaded and as saved to disk; its property names are the JSON keys in
        /// stored files, so renaming them stops files saved by earlier runs from reading back.
        /// </summary>
        private class ErrorFile
        {
            public string ProductKey { get; set; }
            public string Log { get; set; }
        }
        private static readonly string ErrorDirectory = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"Logs\Erros");
        private static readonly string ErrorExtension = "err";
        /// <summary>
        /// Cancelled only by Dispose; its token ends the loop and is passed into every send.
        /// </summary>
        private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        public ErrorReporter(ILogger logger, LicenseManager licenseManager, WebClientFactory webClientFactory)
        {
            Logger = logger;
            LicenseManager = licenseManager;
            WebClientFactory = webClientFactory;
            // Each instance starts its own loop over the same static folder, so two reporters
            // would both pick up the same files.
            Task.Run(UploadLoop, cancellationTokenSource.Token);
        }

        private ILogger Logger { get; }
        public LicenseManager LicenseManager { get; }
        private WebClientFactory WebClientFactory { get; }

        /// <summary>
        /// エラー送信ループ
        /// </summary>
        private async void UploadLoop()
        {
            while (!cancellationTokenSource.IsCancellationRequested)
            {
                // The delay does not take the token, so after Dispose the loop may wait up to five
                // seconds before stopping.
                await Task.Delay(TimeSpan.FromSeconds(5));

                // Created on every pass so GetFiles does not fail if the folder has been removed.
                CreateErrorDirectory();
                if (NetworkInterface.GetIsNetworkAvailable())
                {
                    try
                    {
                        foreach (var filePath in Directory.GetFiles(ErrorDirectory, $"*.{ErrorExtension}"))
                        {
                            if (cancellationTokenSource.IsCancellationRequested)
                            {
                                break;
                            }

                            ErrorFile errorFile;
                            using (var sr = new StreamReader(filePath, Encoding.UTF8))
                            {
                                try
                                {
                                    errorFile = JsonConvert.DeserializeObject<ErrorFile>(await sr.ReadToEndAsync());
                                }
                                catch (JsonException)
                                {
                                    errorFile = null;
                                }
                            }

                            // A file that cannot be read back as a report is removed so the
                            // files after it are still sent.
                            if (errorFile == null)
                            {
                                Logger.Error($"エラーレポート ファイル読込み失敗 {filePath}");
                                File.Delete(filePath);
                                continue;
                            }

                            // A failed send keeps the file for the next pass; only a successful
                            // send deletes it.
                            if ((await Upload(errorFile)))
                            {
                                Logger.Debug($"エラーレポート 後から送信完了 {filePath}");
                                File.Delete(filePath);
                            }

                            await Task.Delay(TimeSpan.FromSeconds(2));
                        }
                    }
                    catch (Exception ex)
                    {
                        // An error while reading or deleting a file ends this pass only; the next
                        // pass begins after the usual delay.
                        Logger.Error(ex, "エラーレポート アップロードループ例外");
                    }
                }
            }
        }

        /// <summary>
        /// 送信
        /// </summary>
        /// <param name="errorFile"></param>
        private async Task<bool> Upload(ErrorFile errorFile)
        {
            try
            {
                // A new connection is made for each send. Any exception, including cancellation
                // through the shared token, is logged and returned as false, so callers keep or
                // save the report.
                await WebClientFactory.Create<DataCollectConnection>().AddLog(errorFile.ProductKey, errorFile.Log, cancellationTokenSource.Token).ConfigureAwait(continueOnCapturedContext: false);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "エラーレポート 送信失敗");
            }
            return false;
        }

        /// <summary>
        /// 追加
        /// </summary>
        /// <param name="exception"></param>
        public async Task AddError(Exception exception)
        {
            try
            {
                var logContent = new StringBuilder();
                logContent.AppendLine("Sculdバージョン=" + FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion);
                logContent.AppendLine($"ローカル日時={DateTime.Now}");
                ConstructionEntity construction;
                // Construction fields are added only when the core context is ready and has a
                // construction, so early failures still report the version, time and exception.
                if (CoreContext.IsPrepared && CoreContext.Construction != null)
                {
                    construction = CoreContext.Construction;
                    logContent.AppendLine($"工事タイプ={construction.ConstructionType.Value}");
                    logContent.AppendLine($"事業区分={construction.BusinessClassificationType.Value}");
                    logContent.AppendLine($"ライセンス地域コード={construction.LicenseDistrictCode.Value}");
                    logContent.AppendLine($"発注元コード={construction.OrdererCode.Value}");
                    logContent.AppendLine($"単価地区コード={construction.UnitPriceDistrictCode.Value}");
                    logContent.AppendLine($"単価区分年={construction.UnitPriceYear.UnitPriceKindYear.Value}");
                    logContent.AppendLine($"単価区分月={construction.UnitPriceYear.UnitPriceKindMonth.Value}");
                    logContent.AppendLine($"単価区分R={construction.UnitPriceYear.UnitPriceKindRevision.Value}");
                }
                logContent.Append(exception);

                // A missing license manager gives an empty product key instead of failing the
                // report.
                var errorFile = new ErrorFile
                {
                    ProductKey = LicenseManager?.ProductKey ?? "",
                    Log = logContent.ToString()
                };
                if ((await Upload(errorFile).ConfigureAwait(continueOnCapturedContext: false)))
                {
                    Logger.Debug("エラーレポート 即時送信完了");
                    return;
                }

                var save = JsonConvert.SerializeObject(errorFile);
                CreateErrorDirectory();
                // Gives each saved report its own random name with the err extension, which the
                // loop's search pattern matches.
                var filePath = Path.Combine(ErrorDirectory, Path.ChangeExtension(Path.GetRandomFileName(), ErrorExtension));
                using (var sw = new StreamWriter(filePath, append: false, encoding: Encoding.UTF8))
                {
                    await sw.WriteAsync(save).ConfigureAwait(continueOnCapturedContext: false);
                    Logger.Debug($"エラーレポート ファイルに保存 {filePath}");
                    return;
                }
            }
            catch (Exception ex)
            {
                // AddError never throws to its caller; if both the send and the save fail, the
                // report is left only in the log.
                Logger.Error(ex, "エラーレポート ログファイル書込み失敗");
            }
        }

        /// <summary>
        /// エラーディレクトリを作成する
        /// </summary>
        private void CreateErrorDirectory()
        {
            Directory.CreateDirectory(ErrorDirectory);
        }

        public void Dispose()
        {
            cancellationTokenSource.Cancel();
        }
    }
}
