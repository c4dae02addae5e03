/*
 * Links one licensed district code to one orderer code. Each instance is a single pair, and
 * nothing in this class prevents the same pair from being stored twice.
 */
namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 免許券地区から工事発注者データベースエンティティです。
    /// </summary>
    public sealed class LicenseDistrictToOrdererDBEntity : BaseDBEntity
    {
        /// <summary>
        /// 免許券地区コードを取得または設定します。
        /// </summary>
        /// <returns>免許券地区コード</returns>
        public string LicenseDistrictCode { get; set; }
        /// <summary>
        /// 工事発注者コードを取得または設定します。
        /// </summary>
        /// <returns>工事発注者コード</returns>
        public string OrdererCode { get; set; }

        /// <summary>
        /// 免許券地区から工事発注者データベースエンティティを初期化します。
        /// </summary>
        public LicenseDistrictToOrdererDBEntity()
        {
        }

        /// <summary>
        /// 【免許券地区コード】【工事発注者コード】から値をセットした免許券地区から工事発注者データベースエンティティを初期化します。
        /// </summary>
        /// <param name="licenseDistrictCode">免許券地区コード</param>
        /// <param name="ordererCode">工事発注者コード</param>
        public LicenseDistrictToOrdererDBEntity(string licenseDistrictCode, string ordererCode)
        {
            // Both codes are stored exactly as passed, including null. The parameterless
            // constructor leaves both of them null.
            this.LicenseDistrictCode = licenseDistrictCode;
            this.OrdererCode = ordererCode;
        }
    }
}
