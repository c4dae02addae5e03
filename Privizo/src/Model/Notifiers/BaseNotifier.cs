/*
 * Gives each notifier its own Guid and hooks it to a shared channel. Notify broadcasts that Guid,
 * and every other hooked notifier raises Received, while the sender sees its own Guid and stays
 * silent.
 */
using Privizo.Model.Notifiers.Singletons;
using System;

namespace Privizo.Model.Notifiers
{
	abstract public class BaseNotifier : IDisposable
	{
		#region event

		public virtual event EventHandler Received;

		#endregion event

		#region properties

		/// <summary>通知用Singletonのインスタンス</summary>
		protected INotifierSingleton NotifierSingleton { get; }

		/// <summary>本Notifierを識別するためのID</summary>
		protected Guid Id { get; }

		#endregion properties

		#region constructors

		public BaseNotifier(INotifierSingleton singleton)
		{
			NotifierSingleton = singleton ?? throw new ArgumentNullException();

			Id = Guid.NewGuid();
			NotifierSingleton.Received += ReceivedEvent_Raised;
		}

		#endregion constructors

		#region methods

		protected virtual void ReceivedEvent_Raised(object sender, NotifyReceivedEventArgs e)
		{
			if (Id != e.Id)
			{
				// The arguments are null, so listeners learn only that a change happened, not what
				// it was.
				Received?.Invoke(this, null);
			}
		}

		public virtual void Notify()
		{
			NotifierSingleton.Notify(Id);
		}

		public virtual void Dispose()
		{
			// Until this runs, the shared channel keeps referencing the handler and keeps the
			// notifier alive.
			NotifierSingleton.Received -= ReceivedEvent_Raised;
		}

		#endregion methods
	}
}
