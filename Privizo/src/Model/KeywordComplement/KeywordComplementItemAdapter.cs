/*
 * Pairs a keyword completion item, which must not be null, with the time it was last stacked.
 */
using Privizo.Core.StackData;
using System;

namespace Privizo.Model.KeywordComplement
{
    public class KeywordComplementItemAdapter
    {
        /// <summary>
        /// 項目
        /// </summary>
        public IKeywordComplementItem Item { get; }


        /// <summary>
        /// 最終項目更新日時
        /// </summary>
        public DateTime LatestStackedDateTime { get; }


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public KeywordComplementItemAdapter(
            IKeywordComplementItem item,
            DateTime? latestStackedDateTime)
        {
            this.Item = item ?? throw new ArgumentNullException();
            // A missing time becomes DateTime.MinValue, so the property is never null and an
            // undated item compares earlier than any dated one.
            this.LatestStackedDateTime = latestStackedDateTime ?? DateTime.MinValue;
        }
    }
}
