/*
 * A notifier bound to the channel that ConditionLinkSingleton.Instance exposes; it adds no
 * behaviour of its own.
 */
using Privizo.Model.Notifiers.Singletons;

namespace Privizo.Model.Notifiers
{
	public class ConditionLinkNotifer : BaseNotifier
	{
		#region constructors

		public ConditionLinkNotifer() :
			base(ConditionLinkSingleton.Instance)
		{
		}

		#endregion constructors
	}
}
