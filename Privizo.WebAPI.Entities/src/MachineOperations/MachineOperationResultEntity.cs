/*
 * Bundles every list that makes up a machine operation result into one MessagePack message. It
 * covers the operation headers, remarks, conditions and their values, and the unit price table
 * constitutions with their quantity, unit price, price, rate and aggregate lines. It also covers
 * corrections, free loan machine prices, supplied goods selections, PDF conditions, and the
 * correction and expense kind aggregate links. The lists are flat; the row types shown all repeat
 * MachineOperationEntity's year, month, revision, category codes and operation code, which is how
 * a row is matched to its operation. Unlike most rows, this wrapper has no CommonColumnEntity
 * base.
 */
using MessagePack;
using System.Collections.Generic;

namespace Privizo.WebAPI.Entities.MachineOperations;

[MessagePackObject]
public class MachineOperationResultEntity
{
	/// <summary>
	/// Keys 0 to 21 set the order of the lists in the serialized array. A list left null is written
	/// as nil and arrives as null, so a reader cannot assume every list is present.
	/// </summary>
	[Key(0)]
	public IList<MachineOperationEntity> MachineOperations { get; set; } = null!;
	[Key(1)]
	public IList<MachineOperationRemarksEntity> MachineOperationRemarks { get; set; } = null!;
	[Key(2)]
	public IList<MachineOperationConditionEntity> MachineOperationConditions { get; set; } = null!;
	[Key(3)]
	public IList<MachineOperationConditionSelectionValueEntity> MachineOperationConditionSelectionValues { get; set; } = null!;
	[Key(4)]
	public IList<MachineOperationConditionInputValueEntity> MachineOperationConditionInputValues { get; set; } = null!;
	[Key(5)]
	public IList<MachineOperationConditionMaterialSelectionEntity> MachineOperationConditionMaterialSelections { get; set; } = null!;
	[Key(6)]
	public IList<MachineOperationConditionDisableConditionEntity> MachineOperationConditionDisableConditions { get; set; } = null!;
	[Key(7)]
	public IList<MachineOperationConditionInheritedConditionEntity> MachineOperationConditionInheritedConditions { get; set; } = null!;
	[Key(8)]
	public IList<MachineOperationConditionDeploymentEntity> MachineOperationConditionDeployments { get; set; } = null!;
	[Key(9)]
	public IList<MachineOperationUnitPriceTableConstitutionEntity> MachineOperationUnitPriceTableConstitutions { get; set; } = null!;
	[Key(10)]
	public IList<MachineOperationUnitPriceTableConstitutionQuantityEntity> MachineOperationUnitPriceTableConstitutionQuantities { get; set; } = null!;
	[Key(11)]
	public IList<MachineOperationUnitPriceTableConstitutionUnitPriceEntity> MachineOperationUnitPriceTableConstitutionUnitPrices { get; set; } = null!;
	[Key(12)]
	public IList<MachineOperationUnitPriceTableConstitutionPriceEntity> MachineOperationUnitPriceTableConstitutionPrices { get; set; } = null!;
	[Key(13)]
	public IList<MachineOperationUnitPriceTableConstitutionRateEntity> MachineOperationUnitPriceTableConstitutionRates { get; set; } = null!;
	[Key(14)]
	public IList<MachineOperationUnitPriceTableConstitutionAggregateEntity> MachineOperationUnitPriceTableConstitutionAggregates { get; set; } = null!;
	[Key(15)]
	public IList<MachineOperationCorrectionConditionEntity> MachineOperationCorrectionConditions { get; set; } = null!;
	[Key(16)]
	public IList<MachineOperationFreeLoanMachinePriceEntity> MachineOperationFreeLoanMachinePrices { get; set; } = null!;
	[Key(17)]
	public IList<MachineOperationSuppliedGoodsSelectionEntity> MachineOperationSuppliedGoodsSelections { get; set; } = null!;
	[Key(18)]
	public IList<MachineOperationPDFConditionEntity> MachineOperationPDFConditions { get; set; } = null!;
	[Key(19)]
	public IList<MachineOperationPDFConditionDetailEntity> MachineOperationPDFConditionDetails { get; set; } = null!;
	/// <summary>
	/// These two link lists use row types that do not derive from CommonColumnEntity.
	/// </summary>
	[Key(20)]
	public IList<MachineOperationToCorrectionEntity> MachineOperationsToCorrections { get; set; } = null!;
	[Key(21)]
	public IList<MachineOperationToExpenseKindAggregateEntity> MachineOperationsToExpenseKindAggregates { get; set; } = null!;
}
