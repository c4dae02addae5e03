/*
 * Names one machine loss entry within a category for a year, month and revision, with a standard
 * name and display order. Its detail rows are MachineLossDetailEntity records that share these
 * codes.
 */
using Privizo.Types;

namespace Privizo.WebAPI.Entities.MachineLosses;
/// <summary>
/// 機械損料
/// </summary>
public class MachineLossEntity : CommonColumnEntity
{
    public string MachineLossYear { get; set; } = null!;
    public string MachineLossMonth { get; set; } = null!;
    public short MachineLossRevision { get; set; }
    public string MachineLossCategoryCode { get; set; } = null!;
    public string MachineLossCode { get; set; } = null!;
    public string MachineLossName { get; set; } = null!;
    public string MachineLossStandardName { get; set; } = null!;
    public long DisplayOrder { get; set; }
}
