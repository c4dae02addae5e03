namespace Privizo.Model.Notifiers.Singletons
{
	/// <summary>
	/// 丸め設定のSingleton
	/// </summary>
	public sealed class RoundSettingSingleton : NotifierSingleton<RoundSettingSingleton>, INotifierSingleton
	{
		#region constructors

		/// <summary>
		/// シングルトンの封印
		/// </summary>
		private RoundSettingSingleton()
		{
		}

		#endregion constructors
	}
}
