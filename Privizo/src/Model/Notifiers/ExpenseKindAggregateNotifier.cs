/*
 * Posts and listens on the ExpenseKindAggregateNotifierSingleton channel; each instance hears the
 * other instances but never its own post.
 */
using Privizo.Model.Notifiers.Singletons;

namespace Privizo.Model.Notifiers
{
	public class ExpenseKindAggregateNotifier : BaseNotifier
	{
		#region constructors

		public ExpenseKindAggregateNotifier() :
			base(ExpenseKindAggregateNotifierSingleton.Instance)
		{
		}

		#endregion constructors
	}
}
