/*
 * Lists machine rental loss data versions, one row per year, month, revision and category code.
 * All four are key columns in that order, so the same version may appear once for each category.
 * The parameterless constructor lets Entity Framework create instances when it reads rows.
 */
using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 単価地区情報機械賃損料情報テーブルAccessクラス
	/// </summary>
	public sealed class UnitPriceKindToMachineLossDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 機械賃損料年度
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public string MachineLossYear { get; set; }
		/// <summary>
		/// 機械賃損料月度
		/// </summary>
		[Key]
		[Column(Order = 1)]
		public string MachineLossMonth { get; set; }
		/// <summary>
		/// 機械賃損料リビジョン
		/// </summary>
		[Key]
		[Column(Order = 2)]
		public short MachineLossRevision { get; set; }
		/// <summary>
		/// 機械賃損料区分コード
		/// </summary>
		[Key]
		[Column(Order = 3)]
		public string MachineLossCategoryCode { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public UnitPriceKindToMachineLossDBEntity() { }
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="machineLossYear"></param>
		/// <param name="machineLossMonth"></param>
		/// <param name="machineLossRevision"></param>
		/// <param name="machineLossCategoryCode"></param>
		public UnitPriceKindToMachineLossDBEntity(string machineLossYear, string machineLossMonth, short machineLossRevision, string machineLossCategoryCode)
		{
			// Copies the four key parts as passed; a null or empty string is not rejected here.
			MachineLossYear = machineLossYear;
			MachineLossMonth = machineLossMonth;
			MachineLossRevision = machineLossRevision;
			MachineLossCategoryCode = machineLossCategoryCode;
		}
	}
}
