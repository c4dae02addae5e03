/*
 * Holds a double together with an approximate flag and a blank flag. While the blank flag is set,
 * Value reads as zero, but the stored number is kept.
 */
namespace XMLParserLibrary.Elements
{
    /// <summary>
    /// 出力項目:ポイント
    /// </summary>    
    public class ApproximateDoubleElemnt
    {
        private double doubleValue = 0.0;
        public ApproximateDoubleElemnt(double value, bool isApproximate, bool isBlank)
        {
            Value = value;
            IsApproximate = isApproximate;
            IsBlank = isBlank;
        }

        public ApproximateDoubleElemnt()
        {
        }

        #region プロパティ

        /// <summary>
        /// 値_素材価格
        /// </summary>
        public double Value
        {
            get
            {
                // Returns 0.0 while blank without discarding the stored number; e.g. with 12.5 set
                // and IsBlank true this reads 0.0, then 12.5 again once IsBlank is cleared.
                return IsBlank ? 0.0 : doubleValue;
            }
            set
            {
                doubleValue = value;
            }
        }

        /// <summary>
        /// 自動判定_参考価格
        /// </summary>
        public bool IsApproximate { get; set; }

        /// <summary>
        /// 自動判定_空白見積
        /// </summary>
        public bool IsBlank { get; set; }

        #endregion
    }
}
