/*
 * Holds only a machine loss year, month and revision, with no MessagePack attributes.
 */
using Privizo.Types;

namespace Privizo.WebAPI.Entities.MachineLosses;

// MachineLossYears
// 機械損料年度
public class MachineLossYearsEntity : CommonColumnEntity
{
	public string MachineLossYear { get; set; } = null!;
	public string MachineLossMonth { get; set; } = null!;
	public short MachineLossRevision { get; set; }
}
