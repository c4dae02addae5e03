/*
 * Binds the base notifier to the DataDownloadCancelCompletedNotifierSingleton channel, so its
 * posts reach every other instance of this type.
 */
using Privizo.Model.Notifiers.Singletons;

namespace Privizo.Model.Notifiers
{
	public class DataDownloadCancelCompletedNotifier : BaseNotifier
	{
		#region constructors

		public DataDownloadCancelCompletedNotifier() : base(DataDownloadCancelCompletedNotifierSingleton.Instance)
		{
		}

		#endregion constructors
	}
}
