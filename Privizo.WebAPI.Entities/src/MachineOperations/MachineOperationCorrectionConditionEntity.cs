/*
 * Holds one correction condition of a machine operation price table as a MessagePack record. Each
 * Key number fixes the field's position in the serialized array, so client and server must keep
 * the same numbering.
 */
using MessagePack;
using Privizo.Types;

namespace Privizo.WebAPI.Entities.MachineOperations;

[MessagePackObject]
public class MachineOperationCorrectionConditionEntity : CommonColumnEntity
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
    public short CorrectionConditionSequence { get; set; }
    /// <summary>
    /// This is a separate constitution sequence value, kept apart from CorrectionConditionSequence,
    /// which numbers the condition itself.
    /// </summary>
    [Key(7)]
    public short CorrectionTargetConstitutionSequence { get; set; }
    [Key(8)]
    public string CorrectionTargetBasicUnitPriceCodeFormula { get; set; } = null!;
    [Key(9)]
    public string CorrectionCodeFormula { get; set; } = null!;
    [Key(10)]
    public string CorrectionValueFormula { get; set; } = null!;
}
