/*
 * Carries the posting notifier's Guid, which receivers compare with their own to ignore their own
 * post.
 */
using System;

namespace Privizo.Model.Notifiers.Singletons
{
	public class NotifyReceivedEventArgs : EventArgs
	{
		#region properties

		public Guid Id { get; }

		#endregion properties

		#region constructors

		public NotifyReceivedEventArgs(Guid id)
		{
			Id = id;
		}

		#endregion constructors
	}
}
