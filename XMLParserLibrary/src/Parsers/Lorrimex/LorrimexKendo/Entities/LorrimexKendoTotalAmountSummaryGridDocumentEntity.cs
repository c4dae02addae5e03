/*
 * Declares a type for the summary table pages that holds no data, only an empty public
 * constructor.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Entities
{
  /// <summary>
  /// 神奈川県 一般土木工事内訳書、総括表Entity
  /// </summary>
  internal class LorrimexKendoTotalAmountSummaryGridDocumentEntity
  {
    public LorrimexKendoTotalAmountSummaryGridDocumentEntity()
    {

    }
  }
}
