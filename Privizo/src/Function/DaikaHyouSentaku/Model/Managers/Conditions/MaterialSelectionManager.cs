/*
 * Builds the lists of materials a user can pick for one condition item of a price table, and the
 * screen-source node that shows them. Condition-linked selections come from the condition manager
 * and are matched against the construction's master material prices. The construction's registered
 * prices are then appended. User-defined materials are read from OriginalMaterialDBManager and
 * filled in from the construction's basic unit prices, with fallbacks when no price exists.
 * Construction is resolved through ConditionManager.PriceTable.PriceTableSelectionManager on every
 * access. MaterialSelectionStackId is a fresh GUID per instance and serves as the id of the
 * screen-source node.
 */
using Privizo.Core.Elements;
using Privizo.Core.StackData;
using Privizo.Core.Util;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Conditions;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.MaterialSelections;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.ScreenSources;
using Privizo.Model.OriginalMaterial;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Function.DaikaHyouSentaku.Model.Managers.Conditions
{
    /// <summary>
    /// 材料選択を管理するクラス
    /// </summary>
    public class MaterialSelectionManager
    {
        /// <summary>
        /// 材料選択中の工程識別IDを取得します
        /// </summary>
        public StackIdElement MaterialSelectionStackId { get; private set; }


        /// <summary>
        /// 単価表の条件設定を管理するクラスを取得または設定します
        /// </summary>
        private ConditionManager ConditionManager { get; set; }

        /// <summary>
        /// 工事情報を取得します
        /// </summary>
        private Core.Entities.Construction.ConstructionEntity Construction
        {
            get
            {
                // This throws when the price table has no selection manager or that manager has no
                // construction. Every master lookup below goes through it.
                return this.ConditionManager.PriceTable.PriceTableSelectionManager?.Construction ?? throw new Exception();
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="conditionManager">単価表の条件設定を管理するクラス</param>
        public MaterialSelectionManager(ConditionManager conditionManager)
        {
            this.ConditionManager = conditionManager ?? throw new ArgumentNullException();
            // Each manager gets its own GUID, so its material-selection screen node keeps one id
            // for the lifetime of this instance.
            this.MaterialSelectionStackId = new StackIdElement(Guid.NewGuid());
        }

        /// <summary>
        /// 条件選択した材料選択情報データを取得します
        /// </summary>
        /// <param name="condition">単価表条件情報構造データ</param>
        /// <returns>条件選択した材料選択情報データのリスト</returns>
        public IEnumerable<PriceTableConditionMaterialSelectionExtensionEntity> GetConditionMaterialSelections(PriceTableConditionEntity condition)
        {
            var materials = this.ConditionManager.MaterialSelections;
            var priceTableCode = condition.PriceTableCode.Value;
            var conditionCode = condition.ConditionCode.Value;
            var conditionItemCode = condition.ConditionItemCode.Value;
            // A selection is kept only when all three codes (price table, condition and condition
            // item) equal the condition's values.
            var targetMaterialSelections = materials.Where(x =>
                x.PriceTableCode == priceTableCode
                && x.ConditionCode == conditionCode
                && x.ConditionItemCode == conditionItemCode).ToArray();

            var extensionMaterials = new List<PriceTableConditionMaterialSelectionExtensionEntity>();

            var masterBasicUnitPrices = this.Construction.BasicUnitPriceAccessor.GetMaterialBasicUnitPrices();

            // The inner join drops selections whose code is absent from the master list. A code
            // listed twice in the master yields two entries. Results are sorted by the selection's
            // DisplayOrder, so orders 3 and 1 come out as 1 then 3.
            var basicUnitPriceMaterials = (from info in masterBasicUnitPrices
                                           join material in targetMaterialSelections
                                           on info.BasicUnitPriceCode equals material.BasicUnitPriceCode
                                           select (info, material))
                                           .OrderBy(x => x.material.DisplayOrder)
                                           .Select(x => new PriceTableConditionMaterialSelectionExtensionEntity(x.material, x.info))
                                           .ToArray();

            extensionMaterials.AddRange(basicUnitPriceMaterials);

            var basicUnitPriceStack = this.ConditionManager.PriceTable.PriceTableSelectionManager.Construction;

            // The registered prices are appended after the master-backed entries, and every
            // registered price of the construction is added regardless of the condition.
            extensionMaterials.AddRange(
                basicUnitPriceStack
                .RegistrationBasicUnitPrices
                .Select(x => new PriceTableConditionMaterialSelectionExtensionEntity(x.Item1)));

            return extensionMaterials.ToArray();
        }

        /// <summary>
        /// 材料選択情報から材料選択拡張情報を取得します
        /// </summary>
        /// <param name="material">材料選択情報</param>
        /// <returns>材料選択拡張情報</returns>
        public PriceTableConditionMaterialSelectionExtensionEntity GetConditionMaterialSelection(PriceTableConditionMaterialSelectionEntity material)
        {
            // The master list is searched first, then the registered list. A code present in both
            // therefore resolves to the master entry.
            var masterMaterial = this.Construction.BasicUnitPriceAccessor.GetMaterialBasicUnitPrices().FirstOrDefault(x => x.BasicUnitPriceCode == material.BasicUnitPriceCode);
            if (masterMaterial != null)
            {
                return new PriceTableConditionMaterialSelectionExtensionEntity(material, masterMaterial);
            }

            // Registered entries expose the code as an element, so its Value is compared with the
            // selection's code.
            var registeredMaterial = this.ConditionManager.PriceTable.PriceTableSelectionManager.Construction.RegistrationBasicUnitPrices.Select(x => x.Item1).FirstOrDefault(x => x.BasicUnitPriceCode.Value == material.BasicUnitPriceCode);
            if (registeredMaterial != null)
            {
                return new PriceTableConditionMaterialSelectionExtensionEntity(registeredMaterial);
            }

            // A code found in neither list yields null, and callers must handle it.
            return null;
        }

        /// <summary>
        /// オリジナル材料選択情報データを取得します
        /// </summary>
        /// <param name="condition">単価表条件情報構造データ</param>
        /// <returns>オリジナル材料選択情報データのリスト</returns>
        public IEnumerable<PriceTableConditionMaterialSelectionExtensionEntity> GetOriginalMaterialSelections(PriceTableConditionEntity condition)
        {
            var priceTableCode = condition.PriceTableCode.Value;
            var conditionCode = condition.ConditionCode.Value;
            var conditionItemCode = condition.ConditionItemCode.Value;
            // User-defined materials are queried with the same three codes used to filter the
            // condition-linked selections.
            var selections = OriginalMaterialDBManager.Select(priceTableCode, conditionCode, conditionItemCode);
            var list = new List<PriceTableConditionMaterialSelectionExtensionEntity>();

            foreach (var item in selections)
            {
                // The search covers the construction's full BasicUnitPrices list, not only the
                // material prices used above, and takes the first entry with a matching code.
                var basicUnitPrice = this.Construction.BasicUnitPriceAccessor.BasicUnitPrices.FirstOrDefault(x => x.BasicUnitPriceCode == item.BasicUnitPriceCode);
                if (basicUnitPrice != null)
                {
                    // The display fields are written onto the fetched item itself, so the returned
                    // entity shows the construction's current values. The unit price is stored as
                    // text.
                    item.BasicUnitPriceDisplayCode = basicUnitPrice.DisplayCode;
                    item.BasicUnitPriceDisplaySubCode = basicUnitPrice.DisplaySubCode;
                    item.BasicUnitPriceName = basicUnitPrice.Name;
                    item.BasicUnitPriceStandardName = basicUnitPrice.StandardName;
                    item.Unit = basicUnitPrice.Unit;
                    item.UnitPrice = basicUnitPrice.UnitPrice.ToString();
                    item.Remarks = basicUnitPrice.Remarks;
                    item.UpdateDate = basicUnitPrice.UpdateDate;
                    // The price's hierarchy category picks the stack type. Registration maps to
                    // RegistrationBasicUnitPrice, Original maps to OriginalBasicUnitPrice, and any
                    // other category maps to BasicUnitPrice.
                    var materialType = (basicUnitPrice.BasicUnitPriceHierarchyCategoryType == BasicUnitPriceHierarchyCategoryType.RegistrationBasicUnitPrice) ? StackType.RegistrationBasicUnitPrice :
                                       (basicUnitPrice.BasicUnitPriceHierarchyCategoryType == BasicUnitPriceHierarchyCategoryType.OriginalBasicUnitPrice) ? StackType.OriginalBasicUnitPrice :
                                       StackType.BasicUnitPrice;
                    list.Add(new PriceTableConditionMaterialSelectionExtensionEntity(
                        item,
                        materialType,
                        basicUnitPrice.BasicUnitPriceType,
                        basicUnitPrice.UnitPriceType));
                }
                else
                {
                    // With no matching price there is no sub code to show, so it is cleared.
                    item.BasicUnitPriceDisplaySubCode = string.Empty;
                    // When the item's own aggregate category exists in the master data, the item
                    // becomes a special price. It keeps its own basic unit price type and uses the
                    // standard unit price.
                    if (BasicUnitPriceAggregateUtility.IsExistBasicUnitPriceAggregateCategory(item.BasicUnitPriceAggregateCategoryCode, this.Construction.DynamicMasterData.BasicUnitPriceAggregateMasterData))
                    {
                        list.Add(new PriceTableConditionMaterialSelectionExtensionEntity(item, StackType.SpecialBasicUnitPrice, item.BasicUnitPriceType, UnitPriceType.StandardUnitPrice));
                    }
                    else
                    {
                        // 材料識別IDから拡張情報に取得すると特別処理になるもの
                        // 1.基本単価マスタに存在しないもの
                        // 2.材料集計区分(基本単価帳票の単価区分)以外の材料集計区分が無いもの

                        // 材料集計区分が基本単価マスタに存在しないものは有るのでこの場合は設定からデフォルト区分で補完してあげる
                        item.BasicUnitPriceAggregateCategoryCode = this.Construction.DynamicMasterData.BasicUnitPriceAggregateMasterData.DefaultOriginalBasicUnitPriceAggregateCategoryCode;
                        // After the default category is filled in, the item is forced to the
                        // material type with the standard unit price.
                        list.Add(new PriceTableConditionMaterialSelectionExtensionEntity(
                            item,
                            StackType.SpecialBasicUnitPrice,
                            BasicUnitPriceType.Material,
                            UnitPriceType.StandardUnitPrice));
                    }
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// 材料選択の画面ソースデータを取得します
        /// </summary>
        /// <returns>材料選択の画面ソースデータ</returns>
        public PriceTableDetailNodeScreenSourceEntity GetScreenSourceNode()
        {
            // The screen source is chosen by the price table's stack type. Yardstick and
            // MachineOperation share one kind, ConstructionPackage uses another, and any other
            // type throws.
            switch (this.ConditionManager.PriceTable.StackType.Value)
            {
                case StackType.Yardstick:
                case StackType.MachineOperation:
                    // A new StackIdElement is built from the same GUID on each call, so the node
                    // id stays constant across calls.
                    return new PriceTableDetailNodeScreenSourceEntity(new StackIdElement(MaterialSelectionStackId.Value), new MaterialSelectionScreenSourceEntity(this.ConditionManager));
                case StackType.ConstructionPackage:
                    return new PriceTableDetailNodeScreenSourceEntity(new StackIdElement(MaterialSelectionStackId.Value), new MaterialSelectionConstructionPackageScreenSource(this.ConditionManager));
                default:
                    throw new Exception();

            }
        }
    }
}
