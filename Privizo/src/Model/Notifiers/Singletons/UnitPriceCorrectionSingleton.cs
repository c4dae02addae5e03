/*
 * Channel class with only a private parameterless constructor, so the base factory alone creates
 * its single instance.
 */
namespace Privizo.Model.Notifiers.Singletons
{
	public sealed class UnitPriceCorrectionSingleton : NotifierSingleton<UnitPriceCorrectionSingleton>, INotifierSingleton
	{
		#region constructors

		/// <summary>
		/// シングルトンの封印
		/// </summary>
		private UnitPriceCorrectionSingleton()
		{
		}

		#endregion constructors
	}
}
