/*
 * Channel class with only a private parameterless constructor, which meets the base factory's
 * reflection checks and blocks outside construction.
 */
namespace Privizo.Model.Notifiers.Singletons
{
	public sealed class ExpenseKindAggregateNotifierSingleton : NotifierSingleton<ExpenseKindAggregateNotifierSingleton>, INotifierSingleton
	{
		#region constructors

		/// <summary>
		/// シングルトンの封印
		/// </summary>
		private ExpenseKindAggregateNotifierSingleton()
		{
		}

		#endregion constructors
	}
}
