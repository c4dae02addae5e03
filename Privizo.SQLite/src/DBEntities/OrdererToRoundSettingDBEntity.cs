/*
 * Pairs an orderer code with a rounding setting code as one row. Both are strings, so swapping the
 * two constructor arguments still compiles and stores them crossed.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 発注者端数処理情報のデータベースエンティティクラス
	/// </summary>
	public sealed class OrdererToRoundSettingDBEntity
		: BaseDBEntity
	{
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OrdererToRoundSettingDBEntity()
        {
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="ordererCode">発注者コード</param>
        /// <param name="roundSettingCode">端数処理設定コード</param>
        public OrdererToRoundSettingDBEntity(string ordererCode, string roundSettingCode)
        {
            // Both codes are copied as given, null included. The parameterless constructor leaves
            // both null until they are set.
            this.OrdererCode = ordererCode;
            this.RoundSettingCode = roundSettingCode;
        }

        /// <summary>
        /// 発注者コード
        /// </summary>
        public string OrdererCode { get; set; }

        /// <summary>
        /// 端数処理設定コード
        /// </summary>
        public string RoundSettingCode { get; set; }
    }
}
