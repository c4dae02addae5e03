/*
 * Read-only view of one grid line: its PDF source, page and line position, naming fields,
 * summaries and attached correction information.
 */
using System.Collections.Generic;
using XMLParserLibrary.Entities;

namespace XMLParserLibrary.Interfaces
{
    /// <summary>
    /// 代価表の明細行（通常行・工事パッケージ行）
    /// </summary>
    public interface IGridContentsCoreEntity
    {
        string PDFSourcePath { get; }
        int Page { get; }
        int LineNumber { get; }
        string NameSpaceCode { get; }
        string NameSpaceSerialNumber { get; }
        string Name { get; }
        string Standard { get; }
        string QuantityUnit { get; }
        /// <summary>
        /// Summaries and AttachKanrikuInformations are sequences, so one line can carry several of
        /// each.
        /// </summary>
        IEnumerable<string> Summaries { get; }
        IEnumerable<AttachKanrikuInformationEntity> AttachKanrikuInformations { get; }
        AttachConfirmHoseiInformation AttachConfirmHoseiInformation { get; }
    }
}
