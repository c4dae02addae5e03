/*
 * Names one orderer category within a given year, month and revision of the machine operation
 * data, with DisplayOrder giving its place in lists. MessagePack writes the fields at their Key
 * positions.
 */
using MessagePack;
using Privizo.Types;

namespace Privizo.WebAPI.Entities.MachineOperations;

[MessagePackObject]
public class MachineOperationOrdererCategoryEntity : CommonColumnEntity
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
    public string MachineOperationOrdererCategoryName { get; set; } = null!;
    [Key(5)]
    public long DisplayOrder { get; set; }
}
