namespace Privizo.Model.Notifiers.Singletons
{
	/// <summary>
	/// 数量補正のSingleton
	/// </summary>
	public sealed class CorrectionSingleton : NotifierSingleton<CorrectionSingleton>, INotifierSingleton
	{
		#region constructors

		/// <summary>
		/// シングルトンの封印
		/// </summary>
		private CorrectionSingleton()
		{
		}

		#endregion constructors
	}
}
