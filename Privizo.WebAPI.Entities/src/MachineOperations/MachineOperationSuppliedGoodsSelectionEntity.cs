/*
 * Links one constitution line of a machine operation, found by the six shared key fields and
 * ConstitutionSequence, to an expense kind aggregate code and a selection formula string. It has
 * the same leading fields as the free loan machine price record, but no input type, formula or
 * rounding fields.
 */
using MessagePack;
using Privizo.Types;

namespace Privizo.WebAPI.Entities.MachineOperations;

[MessagePackObject]
public class MachineOperationSuppliedGoodsSelectionEntity : CommonColumnEntity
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
}
