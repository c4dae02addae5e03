/*
 * Posts and listens on the RoundSettingSingleton channel, so every instance except the sender
 * raises Received.
 */
using Privizo.Model.Notifiers.Singletons;

namespace Privizo.Model.Notifiers
{
	/// <summary>
	/// 丸め設定用通知クラス
	/// </summary>
	public class RoundSettingNotifier : BaseNotifier
	{
		#region constructors

		public RoundSettingNotifier() :
			base(RoundSettingSingleton.Instance)
		{
		}

		#endregion constructors
	}
}
