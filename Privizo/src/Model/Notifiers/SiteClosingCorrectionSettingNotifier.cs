/*
 * Sealed notifier bound to the SiteClosingCorrectionSettingNotifierSingleton channel; all its
 * behaviour comes from the base, which the seal keeps from being extended further.
 */
using Privizo.Model.Notifiers.Singletons;

namespace Privizo.Model.Notifiers
{
	/// <summary>現場締切補正数量設定用通知クラス</summary>
	public sealed class SiteClosingCorrectionSettingNotifier : BaseNotifier
	{
		#region constructors

		public SiteClosingCorrectionSettingNotifier() : base(SiteClosingCorrectionSettingNotifierSingleton.Instance)
		{
		}

		#endregion constructors
	}
}
