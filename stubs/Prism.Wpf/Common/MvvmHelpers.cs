// Stand-in for Prism.Wpf's Prism.Common.MvvmHelpers (Prism is not served here): runs an action on a
// view and on its view model, for each that is of the given type.
using System;
using System.Windows;

namespace Prism.Common
{
    public static class MvvmHelpers
    {
        public static void ViewAndViewModelAction<T>(object view, Action<T> action) where T : class
        {
            if (view is T viewAsT)
            {
                action(viewAsT);
            }
            if (view is FrameworkElement element && element.DataContext is T viewModel)
            {
                action(viewModel);
            }
        }
    }
}
