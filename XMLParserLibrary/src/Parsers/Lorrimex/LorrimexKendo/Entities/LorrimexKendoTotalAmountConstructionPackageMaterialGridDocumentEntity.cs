/*
 * Declares a type for the summary price-list pages that has no members beyond a public constructor
 * that does nothing.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Entities
{
  /// <summary>
  /// 神奈川県 一般土木工事内訳書、総括表代価等一覧表Entity
  /// </summary>
  internal class LorrimexKendoTotalAmountConstructionPackageMaterialGridDocumentEntity
  {
    public LorrimexKendoTotalAmountConstructionPackageMaterialGridDocumentEntity()
    {

    }
  }
}
