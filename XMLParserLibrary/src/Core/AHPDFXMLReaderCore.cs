/*
 * Sorts the text runs of an AHPDFXML layout into reading order and finds pages, following lines
 * and right-hand neighbours. Every position is read from the t, b, l and r attributes as doubles,
 * and t is smaller than b, so rows are ordered by rising t. LineSort derives a row band from run
 * heights. TGrouping and GroupFollowingLines then cut the runs into rows recursively from the top,
 * and SideBySideSort orders each row by l. SideGrouping splits runs into side-by-side blocks
 * wherever IsSeperatedNextRunOrEnd finds a horizontal gap, and all members share only the
 * namespace and the manager set up by the static constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace XMLParserLibrary.Core
{
    internal class AHPDFXMLReaderCore
    {
        /// <summary>
        /// AHPDFXMLの名前空間の共通変数
        /// </summary>
        public static XNamespace AHPDFXMLNamespaceString { get; } = "http://www.antennahouse.com/names/PDF/AHPDFXML";

        /// <summary>
        /// Maps the ahp prefix to the AHPDFXML namespace for APIs that take a namespace manager;
        /// the static constructor fills it before any member is used.
        /// </summary>
        public static readonly XmlNamespaceManager NsManager;

        /// <summary>
        /// staticセットンアップ
        /// </summary>
        static AHPDFXMLReaderCore()
        {
            NsManager = new XmlNamespaceManager(new NameTable());
            NsManager.AddNamespace("ahp", AHPDFXMLNamespaceString.NamespaceName);
        }

        /// <summary>
        /// XNameに上位の名前空間を付与したものを返します.
        /// </summary>
        /// <param name="attribute"></param>
        /// <returns></returns>
        public static XName AHPDFXMLNamespace(string attribute)
        {
            // Serves both element names (run, line) and attribute names (page-no, t, b, l, r),
            // because every lookup here puts attributes in the same namespace as elements.
            return AHPDFXMLNamespaceString + attribute;
        }

        /// <summary>
        /// IEnumerable XElementのページを指定し返します
        /// </summary>
        /// <param name="xElements"></param>
        /// <returns></returns>
        public static int[] IEnumerableXElementPages(IEnumerable<XElement> xElements)
        {
            // Descendants on a sequence looks below each given element and not at the element
            // itself, so passing run elements directly yields no pages.
            if (xElements == null || !xElements.Descendants(AHPDFXMLNamespace("run")).Any())
            {
                return new int[0];
            }

            // Pages come out in the order their runs first appear, without duplicates; a run
            // without page-no, or with a non-integer value, throws.
            return xElements.Descendants(AHPDFXMLNamespace("run")).Select(n => int.Parse(n.Attribute(AHPDFXMLNamespace("page-no")).Value)).Distinct().ToArray();
        }

        /// <summary>
        /// XElementのページを指定し返します
        /// </summary>
        /// <param name="xElement"></param>
        /// <returns></returns>
        public static int GetXElementPage(XElement xElement)
        {
            if (xElement == null || !xElement.Descendants(AHPDFXMLNamespace("run")).Any())
            {
                // Zero means no page was found, both for null input and for an element with no
                // runs below it.
                return 0;
            }

            // Attributes skips runs that lack page-no, so this reads the first run that has one,
            // and First throws if none has it.
            return int.Parse(xElement.Descendants(AHPDFXMLNamespace("run")).Attributes(AHPDFXMLNamespace("page-no")).First().Value);
        }

        /// <summary>
        /// Runを改行としてみなせる初期の縦幅を所得します.
        /// </summary>
        /// <param name="targetXML"></param>
        /// <returns></returns>
        public static int GetNewLineStandardVerticalSize(XElement targetXML)
        {
            if (targetXML == null)
            {
                // A null run, as when no run with visible text exists, gives a band of 1.
                return 1;
            }

            // Both edges are floored before subtracting, and the difference is halved by integer
            // division: t 100.4 and b 112.9 give (112 - 100) / 2 = 6, and a height of 13 also
            // gives 6.
            return (int)(Math.Floor(double.Parse(targetXML.Attribute(AHPDFXMLNamespace("b")).Value)) - Math.Floor(double.Parse(targetXML.Attribute(AHPDFXMLNamespace("t")).Value))) / 2;
        }

        /// <summary>
        /// ラン要素の配列をAHXMLでの表記順にソートします.
        /// </summary>
        /// <param name="originalRunXElements"></param>
        /// <returns></returns>
        public static IEnumerable<XElement> LineSort(IEnumerable<XElement> originalRunXElements)
        {
            if (originalRunXElements == null || !originalRunXElements.Any())
            {
                return Enumerable.Empty<XElement>();
            }

            // The starting band is half the height of the first run with visible text, searched
            // among the given elements and their descendants.
            var basicRunSize = GetNewLineStandardVerticalSize(originalRunXElements.DescendantsAndSelf(AHPDFXMLNamespace("run")).Where(n => !string.IsNullOrEmpty(n.Value) && !string.IsNullOrWhiteSpace(n.Value)).FirstOrDefault());

            // The band rises to the largest half-height among the given elements, so each of them
            // must carry t and b. The parallel query is consumed by a plain foreach, so the
            // updates run one at a time.
            foreach (var runXElement in originalRunXElements.AsParallel())
            {
                if (basicRunSize < GetNewLineStandardVerticalSize(runXElement))
                {
                    basicRunSize = GetNewLineStandardVerticalSize(runXElement);
                }
            }

            // Runs spanning more than one band from the smallest t to the largest b form several
            // rows: for t 100, b 112 and t 120, b 132 with band 6, 132 - 6 - 100 = 26 > 0, so rows
            // are cut first.
            if (originalRunXElements.Attributes(AHPDFXMLNamespace("b")).Max(n => double.Parse(n.Value)) - basicRunSize - originalRunXElements.Attributes(AHPDFXMLNamespace("t")).Min(n => double.Parse(n.Value)) > 0)
            {
                List<IEnumerable<XElement>> originalRunXElementsTGroups = new List<IEnumerable<XElement>>();

                TGrouping(ref originalRunXElementsTGroups, originalRunXElements, basicRunSize);

                List<XElement> sortedElements = new List<XElement>();

                // AsOrdered keeps the groups in the top-to-bottom order TGrouping built, so rows
                // are appended in reading order.
                foreach (var group in originalRunXElementsTGroups.AsParallel().AsOrdered())
                {
                    sortedElements.AddRange(SideBySideSort(group));
                }

                return sortedElements;
            }
            else
            {
                // Otherwise everything fits in one row, and only the left-to-right order is
                // needed.
                return SideBySideSort(originalRunXElements);
            }
        }

        /// <summary>
        /// 改行ごとにグルーピンングを行います.
        /// </summary>
        /// <param name="originalRunXElementsTGroups"></param>
        /// <param name="originalRunXElements"></param>
        /// <param name="basicRunSize"></param>
        public static void TGrouping(ref List<IEnumerable<XElement>> originalRunXElementsTGroups, IEnumerable<XElement> originalRunXElements, int basicRunSize)
        {
            if (originalRunXElements != null)
            {
                // With a positive band every element passes this filter, so nextLinesT below is
                // the smallest t in the set.
                var nextLines = originalRunXElements.Where(n => double.Parse(n.Attribute(AHPDFXMLNamespace("t")).Value) < originalRunXElements.Attributes(AHPDFXMLNamespace("t")).Max(m => double.Parse(m.Value)) + basicRunSize);

                if (nextLines != null && nextLines.Any())
                {
                    var nextLinesT = nextLines.Attributes(AHPDFXMLNamespace("t")).Min(n => double.Parse(n.Value));

                    // The top row is every run whose t lies in the closed range from nextLinesT to
                    // nextLinesT plus the band. It is stored as a deferred query that parses the
                    // attributes again each time it is enumerated.
                    var nextLinesRuns = originalRunXElements.Where(n => double.Parse(n.Attribute(AHPDFXMLNamespace("t")).Value) >= nextLinesT && double.Parse(n.Attribute(AHPDFXMLNamespace("t")).Value) <= nextLinesT + basicRunSize);

                    originalRunXElementsTGroups.Add(nextLinesRuns);

                    // Cutting continues with the runs below the band, so the list grows one row at
                    // a time in top-down order; for t 100, 103 and 120 with band 6, the rows are
                    // {100, 103} and {120}.
                    GroupFollowingLines(ref originalRunXElementsTGroups, originalRunXElements, basicRunSize, nextLinesT);
                }
            }
        }

        /// <summary>
        /// グルーグルーピッグを行います
        /// </summary>
        /// <param name="originalRunXElementsList"></param>
        /// <param name="number"></param>
        /// <returns></returns>
        public static IEnumerable<IEnumerable<XElement>> SideGrouping(IEnumerable<IEnumerable<XElement>> originalRunXElementsList, double number = 1)
        {
            List<IEnumerable<XElement>> originalRunXElementsResultSources = new List<IEnumerable<XElement>>();

            foreach (var item in originalRunXElementsList)
            {
                // The blocks of every inner sequence are flattened into one list, keeping the
                // inner sequences in their given order.
                originalRunXElementsResultSources.AddRange(SideGrouping(item, number));
            }

            return originalRunXElementsResultSources;
        }

        /// <summary>
        /// グルーグルーピッグを行います
        /// </summary>
        /// <param name="originalRunXElements"></param>
        /// <param name="number"></param>
        /// <returns></returns>
        public static IEnumerable<IEnumerable<XElement>> SideGrouping(IEnumerable<XElement> originalRunXElements, double number = 1)
        {
            List<IEnumerable<XElement>> originalRunXElementsResultSources = new List<IEnumerable<XElement>>();

            if (originalRunXElements != null)
            {
                // Only run elements with visible text take part, so blank runs never appear in any
                // block.
                var enableElements = originalRunXElements.DescendantsAndSelf(AHPDFXMLNamespace("run")).Where(n => !string.IsNullOrEmpty(n.Value) && !string.IsNullOrWhiteSpace(n.Value));

                if (enableElements != null && enableElements.Any())
                {
                    // The gap that separates blocks is the width of the first visible run times
                    // number; a width of zero or less falls back to 1.
                    double sideSize = (double.Parse(enableElements.DescendantsAndSelf(AHPDFXMLNamespace("run")).First().Attribute(AHPDFXMLNamespace("r")).Value) - double.Parse(enableElements.DescendantsAndSelf(AHPDFXMLNamespace("run")).First().Attribute(AHPDFXMLNamespace("l")).Value)) * number;

                    if (sideSize <= 0)
                    {
                        sideSize = 1;
                    }

                    double areaStartPosition = 0;

                    foreach (var runXElement in enableElements)
                    {
                        // A run closes a block when nothing starts within the gap to its right.
                        // With a first run at l 10, r 20 (gap 10), runs A (10-20), B (21-30) and C
                        // (60-70) give two blocks: A+B closes at B because C starts at 60 >= 40,
                        // and C closes because nothing follows it.
                        if (IsSeperatedNextRunOrEnd(double.Parse(runXElement.Attribute(AHPDFXMLNamespace("r")).Value), enableElements, sideSize))
                        {
                            // The block takes the runs whose l lies after the previous boundary
                            // and up to this run's l, so with runs ordered by l the blocks do not
                            // overlap.
                            var serchRunXElements = enableElements.Where(n => double.Parse(n.Attribute(AHPDFXMLNamespace("l")).Value) <= double.Parse(runXElement.Attribute(AHPDFXMLNamespace("l")).Value) && double.Parse(n.Attribute(AHPDFXMLNamespace("l")).Value) > areaStartPosition);

                            List<XElement> results = new List<XElement>();

                            foreach (var item in serchRunXElements)
                            {
                                results.Add(item);
                            }

                            originalRunXElementsResultSources.Add(results);

                            areaStartPosition = double.Parse(runXElement.Attribute(AHPDFXMLNamespace("l")).Value);
                        }
                    }
                }
            }

            return originalRunXElementsResultSources;
        }

        /// <summary>
        /// 指定したRun要素の次に別の行があるかをチェックします.
        /// </summary>
        /// <param name="targetRunXelement_r"></param>
        /// <param name="originalRunXElements"></param>
        /// <param name="sideSize"></param>
        /// <returns></returns>
        private static bool IsSeperatedNextRunOrEnd(double targetRunXelement_r, IEnumerable<XElement> originalRunXElements, double sideSize)
        {
            // Collects the l of every run that starts no further left than one unit before the
            // given right edge, so touching or slightly overlapping runs count as following ones.
            var runAttributes = originalRunXElements.DescendantsAndSelf(AHPDFXMLNamespace("run")).Attributes(AHPDFXMLNamespace("l")).Where(n => double.Parse(n.Value) >= targetRunXelement_r - 1).Select(n => n.Value);

            if (runAttributes.Count() <= 0)
            {
                return true;
            }

            if (runAttributes.Count() > 0)
            {
                // The runs count as separated when the nearest following run starts at least
                // sideSize beyond the right edge.
                if (runAttributes.Min(n => double.Parse(n)) >= targetRunXelement_r + sideSize)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 行のラン要素を横方向にX座標順にソートします.
        /// </summary>
        /// <param name="originalRunXElements"></param>
        /// <returns></returns>
        public static IEnumerable<XElement> SideBySideSort(IEnumerable<XElement> originalRunXElements)
        {
            // Only the integer part of l is compared and OrderBy is stable, so runs at l 10.2 and
            // 10.8 keep their input order; the result is deferred.
            return originalRunXElements.OrderBy(n => Math.Floor(double.Parse(n.Attribute(AHPDFXMLNamespace("l")).Value)));
        }

        /// <summary>
        /// XElemtの次行を返却します.
        /// </summary>
        /// <param name="xElement"></param>
        /// <param name="pageXElement"></param>
        /// <returns></returns>
        public static XElement GetNextLine(XElement xElement, XElement pageXElement)
        {
            XElement xElementResult = null;

            if (xElement == null || pageXElement == null)
            {
                return xElementResult;
            }

            // The next line is the line with the smallest t lying strictly below this element's b.
            // Ties keep document order, and no such line gives null.
            double currentBottom = double.Parse(xElement.Attribute(AHPDFXMLNamespace("b")).Value);

            xElementResult = pageXElement.Descendants(AHPDFXMLNamespace("line"))
                .Where(x => double.Parse(x.Attribute(AHPDFXMLNamespace("t")).Value) > currentBottom).OrderBy(x => double.Parse(x.Attribute(AHPDFXMLNamespace("t")).Value)).FirstOrDefault();

            return xElementResult;
        }

        /// <summary>
        /// XElemtの右オブジェクトを返却します.
        /// </summary>
        /// <param name="xElement"></param>
        /// <param name="parentXElement"></param>
        /// <returns></returns>
        public static XElement GetRightRun(XElement xElement, XElement parentXElement)
        {
            XElement xElementResult = null;

            if (xElement == null || parentXElement == null)
            {
                return xElementResult;
            }

            double currentXElement_r = double.Parse(xElement.Attribute(AHPDFXMLNamespace("r")).Value);

            double currentXElemen_b = double.Parse(xElement.Attribute(AHPDFXMLNamespace("b")).Value);

            double currentXElement_t = double.Parse(xElement.Attribute(AHPDFXMLNamespace("t")).Value);

            // Among runs starting at or right of this element's r edge and overlapping it
            // vertically, the one with the smallest l is chosen, so it sits on the same row.
            xElementResult = parentXElement.Descendants(AHPDFXMLNamespace("run"))
                .Where(x => double.Parse(x.Attribute(AHPDFXMLNamespace("l")).Value) >= currentXElement_r
                    && double.Parse(x.Attribute(AHPDFXMLNamespace("t")).Value) < currentXElemen_b
                    && double.Parse(x.Attribute(AHPDFXMLNamespace("b")).Value) > currentXElement_t)
                .OrderBy(x => double.Parse(x.Attribute(AHPDFXMLNamespace("l")).Value)).FirstOrDefault();

            return xElementResult;
        }

        /// <summary>
        /// This is the recursive partner of TGrouping, and it passes on only runs whose t is
        /// strictly greater than the current row's top plus the band. A run exactly on the band
        /// edge therefore stays in the current row, no run is grouped twice, and the recursion
        /// depth equals the number of rows.
        /// </summary>
        internal static void GroupFollowingLines(ref List<IEnumerable<XElement>> originalRunXElementsTGroups, IEnumerable<XElement> originalRunXElements, int basicRunSize, double newLinesMinT)
        {
            var nextLineElements = originalRunXElements.Where(n => double.Parse(n.Attribute(AHPDFXMLNamespace("t")).Value) > newLinesMinT + basicRunSize);

            if (nextLineElements.Any())
            {
                TGrouping(ref originalRunXElementsTGroups, nextLineElements, basicRunSize);
            }
        }
    }
}
