/*
 * Reduces general categories to their distinct year, month and revision triples, returning each
 * triple once in the order it is first seen.
 */
using System.Collections.Generic;
using System.Linq;

namespace Privizo.WebAPI.Entities.Generals;

public static class Extensions
{
    /// <summary>
    /// Distinctness follows GeneralYears equality. The query is deferred, so it runs again each
    /// time it is enumerated.
    /// </summary>
    public static IEnumerable<GeneralYears> GroupByYears(this IEnumerable<GeneralCategory> categories) => categories.GroupBy(x => new GeneralYears(x.Year, x.Month, x.Revision)).Select(x => x.Key);
}
