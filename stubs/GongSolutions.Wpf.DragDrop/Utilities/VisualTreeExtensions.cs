// Stand-in for GongSolutions.Wpf.DragDrop.Utilities (the library is not served here): the visual
// tree and collection helpers that the project calls.
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop.Utilities
{
    public static class VisualTreeExtensions
    {
        /// <summary>The nearest visual ancestor of type T (the element itself excluded), or null.</summary>
        public static T GetVisualAncestor<T>(this DependencyObject d) where T : class
        {
            for (var node = d == null ? null : Parent(d); node != null; node = Parent(node))
            {
                if (node is T found)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>The first visual descendant of type T, breadth first (the element itself excluded), or null.</summary>
        public static T GetVisualDescendent<T>(this DependencyObject d) where T : DependencyObject
        {
            var queue = new System.Collections.Generic.Queue<DependencyObject>();
            queue.Enqueue(d);
            while (queue.Count > 0)
            {
                var node = queue.Dequeue();
                for (var i = 0; i < VisualTreeHelper.GetChildrenCount(node); i++)
                {
                    var child = VisualTreeHelper.GetChild(node, i);
                    if (child is T found)
                    {
                        return found;
                    }
                    queue.Enqueue(child);
                }
            }
            return null;
        }

        private static DependencyObject Parent(DependencyObject d) =>
            d is Visual || d is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(d) : LogicalTreeHelper.GetParent(d);
    }

    public static class TypeUtilities
    {
        /// <summary>The collection itself when it is an IList, else a list of its items.</summary>
        public static IList TryGetList(this IEnumerable enumerable)
        {
            return enumerable as IList ?? enumerable?.Cast<object>().ToList();
        }
    }
}
