namespace Privizo.MasterMaintenance.Models.DuplicateChecks
{
    /// <summary>
    /// 代価表種類の表示用コード重複チェックの種類
    /// </summary>
    public enum PriceTableKindCheckType
    {
        /// <summary>歩掛と施工パッケージの間の重複</summary>
        None,

        /// <summary>歩掛の基準分類の間の重複</summary>
        Yardstick,
    }
}
