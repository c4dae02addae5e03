namespace Privizo.Types
{
    /// <summary>
    /// 基礎単価階層分類
    /// </summary>
    public enum BasicUnitPriceHierarchyCategoryType
    {
        /// <summary>
        /// 規定分類
        /// </summary>
        Default = 0,

        /// <summary>
        /// 本体情報
        /// </summary>
        RegistrationBasicUnitPrice = 1,

        /// <summary>
        /// オリジナル情報
        /// </summary>
        OriginalBasicUnitPrice = 2,
    }
}
