/*
 * Holds one remark line for a machine operation. Several rows for the same operation are told
 * apart by MachineOperationRemarksSequence, while MachineOperationEntity also has a single Remarks
 * field of its own.
 */
using MessagePack;
using Privizo.Types;

namespace Privizo.WebAPI.Entities.MachineOperations;

[MessagePackObject]
public class MachineOperationRemarksEntity : CommonColumnEntity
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
	public short MachineOperationRemarksSequence { get; set; }
	[Key(7)]
	public string Remarks { get; set; } = null!;
}
