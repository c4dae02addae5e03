/*
 * Posts and listens on the UpdateReportTemplateSingleton channel, so every instance except the
 * sender raises Received.
 */
using Privizo.Model.Notifiers.Singletons;

namespace Privizo.Model.Notifiers
{
	public class UpdateReportTemplateNotifier : BaseNotifier
	{
		#region constructors

		public UpdateReportTemplateNotifier() :
			base(UpdateReportTemplateSingleton.Instance)
		{
		}

		#endregion constructors
	}
}
