/*
 * Compares two price-table stacks and reports whether their condition settings differ. The public
 * entry runs three checks in a fixed order: identifying keys, then attached PDF source conditions,
 * then the condition trees. It stops at the first difference it finds. Keys and PDF conditions are
 * copied into private records so that record value equality does the field-by-field comparison.
 * The tree comparison is static and recursive, so it can also be called on its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Core.Entities;
using Privizo.Core.Entities.PDFSource;
using Privizo.Core.Interfaces.Stack;
using XMLParserLibrary.Entities;

#nullable enable
namespace Privizo.Function.ConditionLink.Model.Manager;

public class ConditionDifferentChecker
{
	private IPriceTableStack Source { get; }
	private IPriceTableStack Destination { get; }
	
	/// <summary>
	/// Both stacks are required. A null argument throws ArgumentNullException without a parameter
	/// name.
	/// </summary>
	public ConditionDifferentChecker(IPriceTableStack source, IPriceTableStack destination)
	{
		Source = source ?? throw new ArgumentNullException();
		Destination = destination ?? throw new ArgumentNullException();
	}
	
	/// <summary>
	/// Returns true as soon as any check finds a difference. The trees are only walked when the
	/// keys and PDF sources already match.
	/// </summary>
	public bool IsDifferentPDFConditions()
	{
		if (IsDifferentPrimaryKey() || IsDifferentPDFSource())
		{
			return true;
		}

		return IsDifferentConditions(Source.Condition, Destination.Condition);
	}

	/// <summary>
	/// Building either record throws NotSupportedException if the stack is not a yardstick,
	/// machine-operation or construction-package stack.
	/// </summary>
	private bool IsDifferentPrimaryKey()
		=> new PriceTablePrimaryKeyRecord(Source) != new PriceTablePrimaryKeyRecord(Destination);

	private bool IsDifferentPDFSource()
	{
		// When neither side has a PDF source, they count as equal. Every other case without two
		// PriceTablePDFSourceEntity values falls through to the final return true.
		if (Source.PDFSource == null && Destination.PDFSource == null)
			return false;

		if (Source.PDFSource is PriceTablePDFSourceEntity sourcePDF)
		{
			if (Destination.PDFSource is PriceTablePDFSourceEntity destinationPDF)
			{
				// Both sides must carry a condition list. A null list throws instead of counting
				// as a difference.
				var sourceConditions = sourcePDF.PDFConditions ?? throw new Exception();
				var destinationConditions = destinationPDF.PDFConditions ?? throw new Exception();
				
				// A skip-message condition on either side marks the tables as different, even when
				// both lists are identical.
				if (sourceConditions.Any(x => x.IsSkipMessage) || destinationConditions.Any(x => x.IsSkipMessage))
					return true;

				if (IsDifferentPDFSourceNameSpaceConditions(sourceConditions, destinationConditions))
					return true;
				
				return false;
				
				bool IsDifferentPDFSourceNameSpaceConditions(IEnumerable<PDFConditionEntity> sourceConditions, IEnumerable<PDFConditionEntity> destinationConditions)
				{
					// The count check is needed because Zip stops at the shorter list. For
					// example, with 3 and 2 conditions only 2 pairs would be compared.
					if (sourceConditions.Count() != destinationConditions.Count())
					{
						return true;
					}

					// The comparison is by position, so the same conditions in a different order
					// count as different.
					foreach (var (source, dest) in sourceConditions.Zip(destinationConditions, (source, dest) => (source, dest)).ToArray())
					{
						if (new PDFConditionRecord(source) != new PDFConditionRecord(dest))
						{
							return true;
						}
					}

					return false;
				}
			}
		}

		// Reached when only one side has a PDF source, or when a source is not a
		// PriceTablePDFSourceEntity.
		return true;
	}

	/// <summary>
	/// Walks both trees depth-first in the same order and returns true at the first mismatch. Two
	/// null trees are equal, while exactly one null tree is a difference.
	/// </summary>
	public static bool IsDifferentConditions(ConditionTree sourceTree, ConditionTree destinationTree)
	{
		if (sourceTree == null && destinationTree == null)
			return false;

		if (sourceTree == null || destinationTree == null)
			return true;

		if (sourceTree.ConstitutionSequence.Value != destinationTree.ConstitutionSequence.Value)
			return true;

		var sourceConditions = sourceTree.Conditions.ToArray();
		var destinationConditions = destinationTree.Conditions.ToArray();

		// As with the PDF lists, the count is checked so that Zip cannot silently drop extra
		// conditions.
		if (sourceConditions.Count() != destinationConditions.Count())
			return true;

		foreach (var (source, dest) in sourceConditions.Zip(destinationConditions, (source, dest) => (source, dest)).ToArray())
		{
			if (source.InputType.Value != dest.InputType.Value)
				return true;

			if (source.ConditionTitle.Value != dest.ConditionTitle.Value)
				return true;

			if (source.IsSelected.Value != dest.IsSelected.Value)
				return true;

			if (source.IsSelected.Value && dest.IsSelected.Value)
			{
				if (source.ConditionItemValue.Value != dest.ConditionItemValue.Value)
					return true;
			}
		}

		var sourceChildren = sourceTree.Children.ToArray();
		var destinationChildren = destinationTree.Children.ToArray();

		// Children are matched by position, and each pair is compared by recursing into this same
		// method.
		if (sourceChildren.Count() != destinationChildren.Count())
			return true;

		foreach (var (source, dest) in sourceChildren.Zip(destinationChildren, (source, dest) => (source, dest)).ToArray())
		{
			if (IsDifferentConditions(source, dest))
				return true;
		}

		return false;
	}
	
	private record PriceTablePrimaryKeyRecord : IEquatable<PriceTablePrimaryKeyRecord>
	{
		public string Year { get; }
		public string Month { get; }
		public short Revision { get; }
		public string OrdererCategoryCode { get; }
		public string StandardCategoryCode { get; }
		public string PriceTableCode { get; }
		public string FullName { get; }
		
		public PriceTablePrimaryKeyRecord(IPriceTableStack priceTable)
		{
			switch (priceTable)
			{
				case IYardstickStack yardstickStack:
					Year = yardstickStack.YardstickYear.Value;
					Month = yardstickStack.YardstickMonth.Value;
					Revision = yardstickStack.YardstickRevision.Value;
					OrdererCategoryCode = yardstickStack.YardstickOrdererCategoryCode.Value;
					StandardCategoryCode = yardstickStack.YardstickStandardCategoryCode.Value;
					PriceTableCode = yardstickStack.YardstickCode.Value;
					// Including the runtime type name means stacks of different concrete classes
					// never compare equal, even when all their codes match.
					FullName = yardstickStack.GetType().FullName;
					break;
				
				case IMachineOperationStack machineOperationStack:
					Year = machineOperationStack.MachineOperationYear.Value;
					Month = machineOperationStack.MachineOperationMonth.Value;
					Revision = machineOperationStack.MachineOperationRevision.Value;
					OrdererCategoryCode = machineOperationStack.MachineOperationOrdererCategoryCode.Value;
					StandardCategoryCode = machineOperationStack.MachineOperationStandardCategoryCode.Value;
					PriceTableCode = machineOperationStack.MachineOperationCode.Value;
					FullName = machineOperationStack.GetType().FullName;
					break;
				
				case IConstructionPackageStack constructionPackageStack:
					Year = constructionPackageStack.ConstructionPackageYear.Value;
					Month = constructionPackageStack.ConstructionPackageMonth.Value;
					Revision = constructionPackageStack.ConstructionPackageRevision.Value;
					OrdererCategoryCode = constructionPackageStack.ConstructionPackageOrdererCategoryCode.Value;
					StandardCategoryCode = constructionPackageStack.ConstructionPackageStandardCategoryCode.Value;
					PriceTableCode = constructionPackageStack.ConstructionPackageCode.Value;
					FullName = constructionPackageStack.GetType().FullName;
					break;
				
				default:
					throw new NotSupportedException();
			}
		}
	}
	
	/// <summary>
	/// Equality covers all six copied fields, so any change in code, name, input value, value or
	/// either flag counts as a difference.
	/// </summary>
	private record PDFConditionRecord : IEquatable<PDFConditionRecord>
	{
		public string ConditionCode { get; }
		public string ConditionName { get; }
		public string ConditionInputValue { get; }
		public string ConditionValue { get; }
		public bool IsSkipMessage { get; }
		public bool IsRealNumberInput { get; }

		public PDFConditionRecord(PDFConditionEntity entity)
		{
			ConditionCode = entity.ConditionCode;
			ConditionName = entity.ConditionName;
			ConditionInputValue = entity.ConditionInputValue;
			ConditionValue = entity.ConditionValue;
			IsSkipMessage = entity.IsSkipMessage;
			IsRealNumberInput = entity.IsRealNumberInput;
		}
	}
}
