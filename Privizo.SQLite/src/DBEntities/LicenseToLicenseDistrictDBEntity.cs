/*
 * Links a product key to a licensed district code. Each instance is one pairing, and a key is
 * linked to several districts through several instances.
 */
namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 許券から免許券地区データベースエンティティです。
    /// </summary>
    public sealed class LicenseToLicenseDistrictDBEntity : BaseDBEntity
    {
        /// <summary>
        /// 商品キーを取得または設定します。
        /// </summary>
        /// <returns>商品キー</returns>
        public string ProductKey { get; set; }
        /// <summary>
        /// 免許券地区コードを取得または設定します。
        /// </summary>
        /// <returns>免許券地区コード</returns>
        public string LicenseDistrictCode { get; set; }

        /// <summary>
        /// 許券から免許券地区データベースエンティティを初期化します。
        /// </summary>
        public LicenseToLicenseDistrictDBEntity()
        {
        }

        /// <summary>
        /// 【商品キー】【免許券地区コード】から値をセットした許券から免許券地区データベースエンティティを初期化します。
        /// </summary>
        /// <param name="productKey">商品キー</param>
        /// <param name="licenseDistrictCode">免許券地区コード</param>
        public LicenseToLicenseDistrictDBEntity(string productKey, string licenseDistrictCode)
        {
            // Both values are stored exactly as passed, with no check. The parameterless
            // constructor leaves both null until the setters fill them.
            this.ProductKey = productKey;
            this.LicenseDistrictCode = licenseDistrictCode;
        }
    }
}
