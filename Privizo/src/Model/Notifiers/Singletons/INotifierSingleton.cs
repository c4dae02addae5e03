/*
 * Declares a notification channel: a Received event and a Notify call taking a Guid.
 */
using System;

namespace Privizo.Model.Notifiers.Singletons
{
    /// <summary>
    /// 通知チャネル
    /// </summary>
    public interface INotifierSingleton
    {
        event EventHandler<NotifyReceivedEventArgs> Received;

        void Notify(Guid id);
    }
}
