/*
 * Holds the chosen construction conditions: project kind, licence district, orderer and unit-price
 * district codes, and the district revision (year, month, revision). Values are set only by the
 * constructor, as given and unchecked; DataManagerModel builds a new one on each Set call.
 */
namespace Privizo.MasterMaintenance.DataStore.Models.Components
{
    /// <summary>
    /// 施工条件モデル
    /// </summary>
    public class UnitPriceKindModel
    {
        /// <summary>
        /// 工事種別コード
        /// </summary>
        public int ProjectKindCode { get; private set; }

        /// <summary>
        /// 契約管轄区分コード
        /// </summary>
        public int LicenseDistrictCode { get; private set; }

        /// <summary>
        /// 発注者コード
        /// </summary>
        public int OrdererCode { get; private set; }

        /// <summary>
        /// 単価地区区分コード
        /// </summary>
        public int UnitPriceDistrictCode { get; private set; }

        /// <summary>
        /// 単価地区年号
        /// </summary>
        public string UnitPriceDistrictYear { get; private set; }

        /// <summary>
        /// 単価地区基準月
        /// </summary>
        public string UnitPriceDistrictMonth { get; private set; }

        /// <summary>
        /// 単価地区改訂次
        /// </summary>
        public short UnitPriceDistrictRevision { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="projectKindCode">工事種別コード</param>
        /// <param name="licenseDistrictCode">契約管轄区分コード</param>
        /// <param name="ordererCode">発注者コード</param>
        /// <param name="unitPriceDistrictCode">単価地区区分コード</param>
        /// <param name="unitPriceDistrictYear">単価地区年号</param>
        /// <param name="unitPriceDistrictMonth">単価地区基準月</param>
        /// <param name="unitPriceDistrictRevision">単価地区改訂次</param>
        public UnitPriceKindModel(int projectKindCode, int licenseDistrictCode, int ordererCode, int unitPriceDistrictCode, string unitPriceDistrictYear, string unitPriceDistrictMonth, short unitPriceDistrictRevision)
        {
            this.ProjectKindCode = projectKindCode;
            this.LicenseDistrictCode = licenseDistrictCode;
            this.OrdererCode = ordererCode;
            this.UnitPriceDistrictCode = unitPriceDistrictCode;
            this.UnitPriceDistrictYear = unitPriceDistrictYear;
            this.UnitPriceDistrictMonth = unitPriceDistrictMonth;
            this.UnitPriceDistrictRevision = unitPriceDistrictRevision;
        }
    }
}
