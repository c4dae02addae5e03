/*
 * Channel class with only a private parameterless constructor, which meets the base factory's
 * reflection checks and blocks outside construction.
 */
namespace Privizo.Model.Notifiers.Singletons
{
	public sealed class DataDownloadAllowCancelNotifierSingleton : NotifierSingleton<DataDownloadAllowCancelNotifierSingleton>, INotifierSingleton
	{
		#region constructors

		/// <summary>
		/// シングルトンの封印
		/// </summary>
		private DataDownloadAllowCancelNotifierSingleton()
		{
		}

		#endregion constructors
	}
}
