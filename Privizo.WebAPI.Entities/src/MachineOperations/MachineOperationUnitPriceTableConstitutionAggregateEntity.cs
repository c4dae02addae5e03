/*
 * Each row pairs a ConstitutionAggregateSequence with one ConstitutionSequence of a machine
 * operation's unit price table. An aggregate sequence that spans three constitution lines
 * therefore appears in three rows with the same aggregate number.
 */
using MessagePack;
using Privizo.Types;

namespace Privizo.WebAPI.Entities.MachineOperations;

[MessagePackObject]
public class MachineOperationUnitPriceTableConstitutionAggregateEntity : CommonColumnEntity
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
    public short ConstitutionAggregateSequence { get; set; }
    [Key(7)]
    public short ConstitutionSequence { get; set; }
}
