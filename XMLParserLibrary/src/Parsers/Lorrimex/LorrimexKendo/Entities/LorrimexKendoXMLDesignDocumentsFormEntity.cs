/*
 * Carries the page elements already cut out of one design-document XML, split into seven groups:
 * bid, title, breakdown, unit-price, composite-price, summary and summary price-list pages. The
 * constructor only stores the seven sequences. IsSuccess then reports whether the split found
 * anything, so callers can check it before handing each group to its own reader.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Entities
{
  /// <summary>
  /// 神奈川県一般土木用
  ///   工事設計書本体から切り抜かれたパージ情報クラス
  /// </summary>
  internal class LorrimexKendoXMLDesignDocumentsFormEntity
  {
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="bidPages">入札書パージXMLElement情報リスト</param>
    /// <param name="titlePages">表題ページXMLElement情報リスト</param>
    /// <param name="treeGridPage">内訳書ページXMLElement情報リスト</param>
    /// <param name="priceTablePages">単価表ページXMLElement情報リスト</param>
    /// <param name="individualUnitPricePage">代価表ページXMLElement情報リスト</param>
    /// <param name="totalAmountSummaryTablePages">総括表内訳書ページXMLElement情報リスト</param>
    /// <param name="totalAmountConstructionPackageMaterialPages">総括表代価等一覧表XMLElement情報リスト</param>
    internal LorrimexKendoXMLDesignDocumentsFormEntity(
        IEnumerable<XElement> bidPages // 入札書
      , IEnumerable<XElement> titlePages // 表題
      , IEnumerable<XElement> treeGridPage // 内訳書
      , IEnumerable<XElement> priceTablePages // 単価表
      , IEnumerable<XElement> individualUnitPricePage // 代価表
      , IEnumerable<XElement> totalAmountSummaryTablePages // 総括表
      , IEnumerable<XElement> totalAmountConstructionPackageMaterialPages) // 代価等一覧表
    {
      // Sequences are stored as given, including null. Note that treeGridPage becomes TreePages
      // and individualUnitPricePage becomes IndividualUnitPricePages.
      BidPages = bidPages;
      TitlePages = titlePages;
      TreePages = treeGridPage;
      PriceTablePages = priceTablePages;
      IndividualUnitPricePages = individualUnitPricePage;
      TotalAmountSummaryTablePages = totalAmountSummaryTablePages;
      TotalAmountConstructionPackageMaterialPages = totalAmountConstructionPackageMaterialPages;
    }

    /// <summary>
    /// IsSuccess
    /// </summary>
    internal bool IsSuccess
    {
      // Each read runs Any() on the groups in order until one has an element, so a lazy query
      // behind a group is partly enumerated again on every call.
      get
      {
        // Returns true when at least one group is non-null and has an element; the null test comes
        // first so Any() never receives null. Example: six groups empty and TitlePages holding one
        // element gives true, while all seven null or empty gives false.
        return (
          (BidPages != null && BidPages.Any())
        || (TitlePages != null && TitlePages.Any())
        || (TreePages != null && TreePages.Any())
        || (PriceTablePages != null && PriceTablePages.Any())
        || (IndividualUnitPricePages != null && IndividualUnitPricePages.Any())
        || (TotalAmountSummaryTablePages != null && TotalAmountSummaryTablePages.Any())
        || (TotalAmountConstructionPackageMaterialPages != null && TotalAmountConstructionPackageMaterialPages.Any()));
      }
    }

    /// <summary>
    /// 入札書パージXMLElement情報リスト
    /// </summary>
    internal IEnumerable<XElement> BidPages { get; private set; }

    /// <summary>
    /// 表題ページXMLElement情報リスト
    /// </summary>
    internal IEnumerable<XElement> TitlePages { get; private set; }

    /// <summary>
    /// 内訳書ページXMLElement情報リスト
    /// </summary>
    internal IEnumerable<XElement> TreePages { get; private set; }

    /// <summary>
    /// 単価表ページXMLElement情報リスト
    /// </summary>
    internal IEnumerable<XElement> PriceTablePages { get; private set; }

    /// <summary>
    /// 代価表ページXMLElement情報リスト
    /// </summary>
    internal IEnumerable<XElement> IndividualUnitPricePages { get; private set; }

    /// <summary>
    /// 総括表内訳書ページXMLElement情報リスト
    /// </summary>
    internal IEnumerable<XElement> TotalAmountSummaryTablePages { get; private set; }

    /// <summary>
    /// 総括表代価等一覧表XMLElement情報リスト
    /// </summary>
    internal IEnumerable<XElement> TotalAmountConstructionPackageMaterialPages { get; private set; }
  }
}
