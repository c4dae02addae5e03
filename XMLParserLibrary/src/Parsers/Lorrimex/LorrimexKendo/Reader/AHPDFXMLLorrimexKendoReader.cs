/*
 * Takes the converted XML and its style XML and has a splitter sort the pages into document kinds.
 * It then hands each kind's pages to its own reader. All work happens in the constructor in a
 * fixed order: split, count pages per kind, then read the title, tree, price table, construction
 * package and individual unit price pages. A null input, a failed split or an absent page kind
 * leaves the matching properties null. The same readerConf instance goes to the splitter and to
 * every reader.
 */
using Privizo.Common.Format;
using System.Collections.Generic;
using System.Xml.Linq;
using XMLParserLibrary.Core;
using XMLParserLibrary.Interfaces;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Entities;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Reader
{
  internal class AHPDFXMLLorrimexKendoReader : IReader
  {
    #region Fields

    /// <summary>
    /// One configuration object per reader instance, shared by the splitter and all page readers.
    /// </summary>
    LorrimexKendoReaderConf readerConf { get; } = new LorrimexKendoReaderConf();

      #endregion

      #region Constructors

      /// <summary>
      /// コンストラクタ
      /// </summary>
      internal AHPDFXMLLorrimexKendoReader(XElement xElement, XElement xElementStyle)
    {
      // If either input is null, nothing is read, so XMLAssortmentPageData stays null and
      // SuccessReadPage reports 0.
      if (xElement == null || xElementStyle == null) { return; }

      LorrimexKendoXMLDesignDocumentsFormEntity splitXMLs = new LorrimexKendoXMLDesignDocumentsFormSpliter().FormSplit(xElement, xElementStyle, readerConf);
      // A failed split also stops here, before any page counts or documents are stored.
      if (!splitXMLs.IsSuccess) { return; }

      // Page numbers are gathered before any reading, so SuccessReadPage covers every sorted page
      // kind, including kinds that no reader here handles.
      this.XMLAssortmentPageData = this.Assortment(splitXMLs);

      if (splitXMLs.TitlePages != null)
      {
        this.TitleDocument = new LorrimexKendoTitleReader().GetDocuments(splitXMLs.TitlePages, readerConf);
      }

      if (splitXMLs.TreePages != null)
      {
        this.TreeDocumentElements = new LorrimexKendoTreeReader().GetDocuments(splitXMLs.TreePages, readerConf);
      }

      if (splitXMLs.PriceTablePages != null)
      {
        // This reader returns a pair: the price table entries and the floated condition lists,
        // which are stored separately.
        var priceTableDocuments = new LorrimexKendoPriceTableReader().GetDocuments(splitXMLs.PriceTablePages, readerConf);
        this.PriceTableDocumentElements = priceTableDocuments.Item1;
        this.PriceTableFloatedConditions = priceTableDocuments.Item2;

        // The same price table pages are read a second time to get the construction package
        // entries.
        this.PriceTableConstructionPackageDocumentElements = new LorrimexKendoPriceTableConstructionPackageReader().GetDocuments(splitXMLs.PriceTablePages, readerConf);
      }

      if (splitXMLs.IndividualUnitPricePages != null)
      {
        this.IndividualUnitPriceGridDocuments = new LorrimexKendoIndividualUnitPriceGridReader().GetDocuments(splitXMLs.IndividualUnitPricePages, readerConf);
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Turns each split page group into an array of page numbers through
    /// AHPDFXMLReaderCore.IEnumerableXElementPages.
    /// </summary>
    LorrimexKendoAHPDFXMLPagesEntity Assortment(LorrimexKendoXMLDesignDocumentsFormEntity splitXMLs)
    {
      //見積書
      int[] bidPages = AHPDFXMLReaderCore.IEnumerableXElementPages(splitXMLs.BidPages);

      int[] titlePages = AHPDFXMLReaderCore.IEnumerableXElementPages(splitXMLs.TitlePages);

      //目次
      int[] treePages = AHPDFXMLReaderCore.IEnumerableXElementPages(splitXMLs.TreePages);

      //工事価格
      int[] priceTablePages = AHPDFXMLReaderCore.IEnumerableXElementPages(splitXMLs.PriceTablePages);

      //個別単価表
      int[] individualUnitPricePages = AHPDFXMLReaderCore.IEnumerableXElementPages(splitXMLs.IndividualUnitPricePages);

      //総括表
      int[] totalAmountSummaryTablePages = AHPDFXMLReaderCore.IEnumerableXElementPages(splitXMLs.TotalAmountSummaryTablePages);

      //積算構成部材表
      int[] totalAmountConstructionPackageMaterialPages = AHPDFXMLReaderCore.IEnumerableXElementPages(splitXMLs.TotalAmountConstructionPackageMaterialPages);

      // The argument order must match the entity constructor: bid, title, tree, price table,
      // individual unit price, summary table, then construction package material pages.
      return new LorrimexKendoAHPDFXMLPagesEntity(
          bidPages
        , titlePages
        , treePages
        , priceTablePages
        , individualUnitPricePages
        , totalAmountSummaryTablePages
        , totalAmountConstructionPackageMaterialPages);
    }

    #endregion

    #region AttributesEntities

    #region Getters/Setters

    public LorrimexKendoAHPDFXMLPagesEntity XMLAssortmentPageData { get; private set; }

    /// <summary>
    /// Sums the page counts of all seven kinds. For example, 1 bid, 1 title, 2 tree, 5 price table
    /// and 3 individual unit price pages give 12. Without a stored assortment the result is 0.
    /// </summary>
    public int SuccessReadPage
    {
      get
      {
        return (this.XMLAssortmentPageData != null)
            ? this.XMLAssortmentPageData.BidPages.Length
              + this.XMLAssortmentPageData.TitlePages.Length
              + this.XMLAssortmentPageData.TreePages.Length
              + this.XMLAssortmentPageData.PriceTablePages.Length
              + this.XMLAssortmentPageData.IndividualUnitPriceGridPages.Length
              + this.XMLAssortmentPageData.TotalAmountSummaryTablePages.Length
              + this.XMLAssortmentPageData.TotalAmountConstructionPackageMaterialPages.Length
            : 0;
      }
    }

    public LorrimexKendoBidDocumentEntity BidDocument { get; private set; }

    public LorrimexKendoTitleDocumentEntity TitleDocument { get; private set; }

    public LorrimexKendoTreeDocumentEntity[] TreeDocumentElements { get; private set; }

    public LorrimexKendoPriceTableDocumentEntity[] PriceTableDocumentElements { get; private set; }

    public LorrimexKendoPriceTableConstructionPackageDocumentEntity[] PriceTableConstructionPackageDocumentElements { get; private set; }

    public List<List<LorrimexKendoPriceTableConditionEntity>> PriceTableFloatedConditions { get; private set; }

    public LorrimexKendoIndividualUnitPriceGridDocumentEntity[] IndividualUnitPriceGridDocuments { get; private set; }

    public LorrimexKendoTotalAmountSummaryGridDocumentEntity[] TotalAmountSummaryTableGridDocuments { get; private set; }

    public LorrimexKendoTotalAmountConstructionPackageMaterialGridDocumentEntity[] TotalAmountConstructionPackageMaterialGridDocuments { get; private set; }

    #endregion

    #endregion
  }
}
