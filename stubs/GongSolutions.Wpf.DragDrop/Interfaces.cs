// Stand-in for GongSolutions.Wpf.DragDrop (the library is not served here): the handler interfaces
// that view models implement and the drag and drop descriptions handed to them.
using System;
using System.Collections;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
    public interface IDropTarget
    {
        void DragEnter(IDropInfo dropInfo);

        /// <summary>Sets dropInfo.Effects (and optionally DropTargetAdorner) to say whether and how the data may drop.</summary>
        void DragOver(IDropInfo dropInfo);

        void DragLeave(IDropInfo dropInfo);

        void Drop(IDropInfo dropInfo);
    }

    public interface IDragSource
    {
        /// <summary>Sets dragInfo.Data and dragInfo.Effects; no drag starts while Effects is None.</summary>
        void StartDrag(IDragInfo dragInfo);

        bool CanStartDrag(IDragInfo dragInfo);

        void Dropped(IDropInfo dropInfo);

        void DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo);

        void DragCancelled();

        /// <summary>True when the exception thrown during the drag is handled.</summary>
        bool TryCatchOccurredException(Exception exception);
    }

    [Flags]
    public enum RelativeInsertPosition
    {
        None = 0,
        BeforeTargetItem = 1,
        AfterTargetItem = 2,
        TargetItemCenter = 4,
    }

    public interface IDragInfo
    {
        object Data { get; set; }

        DragDropEffects Effects { get; set; }

        IEnumerable SourceItems { get; }

        /// <summary>The System.Windows.DataObject handed to WPF's drag; created from Data when left null.</summary>
        object DataObject { get; set; }

        /// <summary>Where the mouse was pressed, relative to the dragged item's container.</summary>
        Point PositionInDraggedItem { get; }

        int SourceIndex { get; }
    }

    public interface IDropInfo
    {
        /// <summary>The dragged data: what the drag source put into Data, else WPF's IDataObject (e.g. files from outside).</summary>
        object Data { get; }

        DragDropEffects Effects { get; set; }

        DragDropKeyStates KeyStates { get; }

        IEnumerable TargetCollection { get; }

        RelativeInsertPosition InsertPosition { get; }

        int InsertIndex { get; }

        /// <summary>The drag started by this library, or null when the data comes from elsewhere.</summary>
        IDragInfo DragInfo { get; }

        /// <summary>A DropTargetAdorner subclass to show over the target while dragging, or null.</summary>
        Type DropTargetAdorner { get; set; }
    }
}
