/*
 * Sealed channel class with only a private parameterless constructor, so nothing outside it can
 * create an instance.
 */
namespace Privizo.Model.Notifiers.Singletons
{
	public sealed class ConditionLinkSingleton : NotifierSingleton<ConditionLinkSingleton>, INotifierSingleton
	{
		#region constructors

		/// <summary>
		/// シングルトンの封印
		/// </summary>
		private ConditionLinkSingleton()
		{
		}

		#endregion constructors
	}
}
