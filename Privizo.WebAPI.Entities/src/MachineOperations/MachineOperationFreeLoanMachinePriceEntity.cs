/*
 * Holds one priced constitution line for a machine operation. The six leading keys tie it to the
 * operation, and ConstitutionSequence ties it to a line of the operation's unit price table. The
 * selection, input type, formula and rounding fields are kept as text, and nothing here evaluates
 * them.
 */
using MessagePack;
using Privizo.Types;

namespace Privizo.WebAPI.Entities.MachineOperations;

[MessagePackObject]
public class MachineOperationFreeLoanMachinePriceEntity : CommonColumnEntity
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
    public string ExpenseKindAggregateCode { get; set; } = null!;
    [Key(8)]
    public string SelectionFormula { get; set; } = null!;
    [Key(9)]
    public string InputType { get; set; } = null!;
    [Key(10)]
    public string Formula { get; set; } = null!;
    [Key(11)]
    public string RoundFormula { get; set; } = null!;
}
