/*
 * Selects elements of one name from a converted PDF XML tree whose l, t, r and b attributes place
 * them inside a rectangle. Each bound is optional and is applied only when given, so passing all
 * nulls returns every matching element. The query is built lazily, so parsing and filtering happen
 * only when the caller enumerates it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

//極力ここで実装するのはおやめください
namespace XMLParserLibrary.Core
{
    /// <summary>
    /// measuring_tool_file_convert_xml.xml.cs の AHPDFXMLReaderAbsoluteCore のラップクラス
    /// </summary>
    internal class AHPDFXMLReaderAbsoluteCore : AHPDFXMLReaderCore

    {
        /// <summary>
        /// XML から座標に指定した範囲内の要素を抜き出す。座標は指定しない場合は、座標で絞り込ません。
        /// </summary>
        /// <param name="targetXML">AHPDF XML</param>
        /// <param name="xname">タグ名(run)</param>
        /// <param name="l">左の座標位置(nullable)</param>
        /// <param name="t">上の座標位置(nullable)</param>
        /// <param name="r">右の座標位置(nullable)</param>
        /// <param name="b">下の座標位置(nullable)</param>
        /// <returns>IEnumerable<XElement></returns>
        public static IEnumerable<XElement> GetAbsoluteCoordinates(XElement targetXML, XName xname, double? l = null, double? t = null, double? r = null, double? b = null)
        {
            IEnumerable<XElement> result = null;
            // Null input returns null rather than an empty sequence, so callers must guard the
            // result.
            if (targetXML == null || xname == null)
            {
                return result;
            }
            // Select yields one attribute sequence per matching element, even an empty one, so
            // these four checks pass whenever at least one element named xname exists; if none
            // does, null is returned.
            if (targetXML.DescendantsAndSelf(xname).Select(n => n.Attributes(AHPDFXMLNamespace("l"))).Any())
            {
                if (targetXML.DescendantsAndSelf(xname).Select(n => n.Attributes(AHPDFXMLNamespace("t"))).Any())
                {
                    if (targetXML.DescendantsAndSelf(xname).Select(n => n.Attributes(AHPDFXMLNamespace("r"))).Any())
                    {
                        if (targetXML.DescendantsAndSelf(xname).Select(n => n.Attributes(AHPDFXMLNamespace("b"))).Any())
                        {
                            // Each bound is inclusive and keeps only elements lying wholly inside
                            // it; e.g. a run with l=50, t=20, r=80, b=30 survives bounds (40, 10,
                            // 100, 40) but not a right bound of 70. The attribute text is parsed
                            // with double.Parse on every enumeration.
                            result = targetXML.DescendantsAndSelf(xname);
                            if (l.HasValue)
                            { 
                                result = result.Where(n => double.Parse(n.Attribute(AHPDFXMLNamespace("l")).Value) >= l);
                            }
                            if (t.HasValue)
                            {
                                result = result.Where(n => double.Parse(n.Attribute(AHPDFXMLNamespace("t")).Value) >= t);
                            }
                            if (r.HasValue)
                            { 
                                result = result.Where(n => double.Parse(n.Attribute(AHPDFXMLNamespace("r")).Value) <= r);
                            }
                            if (b.HasValue)
                            { 
                                result = result.Where(n => double.Parse(n.Attribute(AHPDFXMLNamespace("b")).Value) <= b);
                            }
                        }
                    }
                }
            }
            return result;
        }
    }
}
