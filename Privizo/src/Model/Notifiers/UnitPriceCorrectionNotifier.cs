/*
 * Posts and listens on the UnitPriceCorrectionSingleton channel, so every instance except the
 * sender raises Received.
 */
using Privizo.Model.Notifiers.Singletons;

namespace Privizo.Model.Notifiers
{
	public class UnitPriceCorrectionNotifier : BaseNotifier
	{
		#region constructors

		public UnitPriceCorrectionNotifier() :
			base(UnitPriceCorrectionSingleton.Instance)
		{
		}

		#endregion constructors
	}
}
