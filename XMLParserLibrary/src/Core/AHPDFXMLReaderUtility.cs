/*
 * Checks horizontal gaps between runs by using their l and r attributes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace XMLParserLibrary.Core
{
    /// <summary>
    /// ランの位置関係の判定
    /// </summary>
    internal class AHPDFXMLReaderUtility : AHPDFXMLReaderCore
    {
        /// <summary>
        /// 左から並べたランの間に、指定の距離以上の空きがあるかを返します
        /// </summary>
        public static bool IsStringDistance(IEnumerable<XElement> runs, double distance)
        {
            // A null sequence counts as having no gap.
            if (runs == null)
            {
                return false;
            }
            // Sorts by left edge, then compares each run's left edge with the previous run's right
            // edge. With an r of 10 followed by an l of 15, a distance of 5 returns true.
            var sorted = runs.OrderBy(n => double.Parse(n.Attribute(AHPDFXMLNamespace("l")).Value)).ToList();
            for (int i = 1; i < sorted.Count; i++)
            {
                if (double.Parse(sorted[i].Attribute(AHPDFXMLNamespace("l")).Value) - double.Parse(sorted[i - 1].Attribute(AHPDFXMLNamespace("r")).Value) >= distance)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
