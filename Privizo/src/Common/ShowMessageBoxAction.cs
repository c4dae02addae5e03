/*
 * Shows a WPF message box when a Prism interaction request fires, builds it from the request's
 * MessageBoxConfirmation, then records whether the user confirmed and calls back the requester.
 */
using Prism.Interactivity.InteractionRequest;
using System;
using System.Windows;
using System.Windows.Interactivity;

namespace Privizo.Common
{
    /// <summary>
    /// MessageBoxを表示するアクション
    /// </summary>
    public class ShowMessageBoxAction : DispatcherTriggerAction
    {
        protected override void InvokeAction(InteractionRequestedEventArgs e)
        {
            // A context of any other type falls back to one shared object whose text reports the
            // wrong argument type.
            var confirmation = e.Context as MessageBoxConfirmation ?? NullObject;

            var window = Window.GetWindow(AssociatedObject);

            MessageBoxResult result;
            try
            {
                result = MessageBox.Show(window, confirmation.Content?.ToString(),
                                         confirmation.Title, confirmation.Button,
                                         confirmation.Icon, confirmation.DefaultResult,
                                         confirmation.Options);
            }
            catch (InvalidOperationException)
            {
                // If the box cannot be shown, the result is treated as a refusal.
                result = MessageBoxResult.No;
            }

            // Only OK or Yes confirm; No, Cancel and None leave Confirmed false.
            confirmation.Confirmed = result == MessageBoxResult.OK || result == MessageBoxResult.Yes;

            e.Callback.Invoke();
        }

        private static readonly MessageBoxConfirmation NullObject = new MessageBoxConfirmation { Content = "引数の型が正しくありません。" };
    }
}
