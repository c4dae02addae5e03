/*
 * Event arguments that carry an ItemGroupKey, which is required and immutable. A null key throws
 * ArgumentNullException at construction, so a handler never receives a null Key.
 */
using Privizo.Core.Entities.BasicUnitPriceAggregates;
using System;

namespace Privizo.Model.Notifiers.Singletons
{
	public class BasicUnitPriceAggregateEditEventArgs : EventArgs
	{
		#region properties

		public ItemGroupKey Key { get; }

		#endregion properties

		#region constructors

		/// <exception cref="ArgumentNullException">
		/// key が null
		/// </exception>
		public BasicUnitPriceAggregateEditEventArgs(ItemGroupKey key)
		{
			Key = key ?? throw new ArgumentNullException();
		}

		#endregion constructors
	}
}
