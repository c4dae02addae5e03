/*
 * Gives the price of one constitution line as an InputType string, a Formula and a RoundFormula,
 * matched to the line by the six shared fields and ConstitutionSequence. The unit price and rate
 * records use the same key layout.
 */
using MessagePack;
using Privizo.Types;

namespace Privizo.WebAPI.Entities.MachineOperations;

[MessagePackObject]
public class MachineOperationUnitPriceTableConstitutionPriceEntity : CommonColumnEntity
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
    public short ConstitutionSequence { get; set; }
    [Key(7)]
    public string InputType { get; set; } = null!;
    [Key(8)]
    public string Formula { get; set; } = null!;
    [Key(9)]
    public string RoundFormula { get; set; } = null!;
}
