/*
 * Channel class for copy notifications; its only constructor is private and parameterless, which
 * is what the base's reflective Instance factory requires.
 */
namespace Privizo.Model.Notifiers.Singletons
{
	public sealed class CopyBasicUnitPriceAggregateSingleton : NotifierSingleton<CopyBasicUnitPriceAggregateSingleton>, INotifierSingleton
	{
		#region constructors

		/// <summary>
		/// シングルトンの封印
		/// </summary>
		private CopyBasicUnitPriceAggregateSingleton()
		{
		}

		#endregion constructors
	}
}
