/*
 * Helpers of the document import: splitting the document's tables, and building the candidate
 * rows of a line that matched no known price.
 */
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Managers;
using Privizo.Core.StackData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.Util.XML
{
    public static class XMLPriceTableUtility
    {
        /// <summary>The items that satisfy the predicate and the rest, each in the source's order.</summary>
        public static (IEnumerable<T> Matched, IEnumerable<T> Others) Separate<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            var matched = new List<T>();
            var others = new List<T>();
            foreach (var item in source)
            {
                (predicate(item) ? matched : others).Add(item);
            }
            return (matched, others);
        }

        /// <summary>One row per candidate, made by createStack, for an unknown row to offer in its candidate list.</summary>
        public static IEnumerable<IStack> GetCandidateItemsStackEntityAtUnknownCandidate(this IEnumerable<IPDFCandidate> candidates, StackManager stackManager,
            BasicUnitPriceDBConnectionPool connectionPool, Func<IPDFCandidate, StackManager, BasicUnitPriceDBConnectionPool, IStack> createStack)
        {
            return candidates.Select(x => createStack(x, stackManager, connectionPool)).ToArray();
        }
    }
}
