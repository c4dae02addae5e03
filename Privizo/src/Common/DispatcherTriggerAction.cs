/*
 * Base class for interactivity trigger actions whose work must run on the UI thread of the element
 * they are attached to. The dispatcher is captured on attach and cleared on detach. Invoke runs
 * the subclass action directly when already on that thread or when not attached, and otherwise
 * queues it.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Threading;
using Prism.Interactivity.InteractionRequest;

namespace Privizo.Common
{
    /// <summary>
    /// WPFのDispatcherのスレッドでトリガーアクションを行います。
    /// </summary>
    public abstract class DispatcherTriggerAction<T> : TriggerAction<T>
        where T : DependencyObject
    {
        /// <summary>
        /// Used whenever the trigger parameter is not InteractionRequestedEventArgs, so
        /// InvokeAction never receives null; its callback does nothing.
        /// </summary>
        private static readonly InteractionRequestedEventArgs EmptyEventArgs = new InteractionRequestedEventArgs(new Notification(), () => { });
        private Dispatcher dispatcher;

        /// <summary>
        /// 継承先の実装で実際に行う処理。処理はDispatcherのスレッド上で行われる。
        /// </summary>
        protected abstract void InvokeAction(InteractionRequestedEventArgs e);

        protected override void OnAttached()
        {
            base.OnAttached();
            dispatcher = this.AssociatedObject.Dispatcher;
        }

        protected override void OnDetaching()
        {
            dispatcher = null;
            base.OnDetaching();
        }

        protected sealed override void Invoke(object parameter)
        {
            var e = parameter as InteractionRequestedEventArgs ?? EmptyEventArgs;

            if (dispatcher == null || dispatcher.CheckAccess())
            {
                InvokeAction(e);
            }
            else
            {
                // BeginInvoke returns at once, so the caller does not wait for the action to
                // finish.
                dispatcher.BeginInvoke(new Action<InteractionRequestedEventArgs>(InvokeAction), new object[] { e });
            }
        }
    }

    public abstract class DispatcherTriggerAction : DispatcherTriggerAction<DependencyObject> { }
}
