/*
 * Describes one disable condition attached to a machine operation, serialized by MessagePack with
 * the Key numbers as array positions. Keys 0 to 5 repeat the operation's year, month, revision,
 * category codes and operation code, and DisableConditionSequence tells the conditions of one
 * operation apart.
 */
using MessagePack;
using Privizo.Types;

namespace Privizo.WebAPI.Entities.MachineOperations;

[MessagePackObject]
public class MachineOperationConditionDisableConditionEntity : CommonColumnEntity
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
    public short DisableConditionSequence { get; set; }
    [Key(7)]
    public string DisableConditionFormula { get; set; } = null!;
    [Key(8)]
    public string DisableConditionCode { get; set; } = null!;
    [Key(9)]
    public string DisableConditionItemCode { get; set; } = null!;
}
