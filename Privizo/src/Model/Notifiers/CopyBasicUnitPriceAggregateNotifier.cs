/*
 * Posts and listens on the CopyBasicUnitPriceAggregateSingleton channel, so every instance hears
 * the posts of all the others.
 */
using Privizo.Model.Notifiers.Singletons;

namespace Privizo.Model.Notifiers
{
	public class CopyBasicUnitPriceAggregateNotifier : BaseNotifier
	{
		#region constructors

		public CopyBasicUnitPriceAggregateNotifier() :
			base(CopyBasicUnitPriceAggregateSingleton.Instance)
		{
		}

		#endregion constructors
	}
}
