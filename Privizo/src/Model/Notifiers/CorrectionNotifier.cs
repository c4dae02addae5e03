/*
 * Posts and listens on the CorrectionSingleton channel; each instance hears the other instances
 * but never its own post.
 */
using Privizo.Model.Notifiers.Singletons;

namespace Privizo.Model.Notifiers
{
	/// <summary>
	/// 数量補正用通知クラス
	/// </summary>
	public class CorrectionNotifier : BaseNotifier
	{
		#region constructors

		public CorrectionNotifier() :
			base(CorrectionSingleton.Instance)
		{
		}

		#endregion constructors
	}
}
