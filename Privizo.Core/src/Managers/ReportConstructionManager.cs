/*
 * Extends the construction manager with a report document view type created once per instance.
 */
using Privizo.Core.Entities.View;
using Privizo.SQLite;

namespace Privizo.Core.Managers {
    public class ReportConstructionManager : ConstructionManager, IReportCoreContext {

        public ReportDocumentViewTypeEntity ReportDocumentViewType { get; } = new ReportDocumentViewTypeEntity();
    }
}
