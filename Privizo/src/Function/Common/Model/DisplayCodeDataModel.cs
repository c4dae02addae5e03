/*
 * Holds a display code with an optional sub code, plus a subclass whose notation code, when set,
 * replaces both as the text form.
 */
using Privizo.Function.Common.Interface;

namespace Privizo.Function.Common.Model
{
	/// <summary>
	/// デフォルト表示コードモデル
	/// </summary>
	public class DisplayCodeDataModel : IDisplayCodeData
	{
		/// <summary>
		/// 表示コード
		/// </summary>
		public string DisplayCode { get; set; }

		/// <summary>
		/// 表示小区分コード
		/// </summary>
		public string DisplaySubCode { get; set; }

		/// <summary>
		/// 文字列化
		/// </summary>
		/// <returns></returns>
		public override string ToString() => DisplayCode + (string.IsNullOrEmpty(DisplaySubCode) ? "" : " - " + DisplaySubCode);

	}

	/// <summary>
	/// ToString prefers NotationCode and falls back to the base format when it is empty.
	/// DisplayCode "A1" with DisplaySubCode "02" gives "A1 - 02", and an empty sub code gives just
	/// "A1".
	/// </summary>
	public class DisplayCodeDataModelEx : DisplayCodeDataModel, IDisplayCodeDataEx
	{
		/// <summary>
		/// 呼称のみのコード
		/// </summary>
		public string NotationCode { get; set; }

		/// <summary>
		/// 文字列化
		/// </summary>
		/// <returns></returns>
		public override string ToString() => string.IsNullOrEmpty(NotationCode) ? base.ToString() : NotationCode;
	}
}
