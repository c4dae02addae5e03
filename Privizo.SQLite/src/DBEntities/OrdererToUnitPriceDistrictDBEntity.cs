/*
 * Pairs an orderer code with a unit price district code as one row. The constructor copies both
 * strings with no checks, and the parameterless one leaves both null so they can be filled
 * property by property.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 基礎単価発注者単価地区情報のデータベースエンティティクラス
	/// </summary>
	public sealed class OrdererToUnitPriceDistrictDBEntity
		: BaseDBEntity
	{
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OrdererToUnitPriceDistrictDBEntity()
        {
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="ordererCode">発注者コード</param>
        /// <param name="unitPriceDistrictCode">単価地区コード</param>
        public OrdererToUnitPriceDistrictDBEntity(string ordererCode, string unitPriceDistrictCode)
        {
            // Both parameters are strings, so passing the district code first still compiles and
            // stores the values crossed.
            this.OrdererCode = ordererCode;
            this.UnitPriceDistrictCode = unitPriceDistrictCode;
        }

        /// <summary>
        /// 発注者コード
        /// </summary>
        public string OrdererCode { get; set; }

        /// <summary>
        /// 単価地区コード
        /// </summary>
        public string UnitPriceDistrictCode { get; set; }
    }
}
