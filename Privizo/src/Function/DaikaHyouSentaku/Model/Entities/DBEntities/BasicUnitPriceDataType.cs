/*
 * Which kind of basic unit price a BasicUnitPriceData holds: the plain master one, a registered,
 * special or own one. GetStackType and GetDataType convert it to and from the stack type.
 */
namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.DBEntities
{
    /// <summary>
    /// 基礎単価データの種類
    /// </summary>
    public enum BasicUnitPriceDataType
    {
        Default,
        Registration,
        Special,
        Original,
    }
}
