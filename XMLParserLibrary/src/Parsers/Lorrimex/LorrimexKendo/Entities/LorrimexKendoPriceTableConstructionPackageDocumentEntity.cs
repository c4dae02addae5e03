/*
 * Holds one composite-price table. It reuses the unit-price table's title and condition entities
 * and differs only in its detail-row type, and all three are set once through the constructor.
 */
using System.Collections.Generic;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Entities
{
  /// <summary>
  /// 神奈川県 一般土木工事内訳書
  ///   代価表Entity
  /// </summary>
  internal class LorrimexKendoPriceTableConstructionPackageDocumentEntity
  {
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="titleContentsElement">代価表題名情報Entity</param>
    /// <param name="gridContentsElements">明細情報リスト</param>
    /// <param name="conditionContentsElements">強調表示情報リスト</param>
    internal LorrimexKendoPriceTableConstructionPackageDocumentEntity(LorrimexKendoPriceTableTitleEntity titleContentsElement, List<LorrimexKendoPriceTableConstructionPackageDetailEntity> gridContentsElements, List<LorrimexKendoPriceTableConditionEntity> conditionContentsElements)
    {
      // References are kept as passed, without null checks or copies, so the title may be null and
      // the lists stay shared with the caller. The setters are private, so nothing else replaces
      // them.
      TitleContentsElement = titleContentsElement;
      GridContentsElements = gridContentsElements;
      ConditionContentsElements = conditionContentsElements;
    }

    /// <summary>
    /// 表題情報
    /// </summary>
    internal LorrimexKendoPriceTableTitleEntity TitleContentsElement { get; private set; }

    /// <summary>
    /// 明細情報リスト
    /// </summary>
    internal List<LorrimexKendoPriceTableConstructionPackageDetailEntity> GridContentsElements { get; private set; }

    /// <summary>
    /// 強調表示情報リスト
    /// </summary>
    internal List<LorrimexKendoPriceTableConditionEntity> ConditionContentsElements { get; private set; }

  }
}
