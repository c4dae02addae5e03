/*
 * Holds everything read from an estimate's title page as one record. That covers the header text
 * (office, works name, site, period), the expenditure headings, merger-category data, amount
 * tables, expense lines, three correction coefficients, quantity rows and free remarks. Every
 * single value travels as an (int, string) pair and every repeated value as a sequence of tuples,
 * so a reader takes the text from Item2 and the integer from Item1. Only the full constructor
 * fills it. The empty constructor leaves every pair at (0, null) and every sequence null, so
 * readers must check before use.
 */
using System.Collections.Generic;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Entities
{
  /// <summary>
  /// 神奈川県 一般土木工事内訳書
  ///   表題ベージ Entity
  /// </summary>
  internal class LorrimexKendoTitleDocumentEntity
  {
    /// <summary>
    /// コンストラクタ
    /// </summary>
    internal LorrimexKendoTitleDocumentEntity()
    {
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="designDocumentNumber">工事設計書番号</param>
    /// <param name="officeName">事務所名</param>
    /// <param name="constructionName">工事名</param>
    /// <param name="constructionSite">工事場所</param>
    /// <param name="areaName">地域区分</param>
    /// <param name="unitPriceAdoptionDistrictName">単価採用地区名</param>
    /// <param name="businessCategory">工種</param>
    /// <param name="constructionPeriod">工事期間</param>
    /// <param name="designAmount01">1．設計変更後の契約金額</param>
    /// <param name="designAmount02">2．今回変更増減額</param>
    /// <param name="designOutline">今回変更内容</param>
    /// <param name="reason">理由</param>
    /// <param name="ordererName">発注者名</param>
    /// <param name="expenditureItemLevel01">【工事価格】</param>
    /// <param name="expenditureItemLevel02">【純工事費】</param>
    /// <param name="expenditureItemLevel03">【直接工事費計】</param>
    /// <param name="expenditureItemLevel04">【Ａ，工事原価・延長】</param>
    /// <param name="expenditureItemLevel05">【有料道路】(空の場合があり)</param>
    /// <param name="mergerCategoryInfIsEnabled">合併区分は有効か否か</param>
    /// <param name="mergerCategoryInformationDivisions">合併区分の内訳</param>
    /// <param name="totalAmountInformations">金額情報</param>
    /// <param name="mergerAmountInformations">合併前の金額情報</param>
    /// <param name="expenseInformations">経費情報</param>
    /// <param name="directConstructionCostVariationCoefficient">直工乖離補正係数</param>
    /// <param name="siteManagementCostCorrectionCoefficient">現場管理費補正係数</param>
    /// <param name="coefficientBeta">コンクリート補正係数β</param>
    /// <param name="estimateQuantityInformations">新規コード情報</param>
    /// <param name="otherInformation">その他情報</param>
    internal LorrimexKendoTitleDocumentEntity(
        (int, string) designDocumentNumber
      , (int, string) officeName
      , (int, string) constructionName
      , (int, string) constructionSite
      , (int, string) areaName
      , (int, string) unitPriceAdoptionDistrictName
      , (int, string) businessCategory
      , (int, string) constructionPeriod
      , (int, string) designAmount01
      , (int, string) designAmount02
      , (int, string) designOutline
      , (int, string) reason
      , (int, string) ordererName
      , (int, string) expenditureItemLevel01
      , (int, string) expenditureItemLevel02
      , (int, string) expenditureItemLevel03
      , (int, string) expenditureItemLevel04
      , (int, string) expenditureItemLevel05
      , (int, string) mergerCategoryInfIsEnabled
      , IEnumerable<(int, string, string)> mergerCategoryInformationDivisions
      , IEnumerable<(int, TotalAmountInformationEntity)> totalAmountInformations
      , IEnumerable<(int, TotalAmountInformationEntity)> mergerAmountInformations
      , IEnumerable<(int, string, string)> expenseInformations
      , (int, string) directConstructionCostVariationCoefficient // 直工乖離補正係数
      , (int, string) siteManagementCostCorrectionCoefficient // 現場管理費補正係数
      , (int, string) coefficientBeta // コンクリート構造物補正係数
      , IEnumerable<(int, LorrimexKendoTitleEstimateQuantitiesInformationEntity)> estimateQuantityInformations
      , (int, string) otherInformation)
    {
      // Assignments are one-to-one with no parsing, trimming or validation, so an empty or null
      // string in Item2 reaches readers exactly as the caller built it.
      DesignDocumentNumber = designDocumentNumber;
      // OfficeName through OrdererName are plain header values, and each keeps its own integer in
      // Item1 independent of the others.
      OfficeName = officeName;
      ConstructionName = constructionName;
      ConstructionSite = constructionSite;
      AreaName = areaName;
      UnitPriceAdoptionDistrictName = unitPriceAdoptionDistrictName;
      BusinessCategory = businessCategory;
      ConstructionPeriod = constructionPeriod;
      // Both design amounts stay as text, so any sum or comparison must parse them first,
      // including whatever separators or signs the caller left in.
      DesignAmount01 = designAmount01;
      DesignAmount02 = designAmount02;
      DesignOutline = designOutline;
      Reason = reason;
      OrdererName = ordererName;
      // The five expenditure headings are kept as fixed separate pairs, not a list. Supporting
      // another level therefore means a new parameter, property and assignment together, and level
      // 05 may be empty.
      ExpenditureItemLevel01 = expenditureItemLevel01;
      ExpenditureItemLevel02 = expenditureItemLevel02;
      ExpenditureItemLevel03 = expenditureItemLevel03;
      ExpenditureItemLevel04 = expenditureItemLevel04;
      ExpenditureItemLevel05 = expenditureItemLevel05;
      // The enabled flag is an (int, string) pair rather than a bool, so deciding which text means
      // enabled is left to whoever reads it.
      MergerCategoryInfIsEnabled = mergerCategoryInfIsEnabled;
      // This and the next three sequences are stored by reference and never materialised. A lazy
      // LINQ query passed in is re-evaluated on each enumeration, and a null stays null.
      MergerCategoryInfDivisions = mergerCategoryInformationDivisions;
      // Amount totals and pre-merger amounts share the (int, TotalAmountInformationEntity) shape,
      // so one routine can read either list.
      TotalAmountInformations = totalAmountInformations;
      MergerAmountInformations = mergerAmountInformations;
      // Expense lines use the same (int, string, string) shape as the merger divisions, giving two
      // strings per entry next to the integer.
      ExpenseInformations = expenseInformations;
      // The three correction coefficients stay strings, so converting them to numbers and handling
      // blanks is up to the consumer.
      DirectConstructionCostVariationCoefficient = directConstructionCostVariationCoefficient;
      SiteManagementCostCorrectionCoefficient = siteManagementCostCorrectionCoefficient;
      CoefficientBeta = coefficientBeta;
      // The parameter estimateQuantityInformations lands in EstimateQuantitiesInformations; the
      // plural differs, so search both spellings when tracing this data.
      EstimateQuantitiesInformations = estimateQuantityInformations;
      // OtherInformation is assigned last but depends on nothing before it; the order of these
      // assignments carries no meaning.
      OtherInformation = otherInformation;
    }

    /// <summary>
    /// 工事設計書番号
    /// </summary>
    internal (int, string) DesignDocumentNumber { get; private set; }

    /// <summary>
    /// 事務所名
    /// </summary>
    internal (int, string) OfficeName { get; private set; }

    /// <summary>
    /// 工事名
    /// </summary>
    internal (int, string) ConstructionName { get; private set; }

    /// <summary>
    /// 工事場所
    /// </summary>
    internal (int, string) ConstructionSite { get; private set; }

    /// <summary>
    /// 地域区分
    /// </summary>
    internal (int, string) AreaName { get; private set; }

    /// <summary>
    /// 単価採用地区名
    /// </summary>
    internal (int, string) UnitPriceAdoptionDistrictName { get; private set; }

    /// <summary>
    /// 工種
    /// </summary>
    internal (int, string) BusinessCategory { get; private set; }

    /// <summary>
    /// 工事期間
    /// </summary>
    internal (int, string) ConstructionPeriod { get; private set; }

    /// <summary>
    /// 1．設計変更後の契約金額
    /// </summary>
    internal (int, string) DesignAmount01 { get; private set; }

    /// <summary>
    /// 2．今回変更増減額
    /// </summary>
    internal (int, string) DesignAmount02 { get; private set; }

    /// <summary>
    /// 今回変更概要
    /// </summary>
    internal (int, string) DesignOutline { get; private set; }

    /// <summary>
    /// 理由
    /// </summary>
    internal (int, string) Reason { get; private set; }

    /// <summary>
    /// 発注者名
    /// </summary>
    internal (int, string) OrdererName { get; private set; }

    /// <summary>
    /// 【工事価格】
    /// </summary>
    internal (int, string) ExpenditureItemLevel01 { get; private set; }

    /// <summary>
    /// 【純工事費】
    /// </summary>
    internal (int, string) ExpenditureItemLevel02 { get; private set; }

    /// <summary>
    /// 【直接工事費計】
    /// </summary>
    internal (int, string) ExpenditureItemLevel03 { get; private set; }

    /// <summary>
    /// 【Ａ，工事原価・延長】
    /// </summary>
    internal (int, string) ExpenditureItemLevel04 { get; private set; }

    /// <summary>
    /// 【有料道路】
    /// </summary>
    internal (int, string) ExpenditureItemLevel05 { get; private set; }

    /// <summary>
    /// 合併区分は有効か否か
    /// </summary>
    internal (int, string) MergerCategoryInfIsEnabled { get; private set; }

    /// <summary>
    /// 合併区分の内訳リスト
    /// </summary>
    internal IEnumerable<(int, string, string)> MergerCategoryInfDivisions { get; private set; }

    /// <summary>
    /// 金額に係る内訳リスト
    /// </summary>
    internal IEnumerable<(int, TotalAmountInformationEntity)> TotalAmountInformations { get; private set; }

    /// <summary>
    /// 合併前後工事費対比表の金額リスト
    /// </summary>
    internal IEnumerable<(int, TotalAmountInformationEntity)> MergerAmountInformations { get; private set; }

    /// <summary>
    /// 経費の内訳リスト
    /// </summary>
    internal IEnumerable<(int, string, string)> ExpenseInformations { get; private set; }

    /// <summary>
    /// 直工乖離補正係数
    /// </summary>
    internal (int, string) DirectConstructionCostVariationCoefficient { get; private set; }

    /// <summary>
    /// 現場管理費補正係数
    /// </summary>
    internal (int, string) SiteManagementCostCorrectionCoefficient { get; private set; }

    /// <summary>
    /// コンクリート補正係数β
    /// </summary>
    internal (int, string) CoefficientBeta { get; private set; }

    /// <summary>
    /// 新規コード情報
    /// </summary>
    internal IEnumerable<(int, LorrimexKendoTitleEstimateQuantitiesInformationEntity)> EstimateQuantitiesInformations { get; private set; }

    /// <summary>
    /// その他(備考、摘要)
    /// </summary>
    internal (int, string) OtherInformation { get; private set; }
  }
}
