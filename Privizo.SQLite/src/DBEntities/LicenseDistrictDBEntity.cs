/*
 * Holds one licensed district: its code, its name, the kind of construction work it covers as a
 * short code, and its position in display order.
 */
namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 免許券地区データベースエンティティです。
    /// </summary>
    public sealed class LicenseDistrictDBEntity : BaseDBEntity
    {
        /// <summary>
        /// 免許券地区コードを取得または設定します。
        /// </summary>
        /// <returns>免許券地区コード</returns>
        public string LicenseDistrictCode { get; set; }
        /// <summary>
        /// 免許券地区名称を取得または設定します。
        /// </summary>
        /// <returns>免許券地区名称</returns>
        public string LicenseDistrictName { get; set; }
        /// <summary>
        /// 工事区分コード：01　建築　02　土木　03　機械　04　電気＋通信を取得または設定します。
        /// </summary>
        /// <returns>工事区分コード：01　建築　02　土木　03　機械　04　電気＋通信</returns>
        public short ProjectKindCode { get; set; }
        /// <summary>
        /// 表示順序を取得または設定します。
        /// </summary>
        /// <returns>表示順序</returns>
        public long DisplayOrder { get; set; }

        /// <summary>
        /// 免許券地区データベースエンティティを初期化します。
        /// </summary>
        public LicenseDistrictDBEntity()
        {
        }

        /// <summary>
        /// 【免許券地区コード】【免許券地区名称】【工事区分コード】【表示順序】から値をセットした免許券地区データベースエンティティを初期化します。
        /// </summary>
        /// <param name="licenseDistrictCode">免許券地区コード</param>
        /// <param name="licenseDistrictName">免許券地区名称</param>
        /// <param name="projectKindCode">工事区分コード</param>
        /// <param name="displayOrder">表示順序</param>
        public LicenseDistrictDBEntity(string licenseDistrictCode, string licenseDistrictName, short projectKindCode, long displayOrder)
        {
            // The four arguments are copied into the properties unchanged, with no range check.
            // For example, passing 2 and 10 as the last two arguments gives ProjectKindCode 2 and
            // DisplayOrder 10. The parameterless constructor instead leaves the strings null and
            // the numbers 0.
            this.LicenseDistrictCode = licenseDistrictCode;
            this.LicenseDistrictName = licenseDistrictName;
            this.ProjectKindCode = projectKindCode;
            this.DisplayOrder = displayOrder;
        }
    }
}
