/*
 * When an element carrying the attached flag gets focus, its view model's displayed stack node
 * becomes the selected node, so selection follows the document the user focused. Three
 * classification view model types are handled, and any other DataContext throws
 * NotSupportedException.
 */
using ActiproSoftware.Windows.Controls.General;
using Privizo.Pages.ReportStack.ClassificationType.ViewModel;
using Privizo.Pages.Stack.ClassificationType.ViewModel;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Privizo.Common
{
    public static class DocumentBehavior
    {
        public static readonly DependencyProperty IsFocusToTitleSelectProperty =
            DependencyProperty.RegisterAttached("IsFocusToTitleSelect", typeof(bool), typeof(DocumentBehavior)
            , new PropertyMetadata(false, IsFocusToTitleSelect_PropertyChangedCallback));

        public static bool GetIsFocusToTitleSelect(FrameworkElement element)
        {
            return (bool)element.GetValue(IsFocusToTitleSelectProperty);
        }

        public static void SetIsFocusToTitleSelect(FrameworkElement element, bool value)
        {
            element.SetValue(IsFocusToTitleSelectProperty, value);
        }

        private static void IsFocusToTitleSelect_PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast requires a FrameworkElement; setting the property on any other
            // DependencyObject throws InvalidCastException.
            if ((bool)e.NewValue) { ((FrameworkElement)d).GotFocus += Control_GotFocus; }
            else { ((FrameworkElement)d).GotFocus -= Control_GotFocus; }
        }

        /// <summary>
        /// GotFocus is a bubbling routed event, so this handler runs when any child inside the
        /// element gains focus, not only the element itself.
        /// </summary>
        private static void Control_GotFocus(object sender, RoutedEventArgs e)
        {
            var window = ((FrameworkElement)sender).DataContext;
            switch (window)
            {
                case ClassificationTypeViewModel classificationTypeViewModel:
                    // Copies the reference held in RpDisplayStackNode into RpSelectedStackNode;
                    // the three cases differ only in the view model type.
                    classificationTypeViewModel.RpSelectedStackNode.Value = classificationTypeViewModel.RpDisplayStackNode.Value;
                    break;
                case Privizo.Pages.Stack.ClassificationTypeForConstructionPackage.ViewModel.ClassificationTypeForConstructionPackageViewModel classificationTypeForConstructionPackageViewModel:
                    classificationTypeForConstructionPackageViewModel.RpSelectedStackNode.Value = classificationTypeForConstructionPackageViewModel.RpDisplayStackNode.Value;
                    break;
                case ReportStackClassificationTypeViewModel reportStackClassificationTypeViewModel:
                    reportStackClassificationTypeViewModel.RpSelectedStackNode.Value = reportStackClassificationTypeViewModel.RpDisplayStackNode.Value;
                    break;
                default:
                    // A null DataContext or any unlisted type ends up here, so the flag must only
                    // be set where the DataContext is one of the three types above.
                    throw new NotSupportedException();
            }
        }
    }
}
