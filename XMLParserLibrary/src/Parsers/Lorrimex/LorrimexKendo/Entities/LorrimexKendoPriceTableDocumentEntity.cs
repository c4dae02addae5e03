/*
 * Bundles one unit-price table into a single read-only object. It holds the title entity, the
 * detail rows and the highlighted condition rows, all set once through the internal constructor
 * because every setter is private.
 */
using System.Collections.Generic;
using System.Linq.Expressions;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Entities
{
  /// <summary>
  /// 神奈川県 一般土木工事内訳書
  ///   単価表Entity
  /// </summary>
  internal class LorrimexKendoPriceTableDocumentEntity
  {
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="titleContentsElement">単価表題名情報Entity</param>
    /// <param name="gridContentsElements">明細情報リスト</param>
    /// <param name="conditionContentsElements">強調表示情報リスト</param>
    internal LorrimexKendoPriceTableDocumentEntity(LorrimexKendoPriceTableTitleEntity titleContentsElement, List<LorrimexKendoPriceTableDetailEntity> gridContentsElements, List<LorrimexKendoPriceTableConditionEntity> conditionContentsElements)
    {
      // The arguments are stored without null checks or copies. A null title stays null for
      // readers, and the caller's lists stay shared, so later edits to them show through these
      // properties.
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
    internal List<LorrimexKendoPriceTableDetailEntity> GridContentsElements { get; private set; }

    /// <summary>
    /// 強調表示情報リスト
    /// </summary>
    internal List<LorrimexKendoPriceTableConditionEntity> ConditionContentsElements { get; private set; }
  }
}
