/*
 * Binds the base notifier to the DataDownloadAllowCancelNotifierSingleton channel and adds nothing
 * else.
 */
using Privizo.Model.Notifiers.Singletons;

namespace Privizo.Model.Notifiers
{
	public class DataDownloadAllowCancelNotifier : BaseNotifier
	{
		public DataDownloadAllowCancelNotifier() :
			base(DataDownloadAllowCancelNotifierSingleton.Instance)
		{
		}
	}
}
