/*
 * Probes the web server with one GetNow request through SystemConnection and turns the outcome
 * into a ServerStatus, never letting an exception escape. A successful call gives Success. A 503
 * whose message equals MaintenanceModeMessage exactly gives MaintenanceMode. Any other failure
 * gives Error. Logger may be null, and then nothing is logged.
 */
using NLog;

using Privizo.WebClient;

using System;
using System.Net;
using System.Threading.Tasks;

namespace Privizo.Function.Common.Utility
{
    /// <summary>
    /// Privizo.WebClient ユーティリティ
    /// </summary>
    public static class PrivizoWebClientUtility
    {
        #region メンテナンスモード

        /// <summary>
        /// メンテナンスモードメッセージ
        /// </summary>
        public const string MaintenanceModeMessage = "メンテナンス中...";

        /// <summary>
        /// サーバー通信テスト
        /// </summary>
        /// <returns></returns>
        public static async Task<ServerStatus> ServerCheck(ILogger Logger)
        {
            try
            {
                //メンテナンスモードチェック
                var systemConnection = new SystemConnection();
                await systemConnection.GetNow();

                return ServerStatus.Success;
            }
            catch (ApiRequestException e)
            {
                // Both conditions must hold: a 503 with any other message text, or this text with
                // another status, counts as a connection error.
                if (e.StatusCode == HttpStatusCode.ServiceUnavailable && e.Message ==  MaintenanceModeMessage)
                {
                    //メンテナンス中エラー
                    Logger?.Info(e, "サーバーメンテナンス中");

                    return ServerStatus.MaintenanceMode;
                }
                else
                {
                    //Webサーバー通信エラー
                    Logger?.Info(e, "ネット接続失敗");

                    return ServerStatus.Error;
                }
            }
            catch (Exception e)
            {
                Logger?.Info(e, "ネット接続失敗");

                return ServerStatus.Error;
            }
        }

        #endregion
    }
}
