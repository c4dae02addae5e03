/*
 * Names one machine loss category for a year, month and revision, with its display order. Unlike
 * the machine operation records, it carries no MessagePack attributes.
 */
using Privizo.Types;

namespace Privizo.WebAPI.Entities.MachineLosses;
// MachineLossCategory
// 機械損料カテゴリー
public class MachineLossCategoryEntity : CommonColumnEntity
{
    public string MachineLossYear { get; set; } = null!;
    public string MachineLossMonth { get; set; } = null!;
    public short MachineLossRevision { get; set; }
    public string MachineLossCategoryCode { get; set; } = null!;
    public string MachineLossCategoryName { get; set; } = null!;
    public long DisplayOrder { get; set; }
}
