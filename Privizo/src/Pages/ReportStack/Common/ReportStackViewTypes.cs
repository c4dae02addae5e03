/*
 * Which report view shows the stack, and the stages of adding or removing.
 */
namespace Privizo.Pages.ReportStack.Common
{
    public enum ReportStackTargetViewType
    {
        None,
        ReportHierarchical,
        ReportClassification,
    }

    public enum ReportStackEventType
    {
        BreforeAdd,
        Added,
        BeforeRemove,
        Removed,
    }
}
