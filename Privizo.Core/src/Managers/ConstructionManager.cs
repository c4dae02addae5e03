/*
 * Owns one ConstructionEntity and the managers built around it, and rebuilds them for three paths:
 * a new estimate, an opened saved entity, or a re-base on another region, client, business type or
 * price year. Each path keeps a fixed order. The entity and its unit price kind come first, then
 * the master data and expense areas that read that kind, then StackManager, and only then
 * CopyManager and BasicUnitPriceAggregateManager, which both take that StackManager. The entity's
 * price accessors are created last. Listeners learn of an opened estimate through the Reflected
 * event.
 */
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Util;
using Privizo.Types;
using System;

namespace Privizo.Core.Managers
{
	public class ConstructionManager : BaseManager, ICoreContext
	{
		/// <summary>
		/// Raised only at the end of Reflect, with null event arguments, after every manager and
		/// accessor is in place.
		/// </summary>
		public event EventHandler Reflected;

		public ConstructionEntity Construction { get; private set; }
		public UnitPriceKindManager UnitPriceKindManager { get; private set; }
		public DynamicMasterDataManager DynamicMasterDataManager { get; private set; }
		public RoundSettingManager RoundSettingManager { get; private set; }
		public StackManager StackManager { get; private set; }
		public CopyManager CopyManager { get; private set; }
		public BasicUnitPriceAggregateManager BasicUnitPriceAggregateManager { get; private set; }
		public bool IsPrepared => Construction != null;

		/// <summary>
		/// 新規作成時一連の流れ
		/// </summary>
		public void CreateNewConstruction(
			ConstructionNameElement constructionName,
			ConstructionTypeElement constructionType,
			BusinessClassificationTypeElement businessClassificationType,
			LicenseDistrictCodeElement licenseDistrictCode,
			OrdererCodeElement ordererCode,
			UnitPriceDistrictCodeElement unitPriceDistrictCode,
			UnitPriceYearEntity unitPriceYears,
			StackViewType defaultStackViewType,
			int defaultStackFixLevel)
		{
			Construction = new ConstructionEntity(
				constructionName,
				constructionType,
				businessClassificationType,
				licenseDistrictCode,
				ordererCode,
				unitPriceDistrictCode,
				unitPriceYears,
				defaultStackViewType,
				defaultStackFixLevel);

			// The unit price kind is set before the master data manager is built and before
			// LoadStackArea, which reads Construction.UnitPriceKind.
			UnitPriceKindManager = new UnitPriceKindManager(Construction);
			UnitPriceKindManager.SetUnitPriceKind();

			DynamicMasterDataManager = new DynamicMasterDataManager(Construction);

			Construction.Expense.LoadStackArea(Construction.UnitPriceKind);
			Construction.SiteClosingCorrectionState.ExpenseValues = Construction.DynamicMasterData.SiteClosingCorrectionMasterData.GetExpenses();

			RoundSettingManager = new RoundSettingManager(Construction);
			RoundSettingManager.SetRoundSetting();

			// A new estimate gets both a main root node and a root for PDF-floated lines, which
			// are the two trees the aggregate manager later searches.
			StackManager = new StackManager(Construction);
			StackManager.SetRootNode();
			StackManager.SetRootPDFFloatedNode();

			CopyManager = new CopyManager(StackManager);

			// Built after StackManager and given that same instance, so price updates recalculate
			// the stacks this manager holds.
			BasicUnitPriceAggregateManager = new BasicUnitPriceAggregateManager(Construction.BasicUnitPriceAggregateEntity, StackManager);

			Construction.BasicUnitPriceAccessor.Create();
			Construction.PriceTableAccessor.Create();
		}

		/// <summary>
		/// 開く時一連の流れ
		/// </summary>
		/// <param name="construction"></param>
		public void Reflect(ConstructionEntity construction)
		{
			// Unlike CreateNewConstruction, no SetUnitPriceKind, SetRoundSetting or root-node
			// calls run here; the opened entity is used as it stands.
			this.Construction = construction;
			this.UnitPriceKindManager = new UnitPriceKindManager(Construction);
			this.DynamicMasterDataManager = new DynamicMasterDataManager(Construction);
			this.RoundSettingManager = new RoundSettingManager(Construction);
			this.StackManager = new StackManager(Construction);
			this.CopyManager = new CopyManager(StackManager);
			this.BasicUnitPriceAggregateManager = new BasicUnitPriceAggregateManager(Construction.BasicUnitPriceAggregateEntity, StackManager);

			Construction.BasicUnitPriceAccessor.Create();
			Construction.PriceTableAccessor.Create();

			// The null-conditional call lets opening complete when nothing is subscribed.
			Reflected?.Invoke(this, null);
		}

		/// <summary>
		/// 区分変更・基準年変更一連の流れ
		/// </summary>
		public void ChangeUnitPriceKind(
			BusinessClassificationTypeElement businessClassificationTypeElement,
			LicenseDistrictCodeElement licenseDistrictCodeElement,
			OrdererCodeElement ordererCodeElement,
			UnitPriceDistrictCodeElement unitPriceDistrictCodeElement,
			UnitPriceYearEntity unitPriceYearEntity,
			StackViewType defaultStackViewType,
			int defaultStackFixLevel,
			bool existsUnitPriceKindDB,
			bool isNeedToUpdateUnitPriceKind)
		{
			// The existing UnitPriceKindManager is passed in and kept; this path does not rebuild
			// it.
			Construction.ChangeUnitPriceKind(
				UnitPriceKindManager,
				businessClassificationTypeElement,
				licenseDistrictCodeElement,
				ordererCodeElement,
				unitPriceDistrictCodeElement,
				unitPriceYearEntity,
				defaultStackViewType,
				defaultStackFixLevel,
				existsUnitPriceKindDB,
				isNeedToUpdateUnitPriceKind
			);

			DynamicMasterDataManager = new DynamicMasterDataManager(Construction);

			Construction.Expense.LoadStackArea(Construction.UnitPriceKind);
			Construction.SiteClosingCorrectionState.ExpenseValues = Construction.DynamicMasterData.SiteClosingCorrectionMasterData.GetExpenses();

			RoundSettingManager = new RoundSettingManager(Construction);
			RoundSettingManager.SetRoundSetting();

			// StackManager is rebuilt over the changed entity without the root-node calls used for
			// a new estimate.
			StackManager = new StackManager(Construction);

			CopyManager = new CopyManager(StackManager);

			// The aggregate manager is retargeted rather than replaced, so its instance stays
			// while it points at the new entity and StackManager.
			BasicUnitPriceAggregateManager.ChangeUnitPriceKind(Construction.BasicUnitPriceAggregateEntity, StackManager);

			// The unit price accessor is switched, reset and created again, while the price table
			// accessor is switched and then recreated in one call.
			Construction.BasicUnitPriceAccessor.ChangeUnitPriceKind(Construction);
			Construction.BasicUnitPriceAccessor.Reset();
			Construction.BasicUnitPriceAccessor.Create();

			Construction.PriceTableAccessor.ChangeUnitPriceKind(Construction);
			Construction.PriceTableAccessor.Recreate();

			Construction.SiteClosingCorrectionAccesser.ChangeUnitPriceKind(Construction);
		}
	}
}
