/*
 * Draws the drop-position marker for stack tree drag and drop, a small filled triangle at the edge
 * of the item where dragged items would be inserted. OnRender finds the items control that owns
 * the target and clamps the insert index to an existing container. When inserting after the last
 * item, it moves the marker to the far edge. It then asks ClassificationTypeDragAndDropUtility
 * whether a triangle may be drawn for the stack nodes in the target collection. The triangle
 * geometry is built once, frozen, and shared by all instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using GongSolutions.Wpf.DragDrop;
using GongSolutions.Wpf.DragDrop.Utilities;
using Reactive.Bindings;
using Privizo.Pages.Stack.ClassificationType.Utility;
using Privizo.Pages.Stack.ClassificationType.ViewModel;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;
using System.Windows;

namespace Privizo.Pages.Stack.ClassificationType.View
{
    public class StackDropTargetAdorner : DropTargetAdorner
    {
        #region Static Members

        /// <summary>
        /// The triangle.
        /// </summary>
        private static readonly PathGeometry m_Triangle;

        #endregion

        #region Constructors

        /// <summary>
        /// The triangle's tip is at (10, 0) and its base runs along the y axis from (0, -10) to (0,
        /// 10), so it points right from the origin. Freezing makes the shared geometry read-only
        /// and usable from any thread.
        /// </summary>
        static StackDropTargetAdorner()
        {
            var firstSegment = new LineSegment(new Point(0, -10), false);
            firstSegment.Freeze();
            var secondSegment = new LineSegment(new Point(0, 10), false);
            secondSegment.Freeze();

            var figure = new PathFigure { StartPoint = new Point(10, 0) };
            figure.Segments.Add(firstSegment);
            figure.Segments.Add(secondSegment);
            figure.Freeze();

            m_Triangle = new PathGeometry();
            m_Triangle.Figures.Add(figure);
            m_Triangle.Freeze();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StackDropTargetAdorner"/> class.
        /// </summary>
        /// <param name="adornedElement">
        /// The adorned element.
        /// </param>
        /// <param name="dropInfo">
        /// The drop info.
        /// </param>
        public StackDropTargetAdorner(UIElement adornedElement, DropInfo dropInfo) : base(adornedElement, dropInfo)
        {
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// When overridden in a derived class, participates in rendering operations that are directed by the layout system.
        /// </summary>
        /// <param name="drawingContext">
        /// The drawing instructions for a specific element. This context is provided to the layout system.
        /// </param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            var dropInfo = this.DropInfo;
            var itemsControl = dropInfo.VisualTarget as ItemsControl;
            if (itemsControl != null)
            {
                ItemsControl destinationItemsControl;
                // In a tree, the insert goes into the ItemsControl that owns the hovered item
                // container, which can be a child TreeViewItem rather than the top-level control.
                var visualTargetItem = dropInfo.VisualTargetItem;
                if (visualTargetItem != null)
                {
                    destinationItemsControl = ItemsControl.ItemsControlFromItemContainer(visualTargetItem);
                }
                else
                {
                    destinationItemsControl = itemsControl;
                }

                if (destinationItemsControl == null)
                {
                    return;
                }

                var num = destinationItemsControl.Items.Count;
                // InsertIndex equals the item count when dropping after the last item, which has
                // no container of its own, so it is clamped to the last index. For example, with 5
                // items and InsertIndex 5, the container at index 4 is used and its far edge is
                // marked below.
                var insertIndex = Math.Min(dropInfo.InsertIndex,
                    num - 1);

                var isLastInsertIndexMinusOne = false;
                var targetGroup = dropInfo.TargetGroup;
                if (targetGroup != null)
                {
                    // In a bottom-level group, dropping after the group's last item gives an index
                    // that points at the first item of the next group. For example, a group of 3
                    // whose last item is at 7 gives InsertIndex 8. The decrement moves that back
                    // to 7, and the flag puts the marker on item 7's bottom edge. When InsertIndex
                    // already equals the count, the clamp has done this step.
                    if (targetGroup.IsBottomLevel && ((RelativeInsertPosition) dropInfo.InsertPosition)
                            .HasFlag(RelativeInsertPosition.AfterTargetItem))
                    {
                        isLastInsertIndexMinusOne =
                            targetGroup.Items.IndexOf(dropInfo.TargetItem) ==
                            targetGroup.ItemCount - 1;
                        if (isLastInsertIndexMinusOne && dropInfo.InsertIndex != num)
                        {
                            insertIndex--;
                        }
                    }
                }

                var targetContainer = (UIElement)destinationItemsControl.ItemContainerGenerator
                    .ContainerFromIndex(insertIndex);
                // With no container at the index, for example in an empty list, the whole items
                // control becomes the anchor only if ShowAlwaysDropTargetAdorner is set on it;
                // otherwise nothing is drawn.
                if (targetContainer == null &&
                    GongSolutions.Wpf.DragDrop.DragDrop.GetShowAlwaysDropTargetAdorner(destinationItemsControl))
                {
                    targetContainer = destinationItemsControl;
                }

                if (targetContainer != null)
                {
                    // The container's bounds are translated into the adorned element's coordinates
                    // so that the marker lines up with the row under the pointer.
                    var rect = new Rect(
                        targetContainer.TranslatePoint(new Point(), this.AdornedElement),
                        targetContainer.RenderSize);
                    Point startPoint;
                    var rotation = 0.0;
                    if (dropInfo.VisualTargetOrientation == Orientation.Vertical)
                    {
                        // Appending after the last item, or after a group's last item, moves the
                        // marker to the container's bottom edge. In an empty list it goes below
                        // any GridView or DataGrid header row, then down by one pen thickness.
                        if (dropInfo.InsertIndex == num || isLastInsertIndexMinusOne)
                        {
                            if (num > 0)
                            {
                                rect.Y = rect.Y + targetContainer.RenderSize.Height;
                            }
                            else
                            {

                                if ((itemsControl as ListView)?.View is GridView)
                                {
                                    var visualDescendent = itemsControl.GetVisualDescendent<GridViewHeaderRowPresenter>();
                                    if (visualDescendent != null)
                                    {
                                        rect.Y += visualDescendent.RenderSize.Height;
                                    }
                                }
                                else if (itemsControl is DataGrid)
                                {
                                    var visualDescendent = itemsControl.GetVisualDescendent<DataGridColumnHeadersPresenter>();
                                    if (visualDescendent != null)
                                    {
                                        rect.Y += visualDescendent.RenderSize.Height;
                                    }
                                }
                                rect.Y += Pen.Thickness;
                            }
                        }

                        var rectRightX = rect.Right;
                        // A negative X is clamped to 0 so the triangle starts inside the adorned
                        // element when the container lies partly to its left.
                        var rectX = rect.X < 0 ? 0 : rect.X;
                        startPoint = new Point(rectX, rect.Y);
                        new Point(rectRightX, rect.Y);
                    }
                    else
                    {
                        // In horizontal layouts the marker sits on a vertical edge. That is the
                        // right edge when appending in left-to-right flow, and also for every
                        // non-append drop in right-to-left flow, where an item's leading edge is
                        // on its right. The 90 degree rotation turns the triangle to point down.
                        if (dropInfo.VisualTargetFlowDirection == FlowDirection.LeftToRight && dropInfo.InsertIndex == num)
                        {
                            if (num > 0)
                            {
                                rect.X = rect.X + targetContainer.RenderSize.Width;
                            }
                            else
                            {
                                rect.X += Pen.Thickness;
                            }
                        }
                        else if (dropInfo.VisualTargetFlowDirection == FlowDirection.RightToLeft && dropInfo.InsertIndex != num)
                        {
                            if (num > 0)
                            {
                                rect.X = rect.X + targetContainer.RenderSize.Width;
                            }
                            else
                            {
                                rect.X += Pen.Thickness;
                            }
                        }


                        var rectY = rect.Y < 0 ? 0 : rect.Y;
                        var rectBottomY = rect.Bottom;
                        startPoint = new Point(rect.X, rectY);
                        new Point(rect.X, rectBottomY);
                        rotation = 90.0;
                    }

                    // Only StackNodeViewModel items in the target collection are counted, and the
                    // utility is also told whether any of them has stack type AdjustmentPrice.
                    // When it returns false, no marker is drawn.
                    var stackNodes = dropInfo.TargetCollection.OfType<StackNodeViewModel>().ToArray();
                    if (ClassificationTypeDragAndDropUtility.IsDrawTriangle(dropInfo,stackNodes.Count(), stackNodes.Any(x=>x.Stack.StackType.Value == StackType.AdjustmentPrice)))
                    {
                        this.DrawTriangle(drawingContext, startPoint, rotation);
                    }
                }
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// The draw triangle.
        /// </summary>
        /// <param name="drawingContext">
        /// The drawing context.
        /// </param>
        /// <param name="origin">
        /// The origin.
        /// </param>
        /// <param name="rotation">
        /// The rotation.
        /// </param>
        private void DrawTriangle(DrawingContext drawingContext, Point origin, double rotation)
        {
            // The rotation, pushed later, applies to the geometry first and turns it about its
            // base midpoint; the translation then moves that midpoint onto the start point. The
            // fill uses Pen.Brush so the triangle matches the adorner's pen color.
            drawingContext.PushTransform(new TranslateTransform(origin.X, origin.Y));
            drawingContext.PushTransform(new RotateTransform(rotation));
            drawingContext.DrawGeometry(this.Pen.Brush, null, m_Triangle);
            drawingContext.Pop();
            drawingContext.Pop();
        }
        #endregion

    }
}
