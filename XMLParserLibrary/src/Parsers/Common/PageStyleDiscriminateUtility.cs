/*
 * Tells page layouts apart by checking whether a page's height-to-width ratio lies within 10% of
 * an expected ratio.
 */
using System.Xml.Linq;
using XMLParserLibrary.Core;

namespace XMLParserLibrary.Parsers.Common
{
    internal static class PageStyleDiscriminateUtility
    {
        public static bool IsMatchAspectRatio(XElement pageXElement, double height, double width)
        {
            var height2 = double.Parse(pageXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("height")).Value);
            var width2 = double.Parse(pageXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("width")).Value);

            var ratio1 = height2 / width2;
            var ratio2 = (height * 1.1) / width;
            var ratio3 = height / (width * 1.1);

            // For an expected 297 by 210 the accepted range is about 1.286 to 1.556, so an 842 by
            // 595 page (1.415) matches.
            if (ratio1 > ratio2 || ratio1 < ratio3)
            {
                return false;
            }

            return true;
        }
    }
}
