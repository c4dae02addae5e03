/*
 * Converts a price-table SQLite database from the old layout to the new one inside a single
 * transaction, and does nothing when the old standard-area unit-price table is absent. Upgrade
 * renames every old table with a _TMP suffix and lets the context create the new tables under the
 * original names. It then fills the new tables from the _TMP copies, mostly with positional
 * INSERT…SELECT statements that reshape codes and formulas, and partly by reading rows and adding
 * Entity Framework entities. Standard formula rows and formula-type rows, built once in the
 * constructor, are stamped onto every distinct package period found in the old address table.
 * Finally the _TMP tables are dropped, the tracked entities are saved, the transaction is
 * committed and Vacuum is called, in that order.
 */
using Privizo.Core;
using Privizo.Core.Entities;
using Privizo.Entities;
using Privizo.SQLite.CodeFirst.DBContexts;
using Privizo.SQLite.CodeFirst.DBEntities;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Linq;
using System.Text;
using System.Windows;

namespace Privizo.Files {
	/// <summary>
	/// Holds only the two seed tables; all the work happens in Upgrade, which takes the context
	/// from the caller and never disposes it.
	/// </summary>
	public class OriginalPriceTableUpgrader1 {
		/// <summary>
		/// Seed rows shaped as (FormulaType, FormulaSequence, Formula, RoundFormula); Upgrade
		/// copies Item1 to Item4 into those entity properties in that order for every package
		/// period.
		/// </summary>
		IEnumerable<(long, long, string, string)> FormulaSources { get; }
		/// <summary>
		/// Seed rows for formula types; Upgrade maps Item1 to FormulaType, Item3 to DisplayFormula,
		/// Item4 to Remarks and Item5 to DisplayOrder.
		/// </summary>
		IEnumerable<(long, string, string, string, long)> FormulaTypeSources { get; }

		/// <summary>
		/// Both seed tables are built once per instance and reused for every package period, so one
		/// upgrader gives every period an identical formula set.
		/// </summary>
		public OriginalPriceTableUpgrader1() {
			this.FormulaSources = CreateFormulaSources();
			this.FormulaTypeSources = CreateFormulaTypeSources();
		}

