/*
 * Holds one quantity row from the title page as four strings: name, quantity, unit and remarks.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Entities
{
  /// <summary>
  /// 神奈川県 一般土木工事内訳書
  ///   表題ページの数量情報Entity
  /// </summary>
  internal class LorrimexKendoTitleEstimateQuantitiesInformationEntity
  {
    /// <summary>
    /// Values are stored as passed with no parsing. An empty name is accepted, so readers should
    /// not use Name as a key without checking it.
    /// </summary>
    internal LorrimexKendoTitleEstimateQuantitiesInformationEntity(string name, string quantity, string unit, string remarks)
    {
      Name = name;
      Quantity = quantity;
      Unit = unit;
      Remarks = remarks;
    }

    /// <summary>
    /// 名称(空の場合がある)
    /// </summary>
    internal string Name { get; private set; }

    /// <summary>
    /// 数量
    /// </summary>
    internal string Quantity { get; private set; }

    /// <summary>
    /// 単位
    /// </summary>
    internal string Unit { get; private set; }

    /// <summary>
    /// 摘要
    /// </summary>
    internal string Remarks { get; private set; }
  }
}
