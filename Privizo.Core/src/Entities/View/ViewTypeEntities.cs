/*
 * Which screen of the estimate (and which stack view) is shown, saved with it.
 */
using Privizo.Core.Elements;
using Privizo.Types;

namespace Privizo.Core.Entities.View
{
    public class DocumentViewTypeEntity
    {
        public DocumentViewTypeElement DocumentViewType { get; } = new DocumentViewTypeElement(Privizo.Types.DocumentViewType.Stack);
        public StackViewTypeElement StackViewType { get; } = new StackViewTypeElement(Privizo.Types.StackViewType.HierarchicalType);
    }

    public class ReportDocumentViewTypeEntity
    {
        public ReportDocumentViewTypeElement DocumentViewType { get; } = new ReportDocumentViewTypeElement(Privizo.Core.ReportDocumentViewType.Stack);
    }
}
