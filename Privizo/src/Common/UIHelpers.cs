/*
 * Walks the visual and logical trees to find an element of a given type: the first child (by
 * type, or by type and name), every child in document order, the nearest parent, the child that
 * holds the keyboard focus, or the element under a point.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Privizo.Common
{
    public static class UIHelpers
    {
        public static T TryFindChild<T>(this DependencyObject parent) where T : DependencyObject
            => TryFindChilds<T>(parent).FirstOrDefault();

        public static T TryFindChild<T>(this DependencyObject parent, string name) where T : FrameworkElement
            => TryFindChildWithName<T>(parent, name);

        public static T TryFindChildWithName<T>(this DependencyObject parent, string name) where T : FrameworkElement
            => TryFindChilds<T>(parent).FirstOrDefault(x => x.Name == name);

        /// <summary>
        /// Every descendant of type T, depth first, the parent itself left out.
        /// </summary>
        public static IEnumerable<T> TryFindChilds<T>(this DependencyObject parent) where T : DependencyObject
        {
            if (parent == null || !(parent is Visual || parent is System.Windows.Media.Media3D.Visual3D))
            {
                yield break;
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found)
                {
                    yield return found;
                }
                foreach (var descendant in TryFindChilds<T>(child))
                {
                    yield return descendant;
                }
            }
        }

        public static T TryFindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            var parent = GetParent(child);
            while (parent != null && !(parent is T))
            {
                parent = GetParent(parent);
            }
            return parent as T;
        }

        public static T TryFindLogicalParent<T>(this DependencyObject child) where T : DependencyObject
        {
            var parent = child == null ? null : LogicalTreeHelper.GetParent(child);
            while (parent != null && !(parent is T))
            {
                parent = LogicalTreeHelper.GetParent(parent);
            }
            return parent as T;
        }

        public static T TryFindKeyboardFocusedChild<T>(this DependencyObject parent) where T : DependencyObject
        {
            var focused = Keyboard.FocusedElement as DependencyObject;
            if (focused == null)
            {
                return null;
            }
            var target = focused as T ?? focused.TryFindParent<T>();
            return target != null && IsDescendant(parent, target) ? target : null;
        }

        public static T TryFindFromPoint<T>(this UIElement reference, Point point) where T : DependencyObject
        {
            var element = reference.InputHitTest(point) as DependencyObject;
            return element == null ? null : element as T ?? element.TryFindParent<T>();
        }

        static bool IsDescendant(DependencyObject parent, DependencyObject child)
        {
            for (var current = child; current != null; current = GetParent(current))
            {
                if (current == parent)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The visual parent, or the logical one for content elements outside the visual tree.
        /// </summary>
        static DependencyObject GetParent(DependencyObject child)
        {
            if (child == null)
            {
                return null;
            }
            if (child is ContentElement contentElement)
            {
                return ContentOperations.GetParent(contentElement) ?? LogicalTreeHelper.GetParent(contentElement);
            }
            return child is Visual || child is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(child) : LogicalTreeHelper.GetParent(child);
        }
    }
}
