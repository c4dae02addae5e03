/*
 * Turns the runs of one or more page elements into text. Each entry point keeps the runs inside
 * the rectangle via GetAbsoluteCoordinates and orders them with LineSort. It then groups the runs
 * by their parent element and concatenates each group's values into one line. The entry points
 * differ only in how they return those lines: joined with no separator across several inputs,
 * joined with newlines for one input, or handed back as a lazy sequence.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace XMLParserLibrary.Core
{
    /// <summary>
    /// measuring_tool_file_convert_xml.xml.cs の AHPDFXMLReaderAbsoluteUtility のラップクラス
    /// </summary>
    internal class AHPDFXMLReaderAbsoluteUtility : AHPDFXMLReaderAbsoluteCore

    {
        /// <summary>
        /// XML から座標に指定した範囲内の要素を抜き出す。
        /// </summary>
        /// <param name="targetXML_Runs">AHPDF XML</param>
        /// <param name="left">左の座標位置(nullable)</param>
        /// <param name="top">上の座標位置(nullable)</param>
        /// <param name="right">右の座標位置(nullable)</param> <param name="bottom">下の座標位置(nullable)</param>
        /// <returns></returns>
        public static string GetAbsoluteCoordinatesRun_targetXMLs(IEnumerable<XElement> targetXML_Runs, double? left = null, double? top = null, double? right = null, double? bottom = null)
        {
            string resultРate = string.Empty;
            // An empty string is returned when the input is null or contains no run at all, before
            // any coordinate filtering.
            if (targetXML_Runs == null || !targetXML_Runs.DescendantsAndSelf(AHPDFXMLNamespace("run")).Any())
            {
                return resultРate;
            }

            List<XElement> runElements = new List<XElement>();
            foreach (XElement e in targetXML_Runs)
            {
                // Results from every input element are merged into one list; the null fallback
                // skips an element that contains no runs.
                runElements.AddRange(GetAbsoluteCoordinates(e, AHPDFXMLNamespace("run"), left, top, right, bottom) ?? Enumerable.Empty<XElement>());
            }

            StringBuilder stringBuilder = new StringBuilder();
            // The rectangle can filter out every run, which leaves an empty list and an empty
            // result.
            if (runElements != null && runElements.DescendantsAndSelf(AHPDFXMLNamespace("run")).Any())
            {

                // Runs sharing a parent become one string, in the order LineSort yields the first
                // run of each group; here the strings are appended with no separator, so the lines
                // run together.
                foreach (string text in LineSort(runElements.DescendantsAndSelf(AHPDFXMLNamespace("run"))).GroupBy(n => n.Parent).Select(g => string.Concat(g.Select(n => n.Value))))
                {
                    stringBuilder.Append(text);
                }
            }
            return resultРate = stringBuilder.ToString();
        }
        /// <summary>
        /// XML から座標に指定した範囲内の要素を抜き出す。
        /// </summary>
        /// <param name="page">AHPDF XML</param>
        /// <param name="l">左の座標位置(nullable)</param>
        /// <param name="t">上の座標位置(nullable)</param>
        /// <param name="r">右の座標位置(nullable)</param> <param name="b">下の座標位置(nullable)</param>
        /// <returns></returns>
        public static string GetAbsoluteCoordinatesRun_targetXML(XElement page, double? l = null, double? t = null, double? r = null, double? b = null)
        {
            string resultРate = string.Empty;
            if (page == null || !page.DescendantsAndSelf(AHPDFXMLNamespace("run")).Any())
            {
                return resultРate;
            }

            List<XElement> runElements = new List<XElement>();            
            // No null fallback is needed here: the check above ensures a run exists, so
            // GetAbsoluteCoordinates returns a query, not null.
            runElements.AddRange(GetAbsoluteCoordinates(page, AHPDFXMLNamespace("run"), l, t, r, b));


            StringBuilder stringBuilder = new StringBuilder();
            if (runElements != null && runElements.DescendantsAndSelf(AHPDFXMLNamespace("run")).Any())
            {
                foreach (string text in LineSort(runElements.DescendantsAndSelf(AHPDFXMLNamespace("run"))).GroupBy(n => n.Parent).Select(g => string.Concat(g.Select(n => n.Value))))
                {
                    // A newline goes only between lines, never before the first or after the last;
                    // e.g. groups "AB" and "C" give "AB", a newline, then "C".
                    string line = (stringBuilder.Length > 0) ? System.Environment.NewLine + text : text; //改行
                    stringBuilder.Append(line);
                }
            }
            return resultРate = stringBuilder.ToString();
        }
        /// <summary>
        /// XML から座標に指定した範囲内の要素を抜き出し、 IEnumerable にStringで返す。
        /// </summary>
        /// <param name="page">AHPDF XML</param>
        /// <param name="l">左の座標位置(nullable)</param>
        /// <param name="t">上の座標位置(nullable)</param>
        /// <param name="r">右の座標位置(nullable)</param> <param name="b">下の座標位置(nullable)</param>
        /// <returns></returns>
        public static IEnumerable<string> GetAbsoluteCoordinatesRun_AreaSplit_targetXML(XElement page, double? l = null, double? t = null, double? r = null, double? b = null)
        {
            // Returns an empty sequence rather than null for missing input, so callers can
            // enumerate without checking.
            if (page == null || !page.DescendantsAndSelf(AHPDFXMLNamespace("run")).Any())
            {
                return Enumerable.Empty<string>();
            }

            List<XElement> runElements = new List<XElement>();
            runElements.AddRange(GetAbsoluteCoordinates(page, AHPDFXMLNamespace("run"), l, t, r, b));
            
            if (runElements != null && runElements.DescendantsAndSelf(AHPDFXMLNamespace("run")).Any())
            {
                // The grouped query is returned unevaluated over the filled list; grouping and
                // concatenation run each time the caller enumerates it.
                return LineSort(runElements.DescendantsAndSelf(AHPDFXMLNamespace("run"))).GroupBy(n => n.Parent).Select(g => string.Concat(g.Select(n => n.Value)));
            }
            return Enumerable.Empty<string>();
        }
    }
}
