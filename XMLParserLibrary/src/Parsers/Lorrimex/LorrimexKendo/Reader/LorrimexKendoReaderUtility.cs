/*
 * Finds numbered table headings in a page tree and the ruled lines that start below them.
 * GetPagesPriceTableTitleHeaders_p passes each page to GetPagePriceTableTitleHeaders_p, which
 * picks out the p elements that are not inside a table and whose text contains 第…号.
 * GetLineUnderXElement takes one such heading and returns the run of J-prefixed lines below it.
 * Element and attribute names all go through AHPDFXMLReaderCore.AHPDFXMLNamespace, and coordinates
 * are read with double.Parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using XMLParserLibrary.Core;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Reader
{
    static class LorrimexKendoReaderUtility
    {
        /// <summary>
        /// XElement内の見出しタイトル判定要素（文字列、"第(.+?)号"で判別）を取得
        /// </summary>
        /// <param name="pageXElements"></param>
        /// <returns></returns>
        internal static IEnumerable<XElement> GetPagesPriceTableTitleHeaders_p(IEnumerable<XElement> pageXElements)
        {
            // Each page's deferred query is run during AddRange, so the result is built eagerly.
            // Headings come in page order, and in document order within a page. An empty page list
            // gives an empty list, not null.
            var pElements = new List<XElement>();

            foreach (var pageXElement in pageXElements)
            {
                //タイトル見出し
                pElements.AddRange(GetPagePriceTableTitleHeaders_p(pageXElement));
            }

            return pElements;
        }

        /// <summary>
        /// XElement内の見出しタイトル判定要素（文字列、"第(.+?)号"で判別）を取得
        /// </summary>
        /// <param name="pageXElement"></param>
        /// <returns></returns>
        internal static IEnumerable<XElement> GetPagePriceTableTitleHeaders_p(XElement pageXElement)
        {
            // Value includes descendant text. The regex is not anchored, so "第12号 明細表" matches.
            // "第号" does not, because .+? needs at least one character. The table-ancestor test
            // excludes the same pattern when it appears inside table cells.
            var p = from x in pageXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("p"))
                    where
                        !string.IsNullOrEmpty(x.Value)
                        && !x.Ancestors(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")).Any()
                        && Regex.IsMatch(x.Value, @"(第)(.+?)(号)")
                    select x;

            // The query is deferred, so it re-reads the current tree each time it is enumerated.
            return p;
        }

        /// <summary>
        /// XElement内の見出しタイトル下線要素（文字列、"^J[0-9]{2}.*$"で判別）を取得
        /// </summary>
        /// <param name="xElement"></param>
        /// <param name="pageXElement"></param>
        /// <returns></returns>
        internal static IEnumerable<XElement> GetLineUnderXElement(XElement xElement, XElement pageXElement)
        {
            // A null heading gives null, not an empty sequence, so callers must test for it.
            if (xElement == null)
            {
                return null;
            }

            // The candidates are lines, including pageXElement itself if it is a line, whose text
            // starts with J and two digits (for example "J01…"). Their t must be strictly greater
            // than the heading's b, so a line at exactly the heading's bottom is skipped. They are
            // sorted nearest-first. A missing t or b attribute throws, and so does non-numeric
            // text.
            IOrderedEnumerable<XElement> xElements;//見出しRowArea判定用

            //見出しコード取得用見出し
            xElements = pageXElement
                .DescendantsAndSelf(AHPDFXMLReaderCore.AHPDFXMLNamespace("line"))
                .Where(x =>
                                    double.Parse(xElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value) <
                                    double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) &&
                                    Regex.IsMatch(x.Value, @"^J[0-9]{2}.*$")
                        )
                .OrderBy(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value));//タイトル発見直後の下線

            List<XElement> r = new List<XElement>();
            // The nearest line is always taken. Each later line is judged against the previous
            // one.
            bool isFirst = true;
            foreach(var line in xElements)
            {
                if (isFirst)
                {
                    isFirst = false;
                    r.Add(line);
                }
                else
                {
                    // The gap is measured from the last accepted line, not the first, so closely
                    // spaced lines chain together. Trace with t values 120, 180, 260 and 400: 120
                    // is taken, 180 (gap 60) is taken, 260 (gap 80) is taken, and at 400 (gap 140)
                    // the scan stops.
                    if ((Double.Parse(line.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) - (Double.Parse(r.Last().Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value))) < 100)
                    {
                        r.Add(line);
                    }
                    else
                    {
                        // The first gap of 100 or more ends the scan, so lines beyond it are
                        // dropped even if they sit close to each other.
                        break;
                    }
                }

            }

            // If no line qualifies, this is an empty list, unlike the null returned for a null
            // heading.
            return r;
        }
    }
}
