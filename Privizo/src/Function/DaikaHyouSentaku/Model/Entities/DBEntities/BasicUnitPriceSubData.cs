/*
 * Holds the display sub-code of a base unit price. The parameterless form gives an empty sub-code,
 * so records built without one never expose null.
 */
using System;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.DBEntities
{
    /// <summary>
    /// 基礎単価サブデータ
    /// </summary>
    public class BasicUnitPriceSubData
    {
        /// <summary>
        /// 基礎単価明細表示コード
        /// </summary>
        public string BasicUnitPriceDisplaySubCode { get; }

        /// <summary>
        /// 基礎単価サブ情報。
        /// </summary>
        public BasicUnitPriceSubData()
        {
            BasicUnitPriceDisplaySubCode = string.Empty;
        }

        /// <summary>
        /// 基礎単価サブ情報。
        /// </summary>
        /// <param name="basicUnitPriceDisplaySubCode">基礎単価明細表示コード</param>
        public BasicUnitPriceSubData(string basicUnitPriceDisplaySubCode)
        {
            // A null sub-code throws ArgumentNullException, so callers must pass an empty string
            // when a record has no sub-code.
            BasicUnitPriceDisplaySubCode = basicUnitPriceDisplaySubCode ?? throw new ArgumentNullException();
        }
    }
}
