/*
 * Turns the breakdown rows of a selected price table into resolved reference codes, then loads the
 * basic unit price and price table data those codes point to. Each constructor does all of its
 * work at once. It gathers variables from the common table and the parent's conditions, evaluates
 * each row's reference code formula through the calculation manager, and keeps the results in
 * ReferenceCodes keyed by row number. It then inner-joins the rows to those codes by sequence and
 * splits them by reference type, so only rows with a resolved code reach the database helpers that
 * load basic unit prices and price tables. The construction-package constructor also resolves a
 * second formula per row for standard-area prices, which GetStandardArea serves afterwards by row
 * number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Privizo.Common.Calculator;
using Privizo.Common.Calculator.Entities;
using Privizo.Core;
using Privizo.Core.Entities;
using Privizo.Core.StackData;
using Privizo.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.DbModel;
using Privizo.Function.DaikaHyouSentaku.Model.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.DBEntities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.ConstructionPackageItems;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.Model.DocumentRegistration;
using Privizo.Model.OriginalMaterial;
using Privizo.SQLite.DBEntities;
using Privizo.Types;

namespace Privizo.Function.DaikaHyouSentaku.Model.Managers
{
    /// <summary>
    /// All results are fixed once a constructor returns. The public lists are arrays built there,
    /// and every property is get-only.
    /// </summary>
    public class ReferenceCodeResolver
    {
        /// <summary>
        /// 参照コードリスト
        /// </summary>
        public IEnumerable<ResolvedReferenceCodeEntity> ReferenceCodes { get; } = Enumerable.Empty<ResolvedReferenceCodeEntity>();

        /// <summary>
        /// 基礎単価リスト
        /// </summary>
        public IEnumerable<BasicUnitPriceData> BasicUnitPrices { get; } = Enumerable.Empty<BasicUnitPriceData>();

        /// <summary>
        /// 代価表リスト
        /// </summary>
        public IEnumerable<PriceTableData> PriceTables { get; } = Enumerable.Empty<PriceTableData>();

        /// <summary>
        /// Holds the row-number and code pairs from the standard-area formulas plus the
        /// registration rows. Only the construction-package constructor sets it, and only uses it
        /// there to look up standard-area prices.
        /// </summary>
        private IEnumerable<ResolvedReferenceCodeEntity> StandardAreaCodes { get; } = Enumerable.Empty<ResolvedReferenceCodeEntity>();

        /// <summary>
        /// Maps each row number to its standard-area price and is read by GetStandardArea. The
        /// first constructor never fills it, so on a resolver built from unit price table rows
        /// every lookup returns null.
        /// </summary>
        private Dictionary<int, ConstructionPackageTokyoAreaBasicUnitPriceDBEntity> StandardAreas { get; } = new Dictionary<int, ConstructionPackageTokyoAreaBasicUnitPriceDBEntity>();

        /// <summary>
        /// Supplies the common table variables, the calculation manager, the construction's price
        /// accessors and the price table standard that every step below uses.
        /// </summary>
        private PriceTableSelectionManager PriceTableSelectionManager { get; }

        /// <summary>
        /// 工事一式代価表のコンストラクタ
        /// </summary>
        /// <param name="priceTableSelectionManager"></param>
        /// <param name="parent"></param>
        /// <param name="details"></param>
        public ReferenceCodeResolver(PriceTableSelectionManager priceTableSelectionManager, PriceTablePriceTableSelectionEntity parent, IEnumerable<UnitPriceTableConstitutionEntity> details, BasicUnitPriceDBConnectionPool pool, bool isLogEnabled = true)
        {
            // Each required argument throws ArgumentNullException when null, before any variable
            // or formula work starts.
            this.PriceTableSelectionManager = priceTableSelectionManager ?? throw new ArgumentNullException();

            if (parent == null)
            {
                throw new ArgumentNullException();
            }

            if (details == null)
            {
                throw new ArgumentNullException();
            }

            // Builds the variables every formula can see: those of the common table for this
            // parent, then the variables of its conditions. The same list goes to each evaluation
            // below, including the second-stage evaluation in GetResolvedReferenceCodes.
            var variables = new List<VariableEntity>();
            variables.AddRange(this.PriceTableSelectionManager.CommonTable.GetVariables(parent));
            variables.AddRange(parent.ConditionManager.GetConditionVariables());

            var codes = new List<ResolvedReferenceCodeEntity>();
            // Registration basic unit price rows are not evaluated, and their formula text is used
            // verbatim as the code. Every other row goes through the calculator.
            var registrationBasicUnitPriceDetails = details.Where(x => x.ReferenceType == UnitPriceTableReferenceType.RegistrationBasicUnitPrice).ToArray();
            var otherDetails = details.Except(registrationBasicUnitPriceDetails).ToArray();
            var calcs = this.PriceTableSelectionManager.CalculationManager.CalculateReferenceCodeFormulas(otherDetails, variables, isLogEnabled);
            // Only results without errors and with a non-empty value become codes, so a row whose
            // formula fails has no entry at all.
            codes.AddRange(GetResolvedReferenceCodes(calcs, variables, isLogEnabled));
            // Registration rows get their formula as the code and no further values, keyed by
            // their constitution sequence like the computed rows.
            codes.AddRange(registrationBasicUnitPriceDetails.Select(x => new ResolvedReferenceCodeEntity(x.ConstitutionSequence, x.ReferenceCodeFormula, null, null, null)));
            // This must be assigned before the joins below, because they all read ReferenceCodes.
            this.ReferenceCodes = codes.ToArray();

            var basicUnitPriceDatas = details.Where(x => x.ReferenceType.IsBasicUnitPrice(false)).Select(x => new LocalBasicUnitPriceConstitution(x)).ToArray();
            // Inner-joins sequence to RowNumber to pair each basic-unit-price row with its
            // resolved code, so rows without a code drop out. For example, a row with sequence 3
            // and a code entry numbered 3 yields (code, row), while a row whose formula erred
            // yields nothing.
            var basicUnitPriceGroup = basicUnitPriceDatas.Join(this.ReferenceCodes, x => x.Sequence, calcs => calcs.RowNumber, (x, calcs) => (calcs.Code, x));
            // Special basic unit prices are only recognized on
            // OriginalUnitPriceTableConstitutionEntity rows. They are paired with their code the
            // same way and loaded separately by GetSpecialBasicUnitPriceDatas.
            var originalBasicUnitPriceDatas = details.OfType<OriginalUnitPriceTableConstitutionEntity>().Where(x => x.ReferenceType == UnitPriceTableReferenceType.SpecialBasicUnitPrice).Join(this.ReferenceCodes, x => x.ConstitutionSequence, calcs => calcs.RowNumber, (x, calcs) => (calcs.Code, x));
            var basic = new List<BasicUnitPriceData>();
            basic.AddRange(GetBasicUnitPriceDatas(parent, basicUnitPriceGroup, pool));
            basic.AddRange(GetSpecialBasicUnitPriceDatas(originalBasicUnitPriceDatas));
            this.BasicUnitPrices = basic.ToArray();

            // Price table rows follow the same pattern: they are normalized, joined to their codes
            // by sequence, and then loaded by reference type in GetPriceTables.
            var priceTableDatas = details.Where(x => x.ReferenceType.IsPriceTable()).Select(x => new LocalPriceTableConstitution(x)).ToArray();
            var priceTableGroup = priceTableDatas.Join(this.ReferenceCodes, x => x.Sequence, calcs => calcs.RowNumber, (x, calcs) => (calcs.Code, x));
            // Special price table rows are not joined to ReferenceCodes here.
            // GetSpecialPriceTableDatas reads each row's own ReferenceCodeFormula, so these rows
            // are loaded whether or not a code was resolved for them.
            var originalPriceTableDatas = details.OfType<OriginalUnitPriceTableConstitutionEntity>().Where(x => x.ReferenceType.IsSpecialPriceTable());
            var tables = new List<PriceTableData>();
            tables.AddRange(GetPriceTables(priceTableGroup));
            tables.AddRange(GetSpecialPriceTableDatas(originalPriceTableDatas));
            this.PriceTables = tables.ToArray();
        }

        /// <summary>
        /// 施工パッケージ代価表のコンストラクタ
        /// </summary>
        /// <param name="priceTableSelectionManager"></param>
        /// <param name="parent"></param>
        /// <param name="details"></param>
        public ReferenceCodeResolver(PriceTableSelectionManager priceTableSelectionManager, PriceTablePriceTableSelectionEntity parent, IEnumerable<ConstructionPackageContitutionRateItemEntity> details, BasicUnitPriceDBConnectionPool pool, bool isLogEnabled = true)
        {
            this.PriceTableSelectionManager = priceTableSelectionManager ?? throw new ArgumentNullException();

            if (parent == null)
            {
                throw new ArgumentNullException();
            }

            if (details == null)
            {
                throw new ArgumentNullException();
            }

            var variables = new List<VariableEntity>();
            variables.AddRange(this.PriceTableSelectionManager.CommonTable.GetVariables(parent));
            variables.AddRange(parent.ConditionManager.GetConditionVariables());

            // Standard-area codes are taken straight from the calculation results, without the
            // four-part split done in GetResolvedReferenceCodes. Only error-free, non-empty
            // results count.
            var standardAreaCodes = CalculateReferenceAreaCode(details, x => x.StandardAreaReferenceCodeFormula, variables, isLogEnabled).Where(x => !x.HasError && !string.IsNullOrEmpty(x.CalculationResult.Value));
            var codes = standardAreaCodes.Select(x => new ResolvedReferenceCodeEntity(x.RowNumber.Value, x.CalculationResult.Value, null, null, null)).ToList();

            // The estimate-area formulas do go through GetResolvedReferenceCodes, so a four-part
            // reference result is expanded just as in the unit price table case.
            var estimateAreaCodes = CalculateReferenceAreaCode(details, x => x.EstimateAreaReferenceCodeFormula, variables, isLogEnabled);
            var estimateAreaCodeEntities = GetResolvedReferenceCodes(estimateAreaCodes, variables, isLogEnabled).ToList();

            // Registration rows skip evaluation: their estimate-area formula is used as the code
            // and added to both lists, so they count for standard-area lookup and for the loads
            // below. Their row number is DisplayOrder, whereas evaluated rows are numbered by
            // Sequence.
            foreach (var detail in details.Where(x => x.ReferenceType == UnitPriceTableReferenceType.RegistrationBasicUnitPrice))
            {
                var code = new ResolvedReferenceCodeEntity((int)detail.DisplayOrder, detail.EstimateAreaReferenceCodeFormula, null, null, null);
                codes.Add(code);
                estimateAreaCodeEntities.Add(code);
            }

            this.StandardAreaCodes = codes.ToArray();

            // ReferenceCodes holds only the estimate-area codes, while the standard-area codes
            // stay private.
            this.ReferenceCodes = estimateAreaCodeEntities.ToArray();

            // For construction packages, standard-area prices are looked up in the database by the
            // parent's primary key and the resolved codes. Every other stack type reads a literal
            // price from each row instead.
            if (parent.StackType.Value == Privizo.Types.StackType.ConstructionPackage)
            {
                var standardAreaFormulas = this.StandardAreaCodes.Select(x => x.Code).ToArray();
                var tmpStandardAreas = ConstructionPackageDBUtility.GetConstructionPackageTokyoAreaBasicUnitPrices(parent.GetPrimaryKey(), standardAreaFormulas);
                // Each standard-area code needs a matching price row, because First throws
                // otherwise. Row numbers must also be unique, or ToDictionary throws.
                this.StandardAreas = this.StandardAreaCodes.Select(x => (x.RowNumber, tmpStandardAreas.First(y => y.TokyoAreaBasicUnitPriceCode == x.Code))).ToDictionary(x => x.RowNumber, y => y.Item2);
            }
            else
            {
                // Only formulas that parse as a plain decimal give an entry, keyed by DisplayOrder
                // with an empty code. For example, a row with DisplayOrder 2 and formula 1500
                // gives 2 mapped to a price of 1500, while a row holding a reference expression
                // gives none, so GetStandardArea returns null for it.
                var tmpStandardAreas = details.SelectMany(x => decimal.TryParse(x.StandardAreaUnitPriceFormula, out var value) ? new[] { ((int)x.DisplayOrder, value) } : Enumerable.Empty<(int, decimal)>()).ToArray();
                this.StandardAreas = tmpStandardAreas.Select(x => (x.Item1, new ConstructionPackageTokyoAreaBasicUnitPriceDBEntity { TokyoAreaBasicUnitPriceCode = string.Empty, TokyoAreaBasicUnitPrice = x.Item2 })).ToDictionary(x => x.Item1, y => y.Item2);
            }

            // Uses the same join on Sequence as the first constructor, but against the
            // estimate-area codes.
            var measurableBasicUnitPriceDatas = details.Where(x => x.ReferenceType.IsBasicUnitPrice(false)).Select(x => new LocalBasicUnitPriceConstitution(x)).ToArray();
            var measurableBasicUnitPriceGroup = measurableBasicUnitPriceDatas.Join(this.ReferenceCodes, x => x.Sequence, calcs => calcs.RowNumber, (x, calcs) => (calcs.Code, x));
            var basic = new List<BasicUnitPriceData>();
            basic.AddRange(GetBasicUnitPriceDatas(parent, measurableBasicUnitPriceGroup, pool));

            // Price table rows are joined to the estimate-area codes the same way and loaded by
            // GetPriceTables.
            var measurablePriceTableDatas = details.Where(x => x.ReferenceType.IsPriceTable()).Select(x => new LocalPriceTableConstitution(x)).ToArray();
            var measurablePriceTableGroup = measurablePriceTableDatas.Join(this.ReferenceCodes, sequences => sequences.Sequence, calcs => calcs.RowNumber, (x, calcs) => (calcs.Code, x));
            var tables = new List<PriceTableData>();
            tables.AddRange(GetPriceTables(measurablePriceTableGroup));

            // For original and special construction packages, the special basic unit prices come
            // from the parent's detail constitutions, read from the database by its price table
            // code rather than taken from details.
            if (parent.StackType.Value == Privizo.Types.StackType.OriginalConstructionPackage || parent.StackType.Value == Privizo.Types.StackType.SpecialConstructionPackage)
            {
                // 固有の施工パッケージ
                var parentDetails = DbModel.PriceTableDBUtility.GetSpecialConstructionPackageDetailConstitutions(parent.PriceTableCode.Value).ToArray();
                // Joins on ConstitutionSequence, so only parent details whose sequence has a
                // resolved code are loaded.
                var originalUnitPriceTableDatas = parentDetails.Join(this.ReferenceCodes, x => x.ConstitutionSequence, calcs => calcs.RowNumber, (x, calcs) => (calcs.Code, x));
                basic.AddRange(GetSpecialBasicUnitPriceDatas(originalUnitPriceTableDatas));
                // Special price table rows are converted to
                // OriginalUnitPriceTableConstitutionEntity and kept only when a code with the same
                // sequence exists, unlike in the first constructor. The join returns the row
                // itself, because GetSpecialPriceTableDatas reads the row's own formula.
                var originalPriceTableDatas = details.Where(x => x.ReferenceType.IsSpecialPriceTable()).Select(x => new OriginalUnitPriceTableConstitutionEntity(x)).Join(this.ReferenceCodes, x => x.ConstitutionSequence, calcs => calcs.RowNumber, (x, calcs) => x);
                tables.AddRange(GetSpecialPriceTableDatas(originalPriceTableDatas));
            }

            // The lists are assigned only after the optional special loads, so both branches
            // publish everything gathered above.
            this.BasicUnitPrices = basic.ToArray();
            this.PriceTables = tables.ToArray();
        }

        /// <summary>
        /// 標準_東京都目安価格を取得する
        /// </summary>
        /// <param name="rowNumber"></param>
        /// <returns></returns>
        public ConstructionPackageTokyoAreaBasicUnitPriceDBEntity GetStandardArea(int rowNumber)
        {
            // A missing row gives null rather than an exception, so callers must handle a null
            // result.
            if (!this.StandardAreas.ContainsKey(rowNumber))
            {
                return null;
            }

            return this.StandardAreas[rowNumber];
        }

        /// <summary>
        /// 参照コードを確定する
        /// </summary>
        /// <param name="codeCalculationResults"></param>
        /// <param name="variables"></param>
        /// <returns></returns>
        private IEnumerable<ResolvedReferenceCodeEntity> GetResolvedReferenceCodes(IEnumerable<CalculationResultEntity> codeCalculationResults, IEnumerable<VariableEntity> variables, bool isLogEnabled)
        {
            // Matches a value made of exactly four bracketed J references separated by commas,
            // ending in .C, .N, .S and .T in that order, such as
            // [J.J12.3.C],[J.J12.3.N],[J.J12.3.S],[J.J12.3.T]. The references can hold only digits
            // and dots, so a match always splits into four parts.
            var pattern = @"^\[J\.J[0-9]+\.[0-9]+\.C\],\[J\.J[0-9]+\.[0-9]+\.N\],\[J\.J[0-9]+\.[0-9]+\.S\],\[J\.J[0-9]+\.[0-9]+\.T\]$";
            var codes = new List<ResolvedReferenceCodeEntity>();
            // Rows whose first-stage result erred or is empty are skipped, so they produce no
            // code.
            foreach (var value in codeCalculationResults.Where(x => !x.HasError && !string.IsNullOrEmpty(x.CalculationResult.Value)).ToArray())
            {
                ResolvedReferenceCodeEntity code;
                // The pattern is anchored at both ends, so any value not of that exact shape, even
                // one with three parts or extra spaces, is taken unchanged as the final code.
                if (Regex.IsMatch(value.CalculationResult.Value, pattern))
                {
                    // 数量と指標と坪単価と標準_東京都目安価格が参照コードで計算している
                    code = ResolveSpecialCase(value);
                }
                else
                {
                    // 通常
                    code = new ResolvedReferenceCodeEntity(value.RowNumber.Value, value.CalculationResult.Value, null, null, null);
                }

                codes.Add(code);
            }

            // Evaluates each of the four references as its own formula, numbered 1 to 4 with the
            // plain {0} format, against the same variables. The results are read by position: the
            // first becomes the code and the next three fill the remaining values in order. This
            // depends on CalculateComposite returning one result per formula in input order.
            ResolvedReferenceCodeEntity ResolveSpecialCase(CalculationResultEntity value)
            {
                var specialItemFormulas = value.CalculationResult.Value.Split(',');
                var specialItemParameters = new List<FormulaEntity>();
                // The pattern matched, so exactly four parts exist and indexes 0 to 3 stay within
                // the split.
                for (int i = 0; i < 4; i++)
                {
                    specialItemParameters.Add(new FormulaEntity(i + 1, specialItemFormulas[i], "{0}"));
                }

                var calcs = this.PriceTableSelectionManager.CalculationManager.CalculateComposite(specialItemParameters, variables, isLogEnabled);

                return new ResolvedReferenceCodeEntity(value.RowNumber.Value, calcs.ElementAt(0).CalculationResult.Value, calcs.ElementAt(1).CalculationResult.Value, calcs.ElementAt(2).CalculationResult.Value, calcs.ElementAt(3).CalculationResult.Value);
            }
            // The list may be empty, and the constructors join against it by row number.
            return codes;
        }

        /// <summary>
        /// 固有_代価表に登録されている基礎単価の一覧を取得する
        /// </summary>
        /// <param name="priceTable"></param>
        /// <returns></returns>
        private List<OriginalMaterialDBEntity> GetOriginalMaterial(PriceTablePriceTableSelectionEntity priceTable)
        {
            // Collects the original materials for every selected condition whose input type is
            // Reference. An absent ConditionManager, or no such condition, gives an empty list.
            var materialGroup = new List<OriginalMaterialDBEntity>();

            if (priceTable.ConditionManager != null)
            {
                var conditions = priceTable.ConditionManager.Conditions.Where(x => x.IsSelected.Value && x.InputType == ConditionInputType.Reference);
                if (conditions != null && conditions.Any())
                {
                    foreach (var condition in conditions)
                    {
                        // Loads the materials for each condition by its price table, condition and
                        // condition item code.
                        var original = OriginalMaterialDBManager.Select(condition.PriceTableCode.Value, condition.ConditionCode.Value, condition.ConditionItemCode.Value);
                        var selectedMaterial = condition.SelectedMaterial;
                        // When the condition's chosen material is an estimate unit price, its name
                        // and standard name are copied onto the loaded row with the same code. The
                        // returned entity then carries the names chosen in the condition. A null
                        // code on the selection is compared as an empty string.
                        if (selectedMaterial != null && selectedMaterial.IsEstimateUnitPrice)
                        {
                            var materialCode = selectedMaterial.BasicUnitPriceCode ?? string.Empty;
                            var material = original.FirstOrDefault(x => x.BasicUnitPriceCode == materialCode);
                            if (material != null)
                            {
                                material.BasicUnitPriceName = selectedMaterial.BasicUnitPriceName;
                                material.BasicUnitPriceStandardName = selectedMaterial.BasicUnitPriceStandardName;
                            }
                        }

                        // All loaded rows are added, whether or not a name was copied onto one of
                        // them.
                        materialGroup.AddRange(original);
                    }
                }
            }

            return materialGroup;
        }

        /// <summary>
        /// 基礎単価を取得する
        /// </summary>
        /// <param name="constitutions"></param>
        /// <returns></returns>
        private IEnumerable<BasicUnitPriceData> GetBasicUnitPriceDatas(PriceTablePriceTableSelectionEntity parent, IEnumerable<(string Code, LocalBasicUnitPriceConstitution)> constitutions, BasicUnitPriceDBConnectionPool pool)
        {
            // Appends results in a fixed order: calculation-selection basic unit prices first,
            // then original basic unit prices, then the construction's registration basic unit
            // prices.
            var group = new List<BasicUnitPriceData>();
            var calculationSelectionBasicUnitPriceDatas = constitutions.Where(x => x.Item2.ReferenceType == UnitPriceTableReferenceType.BasicUnitPrice).ToArray();
            if (calculationSelectionBasicUnitPriceDatas.Any())
            {
                // Rows from the original detail types are loaded with their own year, month,
                // revision and category. The others are resolved by code against the
                // construction's current basic unit prices.
                var originalCalculationSelectionBasicUnitPriceGroup = calculationSelectionBasicUnitPriceDatas.Where(x => x.Item2.IsOriginal).ToArray();
                var registrationCalculationSelectionBasicUnitPriceCodes = calculationSelectionBasicUnitPriceDatas.Except(originalCalculationSelectionBasicUnitPriceGroup).ToArray().Select(x => x.Item1);
                group.AddRange(GetBasicUnitPriceDatasByCodes(parent, registrationCalculationSelectionBasicUnitPriceCodes, pool));
                // OfType drops null results, so an original row whose price is not found adds
                // nothing instead of stopping the load.
                var original = originalCalculationSelectionBasicUnitPriceGroup.Select(x => BasicUnitPriceDBUtility.GetBasicUnitPriceAsOriginalPriceTableDetail(x.Item1, x.Item2.BasicUnitPriceYear, x.Item2.BasicUnitPriceMonth, x.Item2.BasicUnitPriceRevision, x.Item2.BasicUnitPriceCategoryCode)).OfType<BasicUnitPriceData>();
                group.AddRange(original);
            }

            var originalBasicUnitPriceDatas = constitutions.Where(x => x.Item2.ReferenceType == UnitPriceTableReferenceType.OriginalBasicUnitPrice).ToArray();
            if (originalBasicUnitPriceDatas.Any())
            {
                var originalBasicUnitPriceCodes = originalBasicUnitPriceDatas.Select(x => x.Item1);
                group.AddRange(BasicUnitPriceDBUtility.GetOriginalBasicUnitPrices(originalBasicUnitPriceCodes));
            }

            // The construction's registration basic unit prices are appended on every call,
            // whatever the codes are. A null list adds nothing.
            var benches = this.PriceTableSelectionManager.Construction.RegistrationBasicUnitPrices?.Select(x => new BasicUnitPriceData(x.Item1)).ToArray() ?? Enumerable.Empty<BasicUnitPriceData>();
            group.AddRange(benches);

            return group.ToArray();
        }

        /// <summary>
        /// 基礎単価を取得する
        /// </summary>
        /// <param name="basicUnitPriceCodes"></param>
        /// <returns></returns>
        private IEnumerable<BasicUnitPriceData> GetBasicUnitPriceDatasByCodes(PriceTablePriceTableSelectionEntity parent, IEnumerable<string> basicUnitPriceCodes, BasicUnitPriceDBConnectionPool pool)
        {
            var group = new List<BasicUnitPriceData>();
            // The materials are loaded lazily on the first code missing from the accessor and
            // reused for the rest of the loop, so the original-material query runs at most once
            // per call.
            List<OriginalMaterialDBEntity> originalMaterials = null;

            foreach (var code in basicUnitPriceCodes)
            {
                // Codes found among the construction's basic unit prices are loaded according to
                // their category. A code not found there must be an original material of the
                // parent's conditions, or an exception naming the code is thrown.
                var bench = this.PriceTableSelectionManager.Construction.BasicUnitPriceAccessor.BasicUnitPrices.FirstOrDefault(x => x.BasicUnitPriceCode == code);
                if (bench == null)
                {
                    if (originalMaterials == null)
                    {
                        originalMaterials = GetOriginalMaterial(parent);
                    }

                    var originalGroup = originalMaterials.FirstOrDefault(x => x.BasicUnitPriceCode == code);
                    if (originalGroup != null)
                    {
                        // The display sub code is cleared on the loaded material entity before it
                        // is wrapped.
                        originalGroup.BasicUnitPriceDisplaySubCode = string.Empty;
                        group.Add(new BasicUnitPriceData(originalGroup));
                    }
                    else
                    {
                        throw new Exception($"単価区分内に基礎単価が存在しない {code}");
                    }
                }
                else
                {
                    var category = bench.GetCategory();
                    // Handles three category cases. The original category reloads the code from
                    // the original basic unit price store, the registration category adds nothing
                    // here, and any other category is read from the connection pool together with
                    // all its related sets.
                    if (category.BasicUnitPriceCategoryCode == OriginalBasicUnitPriceConstant.CategoryCode)
                    {
                        var originalGroup = BasicUnitPriceDBUtility.GetOriginalBasicUnitPrices(new[] { code });
                        group.AddRange(originalGroup);
                    }
                    else if (category.BasicUnitPriceCategoryCode != RegistrationBasicUnitPriceConstant.CategoryCode)
                    {
                        // A null result from the pool throws, so every such code must exist in its
                        // category's data.
                        var entitySet = pool.SelectBasicUnitPrice(category, bench.BasicUnitPriceCode) ?? throw new Exception();
                        var data = new BasicUnitPriceData(category, entitySet.BasicUnitPriceExtension, entitySet.ExpenseKindAggregates, entitySet.BasicUnitPriceToCorrections, entitySet.AdditionRates, entitySet.Coefficients, entitySet.MarketUnitPriceSiteClosingCorrection, entitySet.StandardUnitPrices, entitySet.UnitConversions);
                        group.Add(data);
                    }
                }
            }
            return group.ToArray();
        }

        /// <summary>
        /// 固有_基礎単価を取得する
        /// </summary>
        /// <param name="sources"></param>
        /// <returns></returns>
        private IEnumerable<BasicUnitPriceData> GetSpecialBasicUnitPriceDatas(IEnumerable<(string, OriginalUnitPriceTableConstitutionEntity)> sources)
        {
            // With no sources the database call is skipped and an empty array is returned.
            var group = new List<BasicUnitPriceData>();
            if (sources.Any())
            {
                group.AddRange(BasicUnitPriceDBUtility.GetOriginalPriceTableBasicUnitPrices(sources));
            }

            return group.ToArray();
        }

        /// <summary>
        /// 代価表を取得する
        /// </summary>
        /// <param name="constitutions"></param>
        /// <returns></returns>
        private IEnumerable<PriceTableData> GetPriceTables(IEnumerable<(string Code, LocalPriceTableConstitution)> constitutions)
        {
            var group = new List<PriceTableData>();
            // Handles three catalogue kinds the same way, then three original kinds. For a
            // catalogue kind, plain codes become primary keys through the accessor under the
            // current price table standard and that kind's own standard, and a code with no key
            // throws an exception naming it. Rows from the original detail types instead build
            // their key from their own year, month, revision and category codes through
            // CreatePrimaryKey.
            var kind = this.PriceTableSelectionManager.PriceTableCategoriesAndKinds;

            var yardsticks = constitutions.Where(x => x.Item2.ReferenceType == UnitPriceTableReferenceType.Yardstick).ToArray();
            if (yardsticks.Any())
            {
                var originalYardstickGroup = yardsticks.Where(x => x.Item2.IsOriginal).ToArray();
                var primaryKeys = yardsticks.Except(originalYardstickGroup).Select(x => x.Code).Select(x => this.PriceTableSelectionManager.Construction.PriceTableAccessor.GetYardstickPrimaryKey(this.PriceTableSelectionManager.PriceTableStandard.ToPriceTableStandardCore(), kind.GetYardstickStandard(), x) ?? throw new Exception($"代価表区分内に{x}(歩掛)が存在しない")).ToArray();
                group.AddRange(YardstickDBUtility.GetYardsticks(primaryKeys));

                var originals = YardstickDBUtility.GetYardsticks(originalYardstickGroup.Select(x => CreatePrimaryKey(x)));
                group.AddRange(originals);
            }

            var machineOperations = constitutions.Where(x => x.Item2.ReferenceType == UnitPriceTableReferenceType.MachineOperation).ToArray();
            if (machineOperations.Any())
            {
                var originalMachineOperationGroup = machineOperations.Where(x => x.Item2.IsOriginal).ToArray();
                var primaryKeys = machineOperations.Except(originalMachineOperationGroup).Select(x => x.Code).Select(x => this.PriceTableSelectionManager.Construction.PriceTableAccessor.GetMachineOperationPrimaryKey(this.PriceTableSelectionManager.PriceTableStandard.ToPriceTableStandardCore(), kind.GetMachineOperationStandard(), x) ?? throw new Exception($"代価表区分内に{x}(機械運転)が存在しない")).ToArray();
                group.AddRange(MachineOperationDBUtility.GetMachineOperations(primaryKeys));

                var originals = MachineOperationDBUtility.GetMachineOperations(originalMachineOperationGroup.Select(x => CreatePrimaryKey(x)));
                group.AddRange(originals);
            }

            var constructionPackages = constitutions.Where(x => x.Item2.ReferenceType == UnitPriceTableReferenceType.ConstructionPackage).ToArray();
            if (constructionPackages.Any())
            {
                var originalConstructionPackageGroup = constructionPackages.Where(x => x.Item2.IsOriginal).ToArray();
                var primaryKeys = constructionPackages.Except(originalConstructionPackageGroup).Select(x => x.Code).Select(x => this.PriceTableSelectionManager.Construction.PriceTableAccessor.GetConstructionPackagePrimaryKey(this.PriceTableSelectionManager.PriceTableStandard.ToPriceTableStandardCore(), kind.GetConstructionPackageStandard(), x) ?? throw new Exception($"代価表区分内に{x}(施工パッケージ)が存在しない")).ToArray();
                group.AddRange(ConstructionPackageDBUtility.GetConstructionPackages(primaryKeys));

                var originals = ConstructionPackageDBUtility.GetConstructionPackages(originalConstructionPackageGroup.Select(x => CreatePrimaryKey(x)));
                group.AddRange(originals);
            }

            // Original price table kinds are loaded by their resolved code with the flag false.
            // GetSpecialPriceTableDatas loads the special kinds through the same helpers with
            // true.
            var originalYardsticks = constitutions.Where(x => x.Item2.ReferenceType == UnitPriceTableReferenceType.OriginalYardstick).ToArray();
            if (originalYardsticks.Any())
            {
                var values = originalYardsticks.Select(x => x.Item1);
                group.AddRange(YardstickDBUtility.GetOriginalYardsticks(values, false));
            }

            var originalMachineOperations = constitutions.Where(x => x.Item2.ReferenceType == UnitPriceTableReferenceType.OriginalMachineOperation).ToArray();
            if (originalMachineOperations.Any())
            {
                var values = originalMachineOperations.Select(x => x.Item1);
                group.AddRange(MachineOperationDBUtility.GetOriginalMachineOperations(values, false));
            }

            var originalConstructionPackages = constitutions.Where(x => x.Item2.ReferenceType == UnitPriceTableReferenceType.OriginalConstructionPackage).ToArray();
            if (originalConstructionPackages.Any())
            {
                var values = originalConstructionPackages.Select(x => x.Item1);
                group.AddRange(ConstructionPackageDBUtility.GetOriginalConstructionPackages(values, false));
            }

            return group.ToArray();
        }

        /// <summary>
        /// 固有_代価表を取得する
        /// </summary>
        /// <param name="sources"></param>
        /// <returns></returns>
        private IEnumerable<PriceTableData> GetSpecialPriceTableDatas(IEnumerable<OriginalUnitPriceTableConstitutionEntity> sources)
        {
            // Special rows are loaded by their ReferenceCodeFormula text, not by a resolved code,
            // and each kind's helper is called only when that kind has rows.
            var group = new List<PriceTableData>();

            var specialYardsticks = sources.Where(x => x.ReferenceType == UnitPriceTableReferenceType.SpecialYardstick).ToArray();
            if (specialYardsticks.Any())
            {
                var values = specialYardsticks.Select(x => x.ReferenceCodeFormula);
                group.AddRange(YardstickDBUtility.GetOriginalYardsticks(values, true));
            }

            var specialMachineOperations = sources.Where(x => x.ReferenceType == UnitPriceTableReferenceType.SpecialMachineOperation).ToArray();
            if (specialMachineOperations.Any())
            {
                var values = specialMachineOperations.Select(x => x.ReferenceCodeFormula);
                group.AddRange(MachineOperationDBUtility.GetOriginalMachineOperations(values, true));
            }

            var specialConstructionPackages = sources.Where(x => x.ReferenceType == UnitPriceTableReferenceType.SpecialConstructionPackage).ToArray();
            if (specialConstructionPackages.Any())
            {
                var values = specialConstructionPackages.Select(x => x.ReferenceCodeFormula);
                group.AddRange(ConstructionPackageDBUtility.GetOriginalConstructionPackages(values, true));
            }

            return group.ToArray();
        }

        /// <summary>
        /// 「指標」「数量」「坪単価」選択用の参照コードをだす
        /// </summary>
        /// <returns></returns>
        private IEnumerable<CalculationResultEntity> CalculateReferenceAreaCode(IEnumerable<ConstructionPackageContitutionRateItemEntity> details, Func<ConstructionPackageContitutionRateItemEntity, string> getTargetFormula, IEnumerable<VariableEntity> variables, bool isLogEnabled)
        {
            // Leaves out registration rows and rows whose selected formula is empty, since the
            // constructor handles registration rows itself. With nothing to evaluate, it returns
            // an empty sequence without calling the calculator.
            var calculationTargetDetails = details.Where(x => !string.IsNullOrEmpty(getTargetFormula(x)) && x.ReferenceType != UnitPriceTableReferenceType.RegistrationBasicUnitPrice).ToArray();
            if (!calculationTargetDetails.Any())
            {
                return Enumerable.Empty<CalculationResultEntity>();
            }
            // Row numbers are the items' Sequence values, which are what the joins in the
            // constructor match on.
            var row = calculationTargetDetails.Select(x => new FormulaEntity(x.Sequence, getTargetFormula(x), "{0}")).ToArray();
            // Results with errors are dropped here, so callers only see rows whose formula
            // evaluated.
            return this.PriceTableSelectionManager.CalculationManager.CalculateComposite(row, variables, isLogEnabled).Where(x => !x.HasError).ToArray();
        }

        /// <summary>
        /// 固有代価表の主キーを作成する
        /// </summary>
        /// <param name="constitution"></param>
        /// <returns></returns>
        private static PriceTablePrimaryKeyEntity CreatePrimaryKey((string Code, LocalPriceTableConstitution) constitution)
        {
            // The first five key parts come from the original row, and the resolved code is the
            // last part. For example, a row with its own year, month, revision, orderer category
            // and standard category, paired with code X, gives a key of those five values followed
            // by X.
            return new PriceTablePrimaryKeyEntity(constitution.Item2.Year, constitution.Item2.Month, constitution.Item2.Revision, constitution.Item2.OrdererCategoryCode, constitution.Item2.StandardCategoryCode, constitution.Item1);
        }

        /// <summary>
        /// Normalizes a basic-unit-price row from either detail type into one shape. Rows of the
        /// original subtypes carry their own year, month, revision and category and set IsOriginal.
        /// All other rows keep empty strings, revision 0 and IsOriginal false.
        /// </summary>
        private class LocalBasicUnitPriceConstitution
        {
            public int Sequence { get; }

            public UnitPriceTableReferenceType ReferenceType { get; }

            public string BasicUnitPriceYear { get; } = string.Empty;

            public string BasicUnitPriceMonth { get; } = string.Empty;

            public short BasicUnitPriceRevision { get; }

            public string BasicUnitPriceCategoryCode { get; } = string.Empty;

            public bool IsOriginal { get; }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="constitution"></param>
            public LocalBasicUnitPriceConstitution(UnitPriceTableConstitutionEntity constitution)
            {
                this.Sequence = constitution.ConstitutionSequence;
                this.ReferenceType = constitution.ReferenceType;
                if (constitution is OriginalUnitPriceTableConstitutionEntity original)
                {
                    this.BasicUnitPriceYear = original.Year;
                    this.BasicUnitPriceMonth = original.Month;
                    this.BasicUnitPriceRevision = original.Revision;
                    this.BasicUnitPriceCategoryCode = original.BasicUnitPriceCategoryCode;
                    this.IsOriginal = true;
                }
            }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="rateItem"></param>
            public LocalBasicUnitPriceConstitution(ConstructionPackageContitutionRateItemEntity rateItem)
            {
                this.Sequence = rateItem.Sequence;
                this.ReferenceType = rateItem.ReferenceType;
                if (rateItem is OriginalConstructionPackageContitutionRateItemEntity original)
                {
                    this.BasicUnitPriceYear = original.Year;
                    this.BasicUnitPriceMonth = original.Month;
                    this.BasicUnitPriceRevision = original.Revision;
                    this.BasicUnitPriceCategoryCode = original.BasicUnitPriceCategoryCode;
                    this.IsOriginal = true;
                }
            }
        }

        /// <summary>
        /// Normalizes price table rows the same way, with orderer and standard category codes in
        /// place of the basic unit price category. CreatePrimaryKey reads these fields for original
        /// rows.
        /// </summary>
        private class LocalPriceTableConstitution
        {
            public int Sequence { get; }

            public UnitPriceTableReferenceType ReferenceType { get; }

            public string Year { get; } = string.Empty;

            public string Month { get; } = string.Empty;

            public short Revision { get; }

            public string OrdererCategoryCode { get; } = string.Empty;

            public string StandardCategoryCode { get; } = string.Empty;

            public bool IsOriginal { get; }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="constitution"></param>
            public LocalPriceTableConstitution(UnitPriceTableConstitutionEntity constitution)
            {
                this.Sequence = constitution.ConstitutionSequence;
                this.ReferenceType = constitution.ReferenceType;
                if (constitution is OriginalUnitPriceTableConstitutionEntity original)
                {
                    this.Year = original.Year;
                    this.Month = original.Month;
                    this.Revision = original.Revision;
                    this.OrdererCategoryCode = original.OrdererCategoryCode;
                    this.StandardCategoryCode = original.StandardCategoryCode;
                    this.IsOriginal = true;
                }
            }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="rateItem"></param>
            public LocalPriceTableConstitution(ConstructionPackageContitutionRateItemEntity rateItem)
            {
                this.Sequence = rateItem.Sequence;
                this.ReferenceType = rateItem.ReferenceType;
                if (rateItem is OriginalConstructionPackageContitutionRateItemEntity original)
                {
                    this.Year = original.Year;
                    this.Month = original.Month;
                    this.Revision = original.Revision;
                    this.OrdererCategoryCode = original.OrdererCategoryCode;
                    this.StandardCategoryCode = original.StandardCategoryCode;
                    this.IsOriginal = true;
                }
            }
        }

    }
}
