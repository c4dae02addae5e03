/*
 * Channel class whose sole private parameterless constructor lets the base factory build it
 * reflectively while keeping other code from making a second one.
 */
namespace Privizo.Model.Notifiers.Singletons
{
	public sealed class DataDownloadCancelCompletedNotifierSingleton : NotifierSingleton<DataDownloadCancelCompletedNotifierSingleton>, INotifierSingleton
	{
		#region constructors

		/// <summary>
		/// シングルトンの封印
		/// </summary>
		private DataDownloadCancelCompletedNotifierSingleton()
		{
		}

		#endregion constructors
	}
}
