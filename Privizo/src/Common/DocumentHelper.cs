/*
 * Pushes what is typed in the keyboard-focused text box of the current document tab into its bound
 * source, so view model values are current before other code reads them.
 */
using ActiproSoftware.Windows.Controls.Editors;
using ActiproSoftware.Windows.Controls.General;
using ActiproSoftware.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Data;

namespace Privizo.Common
{
    public static class DocumentHelper
    {
        /// <summary>
        /// フォーカスがあるEmbeddedTextBox.Textの値をViewModelに反映します。
        /// </summary>
        public static void ForceUpdate()
        {
            // Does nothing when there is no document tab window or its content is not a
            // ContentControl.
            var tbando = DocumentManager.GetDocumentTabToolWindow()?.Content as ContentControl;
            if (tbando == null) { return; }

            var textBox = UIHelpers.TryFindKeyboardFocusedChild<TextBox>(tbando);
            if (textBox != null)
            {
                // For a number editor's inner text box, the DoubleEditBox's Value binding is
                // updated, so the parsed number is written instead of the raw text; only when that
                // binding is missing does it fall back to the text box's own Text binding.
                if (textBox is EmbeddedTextBox embd)
                {
                    var doubleEditBox = UIHelpers.TryFindParent<DoubleEditBox>(embd);
                    if (doubleEditBox != null)
                    {
                        var exp = BindingOperations.GetBindingExpression(doubleEditBox, DoubleEditBox.ValueProperty);
                        if (exp != null)
                        {
                            exp.UpdateSource();
                            return;
                        }
                    }
                }

                BindingExpression bindingExpression = BindingOperations.GetBindingExpression(textBox, TextBox.TextProperty);
                if (bindingExpression != null)
                {
                    bindingExpression.UpdateSource();
                }

            }
        }

    }
}
