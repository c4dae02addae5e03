/*
 * Declares a reader class for the bid document's year and month that has only an empty
 * parameterless constructor and no fields.
 */
using Privizo.Common.Format;
using XMLParserLibrary.Core;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Entities;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Reader
{
  /// <summary>見積書の年月を見るリーダークラス</summary>
  internal class LorrimexKendoBidReader
  {
    public LorrimexKendoBidReader()
    {
    }
  }
}
