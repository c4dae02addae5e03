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

        // Members added for the callers of 003/007/008/011/013; aliases share the value, the other numbers are new.
        /// <summary>RegistrationBasicUnitPrice の別名</summary>
        REGISTRATION = RegistrationBasicUnitPrice,
        /// <summary>OriginalBasicUnitPrice の別名</summary>
        ORIGINAL = OriginalBasicUnitPrice,
        /// <summary>工事情報</summary>
        CONSTRUCTION = 3,
        /// <summary>集計</summary>
        Aggregate = 4,
        /// <summary>基礎単価</summary>
        BasicUnitPrice = 5,
        /// <summary>材料単価</summary>
        MaterialUnitPrice = 6,
    }
}
