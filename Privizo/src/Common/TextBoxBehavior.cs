/*
 * Tracks, on every TextBox, whether an IME composition is under way: it starts with the first
 * composed input and ends when the composed text is committed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Privizo.Common
{
    public static class TextBoxBehavior
    {
        public static readonly DependencyProperty IsImeUnconfirmedProperty =
            DependencyProperty.RegisterAttached("IsImeUnconfirmed", typeof(bool), typeof(TextBoxBehavior), new PropertyMetadata(false));

        static TextBoxBehavior()
        {
            EventManager.RegisterClassHandler(typeof(TextBox), TextCompositionManager.PreviewTextInputStartEvent,
                new TextCompositionEventHandler((s, e) => SetIsImeUnconfirmed((TextBox)s, e.TextComposition.CompositionText.Length > 0)), true);
            EventManager.RegisterClassHandler(typeof(TextBox), TextCompositionManager.PreviewTextInputUpdateEvent,
                new TextCompositionEventHandler((s, e) => SetIsImeUnconfirmed((TextBox)s, e.TextComposition.CompositionText.Length > 0)), true);
            EventManager.RegisterClassHandler(typeof(TextBox), TextCompositionManager.PreviewTextInputEvent,
                new TextCompositionEventHandler((s, e) => SetIsImeUnconfirmed((TextBox)s, false)), true);
        }

        /// <summary>
        /// Called at start so the handlers are in place before the first input.
        /// </summary>
        public static void Register()
        {
        }

        public static bool GetIsImeUnconfirmed(TextBox textBox) => (bool)textBox.GetValue(IsImeUnconfirmedProperty);

        public static void SetIsImeUnconfirmed(TextBox textBox, bool value) => textBox.SetValue(IsImeUnconfirmedProperty, value);
    }
}
