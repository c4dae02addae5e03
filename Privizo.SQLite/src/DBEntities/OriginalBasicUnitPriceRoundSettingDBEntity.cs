/*
 * Holds the rounding settings for one basic unit price code: an individual-setting flag and three
 * rounding stages (yen stop, significant digits, round). Each stage has a flag, a digit count and
 * a method number. The ten-argument constructor copies all of them unchanged. The parameterless
 * one leaves the code null, the bool false and every int 0. Nothing here interprets the numbers,
 * so any int is accepted.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 基礎単価(オリジナル)端数処理設定のデータベースエンティティクラス
	/// </summary>
	public sealed class OriginalBasicUnitPriceRoundSettingDBEntity
		: BaseDBEntity
	{
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="basicUnitPriceCode">基礎単価コード</param>
        /// <param name="isIndividualRoundSettingUnitPrice">個別端数処理フラグ</param>
        /// <param name="isYenStop">円止まりフラグ</param>
        /// <param name="yenStopLength">円止まり桁位置</param>
        /// <param name="yenStopMethod">円止まり処理方法</param>
        /// <param name="isSignificantDigits">有効桁数フラグ</param>
        /// <param name="significantDigitsLength">有効桁数の桁数</param>
        /// <param name="significantDigitsMethod">有効桁数の処理方法</param>
        /// <param name="roundLength">四捨五入の桁数</param>
        /// <param name="roundMethod">四捨五入の処理方法</param>
        public OriginalBasicUnitPriceRoundSettingDBEntity(
            string basicUnitPriceCode,
            bool isIndividualRoundSettingUnitPrice,
            int isYenStop,
            int yenStopLength,
            int yenStopMethod,
            int isSignificantDigits,
            int significantDigitsLength,
            int significantDigitsMethod,
            int roundLength,
            int roundMethod)
        {
            // Only the individual-setting flag is a bool. The yen stop and significant digits
            // flags are ints and are stored as passed; for example, 2 is kept as 2 rather than
            // being reduced to true or false.
            this.BasicUnitPriceCode = basicUnitPriceCode;
            this.IsIndividualRoundSettingUnitPrice = isIndividualRoundSettingUnitPrice;
            // The nine int parameters from here on share one type. Swapping yenStopLength and
            // yenStopMethod, for instance, still compiles and stores them crossed.
            this.IsYenStop = isYenStop;
            this.YenStopLength = yenStopLength;
            this.YenStopMethod = yenStopMethod;
            this.IsSignificantDigits = isSignificantDigits;
            this.SignificantDigitsLength = significantDigitsLength;
            this.SignificantDigitsMethod = significantDigitsMethod;
            // The round stage's length and method come last, in the same length-then-method order
            // as the yen stop and significant digits stages above.
            this.RoundLength = roundLength;
            this.RoundMethod = roundMethod;
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OriginalBasicUnitPriceRoundSettingDBEntity()
        {
        }

        /// <summary>
        /// 基礎単価コード
        /// </summary>
        public string BasicUnitPriceCode { get; set; }

        /// <summary>
        /// 個別端数処理フラグ
        /// </summary>
		public bool IsIndividualRoundSettingUnitPrice { get; set; }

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
