/*
 * Links a machine operation, identified by its six leading fields, to one expense kind aggregate
 * code with a DefaultSetting number. It has no CommonColumnEntity base, so it carries only the
 * eight keyed fields shown.
 */
using MessagePack;

namespace Privizo.WebAPI.Entities.MachineOperations;

[MessagePackObject]
public class MachineOperationToExpenseKindAggregateEntity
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
	public string ExpenseKindAggregateCode { get; set; } = null!;
	[Key(7)]
	public short DefaultSetting { get; set; }
}
