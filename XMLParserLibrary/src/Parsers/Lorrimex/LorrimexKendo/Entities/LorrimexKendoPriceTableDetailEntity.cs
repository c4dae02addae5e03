/*
 * Holds one detail row of a unit-price table exactly as read. That covers its line and page, code,
 * name, standard and remarks; quantity, unit, unit price and amount, each as an upper and a lower
 * string; and link text, aggregation mark, 諸雑費 mark numbers, summary lines and a merger value.
 * Every setter is private, so the constructor is the only place values enter, and nothing there
 * checks or converts them.
 */
using System.Collections.Generic;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Entities
{
  /// <summary>
  /// 神奈川県 一般土木工事内訳書
  ///   単価表の明細Entity
  /// </summary>
  internal class LorrimexKendoPriceTableDetailEntity
  {
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="detailLinkInformation">明細情報の紐づけ情報</param>
    /// <param name="detailExpenseKindAggregateMark">内訳集計マーク</param>
    /// <param name="detailSyozappiMarkNumbers">諸雑費対象マーク番号リスト</param>
    /// <param name="detailSummary">摘要</param>
    /// <param name="detailGappei">(摘要)合併</param>
    internal LorrimexKendoPriceTableDetailEntity(
      int detailLineNumber
      , int detailPage
      , string detailCode
      , string detailName
      , string detailStandard
      , string detailRemarks
      , string detailQuantityUpper
      , string detailQuantityLower
      , string detailUnitUpper
      , string detailUnitLower
      , string detailUnitPriceUpper
      , string detailUnitPriceLower
      , string detailPriceUpper
      , string detailPriceLower
      , string detailLinkInformation
      , string detailExpenseKindAggregateMark
      , string detailSyozappiMarkNumbers
      , IEnumerable<string> detailSummary
      , string detailGappei)
    {
      // Line number and page are stored without validation, so the caller is responsible for
      // numbering rows consistently across pages.
      DetailLineNumber = detailLineNumber;
      DetailPage = detailPage;
      DetailCode = detailCode;
      DetailName = detailName;
      DetailStandard = detailStandard;
      DetailRemarks = detailRemarks;
      // Quantity, unit, unit price and amount each arrive as an upper and lower pair. Both halves
      // are stored even when one is blank, so readers must choose which half to use.
      DetailQuantityUpper = detailQuantityUpper;
      DetailQuantityLower = detailQuantityLower;
      DetailUnitUpper = detailUnitUpper;
      DetailUnitLower = detailUnitLower;
      DetailUnitPriceUpper = detailUnitPriceUpper;
      DetailUnitPriceLower = detailUnitPriceLower;
      DetailPriceUpper = detailPriceUpper;
      DetailPriceLower = detailPriceLower;
      // The link text is stored raw, so matching it against other tables is left to code that
      // reads this property.
      DetailLinkInformation = detailLinkInformation;
      DetailExpenseKindAggregateMark = detailExpenseKindAggregateMark;
      // The mark numbers arrive as one unsplit string despite the list wording, so a reader
      // needing individual numbers must split it.
      DetailSyozappiMarkNumbers = detailSyozappiMarkNumbers;
      // The parameter detailSummary is stored as DetailSummaries by reference without
      // materialising, so a lazy sequence is re-evaluated each time it is enumerated.
      DetailSummaries = detailSummary;
      // The merger value is a separate string, independent of the summary lines it is documented
      // alongside.
      DetailGappei = detailGappei;
    }

    /// <summary>
    /// 明細行番号
    /// </summary>
    internal int DetailLineNumber { get; private set; }

    /// <summary>
    /// ページ番号
    /// </summary>
    internal int DetailPage { get; private set; }

    /// <summary>
    /// 明細コード
    /// </summary>
    internal string DetailCode { get; private set; }

    /// <summary>
    /// 明細名
    /// </summary>
    internal string DetailName { get; private set; }

    /// <summary>
    /// 明細規格
    /// </summary>
    internal string DetailStandard { get; private set; }

    /// <summary>
    /// 明細備考
    /// </summary>
    internal string DetailRemarks { get; private set; }

    /// <summary>
    /// 上鉛筆の数量
    /// </summary>
    internal string DetailQuantityUpper { get; private set; }

    /// <summary>
    /// 下赤字の数量
    /// </summary>
    internal string DetailQuantityLower { get; private set; }

    /// <summary>
    /// 上鉛筆の単位
    /// </summary>
    internal string DetailUnitUpper { get; private set; }

    /// <summary>
    /// 下赤字の単位
    /// </summary>
    internal string DetailUnitLower { get; private set; }

    /// <summary>
    /// 上鉛筆の単価
    /// </summary>
    internal string DetailUnitPriceUpper { get; private set; }

    /// <summary>
    /// 下赤字の単価
    /// </summary>
    internal string DetailUnitPriceLower { get; private set; }

    /// <summary>
    /// 上鉛筆の金額
    /// </summary>
    internal string DetailPriceUpper { get; private set; }

    /// <summary>
    /// 下赤字の金額
    /// </summary>
    internal string DetailPriceLower { get; private set; }

    /// <summary>
    /// 明細情報の紐づけ情報
    /// </summary>
    internal string DetailLinkInformation { get; private set; }

    /// <summary>
    /// 集計区分
    /// </summary>
    internal string DetailExpenseKindAggregateMark { get; private set; }

    /// <summary>
    /// 諸雑費対象マーク番号リスト
    /// </summary>
    internal string DetailSyozappiMarkNumbers { get; private set; }

    /// <summary>
    /// 摘要リスト
    /// </summary>
    internal IEnumerable<string> DetailSummaries { get; private set; }

    /// <summary>
    /// 合併
    /// </summary>
    internal string DetailGappei { get; private set; }
  }
}
