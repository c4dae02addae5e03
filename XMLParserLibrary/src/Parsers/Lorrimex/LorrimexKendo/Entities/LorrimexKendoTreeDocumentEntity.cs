/*
 * Represents one row of the cost breakdown pages, placed by page, running line number, per-page
 * line number and nesting level, with the work name, quantity, unit, unit price, amount and
 * summary as read.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Entities
{
  /// <summary>
  /// 神奈川県 一般土木工事内訳書
  ///   内訳書Entity
  /// </summary>
  internal class LorrimexKendoTreeDocumentEntity
  {
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="page">ページ数</param>
    /// <param name="totalLineNumber">ページ全体の行番号</param>
    /// <param name="pageLineNumber">ページ毎の(最初を１とした)行番号</param>
    /// <param name="level">レベル</param>
    /// <param name="name">工種名</param>
    /// <param name="quantity">数量</param>
    /// <param name="quantityUnit">数量単位</param>
    /// <param name="unitPrice">単価</param>
    /// <param name="price">金額</param>
    /// <param name="summary">摘要</param>
    internal LorrimexKendoTreeDocumentEntity(int page, int totalLineNumber, int pageLineNumber, int level, string name, string quantity, string quantityUnit, string unitPrice, string price, string summary)
    {
      // All values are stored unchanged. The class checks neither that PageLineNumber starts at 1
      // nor that TotalLineNumber grows across pages, so callers must supply consistent numbers.
      Page = page;
      TotalLineNumber = totalLineNumber;
      PageLineNumber = pageLineNumber;
      // Level is an int kept as given, and this type holds no parent or child links, so any tree
      // comes only from code that reads Level.
      Level = level;
      Name = name;
      // Quantity, unit price and amount remain strings, so blanks and formatted figures survive
      // and any arithmetic must parse them first.
      Quantity = quantity;
      QuantityUnit = quantityUnit;
      UnitPrice = unitPrice;
      Price = price;
      Summary = summary;
    }

    /// <summary>
    /// ページ毎
    /// </summary>
    internal int Page { get; private set; }

    /// <summary>
    /// ページ全体の行番号
    /// </summary>
    internal int TotalLineNumber { get; private set; }

    /// <summary>
    /// ページ毎の(最初を１とした)行番号
    /// </summary>
    internal int PageLineNumber { get; private set; }

    /// <summary>
    /// レベル
    /// </summary>
    internal int Level { get; private set; }

    /// <summary>
    /// 工種名
    /// </summary>
    internal string Name { get; private set; }

    /// <summary>
    /// 数量
    /// </summary>
    internal string Quantity { get; private set; }

    /// <summary>
    /// 数量単位
    /// </summary>
    internal string QuantityUnit { get; private set; }

    /// <summary>
    /// 単価
    /// </summary>
    internal string UnitPrice { get; private set; }

    /// <summary>
    /// 金額
    /// </summary>
    internal string Price { get; private set; }

    /// <summary>
    /// 摘要
    /// </summary>
    internal string Summary { get; private set; }
  }
}