		/// <summary>
		/// Expects a context on a database in the old layout. The renames, inserts and drops all
		/// run on the context's connection after the transaction below is opened, so a failure
		/// before Commit disposes the transaction without committing it.
		/// </summary>
		public void Upgrade(OriginalPriceTableDbContext dbContext) {
			// The whole upgrade is keyed on this one old table; when it is missing the method
			// returns without touching the database.
			if(!dbContext.IsExistTable("M_OriginalConstructionPackageStandardAreaBasicUnitPrices")) return;
			// Everything from the first rename through the last drop runs inside this transaction.
			using(var transaction = dbContext.Database.BeginTransaction()) {
				// The new tables take the original names, so every old table is first moved aside
				// under a _TMP name; all of these renames must come before CreateAllTables so that
				// the names are free.
				dbContext.ExecuteSql(@"ALTER TABLE M_OriginalConstructionPackageContitutionRateItems RENAME TO M_OriginalConstructionPackageContitutionRateItems_TMP;");
				dbContext.ExecuteSql(@"ALTER TABLE M_OriginalConstructionPackageContitutionRateTables RENAME TO M_OriginalConstructionPackageContitutionRateTables_TMP;");
				dbContext.ExecuteSql(@"ALTER TABLE M_OriginalConstructionPackageFormulaAddresses RENAME TO M_OriginalConstructionPackageFormulaAddresses_TMP;");
				dbContext.ExecuteSql(@"ALTER TABLE M_OriginalConstructionPackageStandardAreaBasicUnitPrices RENAME TO M_OriginalConstructionPackageStandardAreaBasicUnitPrices_TMP;");
				dbContext.ExecuteSql(@"ALTER TABLE M_OriginalPriceTableHierarchies RENAME TO M_OriginalPriceTableHierarchies_TMP;");
				dbContext.ExecuteSql(@"ALTER TABLE M_OriginalPriceTables RENAME TO M_OriginalPriceTables_TMP;");
				dbContext.ExecuteSql(@"ALTER TABLE M_OriginalPriceTableUnitPriceTableConstitutionAggregates RENAME TO M_OriginalPriceTableUnitPriceTableConstitutionAggregates_TMP;");
				dbContext.ExecuteSql(@"ALTER TABLE M_OriginalPriceTableUnitPriceTables RENAME TO M_OriginalPriceTableUnitPriceTables_TMP;");
				dbContext.ExecuteSql(@"ALTER TABLE M_OriginalUnitPriceTableConstitutionPrices RENAME TO M_OriginalUnitPriceTableConstitutionPrices_TMP;");
				dbContext.ExecuteSql(@"ALTER TABLE M_OriginalUnitPriceTableConstitutionQuantities RENAME TO M_OriginalUnitPriceTableConstitutionQuantities_TMP;");
				dbContext.ExecuteSql(@"ALTER TABLE M_OriginalUnitPriceTableConstitutionRates RENAME TO M_OriginalUnitPriceTableConstitutionRates_TMP;");
				dbContext.ExecuteSql(@"ALTER TABLE M_OriginalUnitPriceTableConstitutions RENAME TO M_OriginalUnitPriceTableConstitutions_TMP;");
				dbContext.ExecuteSql(@"ALTER TABLE M_OriginalUnitPriceTableConstitutionUnitPrices RENAME TO M_OriginalUnitPriceTableConstitutionUnitPrices_TMP;");
				dbContext.ExecuteSql(@"ALTER TABLE M_OriginalUnitPriceTableConstitutionYears RENAME TO M_OriginalUnitPriceTableConstitutionYears_TMP;");
				dbContext.ExecuteSql(@"ALTER TABLE M_OriginalUnitPriceTableSpecialConstitutions RENAME TO M_OriginalUnitPriceTableSpecialConstitutions_TMP;");
				// Creates the new-layout tables under the freed names. No INSERT below lists its
				// columns, so each SELECT must produce its values in the exact column order of the
				// table created here.
				dbContext.CreateAllTables();
				// For reference types 50, 60, 70 and 80, the old display code moves into the new
				// notation-code column and display code becomes empty; any other type keeps it as
				// display code. Example: type '60' with code 'A1' gives display '' and notation
				// 'A1', while type '10' with 'A1' gives display 'A1' and notation ''. Without a
				// matching standard row the unit price is '' for type '0' and '0' for every other
				// type. The last column numbers the keys K, K1 to K3, R, R1 to R4, Z, Z1 to Z4 and
				// S as 1 to 15, and any other key as 0.
				string sql1 = $@"insert into M_OriginalConstructionPackageContitutionRateItems
                                             select
                                             A.PriceTableCode,
                                             A.ConstitutionItemKey,
                                             case A.ReferenceType
                                               when '50' then ''
                                               when '60' then ''
                                               when '70' then ''
                                               when '80' then ''
                                               else coalesce(A.ConstitutionDisplayCode,'')
                                             end as ConstitutionDisplayCode,
                                             case A.ReferenceType
                                               when '50' then coalesce(A.ConstitutionDisplayCode,'')
                                               when '60' then coalesce(A.ConstitutionDisplayCode,'')
                                               when '70' then coalesce(A.ConstitutionDisplayCode,'')
                                               when '80' then coalesce(A.ConstitutionDisplayCode,'')
                                               else ''
                                             end as ConstitutionNotationCode,
                                             A.MachineLaborMaterialConstitutionRate,
                                             A.ReferenceType,
                                             coalesce(cast(B.StandardBasicUnitPrice as nvarchar),case when A.ReferenceType = '0' then '' else '0' end),
                                             A.EstimateAreaReferenceCodeFormula,
                                             A.EstimateAreaUnitPriceFormula,
                                             A.EstimateAreaUnitPriceRoundFormula,
                                             A.RepresentativeMachineLaborMaterialStandardName,
                                             A.AdjustmentNumerator,
                                             A.AdjustmentDenominator,
                                             case A.ConstitutionItemKey 
                                                when 'K' then 1 
                                                when 'K1' then 2 
                                                when 'K2' then 3 
                                                when 'K3' then 4
                                                when 'R' then 5
                                                when 'R1' then 6
                                                when 'R2' then 7
                                                when 'R3' then 8
                                                when 'R4' then 9
                                                when 'Z' then 10
                                                when 'Z1' then 11
                                                when 'Z2' then 12
                                                when 'Z3' then 13
                                                when 'Z4' then 14
                                                when 'S' then 15
                                                else 0 end
                                             from M_OriginalConstructionPackageContitutionRateItems_TMP A
                                             left outer join M_OriginalConstructionPackageStandardAreaBasicUnitPrices_TMP B
                                             on A.StandardAreaReferenceCodeFormula = B.StandardBasicUnitPriceCode;";
				// Old standard-area unit prices reach the new layout only through this join, so it
				// must run before that _TMP table is dropped. Because the join is a left outer
				// join, every rate item is kept, and an item whose reference formula matches
				// several standard rows is inserted once per match.
				dbContext.ExecuteSql(sql1);
				// Rate tables are copied across column for column, with no conversion.
				string sql2 = $@"insert into M_OriginalConstructionPackageContitutionRateTables
                                             select
                                             A.PriceTableCode,
                                             A.StandardUnitPrice,
                                             A.AdjustmentNumerator,
                                             A.AdjustmentDenominator,
                                             A.Remarks,
                                             A.DisplayOrder
                                             from M_OriginalConstructionPackageContitutionRateTables_TMP A;";
				dbContext.ExecuteSql(sql2);
				// Formula addresses are copied unchanged; the same old table is read again below
				// for its distinct package periods.
				string sql3 = $@"insert into M_OriginalConstructionPackageFormulaAddresses
                                         select
                                         A.PriceTableCode,
                                         A.ConstructionPackageYear,
                                         A.ConstructionPackageMonth,
                                         A.ConstructionPackageRevision,
                                         A.ConstructionPackageOrdererCategoryCode,
                                         A.ConstructionPackageStandardCategoryCode
                                         from M_OriginalConstructionPackageFormulaAddresses_TMP A;";
				dbContext.ExecuteSql(sql3);
				// Collects the distinct package periods (year, month, revision, orderer code,
				// standard code) from the old address table; each one later receives a full copy
				// of the standard formulas.
				List<(string year, string month, short revision, string orderer, string standard)> addressories = new List<(string year, string month, short revision, string orderer, string standard)>();
				using(var tmpCommand = dbContext.Database.Connection.CreateCommand()) {
					tmpCommand.CommandText = @"select distinct
                                    ConstructionPackageYear,
                                    ConstructionPackageMonth,
                                    ConstructionPackageRevision,
                                    ConstructionPackageOrdererCategoryCode,
                                    ConstructionPackageStandardCategoryCode
                                    from M_OriginalConstructionPackageFormulaAddresses_TMP;";
					using(var tmpReader = tmpCommand.ExecuteReader()) {
						// With no rows the list stays empty, and no formulas or formula types are
						// seeded.
						if(tmpReader.HasRows) {
							while(tmpReader.Read()) {
								// Columns are read by position in the select order above.
								// GetString and GetInt16 throw on a NULL value, so a NULL in any
								// of the five columns ends the upgrade before Commit.
								var year = tmpReader.GetString(0);
								var month = tmpReader.GetString(1);
								var revision = tmpReader.GetInt16(2);
								var orderer = tmpReader.GetString(3);
								var standard = tmpReader.GetString(4);
								addressories.Add((year, month, revision, orderer, standard));
							}
						}

						// Each period receives 142 formula rows (54 each for types 1 and 2, 4 for
						// type 3, 8 for type 4 and 11 each for types 5 and 6) and 6 formula-type
						// rows. With 3 distinct periods that comes to 426 formula rows and 18 type
						// rows.
						foreach(var address in addressories) {
							// The tuple fields are copied into locals that the lambdas below
							// capture; ToArray builds the entities at once, within this iteration.
							var year = address.year;
							var month = address.month;
							var revision = address.revision;
							var orderer = address.orderer;
							var standard = address.standard;
							// RoundInheritedType is always empty for seeded formulas; every other
							// value comes from the period or from the seed tuple.
							var formulaEntities = FormulaSources.Select(x => new OriginalConstructionPackageFormulaDBEntity {
								ConstructionPackageYear = year,
								ConstructionPackageMonth = month,
								ConstructionPackageRevision = revision,
								ConstructionPackageOrdererCategoryCode = orderer,
								ConstructionPackageStandardCategoryCode = standard,
								FormulaType = x.Item1,
								FormulaSequence = x.Item2,
								Formula = x.Item3,
								RoundInheritedType = string.Empty,
								RoundFormula = x.Item4
							}).ToArray();
							// AddRange only tracks the entities and runs no SQL; the rows are
							// written by SaveChanges at the end of the method.
							dbContext.OriginalConstructionPackageFormulas.AddRange(formulaEntities);

							var formulaTypeEntities = FormulaTypeSources.Select(x => new OriginalConstructionPackageFormulaTypeDBEntity {
								ConstructionPackageYear = year,
								ConstructionPackageMonth = month,
								ConstructionPackageRevision = revision,
								ConstructionPackageOrdererCategoryCode = orderer,
								ConstructionPackageStandardCategoryCode = standard,
								FormulaType = x.Item1,
								DisplayFormula = x.Item3,
								Remarks = x.Item4,
								DisplayOrder = x.Item5
							}).ToArray();
							// Type rows are tracked in the same way and saved together with the
							// formulas.
							dbContext.OriginalConstructionPackageFormulaTypes.AddRange(formulaTypeEntities);
						}

						// Hierarchies are copied unchanged.
						string sql4 = $@"insert into M_OriginalPriceTableHierarchies
                                 select
                                 A.StandardCategoryCode,
                                 A.Node,
                                 A.ParentNode,
                                 A.ElementType,
                                 A.CategoryCode,
                                 A.CategoryName,
                                 A.PriceTableCode,
                                 A.DisplayOrder
                                 from M_OriginalPriceTableHierarchies_TMP A;";
						dbContext.ExecuteSql(sql4);
						// Price tables are copied unchanged except for UpdateDate. Its slashes are
						// replaced with hyphens so that SQLite's datetime() can parse the text and
						// return it in 'YYYY-MM-DD HH:MM:SS' form; text that datetime() still
						// cannot read becomes NULL.
						string sql6 = $@"insert into M_OriginalPriceTables
                                 select
                                 A.PriceTableCode,
                                 A.PriceTableDisplayCode,
                                 A.PriceTableName,
                                 A.PriceTableStandardName,
                                 A.PriceTableType,
                                 A.ElementType,
                                 A.Unit,
                                 A.UnitPriceRoundFormula,
                                 A.PriceRoundFormula,
                                 A.QuantitySurveyFormula,
                                 datetime(replace(A.UpdateDate,'/','-')),
                                 A.Remarks,
                                 A.DisplayOrder
                                 from M_OriginalPriceTables_TMP A;";
						dbContext.ExecuteSql(sql6);
						// Constitution aggregates are copied unchanged.
						string sql7 = $@"insert into M_OriginalPriceTableUnitPriceTableConstitutionAggregates
                                             select
                                             A.PriceTableCode,
                                             A.ConstitutionAggregateSequence,
                                             A.ConstitutionSequence
                                             from M_OriginalPriceTableUnitPriceTableConstitutionAggregates_TMP A;";
						dbContext.ExecuteSql(sql7);
						// Any non-empty old price formula is replaced by the fixed formula
						// [Q]*[U], with input type '20' and round formula {1}. The doubled braces
						// are escapes in the interpolated string, so the stored text is {1}. Rows
						// with an empty formula keep their old input type, formula and round
						// formula; a NULL formula also fails the <> '' test and is kept the same
						// way.
						string sql8 = $@"insert into M_OriginalUnitPriceTableConstitutionPrices
                             select
                             A.PriceTableCode,
                             A.ConstitutionSequence,
                             case when A.Formula <> '' then '20' else A.InputType end,
                             case when A.Formula <> '' then '[Q]*[U]' else A.Formula end,
                             case when A.Formula <> '' then '{{1}}' else A.RoundFormula end
                             from M_OriginalUnitPriceTableConstitutionPrices_TMP A;";
						dbContext.ExecuteSql(sql8);
						// Quantities gain a new column filled with the constant '0', placed
						// between Formula and RoundFormula to match the new table's column order.
						string sql10 = $@"insert into M_OriginalUnitPriceTableConstitutionQuantities
                                 select
                                 A.PriceTableCode,
                                 A.ConstitutionSequence,
                                 A.InputType,
                                 A.Formula,
                                 '0',
                                 A.RoundFormula
                                 from M_OriginalUnitPriceTableConstitutionQuantities_TMP A;";
						dbContext.ExecuteSql(sql10);
						// Rates follow the price rule for input type and round formula but keep
						// their own formula text. Example: formula '[A]*2' with input type '00'
						// becomes input type '20', keeps '[A]*2' and gets round formula {1}.
						string sql11 = $@"insert into M_OriginalUnitPriceTableConstitutionRates
                             select
                             A.PriceTableCode,
                             A.ConstitutionSequence,
                             case when A.Formula <> '' then '20' else A.InputType end,
                             A.Formula,
                             case when A.Formula <> '' then '{{1}}' else A.RoundFormula end
                             from M_OriginalUnitPriceTableConstitutionRates_TMP A;";
						dbContext.ExecuteSql(sql11);
						// Old constitutions are copied in code rather than in SQL, because some
						// rows need a generated code and every table needs a running display
						// order.
						List<string> tableCodeSources = new List<string>();
						using(var sourceCommand3 = dbContext.Database.Connection.CreateCommand()) {
							sourceCommand3.CommandText = @"select distinct PriceTableCode from M_OriginalUnitPriceTableConstitutions_TMP;";
							using(var sourceReader3 = sourceCommand3.ExecuteReader()) {
								// With no old constitutions the list stays empty and no price
								// table is read.
								if(sourceReader3.HasRows) {
									while(sourceReader3.Read()) {
										tableCodeSources.Add(sourceReader3.GetString(0));
									}
								}

								// Each price table is read on its own, ordered by
								// ConstitutionSequence, so DisplayOrder restarts at 1 for every
								// table and follows sequence order. Example: sequences 3, 7 and 9
								// get display orders 1, 2 and 3.
								foreach(var priceTableCode in tableCodeSources) {
									// The counter is reset for each table and pre-incremented, so
									// the first row gets 1.
									long sequence = 0;
									using(var insertCommand = dbContext.Database.Connection.CreateCommand()) {
										// The price-table code is bound as a parameter rather than
										// spliced into the SQL text.
										insertCommand.CommandText = @"select PriceTableCode,ConstitutionSequence,ConstitutionDisplayCode,ConstitutionName,ConstitutionStandardName,Unit,Quantity,Summary,ReferenceType,ReferenceCodeFormula from M_OriginalUnitPriceTableConstitutions_TMP where PriceTableCode = @PriceTableCode order by ConstitutionSequence;";
										var priceTableCodeParameter = insertCommand.CreateParameter();
										priceTableCodeParameter.ParameterName = "@PriceTableCode";
										priceTableCodeParameter.Value = priceTableCode;
										insertCommand.Parameters.Add(priceTableCodeParameter);
										using(var insertReader = insertCommand.ExecuteReader()) {
											while(insertReader.Read()) {
												// Index 8 is ReferenceType and index 9 is
												// ReferenceCodeFormula in the select list; a NULL in
												// any column read by position makes GetString or
												// GetInt16 throw.
												string referenceType = insertReader.GetString(8);
												string referenceFormula = insertReader.GetString(9);
												// A type '50' constitution with an empty or
												// NULL-free blank reference formula receives a newly
												// generated code; every other row keeps its formula,
												// whether empty or not.
												if(referenceType == "50" && string.IsNullOrEmpty(referenceFormula)) {
													referenceFormula = UniqueCode.Generate();
												}

												// This is the same 50/60/70/80 split as for the rate
												// items: for these types the old display code moves
												// into the notation code.
												bool isNotationCode = referenceType switch {
													"50" => true,
													"60" => true,
													"70" => true,
													"80" => true,
													_ => false,
												};
												// Holds column 2, ConstitutionDisplayCode; the
												// DisplayOrder below comes from the counter instead.
												var displayOrder = insertReader.GetString(2);
												// UnitPrice is always set to empty for copied
												// constitutions.
												OriginalUnitPriceTableConstitutionDBEntity constitutionEntity = new OriginalUnitPriceTableConstitutionDBEntity {
													PriceTableCode = insertReader.GetString(0),
													ConstitutionSequence = insertReader.GetInt16(1),
													ConstitutionDisplayCode = isNotationCode ? string.Empty : displayOrder,
													ConstitutionNotationCode = isNotationCode ? displayOrder : string.Empty,
													ConstitutionName = insertReader.GetString(3),
													ConstitutionStandardName = insertReader.GetString(4),
													Unit = insertReader.GetString(5),
													Quantity = insertReader.GetString(6),
													UnitPrice = string.Empty,
													Summary = insertReader.GetString(7),
													ReferenceType = referenceType,
													ReferenceCodeFormula = referenceFormula,
													DisplayOrder = ++sequence
												};
												// The entity is only tracked here; SaveChanges
												// writes it together with the seeded formulas.
												dbContext.OriginalUnitPriceTableConstitutions.Add(constitutionEntity);
											}
										}
									}
								}

								// Input type becomes '20' only when a formula exists and the old
								// type is '00'; round formula {1} is filled in only when a formula
								// exists and no round formula was set. Example: a row with a
								// formula, type '10' and an empty round formula keeps type '10'
								// and gets {1}.
								string sql12 = $@"insert into M_OriginalUnitPriceTableConstitutionUnitPrices
                                 select
                                 A.PriceTableCode,
                                 A.ConstitutionSequence,
                                 case when A.Formula <>'' and  A.InputType = '00' then '20' else A.InputType end,
                                 A.Formula,
                                 case when A.Formula <>'' and A.RoundFormula = '' then '{{1}}' else A.RoundFormula end
                                 from M_OriginalUnitPriceTableConstitutionUnitPrices_TMP A;";
								dbContext.ExecuteSql(sql12);
								// Constitution years are copied unchanged.
								string sql14 = $@"insert into M_OriginalUnitPriceTableConstitutionYears
                             select
                             A.PriceTableCode,
                             A.ConstitutionSequence,
                             A.Year,
                             A.Month,
                             A.Revision,
                             A.BasicUnitPriceCategoryCode,
                             A.OrderCategoryCode,
                             A.StandardCategoryCode
                             from M_OriginalUnitPriceTableConstitutionYears_TMP A;";
								dbContext.ExecuteSql(sql14);
								// Special constitutions are copied unchanged.
								string sql16 = $@"insert into M_OriginalUnitPriceTableSpecialConstitutions
                             select
                             A.PriceTableCode,
                             A.ConstitutionSequence,
                             A.BasicUnitPriceType,
                             A.BasicUnitPriceAggregateCategoryCode
                             from M_OriginalUnitPriceTableSpecialConstitutions_TMP A;";
								dbContext.ExecuteSql(sql16);

								// The drops come only after every copy and every read that uses
								// the _TMP tables.
								dbContext.ExecuteSql(@"DROP TABLE M_OriginalConstructionPackageContitutionRateItems_TMP;");
								dbContext.ExecuteSql(@"DROP TABLE M_OriginalConstructionPackageContitutionRateTables_TMP;");
								dbContext.ExecuteSql(@"DROP TABLE M_OriginalConstructionPackageFormulaAddresses_TMP;");
								dbContext.ExecuteSql(@"DROP TABLE M_OriginalConstructionPackageStandardAreaBasicUnitPrices_TMP;");
								dbContext.ExecuteSql(@"DROP TABLE M_OriginalPriceTableHierarchies_TMP;");
								dbContext.ExecuteSql(@"DROP TABLE M_OriginalPriceTables_TMP;");
								dbContext.ExecuteSql(@"DROP TABLE M_OriginalPriceTableUnitPriceTableConstitutionAggregates_TMP;");
								dbContext.ExecuteSql(@"DROP TABLE M_OriginalPriceTableUnitPriceTables_TMP;");
								dbContext.ExecuteSql(@"DROP TABLE M_OriginalUnitPriceTableConstitutionPrices_TMP;");
								dbContext.ExecuteSql(@"DROP TABLE M_OriginalUnitPriceTableConstitutionQuantities_TMP;");
								dbContext.ExecuteSql(@"DROP TABLE M_OriginalUnitPriceTableConstitutionRates_TMP;");
								dbContext.ExecuteSql(@"DROP TABLE M_OriginalUnitPriceTableConstitutions_TMP;");
								dbContext.ExecuteSql(@"DROP TABLE M_OriginalUnitPriceTableConstitutionUnitPrices_TMP;");
								dbContext.ExecuteSql(@"DROP TABLE M_OriginalUnitPriceTableConstitutionYears_TMP;");
								dbContext.ExecuteSql(@"DROP TABLE M_OriginalUnitPriceTableSpecialConstitutions_TMP;");
								// SaveChanges writes the tracked formula, formula-type and
								// constitution entities inside the same transaction, so a failed
								// save leaves the renames, copies and drops uncommitted too.
								dbContext.SaveChanges();
								transaction.Commit();
								// Vacuum is called last, after both the save and the commit.
								dbContext.Vacuum();
							}
						}
					}
				}
			}

		}

