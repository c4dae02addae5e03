/*
 * Describes the heading of one unit-price or composite-price table. It holds an integer sequence
 * from the combined PDF's label, the page, four classification strings, the price code, the name,
 * the applicable year edition and the transitional count.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Entities
{
  /// <summary>
  /// 神奈川県 一般土木工事内訳書
  ///   単価表(代価表)の表題用Entity
  /// </summary>
  internal class LorrimexKendoPriceTableTitleEntity
  {
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="sequence">結合されたPDFの名称(「1.」「(1).」「(4)の(1).」)</param>
    /// <param name="page">ページ番号</param>
    /// <param name="titleNumberCode">名称コード</param>
    /// <param name="titleCategory">名称区分</param>
    /// <param name="titleCorrection">訂正区分</param>
    /// <param name="titleSanteisu">三定歩掛(対象(I)、対象外(*))</param>
    /// <param name="titleCode">単価コード</param>
    /// <param name="titleName">名称</param>
    /// <param name="titleApplicableYearVersion">適用年度版</param>
    /// <param name="titleStepInf">経過措置</param>
    internal LorrimexKendoPriceTableTitleEntity(
        int sequence
      , int page
      , string titleNumberCode
      , string titleCategory
      , string titleCorrection
      , string titleSanteisu
      , string titleCode
      , string titleName
      , string titleApplicableYearVersion
      , string titleStepInf)
    {
      // Sequence is an int, so a label such as 「(4)の(1).」 must already be turned into a number
      // before construction. This class does no conversion and keeps whatever ordering the caller
      // encoded.
      Sequence = sequence;
      Page = page;
      // The four classification strings are stored as given, and nothing here requires them to be
      // filled, so null or empty values pass through.
      TitleNumberCode = titleNumberCode;
      TitleCategory = titleCategory;
      TitleCorrection = titleCorrection;
      TitleSanteisu = titleSanteisu;
      // Code and name are separate strings, so lookups by code do not depend on the displayed
      // name.
      TitleCode = titleCode;
      TitleName = titleName;
      // The applicable year edition and transitional count stay as text, so a count such as 「2」 is
      // not parsed here.
      TitleApplicableYearVersion = titleApplicableYearVersion;
      TitleStepInf = titleStepInf;
    }

    /// <summary>
    /// 結合されたPDFの上部の名称(「1.」「(1).」「(4)の(1).」)
    /// 単価表の並び順( (5)の(5) > (4)の(5) >  (1)の(5) > (3) > (2) > (1)など)
    /// </summary>
    internal int Sequence { get; private set; }

    /// <summary>
    /// ページ番号
    /// </summary>
    internal int Page { get; private set; }

    /// <summary>
    /// 名称コード(埼玉県用)
    /// </summary>
    internal string TitleNumberCode { get; private set; }

    /// <summary>
    /// 名称区分(埼玉県用)
    /// </summary>
    internal string TitleCategory { get; private set; }

    /// <summary>
    /// 訂正区分(埼玉県用)
    /// </summary>
    internal string TitleCorrection { get; private set; }

    /// <summary>
    /// 三定歩掛(埼玉県用)
    /// </summary>
    internal string TitleSanteisu { get; private set; }

    /// <summary>
    /// 単価コード
    /// </summary>
    internal string TitleCode { get; private set; }

    /// <summary>
    /// 名称(名前やクラスを見ると名称だが、内容は明細名)
    /// </summary>
    internal string TitleName { get; private set; }

    /// <summary>
    /// 適用年度版
    /// </summary>
    internal string TitleApplicableYearVersion { get; private set; }

    /// <summary>
    /// 経過措置(回数を示す)
    /// </summary>
    internal string TitleStepInf { get; private set; }
  }
}
