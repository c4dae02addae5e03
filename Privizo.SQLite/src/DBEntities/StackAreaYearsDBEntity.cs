/*
 * Records one year, month and revision combination of stockpile area data. The three values
 * together form the primary key in that column order, so a combination appears only once. Year and
 * month are strings and revision is a short.
 */
using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 盛土スパン情報年度テーブルAccessクラス
	/// </summary>
	public sealed class StackAreaYearsDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 盛土スパン情報年度
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public string StackAreaYear { get; set; }
		/// <summary>
		/// 盛土スパン情報月度
		/// </summary>
		[Key]
		[Column(Order = 1)]
		public string StackAreaMonth { get; set; }
		/// <summary>
		/// 盛土スパン情報リビジョン
		/// </summary>
		[Key]
		[Column(Order = 2)]
		public short StackAreaRevision { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public StackAreaYearsDBEntity() { }
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="stackAreaYear"></param>
		/// <param name="stackAreaMonth"></param>
		/// <param name="stackAreaRevision"></param>
		public StackAreaYearsDBEntity(string stackAreaYear, string stackAreaMonth, short stackAreaRevision)
		{
			// Copies the three key parts as passed, with no checks or formatting.
			this.StackAreaYear = stackAreaYear;
			this.StackAreaMonth = stackAreaMonth;
			this.StackAreaRevision = stackAreaRevision;
		}
	}
}
