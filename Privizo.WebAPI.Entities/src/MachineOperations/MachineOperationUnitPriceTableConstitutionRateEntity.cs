/*
 * Holds the rate entry for one unit price table constitution line as input type, formula and
 * rounding formula strings, matched by the six shared fields and ConstitutionSequence. Its layout
 * matches the price and unit price records key for key, but each is a separate class.
 */
using MessagePack;
using Privizo.Types;

namespace Privizo.WebAPI.Entities.MachineOperations;

[MessagePackObject]
public class MachineOperationUnitPriceTableConstitutionRateEntity : CommonColumnEntity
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
