/*
 * Holds one rounding detail row under a rounding setting code: nine category strings, then the
 * three rounding stages (yen stop, significant digits, round). Each stage is stored as an int
 * flag, an int digit count and an int method number. The eighteen-argument constructor copies
 * every value unchanged; the parameterless one leaves the strings null and the ints 0. The stage
 * columns match those of OriginalBasicUnitPriceRoundSettingDBEntity, except that here every flag
 * is an int.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 端数処理設定内訳のデータベースエンティティクラス
	/// </summary>
	public sealed class RoundSettingDetailDBEntity
		: BaseDBEntity
	{
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RoundSettingDetailDBEntity()
        {
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="roundSettingCode">端数処理設定コード</param>
        /// <param name="category01">分類01</param>
        /// <param name="category02">分類02</param>
        /// <param name="category03">分類03</param>
        /// <param name="category04">分類04</param>
        /// <param name="category05">分類05</param>
        /// <param name="category06">分類06</param>
        /// <param name="category07">分類07</param>
        /// <param name="category08">分類08</param>
        /// <param name="category09">分類09</param>
        /// <param name="isYenStop">円止まりフラグ</param>
        /// <param name="yenStopLength">円止まり桁位置</param>
        /// <param name="yenStopMethod">円止まり処理方法</param>
        /// <param name="isSignificantDigits">有効桁数フラグ</param>
        /// <param name="significantDigitsLength">有効桁数の桁数</param>
        /// <param name="significantDigitsMethod">有効桁数の処理方法</param>
        /// <param name="roundLength">四捨五入の桁数</param>
        /// <param name="roundMethod">四捨五入の処理方法</param>
        public RoundSettingDetailDBEntity(string roundSettingCode, string category01, string category02, string category03, string category04, string category05, string category06, string category07, string category08, string category09, int isYenStop, int yenStopLength, int yenStopMethod, int isSignificantDigits, int significantDigitsLength, int significantDigitsMethod, int roundLength, int roundMethod)
        {
            // The setting code links this row to a RoundSettingDBEntity with the same code;
            // nothing here checks that such a row exists.
            this.RoundSettingCode = roundSettingCode;
            // The code and the nine categories are ten string parameters in a row, so a shifted
            // argument order still compiles. Every category then lands one column off; for
            // example, category02's value would end up in Category01.
            this.Category01 = category01;
            this.Category02 = category02;
            this.Category03 = category03;
            this.Category04 = category04;
            this.Category05 = category05;
            this.Category06 = category06;
            this.Category07 = category07;
            this.Category08 = category08;
            // Any category may be null or empty, and each is copied as given.
            this.Category09 = category09;
            // The eight int parameters from here on share one type, so swapping yenStopLength with
            // significantDigitsLength, for instance, compiles and stores crossed values.
            this.IsYenStop = isYenStop;
            this.YenStopLength = yenStopLength;
            this.YenStopMethod = yenStopMethod;
            // The significant digits stage follows the yen stop stage with the same flag, length
            // and method layout.
            this.IsSignificantDigits = isSignificantDigits;
            this.SignificantDigitsLength = significantDigitsLength;
            this.SignificantDigitsMethod = significantDigitsMethod;
            // The round stage closes the list; its length and method are kept exactly as passed,
            // with no check that the length is non-negative.
            this.RoundLength = roundLength;
            this.RoundMethod = roundMethod;
        }

        /// <summary>
        /// 端数処理設定コード
        /// </summary>
        public string RoundSettingCode { get; set; }

        /// <summary>
        /// 分類01
        /// </summary>
        public string Category01 { get; set; }

        /// <summary>
        /// 分類02
        /// </summary>
        public string Category02 { get; set; }

        /// <summary>
        /// 分類03
        /// </summary>
        public string Category03 { get; set; }

        /// <summary>
        /// 分類04
        /// </summary>
        public string Category04 { get; set; }

        /// <summary>
        /// 分類05
        /// </summary>
        public string Category05 { get; set; }

        /// <summary>
        /// 分類06
        /// </summary>
        public string Category06 { get; set; }

        /// <summary>
        /// 分類07
        /// </summary>
        public string Category07 { get; set; }

        /// <summary>
        /// 分類08
        /// </summary>
        public string Category08 { get; set; }

        /// <summary>
        /// 分類09
        /// </summary>
        public string Category09 { get; set; }

        /// <summary>
        /// 円止まりフラグ
        /// </summary>
        public int IsYenStop { get; set; }

        /// <summary>
        /// 円止まり桁位置
        /// </summary>
        public int YenStopLength { get; set; }

        /// <summary>
        /// 円止まり処理方法
        /// </summary>
        public int YenStopMethod { get; set; }

        /// <summary>
        /// 有効桁数フラグ
        /// </summary>
        public int IsSignificantDigits { get; set; }

        /// <summary>
        /// 有効桁数の桁数
        /// </summary>
        public int SignificantDigitsLength { get; set; }

        /// <summary>
        /// 有効桁数の処理方法
        /// </summary>
        public int SignificantDigitsMethod { get; set; }

        /// <summary>
        /// 四捨五入の桁数
        /// </summary>
        public int RoundLength { get; set; }

        /// <summary>
        /// 四捨五入の処理方法
        /// </summary>
        public int RoundMethod { get; set; }
    }
}
