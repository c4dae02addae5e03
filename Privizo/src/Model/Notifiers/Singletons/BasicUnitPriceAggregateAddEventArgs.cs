/*
 * Event arguments for an added stack; a null stack is rejected, and the stack is exposed only
 * through its IBasicUnitPriceCore view.
 */
using Privizo.Core.Interfaces.Stack;
using System;

namespace Privizo.Model.Notifiers.Singletons
{
	public class BasicUnitPriceAggregateAddEventArgs : EventArgs
	{
		#region properties

		public IBasicUnitPriceCore AddedStack { get; }

		#endregion properties

		#region constructors

		/// <exception cref="ArgumentNullException">
		/// stack が null
		/// </exception>
		public BasicUnitPriceAggregateAddEventArgs(IStack stack)
		{
			if (stack == null)
				throw new ArgumentNullException();

			// The as cast yields null when stack does not implement IBasicUnitPriceCore, so
			// AddedStack can be null even though stack was not.
			AddedStack = stack as IBasicUnitPriceCore;
		}

		#endregion constructors
	}
}
