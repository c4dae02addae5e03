/*
 * Links a machine operation to a correction code, with a DefaultSetting number and a
 * DefaultSettingValue string. Unlike most records here it does not derive from CommonColumnEntity,
 * so it carries only these nine MessagePack fields.
 */
using MessagePack;

namespace Privizo.WebAPI.Entities.MachineOperations;

[MessagePackObject]
public class MachineOperationToCorrectionEntity
{
    [Key(0)]
    public string MachineOperationYear { get; set; } = null!;
    [Key(1)]
    public string MachineOperationMonth { get; set; } = null!;
    [Key(2)]
    public short MachineOperationRevision { get; set; }
    [Key(3)]
    public string MachineOperationOrdererCategoryCode { get; set; } = null!;
    [Key(4)]
    public string MachineOperationStandardCategoryCode { get; set; } = null!;
    [Key(5)]
    public string MachineOperationCode { get; set; } = null!;
    [Key(6)]
    public string CorrectionCode { get; set; } = null!;
    [Key(7)]
    public short DefaultSetting { get; set; }
    [Key(8)]
    public string DefaultSettingValue { get; set; } = null!;
}
