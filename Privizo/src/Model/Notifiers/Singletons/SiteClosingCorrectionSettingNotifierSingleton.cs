namespace Privizo.Model.Notifiers.Singletons
{
	/// <summary>
	/// 現場締切補正数量設定のSingleton
	/// </summary>
	public sealed class SiteClosingCorrectionSettingNotifierSingleton : NotifierSingleton<SiteClosingCorrectionSettingNotifierSingleton>, INotifierSingleton
	{
		#region constructors

		/// <summary>
		/// シングルトンの封印
		/// </summary>
		private SiteClosingCorrectionSettingNotifierSingleton()
		{
		}

		#endregion constructors
	}
}
