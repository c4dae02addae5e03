/*
 * Which price the bid support starts from (LimitSelectMode), and what the last change on the bid
 * support window was (ReportConstructionSupportViewOperationType).
 */
namespace Privizo.Function.ReportSupport.Construction.ViewModel
{
    public enum LimitSelectMode
    {
        RandomMaxPrice,
        ConstructionPrice,
    }

    public enum ReportConstructionSupportViewOperationType
    {
        Normal,
        SliderMove,
        InputBiddingAmountAdjustment,
        ChangedLimitSelect,
    }
}
