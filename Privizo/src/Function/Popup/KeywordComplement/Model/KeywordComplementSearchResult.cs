/*
 * Bundles one batch of keyword-complement hits with the total number of matches, which can be
 * larger than the number of hits held. Empty builds a fresh zero-count result on each access.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Privizo.Model.KeywordComplement;
using Privizo.Types;

#endregion


namespace Privizo.Function.Popup.KeywordComplement.Model {
    public class KeywordComplementSearchResult {
        public ReadOnlyCollection<KeywordComplementItemAdapter> ResultEntities { get; }
        public int TakeCount { get; }
        public int Count { get; }

        public static KeywordComplementSearchResult Empty =>
            new KeywordComplementSearchResult(new KeywordComplementItemAdapter[] { }, 0);

        public KeywordComplementSearchResult(IEnumerable<KeywordComplementItemAdapter> values, Int32 totalCount) {
            // Copies the input once, and a null sequence becomes an empty list. For 50 adapters
            // and totalCount 230, TakeCount is 50 and Count is 230.
            this.ResultEntities = values?.ToList().AsReadOnly() ?? new List<KeywordComplementItemAdapter>().AsReadOnly();
            this.TakeCount = this.ResultEntities.Count;
            this.Count = totalCount;
        }
    }
}
