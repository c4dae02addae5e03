/*
 * Holds one condition detail for a machine operation, keyed by the six shared leading fields plus
 * ConditionSequence, with a condition code, an item code and a title pattern.
 */
using MessagePack;
using Privizo.Types;

namespace Privizo.WebAPI.Entities.MachineOperations;

[MessagePackObject]
public class MachineOperationPDFConditionDetailEntity : CommonColumnEntity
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
    public short ConditionSequence { get; set; }
    [Key(7)]
    public string ConditionCode { get; set; } = null!;
    [Key(8)]
    public string ConditionItemCode { get; set; } = null!;
    /// <summary>
    /// The pattern is stored only as a string. Nothing here compiles it, so an invalid pattern is
    /// not caught when the record is built or serialized.
    /// </summary>
    [Key(9)]
    public string ConditionTitleRegex { get; set; } = null!;
}
