namespace Privizo.Types
{
    /// <summary>
    /// バックアップ復元の種類です。
    /// </summary>
    public enum BackupRestoreType
    {
        /// <summary>
        /// 復元する場合
        /// </summary>
        Restore,

        /// <summary>
        /// 消去のみ
        /// </summary>
        DeleteOnly,
        /// <summary>DeleteOnly の別名（005 UnitPriceYearsRestorer）</summary>
        DELETE = DeleteOnly,
    }
}
