using Privizo.SQLite.DBEntities.Bases;
using Privizo.Types;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 機械経費内訳表構成数量のデータベースエンティティクラス
	/// </summary>
	public sealed class MachineOperationUnitPriceTableConstitutionQuantityDBEntity
		: BaseDBEntity
	{
		/// <summary>
		/// 機械運転単価表コード
		/// </summary>
		public string MachineOperationCode { get; set; }

		/// <summary>
		/// 構成順序
		/// </summary>
		public short ConstitutionSequence { get; set; }

		/// <summary>
		/// 入力種別
		/// </summary>
		public string InputType { get; set; }

		/// <summary>
		/// 計算式
		/// </summary>
		public string Formula { get; set; }

		/// <summary>
		/// 数量端数処理設定種別
		/// </summary>
		public QuantityRoundSettingKindType RoundSettingKind { get; set; }

		/// <summary>
		/// 個別端数処理計算式
		/// </summary>
		public string RoundFormula { get; set; }
    }
}