		/// <summary>
		/// Seed formulas, numbered by sequence within each formula type. Each round string is built
		/// by concatenating '{', a text and '}', which gives text such as {0} or {2:1:5}; the list
		/// is materialized with ToArray, so every enumeration yields the same tuples.
		/// </summary>
		private IEnumerable<(long, long, string, string)> CreateFormulaSources() {
			// Types 1 and 2 are identical except at sequence 53, where type 2 also subtracts [SG].
			// Types 3 and 4 share sequences 1 to 4, and type 4 adds sequences 5 to 8. Types 5 and
			// 6 differ only at sequences 3 and 4, where type 5 adds the [T*] terms. The
			// IF(...=0,0,...) forms return 0 instead of dividing by a zero denominator. In the
			// last step of types 4, 5 and 6, a value of 250 fails >=1000, meets <1000 and >=100,
			// and so takes the middle branch.
			return new List<(long, long, string, string)> {
				(1, 1, @"[Ps]",'{' +
				@"0" + '}'),
				(1, 2, @"[K1r]/100",'{' +
				@"0" + '}'),
				(1, 3, @"IF([K1t]=0,0,[K1t']/[K1t])",'{' +
				@"0" + '}'),
                (1, 4, @"[2]*[3]","{" +
                @"2:1:5" + '}'),
                (1, 5, @"[K2r]/100",'{' +
				@"0" + '}'),
				(1, 6, @"IF([K2t]=0,0,[K2t']/[K2t])",'{' +
				@"0" + '}'),
                (1, 7, @"[5]*[6]","{" +
                @"2:1:5" + '}'),
                (1, 8, @"[K3r]/100",'{' +
				@"0" + '}'),
				(1, 9, @"IF([K3t]=0,0,[K3t']/[K3t])",'{' +
				@"0" + '}'),
                (1, 10, @"[8]*[9]","{" +
                @"2:1:5" + '}'),
                (1, 11, @"[K1r]+[K2r]+[K3r]",'{' +
				@"0" + '}'),
                (1, 12, @"IF([11]=0,0,[Kr]/[11])","{" +
                @"2:1:5" + '}'),
                (1, 13, @"[4]+[7]+[10]","{" +
                @"2:1:5" + '}'),
                (1, 14, @"[13]*[12]",'{' +
				@"0" + '}'),
                (1, 15, @"[R1r]/100",'{' +
				@"0" + '}'),
				(1, 16, @"IF([R1t]=0,0,[R1t']/[R1t])",'{' +
				@"0" + '}'),
                (1, 17, @"[15]*[16]","{" +
                @"2:1:5" + '}'),
                (1, 18, @"[R2r]/100",'{' +
				@"0" + '}'),
				(1, 19, @"IF([R2t]=0,0,[R2t']/[R2t])",'{' +
				@"0" + '}'),
                (1, 20, @"[18]*[19]","{" +
                @"2:1:5" + '}'),
                (1, 21, @"[R3r]/100",'{' +
				@"0" + '}'),
				(1, 22, @"IF([R3t]=0,0,[R3t']/[R3t])",'{' +
				@"0" + '}'),
                (1, 23, @"[21]*[22]","{" +
                @"2:1:5" + '}'),
                (1, 24, @"[R4r]/100",'{' +
				@"0" + '}'),
				(1, 25, @"IF([R4t]=0,0,[R4t']/[R4t])",'{' +
				@"0" + '}'),
                (1, 26, @"[24]*[25]","{" +
                @"2:1:5" + '}'),
                (1, 27, @"[R1r]+[R2r]+[R3r]+[R4r]",'{' +
				@"0" + '}'),
                (1, 28, @"IF([27]=0,0,[Rr]/[27])","{" +
                @"2:1:5" + '}'),
                (1, 29, @"[17]+[20]+[23]+[26]","{" +
                @"2:1:5" + '}'),
                (1, 30, @"[29]*[28]",'{' +
				@"0" + '}'),
                (1, 31, @"[Z1r]/100",'{' +
				@"0" + '}'),
				(1, 32, @"IF([Z1t]=0,0,[Z1t']/[Z1t])",'{' +
				@"0" + '}'),
                (1, 33, @"[31]*[32]","{" +
                @"2:1:5" + '}'),
                (1, 34, @"[Z2r]/100",'{' +
				@"0" + '}'),
				(1, 35, @"IF([Z2t]=0,0,[Z2t']/[Z2t])",'{' +
				@"0" + '}'),
                (1, 36, @"[34]*[35]","{" +
                @"2:1:5" + '}'),
                (1, 37, @"[Z3r]/100",'{' +
				@"0" + '}'),
				(1, 38, @"IF([Z3t]=0,0,[Z3t']/[Z3t])",'{' +
				@"0" + '}'),
                (1, 39, @"[37]*[38]","{" +
                @"2:1:5" + '}'),
                (1, 40, @"[Z4r]/100",'{' +
				@"0" + '}'),
				(1, 41, @"IF([Z4t]=0,0,[Z4t']/[Z4t])",'{' +
				@"0" + '}'),
                (1, 42, @"[40]*[41]","{" +
                @"2:1:5" + '}'),
                (1, 43, @"[Z1r]+[Z2r]+[Z3r]+[Z4r]",'{' +
				@"0" + '}'),
                (1, 44, @"IF([43]=0,0,[Zr]/[43])","{" +
                @"2:1:5" + '}'),
                (1, 45, @"[33]+[36]+[39]+[42]","{" +
                @"2:1:5" + '}'),
                (1, 46, @"[45]*[44]",'{' +
				@"0" + '}'),
                (1, 47, @"[Sr]/100",'{' +
				@"0" + '}'),
				(1, 48, @"IF([St]=0,0,[St']/[St])",'{' +
				@"0" + '}'),
                (1, 49, @"[47]*[48]","{" +
                @"2:1:5" + '}'),
                (1, 50, @"100-[Kr]-[Rr]-[Zr]-[Sr]",'{' +
				@"0" + '}'),
                (1, 51, @"[50]/100","{" +
                @"2:1:5" + '}'),
                (1, 52, @"[14]+[30]+[46]+[49]+[51]",'{' +
				@"0" + '}'),
                (1, 53, @"[1]*[52]","{" +
                @"2:(9:4),(3:0)" + '}'),
                (1, 54, @"IF(1<=[53],[53],1)",'{' +
				@"0" + '}'),
                (2, 1, @"[Ps]",'{' +
				@"0" + '}'),
				(2, 2, @"[K1r]/100",'{' +
				@"0" + '}'),
				(2, 3, @"IF([K1t]=0,0,[K1t']/[K1t])",'{' +
				@"0" + '}'),
                (2, 4, @"[2]*[3]","{" +
                @"2:1:5" + '}'),
                (2, 5, @"[K2r]/100",'{' +
				@"0" + '}'),
				(2, 6, @"IF([K2t]=0,0,[K2t']/[K2t])",'{' +
				@"0" + '}'),
                (2, 7, @"[5]*[6]","{" +
                @"2:1:5" + '}'),
                (2, 8, @"[K3r]/100",'{' +
				@"0" + '}'),
				(2, 9, @"IF([K3t]=0,0,[K3t']/[K3t])",'{' +
				@"0" + '}'),
                (2, 10, @"[8]*[9]","{" +
                @"2:1:5" + '}'),
                (2, 11, @"[K1r]+[K2r]+[K3r]",'{' +
				@"0" + '}'),
                (2, 12, @"IF([11]=0,0,[Kr]/[11])","{" +
                @"2:1:5" + '}'),
                (2, 13, @"[4]+[7]+[10]","{" +
                @"2:1:5" + '}'),
                (2, 14, @"[13]*[12]",'{' +
				@"0" + '}'),
                (2, 15, @"[R1r]/100",'{' +
				@"0" + '}'),
				(2, 16, @"IF([R1t]=0,0,[R1t']/[R1t])",'{' +
				@"0" + '}'),
                (2, 17, @"[15]*[16]","{" +
                @"2:1:5" + '}'),
                (2, 18, @"[R2r]/100",'{' +
				@"0" + '}'),
				(2, 19, @"IF([R2t]=0,0,[R2t']/[R2t])",'{' +
				@"0" + '}'),
                (2, 20, @"[18]*[19]","{" +
                @"2:1:5" + '}'),
                (2, 21, @"[R3r]/100",'{' +
				@"0" + '}'),
				(2, 22, @"IF([R3t]=0,0,[R3t']/[R3t])",'{' +
				@"0" + '}'),
                (2, 23, @"[21]*[22]","{" +
                @"2:1:5" + '}'),
                (2, 24, @"[R4r]/100",'{' +
				@"0" + '}'),
				(2, 25, @"IF([R4t]=0,0,[R4t']/[R4t])",'{' +
				@"0" + '}'),
                (2, 26, @"[24]*[25]","{" +
                @"2:1:5" + '}'),
                (2, 27, @"[R1r]+[R2r]+[R3r]+[R4r]",'{' +
				@"0" + '}'),
                (2, 28, @"IF([27]=0,0,[Rr]/[27])","{" +
                @"2:1:5" + '}'),
                (2, 29, @"[17]+[20]+[23]+[26]","{" +
                @"2:1:5" + '}'),
                (2, 30, @"[29]*[28]",'{' +
				@"0" + '}'),
                (2, 31, @"[Z1r]/100",'{' +
				@"0" + '}'),
				(2, 32, @"IF([Z1t]=0,0,[Z1t']/[Z1t])",'{' +
				@"0" + '}'),
                (2, 33, @"[31]*[32]","{" +
                @"2:1:5" + '}'),
                (2, 34, @"[Z2r]/100",'{' +
				@"0" + '}'),
				(2, 35, @"IF([Z2t]=0,0,[Z2t']/[Z2t])",'{' +
				@"0" + '}'),
                (2, 36, @"[34]*[35]","{" +
                @"2:1:5" + '}'),
                (2, 37, @"[Z3r]/100",'{' +
				@"0" + '}'),
				(2, 38, @"IF([Z3t]=0,0,[Z3t']/[Z3t])",'{' +
				@"0" + '}'),
                (2, 39, @"[37]*[38]","{" +
                @"2:1:5" + '}'),
                (2, 40, @"[Z4r]/100",'{' +
				@"0" + '}'),
				(2, 41, @"IF([Z4t]=0,0,[Z4t']/[Z4t])",'{' +
				@"0" + '}'),
                (2, 42, @"[40]*[41]","{" +
                @"2:1:5" + '}'),
                (2, 43, @"[Z1r]+[Z2r]+[Z3r]+[Z4r]",'{' +
				@"0" + '}'),
                (2, 44, @"IF([43]=0,0,[Zr]/[43])","{" +
                @"2:1:5" + '}'),
                (2, 45, @"[33]+[36]+[39]+[42]","{" +
                @"2:1:5" + '}'),
                (2, 46, @"[45]*[44]",'{' +
				@"0" + '}'),
                (2, 47, @"[Sr]/100",'{' +
				@"0" + '}'),
				(2, 48, @"IF([St]=0,0,[St']/[St])",'{' +
				@"0" + '}'),
                (2, 49, @"[47]*[48]","{" +
                @"2:1:5" + '}'),
                (2, 50, @"100-[Kr]-[Rr]-[Zr]-[Sr]",'{' +
				@"0" + '}'),
                (2, 51, @"[50]/100","{" +
                @"2:1:5" + '}'),
                (2, 52, @"[14]+[30]+[46]+[49]+[51]",'{' +
				@"0" + '}'),
                (2, 53, @"[1]*[52]-[SG]","{" +
                @"2:(9:4),(3:0)" + '}'),
                (2, 54, @"IF(1<=[53],[53],1)",'{' +
				@"0" + '}'),
                (3, 1, @"[Ps]",'{' +
				@"0" + '}'),
				(3, 2, @"[Z*r]/100",'{' +
				@"0" + '}'),
				(3, 3, @"IF([Z*t]=0,0,[Z*t']/[Z*t])",'{' +
				@"0" + '}'),
                (3, 4, @"[1]*[2]*[3]",'{' +
				@"0" + '}'),
				(4, 1, @"[Ps]",'{' +
				@"0" + '}'),
				(4, 2, @"[Z*r]/100",'{' +
				@"0" + '}'),
				(4, 3, @"IF([Z*t]=0,0,[Z*t']/[Z*t])",'{' +
				@"0" + '}'),
                (4, 4, @"[1]*[2]*[3]",'{' +
				@"0" + '}'),
				(4, 5, @"[4]","{" +
				@"2:3:0" + '}'),
				(4, 6, @"[4]","{" +
				@"2:(8:4),(3:1)" + '}'),
				(4, 7, @"[4]","{" +
				@"2:(8:4),(3:2)" + '}'),
				(4, 8, @"IF([4]>=1000,[5],IF(AND([4]<1000,[4]>=100),[6],[7]))",'{' +
				@"0" + '}'),
				(5, 1, @"[Ps]",'{' +
				@"0" + '}'),
				(5, 2, @"[K*r]/100",'{' +
				@"0" + '}'),
				(5, 3, @"IF([K*t]=0,0,([K*t']+[T*])/[K*t])",'{' +
				@"0" + '}'),
				(5, 4, @"IF([K*t''']+[T*']=0,0,([K*t'']+[T*'])/([K*t''']+[T*']))",'{' +
				@"0" + '}'),
                (5, 5, @"[1]*[2]*[3]*[4]",'{' +
				@"0" + '}'),
                (5, 6, @"[1]*[2]*[3]",'{' +
				@"0" + '}'),
                (5, 7, @"[5]-[6]",'{' +
				@"0" + '}'),
				(5, 8, @"[7]","{" +
				@"2:3:0" + '}'),
				(5, 9, @"[7]","{" +
				@"2:(8:4),(3:1)" + '}'),
				(5, 10, @"[7]","{" +
				@"2:(8:4),(3:2)" + '}'),
				(5, 11, @"IF([7]>=1000,[8],IF(AND([7]<1000,[7]>=100),[9],[10]))",'{' +
				@"0" + '}'),
				(6, 1, @"[Ps]",'{' +
				@"0" + '}'),
				(6, 2, @"[K*r]/100",'{' +
				@"0" + '}'),
				(6, 3, @"IF([K*t]=0,0,[K*t']/[K*t])",'{' +
				@"0" + '}'),
				(6, 4, @"IF([K*t''']=0,0,[K*t'']/[K*t'''])",'{' +
				@"0" + '}'),
                (6, 5, @"[1]*[2]*[3]*[4]",'{' +
				@"0" + '}'),
                (6, 6, @"[1]*[2]*[3]",'{' +
				@"0" + '}'),
                (6, 7, @"[5]-[6]",'{' +
				@"0" + '}'),
				(6, 8, @"[7]","{" +
				@"2:3:0" + '}'),
				(6, 9, @"[7]","{" +
				@"2:(8:4),(3:1)" + '}'),
				(6, 10, @"[7]","{" +
				@"2:(8:4),(3:2)" + '}'),
				(6, 11, @"IF([7]>=1000,[8],IF(AND([7]<1000,[7]>=100),[9],[10]))",'{' +
				@"0" + '}')
            }.ToArray();
		}

