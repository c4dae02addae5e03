/*
 * Typed cloning. The Clone extension clones every item eagerly into an array, so the result does
 * not follow later changes to the source sequence.
 */
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Common
{
    /// <summary>
    /// 型付きの複製インターフェースです。
    /// </summary>
    public interface ICloneable<T>
    {
        T Clone();
    }

    public static class CloneableExtension
    {
        /// <summary>
        /// 各要素を複製した配列を返します。
        /// </summary>
        public static IEnumerable<T> Clone<T>(this IEnumerable<T> items) where T : ICloneable<T>
        {
            return items.Select(x => x.Clone()).ToArray();
        }
    }
}
