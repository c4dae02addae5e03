/*
 * Stores one version number per file name; the name alone is the primary key, so each file has at
 * most one row.
 */
using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// ファイルバージョンテーブルAccessクラス
	/// </summary>
	public sealed class VersionDBEntity : BaseDBEntity
	{
		/// <summary>
		/// ファイル名
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public string FileName { get; set; }
		/// <summary>
		/// バージョン
		/// </summary>
		public long Version { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public VersionDBEntity() { }
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="version"></param>
		public VersionDBEntity(string fileName, long version)
		{
			// Values are stored as given, with no check on the file name or the version number.
			FileName = fileName;
			Version = version;
		}
	}
}
