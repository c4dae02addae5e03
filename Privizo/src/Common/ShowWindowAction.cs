/*
 * Opens a modal window of a configured type when a Prism interaction request fires and gives it
 * the request content as its data context. It then reports the dialog result back before calling
 * the requester's callback.
 */
using Prism.Interactivity.InteractionRequest;
using System;
using System.Windows;
using System.Windows.Interactivity;

namespace Privizo.Common
{
    /// <summary>
    /// 指定したWindowを表示するアクション
    /// </summary>
    public class ShowWindowAction : DispatcherTriggerAction
    {
        /// <summary>
        /// Windowの型
        /// </summary>
        public Type WindowType
        {
            get => (Type)GetValue(WindowTypeProperty);
            set => SetValue(WindowTypeProperty, value);
        }

        /// <summary>
        /// 設定されたWindowを表示します。
        /// </summary>
        /// <param name="e"></param>
        protected override void InvokeAction(InteractionRequestedEventArgs e)
        {
            if (WindowType == null)
            {
                // With no type set, nothing is shown and the callback is never invoked.
                return;
            }

            // WindowType must derive from Window and have a public parameterless constructor, or
            // this throws.
            var window = (Window)Activator.CreateInstance(WindowType);
            window.Owner = Window.GetWindow(AssociatedObject);
            window.DataContext = e.Context.Content;

            var result = window.ShowDialog();

            //Confirmation型であればResultをセットする
            if (e.Context is Confirmation c)
            {
                // ShowDialog returns true only when DialogResult was set to true; closing the
                // window any other way yields false.
                c.Confirmed = result == true;
            }
            
            e.Callback?.Invoke();
        }

        /// <summary>
        /// WindowTypeプロパティのバインディング情報
        /// </summary>
        public static readonly DependencyProperty WindowTypeProperty =
            DependencyProperty.Register("WindowType", typeof(Type), typeof(ShowWindowAction), new UIPropertyMetadata(null));
    }
}
