/*
 * Gives the supplied-goods query rows of the yardstick and machine operation price tables one
 * common shape. The same four values are copied from whichever database entity is passed, so later
 * code can handle either table the same way. Only the database entity itself is null-checked, and
 * the copied codes and formula may still be null.
 */
using System;
using Privizo.Types;
using Dao = Privizo.SQLite.DBEntities;

namespace Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationEntities.Details
{
	/// <summary>
	/// 単価表3種の支給品情報テーブルの各情報を持つDBクエリーを汎用化するクラス
	/// </summary>
	public class SuppliedGoodsSelectionEntity
	{
		/// <summary>
		/// 単価表コード
		/// </summary>
		public string PriceTableCode { get; private set; }

		/// <summary>
		/// 構成順SEQ
		/// </summary>
		public short ConstitutionSequence { get; private set; }

		/// <summary>
		/// 集計経費項目コード
		/// </summary>
		public string ExpenseKindAggregateCode { get; private set; }

		/// <summary>
		/// 算出式
		/// </summary>
		public string SelectionFormula { get; private set; }

		/// <summary>
		/// 積算用単価用コンストラクタ
		/// </summary>
		/// <param name="yardstick">積算用単価支給品情報テーブル</param>
		public SuppliedGoodsSelectionEntity(Dao.YardstickSuppliedGoodsSelectionDBEntity yardstick)
		{
			// Only a missing entity is rejected here.
			if (yardstick == null)
			{
				throw new ArgumentNullException();
			}

			// The yardstick code becomes the generic price table code.
			this.PriceTableCode = yardstick.YardstickCode;
			this.ConstitutionSequence = yardstick.ConstitutionSequence;
			this.ExpenseKindAggregateCode = yardstick.ExpenseKindAggregateCode;
			this.SelectionFormula = yardstick.SelectionFormula;
		}

		/// <summary>
		/// 機械経費用コンストラクタ
		/// </summary>
		/// <param name="machineOperation">機械経費支給品情報テーブル</param>
		public SuppliedGoodsSelectionEntity(Dao.MachineOperationSuppliedGoodsSelectionDBEntity machineOperation)
		{
			if (machineOperation == null)
			{
				throw new ArgumentNullException();
			}

			// The machine operation code fills the same PriceTableCode slot, so callers cannot
			// tell the source table from this property.
			this.PriceTableCode = machineOperation.MachineOperationCode;
			this.ConstitutionSequence = machineOperation.ConstitutionSequence;
			this.ExpenseKindAggregateCode = machineOperation.ExpenseKindAggregateCode;
			this.SelectionFormula = machineOperation.SelectionFormula;
		}
	}
}
