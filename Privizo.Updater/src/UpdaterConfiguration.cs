using Privizo.WebClient;

namespace Privizo.Updater
{
    /// <summary>
    /// 更新機設定
    /// </summary>
    public class UpdaterConfiguration
    {
        #region プロパティ

        /// <summary>
        /// 取得・設定　DBルートディレクトリ
        /// </summary>
        public string DatabaseRootDirectory { get; set; }

        /// <summary>
        /// 取得・設定　Web接続クライアント
        /// </summary>
        public WebClientFactory WebClientFactory { get; set; }

        /// <summary>
        /// 取得・設定　Web APIのルートURL(nullの場合はWebApi:RootUrl設定)
        /// </summary>
        public string RootUrl { get; set; }

        /// <summary>
        /// 取得・設定　強制作り直しファイルを作成する
        /// </summary>
        public bool IsForceRemakeFile { get; set; }

        #endregion
    }
}
