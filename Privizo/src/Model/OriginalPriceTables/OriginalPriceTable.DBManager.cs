/*
 * Converts a selected tree of estimate stacks into saved price tables, and removes saved tables
 * together with the child tables they refer to. Regist numbers each stack's children, then walks
 * the tree through CreateRegistData. That method builds one parent row per yardstick, machine
 * operation or construction package stack and turns its children into constitution rows, rate rows
 * and formula rows. It calls itself for every special child so that the child gets a table of its
 * own. All rows collect in shared lists and are inserted through one context with a single
 * SaveChanges. Deletion reads the saved constitution and rate rows to find, level by level, the
 * child table codes that go with each parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.SQLite.CodeFirst.DBContexts;
using Privizo.SQLite.CodeFirst.Configurations;
using System.Data.Entity;
using Privizo.SQLite.CodeFirst.DBEntities;
using Privizo.Function.DaikaHyouSentaku.Model;
using Privizo.Core;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Entities.Master;
using Privizo.SQLite.DBEntities;
using Privizo.Model.Utilities;
using Privizo.Core.Entities.Master.ConstructionPackages;
using Privizo.Core.Entities;
using Privizo.Types;
using Privizo.Function.DaikaHyouSentaku.Model.Types;

namespace Privizo.Model.OriginalPriceTables
{
    /// <summary>
    /// Stateless helpers: every database access opens its own OriginalPriceTableDbContext and
    /// disposes it, so nothing is shared between calls except the rows passed in as arguments.
    /// </summary>
    public static class OriginalPriceTableDBManager
    {
        #region Private Methods

        /// <summary>
        /// Gives the first display order for a new batch of parent tables: one past the largest
        /// stored value, or 1 when the table is empty. With stored orders 1, 2 and 7 the batch
        /// starts at 8, and CreatePriceTableParentEntity raises it by one for each table created.
        /// </summary>
        private static long GetNewDisplayOrder()
        {
            using (var dbcontext = new OriginalPriceTableDbContext())
            {
                return dbcontext.OriginalPriceTables.Any() ?
                    dbcontext.OriginalPriceTables.Max(x => x.DisplayOrder) + 1 :
                    1;
            }
        }
        /// <summary>
        /// Read once per call to CreatePriceTableChildEntities to seed that parent's rate table
        /// display orders, which CreateRateTable then raises per row.
        /// </summary>
        private static long GetNewDisplayOrderConstructionPackageRateTable()
        {
            using (var dbcontext = new OriginalPriceTableDbContext())
            {
                return dbcontext.OriginalConstructionPackageContitutionRateTables.Any() ?
                    dbcontext.OriginalConstructionPackageContitutionRateTables.Max(x => x.DisplayOrder) + 1 :
                    1;
            }
        }

        /// <summary>
        /// Groups the six rows that together describe one constitution line: the main row plus its
        /// quantity, unit price, price, rate and year rows. All six carry the same PriceTableCode
        /// and ConstitutionSequence, which together form the key that ties them to one another.
        /// </summary>
        private class ConstitutionSet
        {
            public OriginalUnitPriceTableConstitutionDBEntity Constitution { get; }
            public OriginalUnitPriceTableConstitutionQuantityDBEntity Quantity { get; }
            public OriginalUnitPriceTableConstitutionUnitPriceDBEntity UnitPrice { get; }
            public OriginalUnitPriceTableConstitutionPriceDBEntity Price { get; }
            public OriginalUnitPriceTableConstitutionRateDBEntity Rate { get; }
            public OriginalUnitPriceTableConstitutionYearDBEntity Year { get; }

            /// <summary>
            /// Every part is required, so a set can never be stored half-filled; a null part throws
            /// ArgumentNullException here rather than failing later at insert.
            /// </summary>
            public ConstitutionSet(OriginalUnitPriceTableConstitutionDBEntity constitution, OriginalUnitPriceTableConstitutionQuantityDBEntity quantity, OriginalUnitPriceTableConstitutionUnitPriceDBEntity unitPrice, OriginalUnitPriceTableConstitutionPriceDBEntity price, OriginalUnitPriceTableConstitutionRateDBEntity rate, OriginalUnitPriceTableConstitutionYearDBEntity year)
            {
                this.Constitution = constitution ?? throw new ArgumentNullException();
                this.Quantity = quantity ?? throw new ArgumentNullException();
                this.UnitPrice = unitPrice ?? throw new ArgumentNullException();
                this.Price = price ?? throw new ArgumentNullException();
                this.Rate = rate ?? throw new ArgumentNullException();
                this.Year = year ?? throw new ArgumentNullException();
            }
            /// <summary>
            /// Renumbers all six rows at once so they stay joined on the same sequence.
            /// CreateEstimateAreaRateItem uses it to move a special basic unit price set onto the
            /// sequence given by the detail type.
            /// </summary>
            public void SetConstitutionSequence(short value)
            {
                Constitution.ConstitutionSequence = value;
                Quantity.ConstitutionSequence = value;
                UnitPrice.ConstitutionSequence = value;
                Price.ConstitutionSequence = value;
                Rate.ConstitutionSequence = value;
                Year.ConstitutionSequence = value;
            }
        }
        /// <summary>
        /// Pairs a construction package rate item with the optional year and constitution rows it
        /// brings along. Only the rate item is required. Plain rate details carry neither row,
        /// estimate area items usually carry a year row, and special basic unit prices carry both.
        /// </summary>
        private class RateItemSet
        {
            public OriginalConstructionPackageContitutionRateItemDBEntity RateItem { get; }
            public OriginalUnitPriceTableConstitutionYearDBEntity Year { get; }
            public OriginalUnitPriceTableConstitutionDBEntity Constitution { get; }

            public RateItemSet(OriginalConstructionPackageContitutionRateItemDBEntity rateItem, OriginalUnitPriceTableConstitutionYearDBEntity year, OriginalUnitPriceTableConstitutionDBEntity constitution)
            {
                this.RateItem = rateItem ?? throw new ArgumentNullException();
                // Year and Constitution may stay null; the inner Regist drops the nulls with
                // OfType before inserting.
                this.Year = year;
                this.Constitution = constitution;
            }
        }

        /// <summary>
        /// Builds one hierarchy row per new price table, holding only its standard category code,
        /// element type and price table code. Node, ParentNode and DisplayOrder are all 0 and the
        /// category fields are null, so every table created here sits at the same flat position.
        /// </summary>
        private static List<OriginalPriceTableHierarchyDBEntity> CreateHierarchyDBEntity(IEnumerable<OriginalPriceTableDBEntity> entityData)
        {
            // Special element types share the category code of the matching Original type. A
            // special yardstick table and an original yardstick table therefore land in the same
            // category.
            string GetStandardCategoryCode(PriceTableElementType elementType)
            {
                switch (elementType)
                {
                    case PriceTableElementType.OriginalYardstick: return OriginalPriceTableConstant.OriginalYardstickStandardCategoryCode;
                    case PriceTableElementType.OriginalMachineOperation: return OriginalPriceTableConstant.OriginalMachineOperationStandardCategoryCode;
                    case PriceTableElementType.OriginalConstructionPackage: return OriginalPriceTableConstant.OriginalConstructionPackageStandardCategoryCode;

                    case PriceTableElementType.SpecialYardstick: return OriginalPriceTableConstant.OriginalYardstickStandardCategoryCode;
                    case PriceTableElementType.SpecialMachineOperation: return OriginalPriceTableConstant.OriginalMachineOperationStandardCategoryCode;
                    case PriceTableElementType.SpecialConstructionPackage: return OriginalPriceTableConstant.OriginalConstructionPackageStandardCategoryCode;

                    // Any other element type, basic unit prices included, cannot be placed in the
                    // hierarchy and stops the whole registration with NotSupportedException.
                    default: throw new NotSupportedException($"階層として処理できない代価表要素タイプ {elementType}");
                };
            }

            var hierarchyDbEntityList = new List<OriginalPriceTableHierarchyDBEntity>();

            foreach (var entity in entityData)
            {
                var hierarchyDbEntity = new OriginalPriceTableHierarchyDBEntity()
                {
                    StandardCategoryCode = GetStandardCategoryCode((PriceTableElementType)entity.ElementType),
                    Node = 0,
                    ParentNode = 0,
                    ElementType = entity.ElementType,
                    CategoryCode = null,
                    CategoryName = null,
                    PriceTableCode = entity.PriceTableCode,
                    DisplayOrder = 0
                };
                hierarchyDbEntityList.Add(hierarchyDbEntity);
            }

            return hierarchyDbEntityList;
        }
        /// <summary>
        /// Turns a stack type into the two-digit reference type string stored on constitution and
        /// rate item rows. Most plain detail kinds, such as sundry expense, rate detail, memo,
        /// adjustment price, expense item and construction package details, are all stored as a
        /// basic unit price reference.
        /// </summary>
        private static string GetReferenceType(StackType stackType)
        {
            UnitPriceTableReferenceType refType;

            switch (stackType)
            {
                case StackType.BasicUnitPrice: refType = UnitPriceTableReferenceType.BasicUnitPrice; break;
                case StackType.RegistrationBasicUnitPrice: refType = UnitPriceTableReferenceType.RegistrationBasicUnitPrice; break;
                case StackType.SundryExpense: refType = UnitPriceTableReferenceType.BasicUnitPrice; break;
                case StackType.RateDetail: refType = UnitPriceTableReferenceType.BasicUnitPrice; break;
                case StackType.Memo: refType = UnitPriceTableReferenceType.BasicUnitPrice; break;
                case StackType.AdjustmentPrice: refType = UnitPriceTableReferenceType.BasicUnitPrice; break;
                case StackType.ExpenseItem: refType = UnitPriceTableReferenceType.BasicUnitPrice; break;

                case StackType.Yardstick: refType = UnitPriceTableReferenceType.Yardstick; break;
                case StackType.MachineOperation: refType = UnitPriceTableReferenceType.MachineOperation; break;
                case StackType.ConstructionPackage: refType = UnitPriceTableReferenceType.ConstructionPackage; break;

                case StackType.SpecialBasicUnitPrice: refType = UnitPriceTableReferenceType.SpecialBasicUnitPrice; break;
                case StackType.SpecialYardstick: refType = UnitPriceTableReferenceType.SpecialYardstick; break;
                case StackType.SpecialMachineOperation: refType = UnitPriceTableReferenceType.SpecialMachineOperation; break;
                case StackType.SpecialConstructionPackage: refType = UnitPriceTableReferenceType.SpecialConstructionPackage; break;

                case StackType.ConstructionPackageDetails: refType = UnitPriceTableReferenceType.BasicUnitPrice; break;
                case StackType.SpecialConstructionPackageDetails: refType = UnitPriceTableReferenceType.SpecialBasicUnitPrice; break;

                case StackType.OriginalBasicUnitPrice: refType = UnitPriceTableReferenceType.OriginalBasicUnitPrice; break;
                case StackType.OriginalYardstick: refType = UnitPriceTableReferenceType.OriginalYardstick; break;
                case StackType.OriginalMachineOperation: refType = UnitPriceTableReferenceType.OriginalMachineOperation; break;
                case StackType.OriginalConstructionPackage: refType = UnitPriceTableReferenceType.OriginalConstructionPackage; break;

                case StackType.Unknown: refType = UnitPriceTableReferenceType.Unknown; break;

                // A stack type the switch does not list falls to None rather than throwing, so
                // every input yields some string.
                default: refType = UnitPriceTableReferenceType.None; break;
            }

            // Stores the enum's numeric value padded to two digits. A member whose value is 3
            // becomes "03", while values of 10 or more keep all their digits.
            return ((int)refType).ToString().PadLeft(2, '0');
        }
        /// <summary>
        /// Reverses GetReferenceType's string and reports whether the reference points at another
        /// table made by this class. Only the three special table kinds count, because only they
        /// are registered as separate child tables. A string that is not numeric, such as an empty
        /// one, is treated as no child.
        /// </summary>
        private static bool IsRegisteredPriceTable(string referenceType)
        {
            if (int.TryParse(referenceType, out var intValue))
            {
                var unitPriceTableReferenceType = (UnitPriceTableReferenceType)intValue;
                switch (unitPriceTableReferenceType)
                {
                    case UnitPriceTableReferenceType.SpecialYardstick:
                    case UnitPriceTableReferenceType.SpecialMachineOperation:
                    case UnitPriceTableReferenceType.SpecialConstructionPackage:
                        return true;

                    default:
                        {
                            return false;
                        }
                };
            }
            return false;
        }
        /// <summary>
        /// Recursive worker behind Regist. Each stack becomes a parent row, its children become
        /// rows in the shared lists, and every special child found on the way is processed by a
        /// further call. specialPriceTableEntity is null at the top level; in a nested call it is
        /// the parent's constitution set that points at the table being created. parentDisplayOrder
        /// is passed by reference so display orders keep counting across all levels.
        /// </summary>
        private static void CreateRegistData(ref long parentDisplayOrder,
                                             IEnumerable<IBaseStack> stacks,
                                             ConstitutionSet specialPriceTableEntity,
                                             List<OriginalPriceTableDBEntity> parentList,
                                             List<OriginalPriceTableFixedSurveyUnitPriceDBEntity> parentSurveyPriceData,
                                             List<ConstitutionSet> constitutions,
                                             List<OriginalUnitPriceTableSpecialConstitutionDBEntity> specialConstitutions,
                                             List<OriginalPriceTableUnitPriceTableConstitutionAggregateDBEntity> constitutionAggregates,
                                             List<OriginalConstructionPackageContitutionRateTableDBEntity> rateTables,
                                             List<RateItemSet> rateItems,
                                             List<OriginalConstructionPackageFormulaAddressDBEntity> formulaAddresses,
                                             List<OriginalConstructionPackageFormulaTypeDBEntity> formulaTypes,
                                             List<OriginalConstructionPackageFormulaDBEntity> formulas)
        {
            // Must run before the child rows are built. CreateConstitutionDataBase and the
            // aggregate lookup read ConstitutionSequence from the child stacks, and this call
            // writes it.
            SetNewConstitutionSequences(stacks);

            foreach (var stack in stacks)
            {
                // Only yardstick, machine operation and construction package stacks can become
                // price tables; any other stack ends the whole run with a bare Exception before
                // anything is saved.
                if (stack is IYardstickStackCore ||
                    stack is IMachineOperationStackCore ||
                    stack is IConstructionPackageStackCore)
                {
                    // Two cases fail here with a bare Exception: a stack that implements one of
                    // those interfaces but is not a StackEntity, or a stack that is not a
                    // BranchStackEntity when CreateBase casts it.
                    var stackEntity = stack as StackEntity ?? throw new Exception();
                    // Children come from the shared construction stack tree, not from the stack
                    // object itself, so they reflect the tree's current state.
                    var children = CoreContext.Construction.StackNodes.GetChildStacks(stackEntity.StackId);
                    // The parent row is created first because its PriceTableCode is stamped on
                    // every child row built next.
                    var parentEntity = CreatePriceTableParentEntity(ref parentDisplayOrder, specialPriceTableEntity, stackEntity);
                    var childEntities = CreatePriceTableChildEntities(parentEntity, children);

                    parentList.Add(parentEntity);

                    // An adjustment price child marks the table as having a fixed survey unit
                    // price. The value is then read from the stack's own SurveyUnitPrice; the cast
                    // to BranchStackEntity throws if the stack is not one.
                    if (childEntities.isFixedSurveyUnitPrice)
                    {
                        parentSurveyPriceData.Add(new OriginalPriceTableFixedSurveyUnitPriceDBEntity()
                        {
                            PriceTableCode = parentEntity.PriceTableCode,
                            FixedSurveyUnitPrice = ((BranchStackEntity)stackEntity).SurveyUnitPrice.Value,
                        });
                    }
                    constitutions.AddRange(childEntities.constitutions);
                    specialConstitutions.AddRange(childEntities.specialConstitutions);
                    constitutionAggregates.AddRange(childEntities.constitutionAggregates);
                    rateTables.AddRange(childEntities.rateTables);
                    rateItems.AddRange(childEntities.rateItemSets);
                    // The three formula helpers return nothing for stacks that are not
                    // construction packages, so yardstick and machine operation tables add no
                    // formula rows.
                    formulaAddresses.AddRange(GetConstructionPackageFormulaAddresses(stackEntity, parentEntity.PriceTableCode));
                    formulaTypes.AddRange(GetConstructionPackageFormulaTypes(stackEntity));
                    formulas.AddRange(GetConstructionPackageFormulas(stackEntity));

                    // 子代価表作成
                    foreach (var (child, descendantStack) in childEntities.descendants)
                    {
                        // Each descendant is processed as a one-stack tree. Its constitution set
                        // is passed down so the child table takes the code already written into
                        // the parent's reference, and the shared lists and display order keep
                        // growing in depth-first order.
                        CreateRegistData(ref parentDisplayOrder,
                                         new[] { descendantStack },
                                         child,
                                         parentList,
                                         parentSurveyPriceData,
                                         constitutions,
                                         specialConstitutions,
                                         constitutionAggregates,
                                         rateTables,
                                         rateItems,
                                         formulaAddresses,
                                         formulaTypes,
                                         formulas);
                    }
                }
                else
                {
                    // A stack of any other kind aborts the walk with a bare Exception, discarding
                    // everything collected so far, because nothing is saved until the end.
                    throw new Exception();
                }
            }
        }
        /// <summary>
        /// Builds the price_table row for one stack and advances the caller's display order by
        /// exactly one. When specialEntity is set, the row becomes the matching Special element
        /// type. It then takes its code from that set's ReferenceCodeFormula, and the master record
        /// lookup for the round formula and remarks is skipped.
        /// </summary>
        private static OriginalPriceTableDBEntity CreatePriceTableParentEntity(ref long parentDisplayOrder,
                                                                               ConstitutionSet specialEntity,
                                                                               StackEntity stackEntity)
        {
            var isSpecial = specialEntity != null;
            // The ref parameter is copied into a local because local functions cannot capture ref
            // parameters. CreateBase increments the copy, and the line after CreateData writes it
            // back. A counter of 5 gives this table order 5 and leaves 6 for the caller.
            var displayOrder = parentDisplayOrder;

            var ret = CreateData(stackEntity);

            parentDisplayOrder = displayOrder;

            return ret;
            
            OriginalPriceTableDBEntity CreateData(BaseStackEntity entity)
            {
                switch (entity)
                {
                    case YardstickStackEntity yardstick: return CommonProcessYardstick(yardstick);
                    // Special stacks are handled through their Source, the underlying standard
                    // item. For a special stack, isSpecial is normally true, and the Source is
                    // then read only for its price table type.
                    case SpecialYardstickStackEntity special: return CommonProcessYardstick(special.Source);

                    case MachineOperationStackEntity machineOperation: return CommonProcessMachineOperation(machineOperation);
                    case SpecialMachineOperationStackEntity special: return CommonProcessMachineOperation(special.Source);

                    case ConstructionPackageStackEntity constructionPackage: return CommonProcessConstructionPackage(constructionPackage);
                    case SpecialConstructionPackageStackEntity special: return CommonProcessConstructionPackage(special.Source);

                    default: throw new Exception();
                }
            }
            OriginalPriceTableDBEntity CommonProcessYardstick(IYardstickStack yardstick)
            {
                var ret = CreateBase();
                // Master data is fetched only for non-special tables with a source. Otherwise the
                // round formula falls back to "{1}" and the remarks to an empty string.
                var yardstickDbEntity = !isSpecial && (yardstick != null) ? yardstick.GetYardstickDBEntity() : null;

                // A missing source, as a special stack without Source can have, stores price table
                // type 0.
                ret.PriceTableType = yardstick != null ? (short)yardstick.PriceTableType.Value : (short)0;
                ret.ElementType = (short)(isSpecial ? PriceTableElementType.SpecialYardstick : PriceTableElementType.OriginalYardstick);
                ret.UnitPriceRoundFormula = yardstickDbEntity?.UnitPriceRoundFormula ?? "{1}";
                ret.Remarks = yardstickDbEntity?.Remarks ?? string.Empty;

                return ret;
            }
            OriginalPriceTableDBEntity CommonProcessMachineOperation(IMachineOperationStack machineOperation)
            {
                var ret = CreateBase();
                var machineOperationDbEntity = !isSpecial && (machineOperation != null) ? machineOperation.GetMachineOperationDBEntity() : null;

                ret.PriceTableType = machineOperation != null ? (short)machineOperation.PriceTableType.Value : (short)0;
                ret.ElementType = (short)(isSpecial ? PriceTableElementType.SpecialMachineOperation : PriceTableElementType.OriginalMachineOperation);
                ret.UnitPriceRoundFormula = machineOperationDbEntity?.UnitPriceRoundFormula ?? "{1}";
                ret.Remarks = machineOperationDbEntity?.Remarks ?? string.Empty;

                return ret;
            }
            OriginalPriceTableDBEntity CommonProcessConstructionPackage(IConstructionPackageStack constructionPackage)
            {
                var ret = CreateBase();
                var constructionPackageDbEntity = !isSpecial && (constructionPackage != null) ? constructionPackage.GetConstructionPackageDBEntity() : null;

                // Construction package tables always store price table type 0, whatever the source
                // holds.
                ret.PriceTableType = 0;
                ret.ElementType = (short)(isSpecial ? PriceTableElementType.SpecialConstructionPackage : PriceTableElementType.OriginalConstructionPackage);
                ret.UnitPriceRoundFormula = constructionPackageDbEntity?.UnitPriceRoundFormula ?? "{1}";
                ret.Remarks = constructionPackageDbEntity?.Remarks ?? string.Empty;

                return ret;
            }
            OriginalPriceTableDBEntity CreateBase()
            {
                // Every stack that reaches here must be a branch stack, because survey quantity
                // lives there; any other stack throws.
                var branchStack = stackEntity as BranchStackEntity ?? throw new Exception();
                // An empty or null survey quantity is stored as "1".
                var surveyQuantity = string.IsNullOrEmpty(branchStack.SurveyQuantity.Value) ? "1" : branchStack.SurveyQuantity.Value;
                // The code comes from the parent's special constitution when there is one, so the
                // parent's reference and this table's key are the same string. Otherwise a fresh
                // unique code is used. The display code falls back to the notation code when it is
                // empty, and the update date is today's date with no time part.
                return new OriginalPriceTableDBEntity
                {
                    PriceTableCode = specialEntity?.Constitution.ReferenceCodeFormula ?? UniqueCode.Generate(),
                    PriceTableDisplayCode = !string.IsNullOrEmpty(stackEntity.DisplayCode.Value) ? stackEntity.DisplayCode.Value : stackEntity.NotationCode.Value,
                    PriceTableName = stackEntity.Name.Value ?? string.Empty,
                    PriceTableStandardName = stackEntity.StandardName.Value ?? string.Empty,
                    Unit = stackEntity.Unit.Value ?? string.Empty,

                    QuantitySurveyFormula = surveyQuantity,

                    UpdateDate = DateTime.Today,

                    DisplayOrder = displayOrder++,
                };
            }
        }
        /// <summary>
        /// Returns one address row for a construction package stack, holding its year, month,
        /// revision and the orderer and standard category codes under the new table's code. Any
        /// other stack yields an empty sequence.
        /// </summary>
        private static IEnumerable<OriginalConstructionPackageFormulaAddressDBEntity> GetConstructionPackageFormulaAddresses(StackEntity stack, string newPriceTableCode)
        {
            if (!(stack is IConstructionPackageStackCore constructionPackageStack))
            {
                return Enumerable.Empty<OriginalConstructionPackageFormulaAddressDBEntity>();
            }

            // The address values are read through .Value with no null check on the address object;
            // a construction package stack is assumed to always carry one.
            var constructionPackageFormulaAddress = constructionPackageStack.ConstructionPackageFormulaAddress;

            var address = new OriginalConstructionPackageFormulaAddressDBEntity()
            {
                PriceTableCode = newPriceTableCode,
                ConstructionPackageYear = constructionPackageFormulaAddress.ConstructionPackageYear,
                ConstructionPackageMonth = constructionPackageFormulaAddress.ConstructionPackageMonth,
                ConstructionPackageRevision = constructionPackageFormulaAddress.ConstructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = constructionPackageFormulaAddress.ConstructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = constructionPackageFormulaAddress.ConstructionPackageStandardCategoryCode,
            };

            return new[] { address };
        }
        /// <summary>
        /// Copies the formula headers of the stack's construction package from master data. The
        /// rows are keyed by package year, month, revision and category codes rather than by price
        /// table code, so two tables built from the same package produce identical rows.
        /// </summary>
        private static IEnumerable<OriginalConstructionPackageFormulaTypeDBEntity> GetConstructionPackageFormulaTypes(StackEntity stack)
        {
            if (!(stack is IConstructionPackageStackCore constructionPackageStack))
            {
                return Enumerable.Empty<OriginalConstructionPackageFormulaTypeDBEntity>();
            }

            var formulas = new List<OriginalConstructionPackageFormulaTypeDBEntity>();

            // The formula set is looked up again here and again in GetConstructionPackageFormulas,
            // one lookup per method and stack.
            var formulaSet = CoreContext.Construction.DynamicMasterData.ConstructionPackageMasterData.GetConstructionPackageFormulaSet(constructionPackageStack);

            foreach (var formulaHeader in formulaSet.FormulaHeaders)
            {
                var formulaType = new OriginalConstructionPackageFormulaTypeDBEntity()
                {
                    ConstructionPackageYear = formulaSet.ConstructionPackageYear,
                    ConstructionPackageMonth = formulaSet.ConstructionPackageMonth,
                    ConstructionPackageRevision = formulaSet.ConstructionPackageRevision,
                    ConstructionPackageOrdererCategoryCode = formulaSet.ConstructionPackageOrdererCategoryCode,
                    ConstructionPackageStandardCategoryCode = formulaSet.ConstructionPackageStandardCategoryCode,

                    FormulaType = formulaHeader.FormulaType,
                    DisplayFormula = formulaHeader.DisplayFormula,
                    Remarks = formulaHeader.Remarks,
                    DisplayOrder = formulaHeader.DisplayOrder,
                };

                formulas.Add(formulaType);
            }

            return formulas.ToArray();
        }
        /// <summary>
        /// Flattens every header's formula details into one row per detail, tagging each with its
        /// header's formula type. A package with two headers of three details each gives six rows.
        /// </summary>
        private static IEnumerable<OriginalConstructionPackageFormulaDBEntity> GetConstructionPackageFormulas(StackEntity stack)
        {
            if (!(stack is IConstructionPackageStackCore constructionPackageStack))
            {
                return Enumerable.Empty<OriginalConstructionPackageFormulaDBEntity>();

            }
            var formulas = new List<OriginalConstructionPackageFormulaDBEntity>();

            var formulaSet = CoreContext.Construction.DynamicMasterData.ConstructionPackageMasterData.GetConstructionPackageFormulaSet(constructionPackageStack);

            // The header and detail pairs are materialized into an array before the loop, so the
            // formula set is enumerated only once.
            foreach (var (type, parameter) in (from header in formulaSet.FormulaHeaders
                                               from detail in formulaSet.GetFormulaDetails((ConstructionPackageFormulaType)header.FormulaType)
                                               select (header.FormulaType, detail)).ToArray())
            {
                var formula = new OriginalConstructionPackageFormulaDBEntity()
                {
                    ConstructionPackageYear = formulaSet.ConstructionPackageYear,
                    ConstructionPackageMonth = formulaSet.ConstructionPackageMonth,
                    ConstructionPackageRevision = formulaSet.ConstructionPackageRevision,
                    ConstructionPackageOrdererCategoryCode = formulaSet.ConstructionPackageOrdererCategoryCode,
                    ConstructionPackageStandardCategoryCode = formulaSet.ConstructionPackageStandardCategoryCode,

                    FormulaType = type,
                    FormulaSequence = parameter.FormulaSequence,
                    Formula = parameter.Formula,
                    RoundInheritedType = parameter.RoundInheritedType,
                    RoundFormula = parameter.RoundFormula,
                };

                formulas.Add(formula);
            }

            return formulas.ToArray();
        }
        /// <summary>
        /// Turns one parent's child stacks into rows keyed by the parent's code. It returns those
        /// rows, the special children that need tables of their own (descendants), and whether an
        /// adjustment price was found. Constitution display orders restart at 1 for each parent.
        /// </summary>
        private static (List<ConstitutionSet> constitutions,
                        List<OriginalUnitPriceTableSpecialConstitutionDBEntity> specialConstitutions,
                        List<OriginalPriceTableUnitPriceTableConstitutionAggregateDBEntity> constitutionAggregates,
                        List<OriginalConstructionPackageContitutionRateTableDBEntity> rateTables,
                        List<RateItemSet> rateItemSets,
                        List<(ConstitutionSet child, BaseStackEntity stack)> descendants,
                        bool isFixedSurveyUnitPrice) CreatePriceTableChildEntities(OriginalPriceTableDBEntity parentEntity, IEnumerable<BaseStackEntity> children)
        {
            var constitutions = new List<ConstitutionSet>();
            var constitutionAggregates = new List<OriginalPriceTableUnitPriceTableConstitutionAggregateDBEntity>();
            var rateTables = new List<OriginalConstructionPackageContitutionRateTableDBEntity>();
            var rateTableItems = new List<RateItemSet>();
            var specialConstitutions = new List<OriginalUnitPriceTableSpecialConstitutionDBEntity>();
            var descendants = new List<(ConstitutionSet child, BaseStackEntity stack)>();

            // Shared by every CreateConstitutionDataBase call for this parent, including calls
            // whose sets are only used as links to child tables. Those calls also use up a number.
            int displayOrder = 1;
            var isFixedSurveyUnitPrice = false;
            // Seed for this parent's rate table display orders, raised by one for each standard
            // unit price detail.
            var tableDisplayOrder = GetNewDisplayOrderConstructionPackageRateTable();

            foreach (var child in children)
            {
                switch (child)
                {
                    case IConstructionPackageDetailStack detail:
                        {
                            switch (detail)
                            {
                                case IConstructionPackageDetailStandardUnitPriceStack standardUnitPrice:
                                    rateTables.Add(CreateRateTable(standardUnitPrice));
                                    break;
                                case IConstructionPackageDetailRateStack rate:
                                    // A rate detail refers to no other item, so it carries neither
                                    // a year row nor a constitution row.
                                    rateTableItems.Add(new RateItemSet(CreateRateItem(rate), null, null));
                                    break;
                                case IConstructionPackageDetailEstimateAreaUnitPriceStack estimateAreaUnitPrice:
                                    {
                                        // An estimate area detail yields a rate item plus the
                                        // stack it refers to, its first child. The branches below
                                        // decide whether that referred stack adds a special
                                        // constitution or a child table.
                                        var (item, descendant) = CreateEstimateAreaRateItem(estimateAreaUnitPrice);
                                        var refData = item.RateItem;

                                        rateTableItems.Add(item);

                                        switch (descendant)
                                        {
                                            case SpecialBasicUnitPriceStackEntity specialBasicUnitPrice:
                                                specialConstitutions.Add(CreateSpecialConstitution(specialBasicUnitPrice, (short)refData.DisplayOrder));
                                                break;
                                            // A special yardstick, machine operation or
                                            // construction package under an estimate area becomes
                                            // a child table. The constitution set built here is
                                            // not added to constitutions; only its reference type
                                            // and code are copied onto the rate item. This is the
                                            // link GetDeleteChildCodeList follows through
                                            // EstimateAreaReferenceCodeFormula.
                                            case BranchStackEntity branch:
                                                var specialEntity = branch switch
                                                {
                                                    SpecialYardstickStackEntity specialYardstick => CreateYardstickDataConsts(specialYardstick),
                                                    SpecialMachineOperationStackEntity specialMachineOperation => CreateMachineOperationDataConsts(specialMachineOperation),
                                                    SpecialConstructionPackageStackEntity specialConstructionPackage => CreateConstructionPackageConsts(specialConstructionPackage),
                                                    _ => null,
                                                };
                                                // Any other branch stack leaves the rate item as
                                                // CreateEstimateAreaRateItem built it and adds no
                                                // child table.
                                                if (specialEntity != null)
                                                {
                                                    refData.ReferenceType = specialEntity.Constitution.ReferenceType;
                                                    refData.EstimateAreaReferenceCodeFormula = specialEntity.Constitution.ReferenceCodeFormula;

                                                    descendants.Add((specialEntity, branch));
                                                }
                                                break;
                                        }
                                    }
                                    break;
                                default: throw new NotSupportedException();
                            }
                        }
                        break;
                    case AdjustmentPriceStackEntity adjustmentPrice:
                        // Adjustment price stacks add no constitution row; they only make
                        // CreateRegistData store the parent's fixed survey unit price.
                        isFixedSurveyUnitPrice = true;
                        break;
                    default:
                        {
                            // Every other child must be one of the listed stack kinds, or the run
                            // stops with a bare Exception. The flag tells whether the row is
                            // special. An unknown stack still gets a basic constitution row, with
                            // its reference type chosen by CreateConstitutionDataBase.
                            var (constitution, isSpecial) = child switch
                            {
                                BasicUnitPriceStackEntity basicUnitPrice => (CreateUnitPriceDataConsts(basicUnitPrice), false),
                                SystemUnitPriceStackEntity systemUnitPrice => (CreateUnitPriceDataConsts(systemUnitPrice), false),

                                SpecialBasicUnitPriceStackEntity specialBasicUnitPrice => (CreateUnitPriceDataConsts(specialBasicUnitPrice), true),

                                YardstickStackEntity yardstick => (CreateYardstickDataConsts(yardstick), false),
                                SpecialYardstickStackEntity special => (CreateYardstickDataConsts(special), true),

                                MachineOperationStackEntity machineOperation => (CreateMachineOperationDataConsts(machineOperation), false),
                                SpecialMachineOperationStackEntity special => (CreateMachineOperationDataConsts(special), true),

                                ConstructionPackageStackEntity constructionPackage => (CreateConstructionPackageConsts(constructionPackage), false),
                                SpecialConstructionPackageStackEntity special => (CreateConstructionPackageConsts(special), true),

                                UnknownStackEntity unknown => (CreateConstitutionDataBase(unknown, false), false),

                                _ => throw new Exception(),
                            };

                            constitutions.Add(constitution);

                            if (isSpecial)
                            {
                                // A special basic unit price also gets a special constitution row
                                // under the same sequence. The other special kinds are queued as
                                // descendants, so CreateRegistData builds a table for them whose
                                // code equals this row's ReferenceCodeFormula.
                                if (child is SpecialBasicUnitPriceStackEntity special)
                                {
                                    specialConstitutions.Add(CreateSpecialConstitution(special, special.ConstitutionSequence.Value));
                                }
                                else
                                {
                                    descendants.Add((constitution, child));
                                }
                            }
                        }
                        break;
                }
                // These local functions sit inside the loop body but only capture parentEntity and
                // the counters, so every iteration sees the same parent code and the shared
                // display orders.
                OriginalConstructionPackageContitutionRateTableDBEntity CreateRateTable(IConstructionPackageDetailStandardUnitPriceStack entity)
                {
                    return new OriginalConstructionPackageContitutionRateTableDBEntity
                    {
                        PriceTableCode = parentEntity.PriceTableCode,
                        StandardUnitPrice = entity.StandardUnitPrice.ToDecimal(),
                        Remarks = entity.Remarks.Value,

                        AdjustmentNumerator = 1,
                        AdjustmentDenominator = 1,

                        DisplayOrder = tableDisplayOrder++,
                    };
                }
                // A rate detail becomes a rate item keyed by the name of its detail type. It has
                // empty reference fields and a 1/1 adjustment. StackType.None is not listed in
                // GetReferenceType, so it takes the default branch there. Its display order is the
                // detail type's numeric value, so items sort by detail kind.
                OriginalConstructionPackageContitutionRateItemDBEntity CreateRateItem(IConstructionPackageDetailRateStack entity)
                {
                    return new OriginalConstructionPackageContitutionRateItemDBEntity()
                    {
                        PriceTableCode = parentEntity.PriceTableCode,
                        ConstitutionItemKey = Enum.GetName(typeof(ConstructionPackageDetailType), entity.ConstructionPackageDetailType.Value),

                        ConstitutionDisplayCode = string.Empty,
                        ConstitutionNotationCode = string.Empty,
                        MachineLaborMaterialConstitutionRate = entity.ConstitutionRate.Value,

                        ReferenceType = GetReferenceType(StackType.None),
                        StandardAreaUnitPriceFormula = string.Empty,
                        EstimateAreaReferenceCodeFormula = string.Empty,
                        EstimateAreaUnitPriceFormula = string.Empty,
                        EstimateAreaUnitPriceRoundFormula = string.Empty,
                        RepresentativeMachineLaborMaterialStandardName = string.Empty,

                        AdjustmentNumerator = 1,
                        AdjustmentDenominator = 1,

                        DisplayOrder = (long)entity.ConstructionPackageDetailType.Value,
                    };
                }
                (RateItemSet, BaseStackEntity) CreateEstimateAreaRateItem(IConstructionPackageDetailEstimateAreaUnitPriceStack entity)
                {
                    // The estimate area item refers to the detail's first child stack. First
                    // throws InvalidOperationException when the detail has no child.
                    var standardAreaUnitPrice = entity.StandardAreaUnitPrice.Value;
                    var childStacks = CoreContext.Construction.StackNodes.GetChildStacks(entity.StackId);
                    var descendant = childStacks.First();

                    // Collects the referred item's name, code, unit price, display code and
                    // notation code. Standard items supply their master code. Special items supply
                    // the parent's own code, and the caller replaces that with the child table's
                    // code for the special table kinds. Only basic unit prices supply a unit
                    // price.
                    var (refName, refCode, refUnitPrice, refDisplayCode, refNotationCode) = descendant switch
                    {
                        SpecialBasicUnitPriceStackEntity special => (special.Name.Value, parentEntity.PriceTableCode, special.UnitPrice.Value, special.DisplayCode.Value, special.NotationCode.Value),
                        IBasicUnitPriceStack basicUnitPrice => basicUnitPrice.UnitPriceType.Value switch
                        {
                            UnitPriceType.EstimatedUnitPrice => (basicUnitPrice.Name.Value, basicUnitPrice.BasicUnitPriceCode.Value, basicUnitPrice.UnitPrice.Value, basicUnitPrice.DisplayCode.Value, string.Empty),
                            _ => (basicUnitPrice.Name.Value, basicUnitPrice.BasicUnitPriceCode.Value, basicUnitPrice.UnitPrice.Value, basicUnitPrice.DisplayCode.Value, string.Empty),
                        },
                        YardstickStackEntity yardstick => (yardstick.Name.Value, yardstick.YardstickCode.Value, string.Empty, yardstick.DisplayCode.Value, string.Empty),
                        MachineOperationStackEntity operation => (operation.Name.Value, operation.MachineOperationCode.Value, string.Empty, operation.DisplayCode.Value, string.Empty),
                        ConstructionPackageStackEntity constructionPackage => (constructionPackage.Name.Value, constructionPackage.ConstructionPackageCode.Value, string.Empty, constructionPackage.DisplayCode.Value, string.Empty),
                        SpecialYardstickStackEntity special => (special.Name.Value, parentEntity.PriceTableCode, string.Empty, special.DisplayCode.Value, special.NotationCode.Value),
                        SpecialMachineOperationStackEntity special => (special.Name.Value, parentEntity.PriceTableCode, string.Empty, special.DisplayCode.Value, special.NotationCode.Value),
                        SpecialConstructionPackageStackEntity special => (special.Name.Value, parentEntity.PriceTableCode, string.Empty, special.DisplayCode.Value, special.NotationCode.Value),
                        _ => throw new NotSupportedException(),
                    };

                    // Collects the price period and category codes of the referred item. Basic and
                    // system unit prices fill the basic unit price category, while the table kinds
                    // fill the orderer and standard categories. A stack matching none of the
                    // interfaces gets the same placeholders as a new year row: "0000", "00" and
                    // revision 0.
                    var (year, month, revision, bupCategoryCode, yardstickOrderCategoryCode, yardstickStandardCategory) = descendant switch
                    {
                        IBasicUnitPriceStack basicUnitPrice => (basicUnitPrice.BasicUnitPriceYear.Value, basicUnitPrice.BasicUnitPriceMonth.Value, basicUnitPrice.BasicUnitPriceRevision.Value, basicUnitPrice.BasicUnitPriceCategoryCode.Value, string.Empty, string.Empty),
                        ISystemUnitPriceStack systemUnitPrice => (systemUnitPrice.BasicUnitPriceYear.Value, systemUnitPrice.BasicUnitPriceMonth.Value, systemUnitPrice.BasicUnitPriceRevision.Value, systemUnitPrice.BasicUnitPriceCategoryCode.Value, string.Empty, string.Empty),

                        IYardstickStack yardstick => (yardstick.YardstickYear.Value, yardstick.YardstickMonth.Value, yardstick.YardstickRevision.Value, string.Empty, yardstick.YardstickOrdererCategoryCode.Value, yardstick.YardstickStandardCategoryCode.Value),
                        IMachineOperationStack machineOperation => (machineOperation.MachineOperationYear.Value, machineOperation.MachineOperationMonth.Value, machineOperation.MachineOperationRevision.Value, string.Empty, machineOperation.MachineOperationOrdererCategoryCode.Value, machineOperation.MachineOperationStandardCategoryCode.Value),
                        IConstructionPackageStack constructionPackage => (constructionPackage.ConstructionPackageYear.Value, constructionPackage.ConstructionPackageMonth.Value, constructionPackage.ConstructionPackageRevision.Value, string.Empty, constructionPackage.ConstructionPackageOrdererCategoryCode.Value, constructionPackage.ConstructionPackageStandardCategoryCode.Value),

                        _ => ("0000", "00", (short)0, string.Empty, string.Empty, string.Empty),
                    };

                    // The round formula is set to "{0}" only when a unit price was found;
                    // otherwise it stays empty to match the empty unit price formula.
                    var ret = new OriginalConstructionPackageContitutionRateItemDBEntity
                    {
                        PriceTableCode = parentEntity.PriceTableCode,
                        ConstitutionItemKey = Enum.GetName(typeof(ConstructionPackageDetailType), entity.ConstructionPackageDetailType.Value),

                        ConstitutionDisplayCode = refDisplayCode ?? string.Empty,
                        ConstitutionNotationCode = refNotationCode ?? string.Empty,
                        MachineLaborMaterialConstitutionRate = entity.ConstitutionRate.Value ?? string.Empty,

                        ReferenceType = GetReferenceType(descendant.StackType.Value),
                        StandardAreaUnitPriceFormula = standardAreaUnitPrice,
                        EstimateAreaReferenceCodeFormula = refCode ?? string.Empty,
                        EstimateAreaUnitPriceFormula = refUnitPrice,
                        EstimateAreaUnitPriceRoundFormula = string.IsNullOrEmpty(refUnitPrice) ? string.Empty : "{0}",
                        RepresentativeMachineLaborMaterialStandardName = refName ?? string.Empty,

                        AdjustmentNumerator = 1,
                        AdjustmentDenominator = 1,

                        DisplayOrder = (long)entity.ConstructionPackageDetailType.Value,
                    };
                    // The year row uses the detail type's value as its constitution sequence, the
                    // same number the rate item uses as its display order. This keeps the pair
                    // aligned without a real constitution row.
                    var yearEntity = new OriginalUnitPriceTableConstitutionYearDBEntity()
                    {
                        PriceTableCode = parentEntity.PriceTableCode,
                        ConstitutionSequence = (short)entity.ConstructionPackageDetailType.Value,

                        Year = year,
                        Month = month,
                        Revision = revision,
                        BasicUnitPriceCategoryCode = bupCategoryCode ?? string.Empty,
                        OrderCategoryCode = yardstickOrderCategoryCode ?? string.Empty,
                        StandardCategoryCode = yardstickStandardCategory ?? string.Empty,
                    };

                    // A special basic unit price instead brings a full constitution set. It is
                    // renumbered onto the detail type's sequence, and its own year and
                    // constitution rows replace the yearEntity built above. Its other four rows
                    // are not stored.
                    if (descendant is SpecialBasicUnitPriceStackEntity specialBasicUnitPriceStack)
                    {
                        var csEntity = CreateUnitPriceDataConsts(specialBasicUnitPriceStack);
                        csEntity.SetConstitutionSequence((short)entity.ConstructionPackageDetailType.Value);

                        return (new RateItemSet(ret, csEntity.Year, csEntity.Constitution), descendant);
                    }
                    else
                    {
                        return (new RateItemSet(ret, yearEntity, null), descendant);
                    }
                }

                // Stores a special basic unit price's type and aggregate category code under the
                // given sequence of the parent table. Callers pass either the stack's own sequence
                // or, for estimate area items, the detail type's value.
                OriginalUnitPriceTableSpecialConstitutionDBEntity CreateSpecialConstitution(IBasicUnitPriceCore entity, short constitutionSequence)
                {
                    return new OriginalUnitPriceTableSpecialConstitutionDBEntity()
                    {
                        PriceTableCode = parentEntity.PriceTableCode,
                        ConstitutionSequence = constitutionSequence,

                        BasicUnitPriceType = (short)entity.BasicUnitPriceType,
                        BasicUnitPriceAggregateCategoryCode = entity.AggregateCategoryCode.Value,
                    };
                }
                // Builds the set for basic, system and special basic unit price stacks on top of
                // CreateConstitutionDataBase. Basic prices set the quantity rounding kind, the
                // unit price source and the year; system prices set only the year. Special basic
                // prices set the unit price from a formula.
                ConstitutionSet CreateUnitPriceDataConsts(StackEntity entity)
                {
                    // Special is decided by the stack type here, not by the caller's flag. The
                    // same rule drives the display code against notation code choice in
                    // CreateConstitutionDataBase.
                    var isSpecial = entity.StackType.Value == StackType.SpecialBasicUnitPrice;

                    var constitution = CreateConstitutionDataBase(entity, isSpecial);

                    if (entity is IBasicUnitPriceStack basicUnitPrice)
                    {
                        constitution.Quantity.RoundSettingKind = ((int)basicUnitPrice.BasicUnitPriceType.ToQuantityRoundSettingKindType()).ToString();

                        // An estimated unit price is kept as a calculation formula. Any other unit
                        // price is copied onto the constitution row as a fixed value, and the unit
                        // price row is marked as a reference with no formula.
                        if (basicUnitPrice.UnitPriceType.Value == UnitPriceType.EstimatedUnitPrice)
                        {
                            constitution.UnitPrice.InputType = PriceTableInputType.Types.Calculation.ToTypeString();
                            constitution.UnitPrice.Formula = basicUnitPrice.UnitPrice.Value ?? string.Empty;
                            constitution.UnitPrice.RoundFormula = "{1}";
                        }
                        else
                        {
                            constitution.Constitution.UnitPrice = basicUnitPrice.UnitPrice.Value ?? string.Empty;

                            constitution.UnitPrice.InputType = PriceTableInputType.Types.Reference.ToTypeString();
                            constitution.UnitPrice.Formula = string.Empty;
                            constitution.UnitPrice.RoundFormula = "{1}";
                        }

                        // The price row multiplies the quantity token [Q] by the unit price token
                        // [U], rounded with "{1}". The same setup appears in each Consts builder
                        // below.
                        constitution.Price.InputType = PriceTableInputType.Types.Calculation.ToTypeString();
                        constitution.Price.Formula = "[Q]*[U]";
                        constitution.Price.RoundFormula = "{1}";

                        constitution.Year.Year = basicUnitPrice.BasicUnitPriceYear.Value;
                        constitution.Year.Month = basicUnitPrice.BasicUnitPriceMonth.Value;
                        constitution.Year.Revision = basicUnitPrice.BasicUnitPriceRevision.Value;
                        constitution.Year.BasicUnitPriceCategoryCode = basicUnitPrice.BasicUnitPriceCategoryCode.Value;
                    }
                    else if (entity is ISystemUnitPriceStack systemUnitPrice)
                    {
                        constitution.Year.Year = systemUnitPrice.BasicUnitPriceYear.Value;
                        constitution.Year.Month = systemUnitPrice.BasicUnitPriceMonth.Value;
                        constitution.Year.Revision = systemUnitPrice.BasicUnitPriceRevision.Value;
                        constitution.Year.BasicUnitPriceCategoryCode = systemUnitPrice.BasicUnitPriceCategoryCode.Value;
                    }
                    else if (entity is SpecialBasicUnitPriceStackEntity)
                    {
                        // A special basic unit price has no master record, so its year row keeps
                        // the "0000" and "00" placeholders. Its unit price is always stored as a
                        // calculation formula.
                        constitution.UnitPrice.InputType = PriceTableInputType.Types.Calculation.ToTypeString();
                        constitution.UnitPrice.Formula = entity.UnitPrice.Value ?? string.Empty;
                        constitution.UnitPrice.RoundFormula = "{1}";

                        constitution.Price.InputType = PriceTableInputType.Types.Calculation.ToTypeString();
                        constitution.Price.Formula = "[Q]*[U]";
                        constitution.Price.RoundFormula = "{1}";
                    }

                    return constitution;
                }
                // The unit price of a yardstick constitution is a reference to the yardstick's own
                // table. The year row is filled only when the stack exposes IYardstickStack, so a
                // special stack that does not keeps the placeholders. The machine operation and
                // construction package builders below follow the same pattern.
                ConstitutionSet CreateYardstickDataConsts(StackEntity entity)
                {
                    var isSpecial = entity.StackType.Value == StackType.SpecialYardstick;
                    var ret = CreateConstitutionDataBase(entity, isSpecial);

                    ret.UnitPrice.InputType = PriceTableInputType.Types.Reference.ToTypeString();
                    ret.UnitPrice.Formula = string.Empty;
                    ret.UnitPrice.RoundFormula = "{1}";

                    ret.Price.InputType = PriceTableInputType.Types.Calculation.ToTypeString();
                    ret.Price.Formula = "[Q]*[U]";
                    ret.Price.RoundFormula = "{1}";

                    if (entity is IYardstickStack yardstick)
                    {
                        ret.Year.Year = yardstick.YardstickYear.Value;
                        ret.Year.Month = yardstick.YardstickMonth.Value;
                        ret.Year.Revision = yardstick.YardstickRevision.Value;
                        ret.Year.OrderCategoryCode = yardstick.YardstickOrdererCategoryCode.Value;
                        ret.Year.StandardCategoryCode = yardstick.YardstickStandardCategoryCode.Value;
                    }

                    return ret;
                }
                ConstitutionSet CreateMachineOperationDataConsts(StackEntity entity)
                {
                    var isSpecial = entity.StackType.Value == StackType.SpecialMachineOperation;
                    var ret = CreateConstitutionDataBase(entity, isSpecial);

                    ret.UnitPrice.InputType = PriceTableInputType.Types.Reference.ToTypeString();
                    ret.UnitPrice.Formula = string.Empty;
                    ret.UnitPrice.RoundFormula = "{1}";

                    ret.Price.InputType = PriceTableInputType.Types.Calculation.ToTypeString();
                    ret.Price.Formula = "[Q]*[U]";
                    ret.Price.RoundFormula = "{1}";

                    if (entity is IMachineOperationStack operation)
                    {
                        ret.Year.Year = operation.MachineOperationYear.Value;
                        ret.Year.Month = operation.MachineOperationMonth.Value;
                        ret.Year.Revision = operation.MachineOperationRevision.Value;
                        ret.Year.OrderCategoryCode = operation.MachineOperationOrdererCategoryCode.Value;
                        ret.Year.StandardCategoryCode = operation.MachineOperationStandardCategoryCode.Value;
                    }

                    return ret;
                }
                ConstitutionSet CreateConstructionPackageConsts(StackEntity entity)
                {
                    var isSpecial = entity.StackType.Value == StackType.SpecialConstructionPackage;
                    var ret = CreateConstitutionDataBase(entity, isSpecial);

                    ret.UnitPrice.InputType = PriceTableInputType.Types.Reference.ToTypeString();
                    ret.UnitPrice.Formula = string.Empty;
                    ret.UnitPrice.RoundFormula = "{1}";

                    ret.Price.InputType = PriceTableInputType.Types.Calculation.ToTypeString();
                    ret.Price.Formula = "[Q]*[U]";
                    ret.Price.RoundFormula = "{1}";

                    if (entity is IConstructionPackageStack constructionPackage)
                    {
                        ret.Year.Year = constructionPackage.ConstructionPackageYear.Value;
                        ret.Year.Month = constructionPackage.ConstructionPackageMonth.Value;
                        ret.Year.Revision = constructionPackage.ConstructionPackageRevision.Value;
                        ret.Year.OrderCategoryCode = constructionPackage.ConstructionPackageOrdererCategoryCode.Value;
                        ret.Year.StandardCategoryCode = constructionPackage.ConstructionPackageStandardCategoryCode.Value;
                    }
                    return ret;
                }

                // Creates the six rows of one constitution with neutral defaults: input type None,
                // empty formulas, and "0000", "00" and 0 for the year. The Consts builders then
                // overwrite what applies. The shared key is the parent code plus the stack's
                // ConstitutionSequence, which SetNewConstitutionSequences must already have set.
                ConstitutionSet CreateConstitutionDataBase(StackEntity entity, bool isSpecial)
                {
                    // Special rows keep the notation code and blank the display code, while other
                    // rows do the opposite. If GetReferenceCodeFormula reports the referenced
                    // original table as changed or missing, the reference type is recorded as
                    // Unknown and the code comes back empty.
                    var cons = new OriginalUnitPriceTableConstitutionDBEntity
                    {
                        PriceTableCode = parentEntity.PriceTableCode,
                        ConstitutionSequence = entity.ConstitutionSequence.Value,

                        ConstitutionDisplayCode = isSpecial ? string.Empty : entity.DisplayCode.Value,
                        ConstitutionNotationCode = isSpecial ? entity.NotationCode.Value : string.Empty,
                        ConstitutionName = entity.Name.Value ?? string.Empty,
                        ConstitutionStandardName = entity.StandardName.Value ?? string.Empty,
                        Unit = entity.Unit.Value ?? string.Empty,
                        Quantity = entity.Quantity.Value ?? string.Empty,
                        Summary = entity.Summary.Value ?? string.Empty,

                        ReferenceCodeFormula = GetReferenceCodeFormula(entity, out var isInvalid),
                        ReferenceType = GetReferenceType(isInvalid ? StackType.Unknown : entity.StackType.Value),

                        DisplayOrder = displayOrder++,
                    };
                    // The quantity row repeats the stack's quantity as its formula. Rounding kind
                    // "0" and "{1}" are defaults that CreateUnitPriceDataConsts may replace for
                    // basic unit prices.
                    var quantity = new OriginalUnitPriceTableConstitutionQuantityDBEntity
                    {
                        PriceTableCode = parentEntity.PriceTableCode,
                        ConstitutionSequence = entity.ConstitutionSequence.Value,

                        InputType = PriceTableInputType.Types.None.ToTypeString(),
                        Formula = entity.Quantity.Value ?? string.Empty,
                        RoundSettingKind = "0",
                        RoundFormula = "{1}",
                    };
                    var unitPrice = new OriginalUnitPriceTableConstitutionUnitPriceDBEntity
                    {
                        PriceTableCode = parentEntity.PriceTableCode,
                        ConstitutionSequence = entity.ConstitutionSequence.Value,

                        InputType = PriceTableInputType.Types.None.ToTypeString(),
                        Formula = string.Empty,
                        RoundFormula = string.Empty,
                    };
                    var price = new OriginalUnitPriceTableConstitutionPriceDBEntity
                    {
                        PriceTableCode = parentEntity.PriceTableCode,
                        ConstitutionSequence = entity.ConstitutionSequence.Value,

                        InputType = PriceTableInputType.Types.None.ToTypeString(),
                        Formula = string.Empty,
                        RoundFormula = string.Empty,
                    };
                    var rate = new OriginalUnitPriceTableConstitutionRateDBEntity
                    {
                        PriceTableCode = parentEntity.PriceTableCode,
                        ConstitutionSequence = entity.ConstitutionSequence.Value,

                        InputType = PriceTableInputType.Types.None.ToTypeString(),
                        Formula = string.Empty,
                        RoundFormula = string.Empty,
                    };
                    // Placeholder period values that the Consts builders overwrite whenever the
                    // stack exposes a master period.
                    var year = new OriginalUnitPriceTableConstitutionYearDBEntity
                    {
                        PriceTableCode = parentEntity.PriceTableCode,
                        ConstitutionSequence = entity.ConstitutionSequence.Value,

                        Year = "0000",
                        Month = "00",
                        Revision = 0,
                        BasicUnitPriceCategoryCode = string.Empty,
                        OrderCategoryCode = string.Empty,
                        StandardCategoryCode = string.Empty,
                    };

                    return new ConstitutionSet(cons, quantity, unitPrice, price, rate, year);
                }
            }

            // Second pass, run after all constitution rows exist: each calculate stack gets the
            // next aggregate number, 1, 2 and so on. Its sibling stacks flagged for its sundry
            // expense number become aggregate rows that list which constitutions it totals.
            short aggregateSequence = 0;
            foreach (var calculate in children.Where(x => x is SystemUnitPriceCalculateStackEntity).Cast<SystemUnitPriceCalculateStackEntity>())
            {
                aggregateSequence++;
                // The calculate stack must have produced a constitution row with its sequence;
                // First throws InvalidOperationException otherwise.
                var calculateConstitution = constitutions.First(x => x.Constitution.ConstitutionSequence == calculate.ConstitutionSequence.Value);

                // Only StackEntity siblings are checked. With a calculate stack at sequence 4 and
                // siblings 1 and 3 flagged, two rows are added, both under aggregate number 1, for
                // sequences 1 and 3.
                foreach (var neighbor in children.Where(x => x.StackId.Value != calculate.StackId.Value).OfType<StackEntity>())
                {
                    // The flag list is indexed by the calculate stack's sundry expense number, so
                    // that number must be a valid index into every sibling's list.
                    if (neighbor.IsSundryExpenseTargets[calculate.SundryExpenseNumber.Value].Value)
                    {
                        var targetConstitution = constitutions.First(x => x.Constitution.ConstitutionSequence == neighbor.ConstitutionSequence.Value);
                        var aggregate = new OriginalPriceTableUnitPriceTableConstitutionAggregateDBEntity()
                        {
                            PriceTableCode = calculateConstitution.Constitution.PriceTableCode,
                            ConstitutionAggregateSequence = aggregateSequence,
                            ConstitutionSequence = targetConstitution.Constitution.ConstitutionSequence,
                        };
                        constitutionAggregates.Add(aggregate);
                    }
                }

                // Only sundry expense stacks copy their rate into the constitution's rate row;
                // other calculate stacks leave it empty.
                if (calculate.StackType.Value == StackType.SundryExpense)
                {
                    calculateConstitution.Rate.Formula = calculate.Rate.Value;
                    calculateConstitution.Rate.RoundFormula = "{1}";
                }
            }

            return (constitutions, specialConstitutions, constitutionAggregates, rateTables, rateTableItems, descendants, isFixedSurveyUnitPrice);
        }
        /// <summary>
        /// Numbers each stack's IStack children 1, 2, 3 and so on, in the order the stack tree
        /// returns them. This writes the value back onto the live stacks, so the tree itself is
        /// changed. Children that are not IStack keep their old sequence and do not use up a
        /// number.
        /// </summary>
        private static void SetNewConstitutionSequences(IEnumerable<IBaseStack> stacks)
        {
            foreach (var stack in stacks)
            {
                short sequence = 0;
                foreach (var childStack in CoreContext.Construction.StackNodes.GetChildStacks(stack.StackId).OfType<IStack>().ToArray())
                {
                    // The children are copied to an array first, so the tree can be read while
                    // values are being written.
                    childStack.ConstitutionSequence.Value = sequence = (short)(sequence + 1);
                }
            }
        }

        /// <summary>
        /// Registers the given stacks as new price tables and returns every table row created,
        /// including child tables made for special items, in display order. Nothing is written
        /// unless the whole tree converts; any exception during conversion leaves the database
        /// untouched.
        /// </summary>
        public static List<OriginalPriceTableDBEntity> Regist(IEnumerable<IBaseStack> stacks)
        {
            // Display orders for this batch continue after the largest stored one and are shared
            // by parent and child tables alike.
            long parentDisplayOrder = GetNewDisplayOrder();
            var parentData = new List<OriginalPriceTableDBEntity>();
            var parentSurveyPriceData = new List<OriginalPriceTableFixedSurveyUnitPriceDBEntity>();
            var constitutions = new List<ConstitutionSet>();
            var specialConstitutions = new List<OriginalUnitPriceTableSpecialConstitutionDBEntity>();
            var constitutionAggregates = new List<OriginalPriceTableUnitPriceTableConstitutionAggregateDBEntity>();
            var rateTables = new List<OriginalConstructionPackageContitutionRateTableDBEntity>();
            var rateItems = new List<RateItemSet>();

            var formulaAddresses = new List<OriginalConstructionPackageFormulaAddressDBEntity>();
            var formulaTypes = new List<OriginalConstructionPackageFormulaTypeDBEntity>();
            var formulas = new List<OriginalConstructionPackageFormulaDBEntity>();

            CreateRegistData(ref parentDisplayOrder,
                             stacks,
                             null,
                             parentData,
                             parentSurveyPriceData,
                             constitutions,
                             specialConstitutions,
                             constitutionAggregates,
                             rateTables,
                             rateItems,
                             formulaAddresses,
                             formulaTypes,
                             formulas);
            // Resolves to the local function below, which takes the collected lists and writes
            // them all through one context.
            Regist(parentData, parentSurveyPriceData, constitutions, specialConstitutions, constitutionAggregates, rateTables, rateItems, formulaAddresses, formulaTypes, formulas);
            return parentData;



            // Inserts every collected row into its own table, then saves once, so one SaveChanges
            // commits the whole batch. Constitution and year rows arrive from two sources: the
            // constitution sets, and the optional rows carried by rate items, with nulls filtered
            // out.
            void Regist(IEnumerable<OriginalPriceTableDBEntity> parentData, IEnumerable<OriginalPriceTableFixedSurveyUnitPriceDBEntity> parentSurveyPriceData, IEnumerable<ConstitutionSet> constitusions, IEnumerable<OriginalUnitPriceTableSpecialConstitutionDBEntity> specialConstitutions, IEnumerable<OriginalPriceTableUnitPriceTableConstitutionAggregateDBEntity> constitutionAggregates, IEnumerable<OriginalConstructionPackageContitutionRateTableDBEntity> rateTables, IEnumerable<RateItemSet> rateItems, IEnumerable<OriginalConstructionPackageFormulaAddressDBEntity> formulaAddresses, IEnumerable<OriginalConstructionPackageFormulaTypeDBEntity> formulaTypes, IEnumerable<OriginalConstructionPackageFormulaDBEntity> formulas)
            {
                using (var dbcontext = new OriginalPriceTableDbContext())
                {
                    // 代価表の登録
                    dbcontext.OriginalPriceTables.Insert(parentData);
                    // 代価表階層の登録
                    dbcontext.OriginalPriceTableHierarchies.Insert(CreateHierarchyDBEntity(parentData));
                    // 代価表固定歩掛単価の登録
                    dbcontext.OriginalPriceTableFixedSurveyUnitPrices.Insert(parentSurveyPriceData);
                    // 構成の登録
                    dbcontext.OriginalUnitPriceTableConstitutions.Insert(constitusions.Select(x => x.Constitution));
                    dbcontext.OriginalUnitPriceTableConstitutionQuantities.Insert(constitusions.Select(x => x.Quantity));
                    dbcontext.OriginalUnitPriceTableConstitutionUnitPrices.Insert(constitusions.Select(x => x.UnitPrice));
                    dbcontext.OriginalUnitPriceTableConstitutionPrices.Insert(constitusions.Select(x => x.Price));
                    dbcontext.OriginalUnitPriceTableConstitutionRates.Insert(constitusions.Select(x => x.Rate));
                    dbcontext.OriginalUnitPriceTableConstitutionYears.Insert(constitusions.Select(x => x.Year));
                    // 特別構成の登録
                    dbcontext.OriginalUnitPriceTableSpecialConstitutions.Insert(specialConstitutions);
                    // 構成集計の登録
                    dbcontext.OriginalPriceTableUnitPriceTableConstitutionAggregates.Insert(constitutionAggregates);
                    // 施工パッケージ構成比率表の登録
                    dbcontext.OriginalConstructionPackageContitutionRateTables.Insert(rateTables);
                    // 施工パッケージ構成比率明細の登録
                    dbcontext.OriginalConstructionPackageContitutionRateItems.Insert(rateItems.Select(x => x.RateItem));
                    // 明細_年度情報の登録
                    dbcontext.OriginalUnitPriceTableConstitutionYears.Insert(rateItems.Select(x => x.Year).OfType<OriginalUnitPriceTableConstitutionYearDBEntity>());
                    // 明細_構成の登録
                    dbcontext.OriginalUnitPriceTableConstitutions.Insert(rateItems.Select(x => x.Constitution).OfType<OriginalUnitPriceTableConstitutionDBEntity>());
                    // 施工パッケージ計算式の登録
                    dbcontext.OriginalConstructionPackageFormulaAddress.Insert(formulaAddresses);
                    // Formula types and formulas are keyed by package data rather than by table
                    // code, so two tables from one package yield identical rows. These two go
                    // through InsertIfNotExist where every other table uses Insert.
                    dbcontext.OriginalConstructionPackageFormulaTypes.InsertIfNotExist(formulaTypes);
                    dbcontext.OriginalConstructionPackageFormulas.InsertIfNotExist(formulas);

                    // Single SaveChanges for the whole registration, so the tables, their
                    // hierarchy and all child rows are written together.
                    dbcontext.SaveChanges();
                }
            }
        }

        /// <summary>
        /// 更新 + 削除
        /// </summary>
        /// <param name="updateDataList"></param>
        public static void UpdateAndDelete(IEnumerable<OriginalPriceTableDBEntity> updateDataList, IEnumerable<string> deleteCodeList)
        {
            // Deletions run before updates, inside one context, and both are saved by the single
            // SaveChanges below. A null or empty list skips its step.
            using (var dbcontext = new OriginalPriceTableDbContext())
            {
                // 削除
                if (deleteCodeList != null && deleteCodeList.Any())
                {
                    // Child codes are collected from the saved rows before anything is removed,
                    // because the references that lead to them live in the rows being deleted.
                    var deleteChildCodeList = GetDeleteChildCodeList(dbcontext, deleteCodeList);

                    // The requested codes are appended after their descendants, so the list passed
                    // to Delete holds children first. The list may hold duplicates when two tables
                    // share a child.
                    deleteChildCodeList.AddRange(deleteCodeList);
                    dbcontext.Delete(deleteChildCodeList);
                }

                // 代価表 更新
                if (updateDataList != null && updateDataList.Any())
                {
                    dbcontext.OriginalPriceTables.Update(updateDataList);
                }

                dbcontext.SaveChanges();
                // Vacuum runs after the save so the space freed by the deletions is reclaimed in
                // the database file.
                dbcontext.Vacuum();
            }
        }
        /// <summary>
        /// レコード削除
        /// </summary>
        /// <param name="priceTableCodeList"></param>
        public static void DeleteRecord(IEnumerable<string> priceTableCodeList)
        {
            // Same deletion path as UpdateAndDelete, but with no null or empty guard. The code
            // list is enumerated twice, once for the child search and once for AddRange.
            using (var dbcontext = new OriginalPriceTableDbContext())
            {
                var deleteChildCodeList = GetDeleteChildCodeList(dbcontext, priceTableCodeList);

                deleteChildCodeList.AddRange(priceTableCodeList);
                dbcontext.Delete(deleteChildCodeList);
                dbcontext.SaveChanges();
                dbcontext.Vacuum();
            }
        }

        /// <summary>
        /// 削除する子代価表コードリストを再帰的に取得する
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="priceTableCodeList"></param>
        /// <returns></returns>
        private static List<string> GetDeleteChildCodeList(OriginalPriceTableDbContext dbContext, IEnumerable<string> priceTableCodeList)
        {
            // Collects every table reachable from the given codes through special references. For
            // each code it takes ReferenceCodeFormula from its constitution rows and
            // EstimateAreaReferenceCodeFormula from its rate items, keeping only references whose
            // type is a special table kind and whose code is not empty.
            var deleteChildCodeList = new List<string>();

            // 子代価表抽出
            foreach (var code in priceTableCodeList)
            {
                // The whole constitution table is loaded with ToArray and then filtered in memory.
                // This happens once per code and once per recursion level.
                var childCodes = dbContext.OriginalUnitPriceTableConstitutions.ToArray()
                                                                              .Where(x => (x.PriceTableCode == code) && IsRegisteredPriceTable(x.ReferenceType) && !string.IsNullOrEmpty(x.ReferenceCodeFormula))
                                                                              .Select(x => x.ReferenceCodeFormula)
                                                                              .ToArray();
                deleteChildCodeList.AddRange(childCodes);

                // Rate items link to child tables made for estimate area details, the link set up
                // in CreatePriceTableChildEntities, so they are followed as well.
                var rateChildCodes = dbContext.OriginalConstructionPackageContitutionRateItems.ToArray()
                                                                                              .Where(x => (x.PriceTableCode == code) && IsRegisteredPriceTable(x.ReferenceType) && !string.IsNullOrEmpty(x.EstimateAreaReferenceCodeFormula))
                                                                                              .Select(x => x.EstimateAreaReferenceCodeFormula)
                                                                                              .ToArray();
                deleteChildCodeList.AddRange(rateChildCodes);
            }

            // 最下層に至るまで再帰
            if (deleteChildCodeList.Any())
            {
                // Recurses on the codes found at this level, level by level, until a level adds
                // none. For A referring to B and B referring to C, a call with [A] returns [B, C].
                // A reference loop between saved tables would never reach an empty level.
                deleteChildCodeList.AddRange(GetDeleteChildCodeList(dbContext, deleteChildCodeList));
            }

            return deleteChildCodeList;
        }

        /// <summary>
        /// Gives the code a constitution row uses to point at the item it refers to. Standard items
        /// keep their master code, special items get a fresh unique code that later becomes the
        /// child table's own code, and details and other stacks get an empty string.
        /// </summary>
        internal static string GetReferenceCodeFormula(BaseStackEntity entity, out bool isInvalid)
        {
            isInvalid = false;
            string code;

            switch (entity)
            {
                case BasicUnitPriceStackEntity basicUnitPrice: code = basicUnitPrice.BasicUnitPriceCode.Value; break;
                case SystemUnitPriceStackEntity systemUnitPrice: code = systemUnitPrice.BasicUnitPriceCode.Value; break;
                // A new code is generated on every call, so calling twice for the same special
                // stack gives two different codes. The set built by a single call is what links
                // parent and child.
                case SpecialBasicUnitPriceStackEntity specialBasicUnitPrice: code = UniqueCode.Generate(); break;

                case YardstickStackEntity yardstick: code = yardstick.YardstickCode.Value; break;
                case SpecialYardstickStackEntity specialYardstick: code = UniqueCode.Generate(); break;

                case MachineOperationStackEntity machineOperation: code = machineOperation.MachineOperationCode.Value; break;
                case SpecialMachineOperationStackEntity specialMachineOperation: code = UniqueCode.Generate(); break;

                case ConstructionPackageStackEntity constructionPackage: code = constructionPackage.ConstructionPackageCode.Value; break;
                case SpecialConstructionPackageStackEntity specialConstructionPackage: code = UniqueCode.Generate(); break;

                case ConstructionPackageDetailStackEntity detail: code = string.Empty; break;

                default: code = string.Empty; break;
            }

            // For stacks that refer to a saved original table, the code is valid only while that
            // table still matches the stack. The table must exist and have the same name, standard
            // name, display code, unit and survey quantity.
            if (entity is IPriceTableStack priceTableStack)
            {
                switch (priceTableStack.StackType.Value)
                {
                    case StackType.OriginalYardstick:
                    case StackType.OriginalMachineOperation:
                    case StackType.OriginalConstructionPackage:
                        using (var dbcontext = new OriginalPriceTableDbContext())
                        {
                            // Opens a separate context for each check. The lookup is keyed by the
                            // code found above, which is empty for any stack type the first switch
                            // does not list.
                            var priceTable = dbcontext.OriginalPriceTables.FirstOrDefault(x => x.PriceTableCode == code);
                            // Any mismatch marks the reference as invalid. The caller then stores
                            // reference type Unknown, and this method returns an empty code.
                            if (priceTable is null ||
                                priceTable.PriceTableName != priceTableStack.Name.Value ||
                                priceTable.PriceTableStandardName != priceTableStack.StandardName.Value ||
                                priceTable.PriceTableDisplayCode != priceTableStack.DisplayCode.Value ||
                                priceTable.Unit != priceTableStack.Unit.Value ||
                                priceTable.QuantitySurveyFormula != priceTableStack.SurveyQuantity.Value)
                            {
                                isInvalid = true;
                            }
                        }
                        break;
                }
            }

            // The code is returned only when it passed the check; an invalid reference yields an
            // empty string rather than a stale code.
            return !isInvalid ? code : string.Empty;
        }

        #endregion // Private Methods
    }
}
