/*
 * Describes one line of a machine operation's unit price table: its name, standard name, unit,
 * quantity and summary, a reference type, and formula strings for the reference code, names, unit
 * and hidden state. ConstitutionSequence numbers the line within the operation. The quantity, unit
 * price, price, rate, aggregate, free loan and supplied goods records carry the same field to
 * point at this line.
 */
using MessagePack;
using Privizo.Types;

namespace Privizo.WebAPI.Entities.MachineOperations;

[MessagePackObject]
public class MachineOperationUnitPriceTableConstitutionEntity : CommonColumnEntity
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
    public string ConstitutionName { get; set; } = null!;
    [Key(8)]
    public string ConstitutionStandardName { get; set; } = null!;
    [Key(9)]
    public string Unit { get; set; } = null!;
    /// <summary>
    /// Quantity is text, not a number, like the other value fields here.
    /// </summary>
    [Key(10)]
    public string Quantity { get; set; } = null!;
    [Key(11)]
    public string Summary { get; set; } = null!;
    [Key(12)]
    public string ReferenceType { get; set; } = null!;
    [Key(13)]
    public string ReferenceCodeFormula { get; set; } = null!;
    [Key(14)]
    public string ConstitutionNameFormula { get; set; } = null!;
    [Key(15)]
    public string ConstitutionStandardNameFormula { get; set; } = null!;
    [Key(16)]
    public string UnitFormula { get; set; } = null!;
    [Key(17)]
    public string HiddenFormula { get; set; } = null!;
    [Key(18)]
    public long DisplayOrder { get; set; }
}
