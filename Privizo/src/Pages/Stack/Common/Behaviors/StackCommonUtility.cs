/*
 * Resolves the displayed title node and the title-selection command from whichever of the two
 * classification view models is bound to an element, and uses keyboard focus to judge whether a
 * delete key press should act on stack items. Both view-model helpers try
 * ClassificationTypeViewModel first, then ClassificationTypeForConstructionPackageViewModel, and
 * throw NotSupportedException for any other DataContext, including null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Primitives;
using Privizo.Pages.Stack.ClassificationType.ViewModel;
using Privizo.Pages.Stack.ClassificationTypeForConstructionPackage.ViewModel;
using Privizo.Pages.Stack.Common.ViewModels;

namespace Privizo.Pages.Stack.Common.Behaviors
{
    public static class StackCommonUtility
    {
        #region Public Static Method
        /// <summary>
        /// Reads RpDisplayStackNode.Value at call time, so the caller gets the node displayed at
        /// that moment and no fallback when none is set.
        /// </summary>
        public static BaseStackNodeViewModel GetTitleDataContext(FrameworkElement element)
        {
            var targetViewModel = element.DataContext as ClassificationTypeViewModel;
            if (targetViewModel != null)
            {
                return targetViewModel.RpDisplayStackNode.Value;
            }

            var targetViewModel1 = element.DataContext as ClassificationTypeForConstructionPackageViewModel;
            if (targetViewModel1 != null)
            {
                return targetViewModel1.RpDisplayStackNode.Value;
            }

            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Executes RcSelectTitle with no argument and returns at once, so only the first matching
        /// view model type is acted on.
        /// </summary>
        public static void SelectClassificationTitle(FrameworkElement element)
        {
            var targetViewModel = element.DataContext as ClassificationTypeViewModel;
            if (targetViewModel != null)
            {
                targetViewModel.RcSelectTitle.Execute();
                return;
            }

            var targetViewModel1 = element.DataContext as ClassificationTypeForConstructionPackageViewModel;
            if (targetViewModel1 != null)
            {
                targetViewModel1.RcSelectTitle.Execute();
                return;
            }

            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Returns true only when focus rests on a UIElement that is not editable text: a read-only
        /// TextBox or EmbeddedTextBox, or any other element except a TextBlock. No focus, or focus
        /// on something that is not a UIElement, gives false.
        /// </summary>
        public static bool IsDeleteStack()
        {
            UIElement focusedElement = Keyboard.FocusedElement as UIElement;
            System.Type elementType;
            if (focusedElement != null)
            {
                elementType = focusedElement.GetType();
            }
            else
            {
                return false;
            }

            // These are exact type comparisons, so a subclass of TextBox or EmbeddedTextBox skips
            // these branches and reaches the final true even when it is editable.
            if (elementType == typeof(TextBox))
            {
                var textBox = focusedElement as TextBox;
                return textBox.IsReadOnly;
            }
            else if (elementType == typeof(EmbeddedTextBox))
            {
                var textBox = focusedElement as EmbeddedTextBox;
                return textBox.IsReadOnly;
            }
            else if (elementType == typeof(TextBlock))
            {
                return false;
            }

            return true;
        }
        #endregion

    }
}
