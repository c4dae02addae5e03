/*
 * Binds the base notifier to the StackAreaNotifierSingleton channel, with no added behaviour.
 */
using Privizo.Model.Notifiers.Singletons;

namespace Privizo.Model.Notifiers
{
	public class StackAreaNotifier : BaseNotifier
	{
		#region constructors

		public StackAreaNotifier() :
			base(StackAreaNotifierSingleton.Instance)
		{
		}

		#endregion constructors
	}
}
