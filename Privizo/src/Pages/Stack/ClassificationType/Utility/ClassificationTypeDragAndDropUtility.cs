/*
 * Computes whether to draw an insertion marker from the drop position that the drag library
 * reports, the row count and a sibling flag.
 */
using GongSolutions.Wpf.DragDrop;

namespace Privizo.Pages.Stack.ClassificationType.Utility
{
    public static class ClassificationTypeDragAndDropUtility
    {
        public static bool IsDrawTriangle(IDropInfo dropInfo, int rowCount, bool isSiblingsAnyAdjustmentPrice)
        {

            // Because && binds tighter than ||, this is true when the drop is before a target but
            // not at its center, or when InsertIndex equals rowCount, the position is not after a
            // target and the flag is false; for example, rowCount 3, InsertIndex 3 and flag false
            // give true.
            return dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.BeforeTargetItem) &&
                          !dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.TargetItemCenter) ||
                          dropInfo.InsertIndex == rowCount &&
                          !dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.AfterTargetItem) &&
                            dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.None) &&
                            !isSiblingsAnyAdjustmentPrice;
        }
    }
}
