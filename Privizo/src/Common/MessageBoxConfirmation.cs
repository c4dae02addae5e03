/*
 * A confirmation that also carries the buttons, icon, default answer and options of the message
 * box that ShowMessageBoxAction shows for it.
 */
using System.Windows;
using Prism.Interactivity.InteractionRequest;

namespace Privizo.Common
{
    public class MessageBoxConfirmation : Confirmation
    {
        public MessageBoxButton Button { get; set; } = MessageBoxButton.OK;
        public MessageBoxImage Icon { get; set; } = MessageBoxImage.None;
        public MessageBoxResult DefaultResult { get; set; } = MessageBoxResult.None;
        public MessageBoxOptions Options { get; set; } = MessageBoxOptions.None;
    }
}
