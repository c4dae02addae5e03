/*
 * Event arguments that carry one AddUndoStackReasonType value, which is set at construction and
 * cannot change afterwards.
 */
using Privizo.Types;
using System;

namespace Privizo.Model.Notifiers.Singletons
{
	public class AddUndoStackEventArgs : EventArgs
	{
		#region properties

		public AddUndoStackReasonType Reason { get; }

		#endregion properties

		#region constructors

		public AddUndoStackEventArgs(AddUndoStackReasonType reason)
		{
			Reason = reason;
		}

		#endregion constructors
	}
}
