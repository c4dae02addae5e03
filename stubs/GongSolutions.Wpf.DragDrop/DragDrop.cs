// Stand-in for GongSolutions.Wpf.DragDrop's DragDrop attached properties (the library is not served
// here): IsDragSource/DragHandler start a WPF drag from an items control's item and ask the handler
// (an IDragSource) what to drag; IsDropTarget/DropHandler pass WPF's DragEnter/DragOver/DragLeave/Drop
// on to the handler (an IDropTarget) and show the adorner it asks for. The dragged Data travels in
// the DataObject under the format "GongSolutions.Wpf.DragDrop".
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// Starts a drag from an item under the pointer and passes the target's drag events and the
    /// drop to the handlers set on the elements. In this stub an element with no DragHandler never
    /// starts a drag, and a target with no DropHandler leaves the drag events unhandled. The
    /// library instead falls back to its DefaultDragHandler and DefaultDropHandler.
    /// </summary>
    public static class DragDrop
    {
        public const string DataFormatName = "GongSolutions.Wpf.DragDrop";

        public static readonly DependencyProperty IsDragSourceProperty =
            DependencyProperty.RegisterAttached("IsDragSource", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDragSourceChanged));

        public static readonly DependencyProperty IsDropTargetProperty =
            DependencyProperty.RegisterAttached("IsDropTarget", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDropTargetChanged));

        public static readonly DependencyProperty DragHandlerProperty =
            DependencyProperty.RegisterAttached("DragHandler", typeof(IDragSource), typeof(DragDrop), new PropertyMetadata(null));

        public static readonly DependencyProperty DropHandlerProperty =
            DependencyProperty.RegisterAttached("DropHandler", typeof(IDropTarget), typeof(DragDrop), new PropertyMetadata(null));

        public static readonly DependencyProperty ShowAlwaysDropTargetAdornerProperty =
            DependencyProperty.RegisterAttached("ShowAlwaysDropTargetAdorner", typeof(bool), typeof(DragDrop), new PropertyMetadata(false));

        private static DragInfo pendingDrag;
        private static DragInfo currentDrag;
        private static DropTargetAdorner adorner;

        public static bool GetIsDragSource(UIElement target) => (bool)target.GetValue(IsDragSourceProperty);

        public static void SetIsDragSource(UIElement target, bool value) => target.SetValue(IsDragSourceProperty, value);

        public static bool GetIsDropTarget(UIElement target) => (bool)target.GetValue(IsDropTargetProperty);

        public static void SetIsDropTarget(UIElement target, bool value) => target.SetValue(IsDropTargetProperty, value);

        public static IDragSource GetDragHandler(UIElement target) => (IDragSource)target.GetValue(DragHandlerProperty);

        public static void SetDragHandler(UIElement target, IDragSource value) => target.SetValue(DragHandlerProperty, value);

        public static IDropTarget GetDropHandler(UIElement target) => (IDropTarget)target.GetValue(DropHandlerProperty);

        public static void SetDropHandler(UIElement target, IDropTarget value) => target.SetValue(DropHandlerProperty, value);

        public static bool GetShowAlwaysDropTargetAdorner(UIElement target) => (bool)target.GetValue(ShowAlwaysDropTargetAdornerProperty);

        public static void SetShowAlwaysDropTargetAdorner(UIElement target, bool value) => target.SetValue(ShowAlwaysDropTargetAdornerProperty, value);

        private static void OnIsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.PreviewMouseLeftButtonDown -= OnMouseDown;
            element.PreviewMouseMove -= OnMouseMove;
            element.PreviewMouseLeftButtonUp -= OnMouseUp;
            if ((bool)e.NewValue)
            {
                element.PreviewMouseLeftButtonDown += OnMouseDown;
                element.PreviewMouseMove += OnMouseMove;
                element.PreviewMouseLeftButtonUp += OnMouseUp;
            }
        }

        private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.PreviewDragEnter -= OnDragEnter;
            element.PreviewDragOver -= OnDragOver;
            element.PreviewDragLeave -= OnDragLeave;
            element.PreviewDrop -= OnDrop;
            element.AllowDrop = (bool)e.NewValue;
            if ((bool)e.NewValue)
            {
                element.PreviewDragEnter += OnDragEnter;
                element.PreviewDragOver += OnDragOver;
                element.PreviewDragLeave += OnDragLeave;
                element.PreviewDrop += OnDrop;
            }
        }

        private static void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            pendingDrag = e.ClickCount == 1 ? new DragInfo(sender, e) : null;
        }

        private static void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            pendingDrag = null;
        }

        /// <summary>Starts the drag once the mouse has moved past the system's drag distance with the button held.</summary>
        private static void OnMouseMove(object sender, MouseEventArgs e)
        {
            var dragInfo = pendingDrag;
            if (dragInfo == null || e.LeftButton != MouseButtonState.Pressed || dragInfo.SourceIndex < 0)
            {
                return;
            }
            var position = e.GetPosition(dragInfo.VisualSource);
            if (Math.Abs(position.X - dragInfo.DragStartPosition.X) < SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(position.Y - dragInfo.DragStartPosition.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            pendingDrag = null;
            var handler = GetDragHandler((UIElement)sender);
            if (handler == null || !handler.CanStartDrag(dragInfo))
            {
                return;
            }
            try
            {
                handler.StartDrag(dragInfo);
                if (dragInfo.Effects == DragDropEffects.None || dragInfo.Data == null)
                {
                    return;
                }
                if (!(dragInfo.DataObject is IDataObject dataObject))
                {
                    dataObject = new DataObject();
                    dragInfo.DataObject = dataObject;
                }
                dataObject.SetData(DataFormatName, dragInfo.Data);
                currentDrag = dragInfo;
                var result = System.Windows.DragDrop.DoDragDrop(dragInfo.VisualSource, dataObject, dragInfo.Effects);
                if (result == DragDropEffects.None)
                {
                    handler.DragCancelled();
                }
                handler.DragDropOperationFinished(result, dragInfo);
            }
            catch (Exception ex) when (handler.TryCatchOccurredException(ex))
            {
            }
            finally
            {
                currentDrag = null;
            }
        }

        private static void OnDragEnter(object sender, DragEventArgs e)
        {
            var handler = GetDropHandler((UIElement)sender);
            handler?.DragEnter(new DropInfo(sender, e, currentDrag));
            OnDragOver(sender, e);
        }

        private static void OnDragOver(object sender, DragEventArgs e)
        {
            var handler = GetDropHandler((UIElement)sender);
            if (handler == null)
            {
                return;
            }
            var dropInfo = new DropInfo(sender, e, currentDrag);
            handler.DragOver(dropInfo);
            e.Effects = dropInfo.Effects;
            e.Handled = true;
            ShowAdorner((UIElement)sender, dropInfo);
        }

        private static void OnDragLeave(object sender, DragEventArgs e)
        {
            RemoveAdorner();
            GetDropHandler((UIElement)sender)?.DragLeave(new DropInfo(sender, e, currentDrag));
        }

        /// <summary>Asks DragOver once more for the effects, then hands the drop to the target and tells the source.</summary>
        private static void OnDrop(object sender, DragEventArgs e)
        {
            RemoveAdorner();
            var handler = GetDropHandler((UIElement)sender);
            if (handler == null)
            {
                return;
            }
            var dropInfo = new DropInfo(sender, e, currentDrag);
            handler.DragOver(dropInfo);
            handler.Drop(dropInfo);
            GetSourceHandler()?.Dropped(dropInfo);
            e.Effects = dropInfo.Effects;
            e.Handled = true;
        }

        private static IDragSource GetSourceHandler() => currentDrag?.VisualSource == null ? null : GetDragHandler(currentDrag.VisualSource);

        private static void ShowAdorner(UIElement target, DropInfo dropInfo)
        {
            if (dropInfo.DropTargetAdorner == null)
            {
                RemoveAdorner();
                return;
            }
            if (adorner == null || adorner.GetType() != dropInfo.DropTargetAdorner || adorner.AdornedElement != target)
            {
                RemoveAdorner();
                var layer = AdornerLayer.GetAdornerLayer(target);
                if (layer == null)
                {
                    return;
                }
                adorner = (DropTargetAdorner)Activator.CreateInstance(dropInfo.DropTargetAdorner, target, dropInfo);
                layer.Add(adorner);
            }
            adorner.DropInfo = dropInfo;
            adorner.InvalidateVisual();
        }

        private static void RemoveAdorner()
        {
            if (adorner != null)
            {
                AdornerLayer.GetAdornerLayer(adorner.AdornedElement)?.Remove(adorner);
                adorner = null;
            }
        }
    }
}
