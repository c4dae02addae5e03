/*
 * Turns a group of bid-related pages into an array of bid document entities, or gives null when
 * the group is null or empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using XMLParserLibrary.Core;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities;

using Privizo.Common.Format;
namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Reader
{
    internal class MimenixDobokuBidDocumentReader
    {
        /// <summary>
        ///  落札予定金額調書、品質証明調書、入札書・調書綴、見積書
        /// </summary>
        /// <param name="bidPageXElement"></param>
        /// <returns></returns>
        public MimenixDobokuBidDocumentEntity[] GetBidDocuments(IEnumerable<XElement> bidPageXElement)
        {
            // Count() walks the whole sequence just to test for emptiness, and a null or zero-page
            // group gives null rather than an empty array, so callers must check for null.
            if (bidPageXElement == null || bidPageXElement.Count() < 1) { return null; }
            var bidDocumentList = new List<MimenixDobokuBidDocumentEntity>();

            return bidDocumentList.ToArray();
        }
    }
}