		/// <summary>
		/// Provides one row for each formula type 1 to 6, matching the types seeded above, with
		/// DisplayOrder equal to the type number. DisplayFormula is LaTeX-style markup using \times
		/// and \frac, and all six rows carry the same Remarks text.
		/// </summary>
		private IEnumerable<(long, string, string, string, long)> CreateFormulaTypeSources() {
			return new List<(long, string, string, string, long)> {
				(1, "標準補正式", @"Ps\times((\frac{K1r}{100}\times\frac{K1t'}{K1t}+\frac{K2r}{100}\times\frac{K2t'}{K2t}+\frac{K3r}{100}\times\frac{K3t'}{K3t})\times\frac{Kr}{K1r+K2r+K3r}[n]+(\frac{R1r}{100}\times\frac{R1t'}{R1t}+\frac{R2r}{100}\times\frac{R2t'}{R2t}+\frac{R3r}{100}\times\frac{R3t'}{R3t}+\frac{R4r}{100}\times\frac{R4t'}{R4t})\times\frac{Rr}{R1r+R2r+R3r+R4r}[n]+(\frac{Z1r}{100}\times\frac{Z1t'}{Z1t}+\frac{Z2r}{100}\times\frac{Z2t'}{Z2t}+\frac{Z3r}{100}\times\frac{Z3t'}{Z3t}+\frac{Z4r}{100}\times\frac{Z4t'}{Z4t})\times\frac{Zr}{Z1r+Z2r+Z3r+Z4r}[n]+\frac{Sr}{100}\times\frac{St'}{St}+\frac{100-Kr-Rr-Zr-Sr}{100})","横浜市_平成29年度7月",1),
				(2, "支給品費が控除された積算単価", @"Ps\times((\frac{K1r}{100}\times\frac{K1t'}{K1t}+\frac{K2r}{100}\times\frac{K2t'}{K2t}+\frac{K3r}{100}\times\frac{K3t'}{K3t})\times\frac{Kr}{K1r+K2r+K3r}[n]+(\frac{R1r}{100}\times\frac{R1t'}{R1t}+\frac{R2r}{100}\times\frac{R2t'}{R2t}+\frac{R3r}{100}\times\frac{R3t'}{R3t}+\frac{R4r}{100}\times\frac{R4t'}{R4t})\times\frac{Rr}{R1r+R2r+R3r+R4r}[n]+(\frac{Z1r}{100}\times\frac{Z1t'}{Z1t}+\frac{Z2r}{100}\times\frac{Z2t'}{Z2t}+\frac{Z3r}{100}\times\frac{Z3t'}{Z3t}+\frac{Z4r}{100}\times\frac{Z4t'}{Z4t})\times\frac{Zr}{Z1r+Z2r+Z3r+Z4r}[n]+\frac{Sr}{100}\times\frac{St'}{St}+\frac{100-Kr-Rr-Zr-Sr}{100})-[SG]","横浜市_平成29年度7月",2),
				(3, "支給品(積算単価計算用なので端数処理しない)", @"Ps\times\frac{[Z*]}{100}\times\frac{[Z*t']}{[Z*t]}","横浜市_平成29年度7月",3),
				(4, "支給品(経費計算用に端数処理を行う)", @"Ps\times\frac{[Z*]}{100}\times\frac{[Z*t']}{[Z*t]}","横浜市_平成29年度7月",4),
				(5, "損耗費がある場合の無償貸付機械経費計算", @"Ps\times\frac{[K*r]}{100}\times\frac{[K*t']+[T*]}{[K*t]}\times\frac{[K*t'']+[T*']}{[K*t''']+[T*']}-Ps\times\frac{[K*r]}{100}\times\frac{[K*t']+[T*]}{[K*t]}","横浜市_平成29年度7月",5),
				(6, "損耗費が無い場合の無償貸付機械経費計算", @"Ps\times\frac{[K*r]}{100}\times\frac{[K*t']}{[K*t]}\times\frac{[K*t'']}{[K*t''']}-Ps\times\frac{[K*r]}{100}\times\frac{[K*t']}{[K*t]}","横浜市_平成29年度7月",6)
			}.ToArray();
		}
	}
}
