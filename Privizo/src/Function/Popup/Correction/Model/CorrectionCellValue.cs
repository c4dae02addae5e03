/*
 * Copies the cell reference, cell type and cell value out of a master-data table row into plain
 * properties for binding. A null row throws ArgumentNullException.
 */
using System;
using Privizo.Core.Entities.Master.Corrections;
using static Privizo.Types.CellType;

namespace Privizo.Function.Popup.Correction.Model
{
	/// <summary>
	/// 補正表パターン値
	/// </summary>
	public class CorrectionCellValue
	{
		/// <summary>
		/// セル
		/// </summary>
		public string Cell { get; private set; }

		/// <summary>
		/// セル種別
		/// </summary>
		public EnumCellType CellType { get; private set; }

		/// <summary>
		/// セル値
		/// </summary>
		public string CellValue { get; private set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="value">補正表パターンエンティティ</param>
		public CorrectionCellValue(CorrectionTableSelectionValue value)
		{
			if (value == null)
			{
				throw new ArgumentNullException();
			}

			// The values are read once here, so this object keeps them as they were at
			// construction.
			this.Cell = value.Cell.Value;
			this.CellType = value.CellType.Value;
			this.CellValue = value.CellValue.Value;
		}
	}
}
