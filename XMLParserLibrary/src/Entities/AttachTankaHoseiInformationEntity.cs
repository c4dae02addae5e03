using Privizo.Elements;
using Privizo.Types;

namespace XMLParserLibrary.Entities
{
    /// <summary>
    /// 添付-単価補正情報エンティティクラス
    /// </summary>
    public class AttachTankaHoseiInformationEntity
    {
        /// <summary>
        /// 確認単価補正情報
        /// </summary>
        public double? ConfirmTankaHoseiInformation { get; set; } = 1;

        /// <summary>
        /// 四捨五入 選択
        /// </summary>
        /// <remarks>
        /// 「添付」に変更する場合のみ true
        /// </remarks>
        public bool IsSelected { get; set; } = false;

        /// <summary>
        /// 四捨五入 設定扱い
        /// </summary>
        public bool IsRoundSetting { get; set; } = false;

        /// <summary>
        /// 円止め 有無
        /// </summary>
        public IsYenStopElement IsYenStop { get; set; } = new IsYenStopElement(true);

        /// <summary>
        /// 円止め 桁
        /// </summary>
        public YenStopLengthElement YenStopLength { get; set; } = new YenStopLengthElement(YenStopLengthType.CeilingOnOnes);

        /// <summary>
        /// 円止め 四捨五入
        /// </summary>
        public YenStopMethodElement YenStopMethod { get; set; } = new YenStopMethodElement(RoundMethodType.RoundOff);

        /// <summary>
        /// 有効数字 有無
        /// </summary>
        public IsSignificantDigitsElement IsSignificantDigits { get; set; } = new IsSignificantDigitsElement(false);

        /// <summary>
        /// 有効数字 桁
        /// </summary>
        public SignificantDigitsLengthElement SignificantDigitsLength { get; set; } = new SignificantDigitsLengthElement(4);

        /// <summary>
        /// 有効数字 四捨五入
        /// </summary>
        public SignificantDigitsMethodElement SignificantDigitsMethod { get; set; } = new SignificantDigitsMethodElement(RoundMethodType.RoundOff);

        /// <summary>
        /// 四捨五入 桁
        /// </summary>
        public RoundLengthElement RoundLength { get; set; } = new RoundLengthElement(2);

        /// <summary>
        /// 四捨五入 切上げ/切捨て/四捨五入
        /// </summary>
        public RoundMethodElement RoundMethod { get; set; } = new RoundMethodElement(RoundMethodType.RoundUp);
    }
}
