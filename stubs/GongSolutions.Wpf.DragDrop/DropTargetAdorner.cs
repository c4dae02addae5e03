// Stand-in for GongSolutions.Wpf.DragDrop's DropTargetAdorner (the library is not served here): the
// base of adorners that mark where a drag would drop; subclasses draw in OnRender from DropInfo.
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop
{
    public abstract class DropTargetAdorner : Adorner
    {
        protected DropTargetAdorner(UIElement adornedElement, DropInfo dropInfo)
            : base(adornedElement)
        {
            DropInfo = dropInfo;
            IsHitTestVisible = false;
            AllowDrop = false;
            SnapsToDevicePixels = true;
        }

        public DropInfo DropInfo { get; internal set; }

        public Pen Pen { get; set; } = new Pen(Brushes.Gray, 2);
    }
}
