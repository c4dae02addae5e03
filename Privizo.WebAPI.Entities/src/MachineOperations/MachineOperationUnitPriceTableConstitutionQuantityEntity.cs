/*
 * Gives the quantity of one unit price table constitution line as an input type, a formula and a
 * rounding formula. It is matched to the line by the six shared fields and ConstitutionSequence.
 */
using MessagePack;
using Privizo.Types;

namespace Privizo.WebAPI.Entities.MachineOperations;

[MessagePackObject]
public class MachineOperationUnitPriceTableConstitutionQuantityEntity : CommonColumnEntity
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
    /// <summary>
    /// RoundSettingKind sits at key 9, between Formula and RoundFormula. As a result, RoundFormula
    /// is at key 10 here, while the price, unit price and rate records have it at key 9.
    /// </summary>
    [Key(9)]
    public QuantityRoundSettingKindType RoundSettingKind { get; set; }
    [Key(10)]
    public string RoundFormula { get; set; } = null!;
}
