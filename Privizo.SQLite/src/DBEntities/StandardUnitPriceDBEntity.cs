/*
 * Holds one standard unit price row, identified by basic unit price code, basic unit price
 * sequence and standard unit price sequence together. Each row carries night, snow and
 * time-constraint correction states as shorts, plus an accomplish code, a decimal price and a
 * document string.
 */
using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 標準単価データ テーブルEntityクラス
	/// </summary>
	public class StandardUnitPriceDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 基礎単価コード
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public string BasicUnitPriceCode { get; set; }
		/// <summary>
		/// 基礎単価通番
		/// </summary>
		[Key]
		[Column(Order = 1)]
		public short BasicUnitPriceSequence { get; set; }
		/// <summary>
		/// 標準単価通番
		/// </summary>
		[Key]
		[Column(Order = 2)]
		public short StandardUnitPriceSequence { get; set; }
		/// <summary>
		/// 夜間補正状況
		/// </summary>
		public short NightCorrectionState { get; set; }
		/// <summary>
		/// 雪寒補正状況
		/// </summary>
		public short SnowCorrectionState { get; set; }
		/// <summary>
		/// 時間制約補正状況
		/// </summary>
		public short TimeConstraintCorrectionState { get; set; }
		/// <summary>
		/// 標準単価達成コード
		/// </summary>
		public string AccomplishCode { get; set; }
		/// <summary>
		/// 単価
		/// </summary>
		public decimal UnitPrice { get; set; }
		/// <summary>
		/// 資料
		/// </summary>
		public string Document { get; set; }

		/// <summary>
		/// ShallowCopyメソッド
		/// </summary>
		/// <returns>StandardUnitPriceDBEntity</returns>
		public StandardUnitPriceDBEntity ShallowCopy()
		{
			// MemberwiseClone copies every field, and here all of them are value types or strings.
			// Changing UnitPrice on the copy therefore leaves the original at its old value. The
			// clone keeps its runtime type, so the as-cast never yields null.
			return this.MemberwiseClone() as StandardUnitPriceDBEntity;
		}
	}
}
