/*
 * Names one standard category for a year, month and revision, carrying both the orderer category
 * code and its own standard category code, with DisplayOrder setting its place in lists.
 * MessagePack writes the fields at their Key numbers.
 */
using MessagePack;
using Privizo.Types;

namespace Privizo.WebAPI.Entities.MachineOperations;

[MessagePackObject]
public class MachineOperationStandardCategoryEntity : CommonColumnEntity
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
    public string MachineOperationStandardCategoryName { get; set; } = null!;
    [Key(6)]
    public long DisplayOrder { get; set; }
}
