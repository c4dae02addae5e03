namespace Privizo.WebAPI.Entities.Versions
{
    /// <summary>
    /// バージョンデータのエンティティ
    /// </summary>
    public sealed class VersionEntity
    {
        /// <summary>
        /// ファイル名
        /// </summary>
        /// <value>The name of the file.</value>
        public string FileName { get; set; }

        /// <summary>
        /// バージョン
        /// </summary>
        /// <value>The version.</value>
        public long Version { get; set; }
    }
}
