/*
 * Store of the user's own price tables (Entity Framework), in the user file OriginalPriceTable.sqlite3.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using Privizo.SQLite.CodeFirst.DBContexts.Bases;
using Privizo.SQLite.CodeFirst.DBEntities;

namespace Privizo.SQLite.CodeFirst.DBContexts
{
    /// <summary>
    /// Sixteen sets of user price-table data. Most are keyed by PriceTableCode, alone or with a
    /// sequence or item key. The hierarchy and the two construction-package formula sets use other
    /// keys, which matters for Delete below.
    /// </summary>
    public class OriginalPriceTableDbContext : BaseDBContext
    {
        /// <summary>
        /// Registers the table initializer once per process, before the first instance, so the
        /// CREATE TABLE text runs the first time this context type is used.
        /// </summary>
        static OriginalPriceTableDbContext()
        {
            Database.SetInitializer(new TablesInitializer<OriginalPriceTableDbContext>());
        }

        /// <summary>
        /// Every instance opens the same file. The base builds the path and password, and the
        /// context owns and disposes the connection.
        /// </summary>
        public OriginalPriceTableDbContext() : base("OriginalPriceTable.sqlite3")
        {
        }

        /// <summary>
        /// Price-table headers, one row per PriceTableCode, which is the code the other per-table
        /// sets carry.
        /// </summary>
        public DbSet<OriginalPriceTableDBEntity> OriginalPriceTables { get; set; }

        /// <summary>
        /// The category tree is keyed by StandardCategoryCode and Node, not by price table.
        /// PriceTableCode is a plain column, so Delete removes only the nodes whose PriceTableCode
        /// matches and leaves the rest of the tree.
        /// </summary>
        public DbSet<OriginalPriceTableHierarchyDBEntity> OriginalPriceTableHierarchies { get; set; }

        /// <summary>
        /// PriceTableCode alone is the key, so each price table has at most one fixed survey unit
        /// price.
        /// </summary>
        public DbSet<OriginalPriceTableFixedSurveyUnitPriceDBEntity> OriginalPriceTableFixedSurveyUnitPrices { get; set; }

        /// <summary>
        /// All three columns form the key, giving one row per constitution sequence within each
        /// aggregate sequence of a price table.
        /// </summary>
        public DbSet<OriginalPriceTableUnitPriceTableConstitutionAggregateDBEntity> OriginalPriceTableUnitPriceTableConstitutionAggregates { get; set; }

        /// <summary>
        /// Constitution lines are keyed by PriceTableCode and ConstitutionSequence. The Prices,
        /// Quantities, Rates, UnitPrices, Years and SpecialConstitutions sets use the same two-part
        /// key, so each holds at most one row per line.
        /// </summary>
        public DbSet<OriginalUnitPriceTableConstitutionDBEntity> OriginalUnitPriceTableConstitutions { get; set; }

        /// <summary>
        /// Input type, formula and rounding formula per constitution line, all stored as text.
        /// </summary>
        public DbSet<OriginalUnitPriceTableConstitutionPriceDBEntity> OriginalUnitPriceTableConstitutionPrices { get; set; }

        /// <summary>
        /// Same columns as Prices, plus RoundSettingKind.
        /// </summary>
        public DbSet<OriginalUnitPriceTableConstitutionQuantityDBEntity> OriginalUnitPriceTableConstitutionQuantities { get; set; }

        public DbSet<OriginalUnitPriceTableConstitutionRateDBEntity> OriginalUnitPriceTableConstitutionRates { get; set; }

        public DbSet<OriginalUnitPriceTableConstitutionUnitPriceDBEntity> OriginalUnitPriceTableConstitutionUnitPrices { get; set; }

        /// <summary>
        /// Per line, a year, month, revision and three category codes; all are text except
        /// Revision.
        /// </summary>
        public DbSet<OriginalUnitPriceTableConstitutionYearDBEntity> OriginalUnitPriceTableConstitutionYears { get; set; }

        public DbSet<OriginalUnitPriceTableSpecialConstitutionDBEntity> OriginalUnitPriceTableSpecialConstitutions { get; set; }

        /// <summary>
        /// Keyed by PriceTableCode and a text ConstitutionItemKey rather than an integer sequence.
        /// The adjustment pair is NUMERIC and maps to decimal.
        /// </summary>
        public DbSet<OriginalConstructionPackageContitutionRateItemDBEntity> OriginalConstructionPackageContitutionRateItems { get; set; }

        /// <summary>
        /// One rate-table header per price table, with its own adjustment numerator and
        /// denominator.
        /// </summary>
        public DbSet<OriginalConstructionPackageContitutionRateTableDBEntity> OriginalConstructionPackageContitutionRateTables { get; set; }

        /// <summary>
        /// One row per price table holding five construction-package values; the same five values
        /// lead the keys of the Formulas and FormulaTypes sets.
        /// </summary>
        public DbSet<OriginalConstructionPackageFormulaAddressDBEntity> OriginalConstructionPackageFormulaAddress { get; set; }

        /// <summary>
        /// Keyed by those five values plus FormulaType and FormulaSequence. These rows have no
        /// PriceTableCode column, so Delete leaves them in place.
        /// </summary>
        public DbSet<OriginalConstructionPackageFormulaDBEntity> OriginalConstructionPackageFormulas { get; set; }

        /// <summary>
        /// One row per FormulaType under those five values.
        /// </summary>
        public DbSet<OriginalConstructionPackageFormulaTypeDBEntity> OriginalConstructionPackageFormulaTypes { get; set; }

        /// <summary>
        /// All sixteen statements go to the database as one command. IF NOT EXISTS leaves an
        /// existing table and its data as they are, so a column added here reaches only new files;
        /// existing files keep the old columns. The text declares no foreign keys, so the database
        /// itself does not tie rows of different tables together.
        /// </summary>
        protected override string CreateTablesSql =>
                "CREATE TABLE IF NOT EXISTS M_OriginalPriceTables (PriceTableCode TEXT, PriceTableDisplayCode TEXT, PriceTableName TEXT, PriceTableStandardName TEXT, PriceTableType INTEGER, ElementType INTEGER, Unit TEXT, UnitPriceRoundFormula TEXT, PriceRoundFormula TEXT, QuantitySurveyFormula TEXT, UpdateDate TEXT, Remarks TEXT, DisplayOrder INTEGER, PRIMARY KEY (PriceTableCode));" +
                "CREATE TABLE IF NOT EXISTS M_OriginalPriceTableHierarchies (StandardCategoryCode TEXT, Node INTEGER, ParentNode INTEGER, ElementType INTEGER, CategoryCode TEXT, CategoryName TEXT, PriceTableCode TEXT, DisplayOrder INTEGER, PRIMARY KEY (StandardCategoryCode, Node));" +
                "CREATE TABLE IF NOT EXISTS M_OriginalPriceTableFixedSurveyUnitPrices (PriceTableCode TEXT, FixedSurveyUnitPrice TEXT, PRIMARY KEY (PriceTableCode));" +
                "CREATE TABLE IF NOT EXISTS M_OriginalPriceTableUnitPriceTableConstitutionAggregates (PriceTableCode TEXT, ConstitutionAggregateSequence INTEGER, ConstitutionSequence INTEGER, PRIMARY KEY (PriceTableCode, ConstitutionAggregateSequence, ConstitutionSequence));" +
                "CREATE TABLE IF NOT EXISTS M_OriginalUnitPriceTableConstitutions (PriceTableCode TEXT, ConstitutionSequence INTEGER, ConstitutionDisplayCode TEXT, ConstitutionNotationCode TEXT, ConstitutionName TEXT, ConstitutionStandardName TEXT, ReferenceType TEXT, ReferenceCodeFormula TEXT, Quantity TEXT, Unit TEXT, UnitPrice TEXT, Price TEXT, Summary TEXT, DisplayOrder INTEGER, PRIMARY KEY (PriceTableCode, ConstitutionSequence));" +
                "CREATE TABLE IF NOT EXISTS M_OriginalUnitPriceTableConstitutionPrices (PriceTableCode TEXT, ConstitutionSequence INTEGER, InputType TEXT, Formula TEXT, RoundFormula TEXT, PRIMARY KEY (PriceTableCode, ConstitutionSequence));" +
                "CREATE TABLE IF NOT EXISTS M_OriginalUnitPriceTableConstitutionQuantities (PriceTableCode TEXT, ConstitutionSequence INTEGER, InputType TEXT, Formula TEXT, RoundSettingKind TEXT, RoundFormula TEXT, PRIMARY KEY (PriceTableCode, ConstitutionSequence));" +
                "CREATE TABLE IF NOT EXISTS M_OriginalUnitPriceTableConstitutionRates (PriceTableCode TEXT, ConstitutionSequence INTEGER, InputType TEXT, Formula TEXT, RoundFormula TEXT, PRIMARY KEY (PriceTableCode, ConstitutionSequence));" +
                "CREATE TABLE IF NOT EXISTS M_OriginalUnitPriceTableConstitutionUnitPrices (PriceTableCode TEXT, ConstitutionSequence INTEGER, InputType TEXT, Formula TEXT, RoundFormula TEXT, PRIMARY KEY (PriceTableCode, ConstitutionSequence));" +
                "CREATE TABLE IF NOT EXISTS M_OriginalUnitPriceTableConstitutionYears (PriceTableCode TEXT, ConstitutionSequence INTEGER, Year TEXT, Month TEXT, Revision INTEGER, BasicUnitPriceCategoryCode TEXT, OrderCategoryCode TEXT, StandardCategoryCode TEXT, PRIMARY KEY (PriceTableCode, ConstitutionSequence));" +
                "CREATE TABLE IF NOT EXISTS M_OriginalUnitPriceTableSpecialConstitutions (PriceTableCode TEXT, ConstitutionSequence INTEGER, BasicUnitPriceType INTEGER, BasicUnitPriceAggregateCategoryCode TEXT, PRIMARY KEY (PriceTableCode, ConstitutionSequence));" +
                "CREATE TABLE IF NOT EXISTS M_OriginalConstructionPackageContitutionRateItems (PriceTableCode TEXT, ConstitutionItemKey TEXT, ConstitutionDisplayCode TEXT, ConstitutionNotationCode TEXT, MachineLaborMaterialConstitutionRate TEXT, ReferenceType TEXT, StandardAreaUnitPriceFormula TEXT, EstimateAreaReferenceCodeFormula TEXT, EstimateAreaUnitPriceFormula TEXT, EstimateAreaUnitPriceRoundFormula TEXT, RepresentativeMachineLaborMaterialStandardName TEXT, AdjustmentNumerator NUMERIC, AdjustmentDenominator NUMERIC, DisplayOrder INTEGER, PRIMARY KEY (PriceTableCode, ConstitutionItemKey));" +
                "CREATE TABLE IF NOT EXISTS M_OriginalConstructionPackageContitutionRateTables (PriceTableCode TEXT, StandardUnitPrice NUMERIC, AdjustmentNumerator NUMERIC, AdjustmentDenominator NUMERIC, Remarks TEXT, DisplayOrder INTEGER, PRIMARY KEY (PriceTableCode));" +
                "CREATE TABLE IF NOT EXISTS M_OriginalConstructionPackageFormulaAddresses (PriceTableCode TEXT, ConstructionPackageYear TEXT, ConstructionPackageMonth TEXT, ConstructionPackageRevision INTEGER, ConstructionPackageOrdererCategoryCode TEXT, ConstructionPackageStandardCategoryCode TEXT, PRIMARY KEY (PriceTableCode));" +
                "CREATE TABLE IF NOT EXISTS M_OriginalConstructionPackageFormulas (ConstructionPackageYear TEXT, ConstructionPackageMonth TEXT, ConstructionPackageRevision INTEGER, ConstructionPackageOrdererCategoryCode TEXT, ConstructionPackageStandardCategoryCode TEXT, FormulaType INTEGER, FormulaSequence INTEGER, Formula TEXT, RoundFormula TEXT, RoundInheritedType TEXT, PRIMARY KEY (ConstructionPackageYear, ConstructionPackageMonth, ConstructionPackageRevision, ConstructionPackageOrdererCategoryCode, ConstructionPackageStandardCategoryCode, FormulaType, FormulaSequence));" +
                "CREATE TABLE IF NOT EXISTS M_OriginalConstructionPackageFormulaTypes (ConstructionPackageYear TEXT, ConstructionPackageMonth TEXT, ConstructionPackageRevision INTEGER, ConstructionPackageOrdererCategoryCode TEXT, ConstructionPackageStandardCategoryCode TEXT, FormulaType INTEGER, DisplayFormula TEXT, Remarks TEXT, DisplayOrder INTEGER, PRIMARY KEY (ConstructionPackageYear, ConstructionPackageMonth, ConstructionPackageRevision, ConstructionPackageOrdererCategoryCode, ConstructionPackageStandardCategoryCode, FormulaType));";

        /// <summary>
        /// Public entry to the protected CreateTables, for callers that want the tables before the
        /// initializer runs. Calling it again changes no existing table.
        /// </summary>
        public void CreateAllTables()
        {
            this.CreateTables();
        }

        /// <summary>
        /// Marks every row of these price tables for removal; SaveChanges deletes them.
        /// </summary>
        public void Delete(IEnumerable<string> priceTableCodes)
        {
            // Distinct and ToList read the input once and fix the list that each query below
            // reuses; Contains on that list becomes an IN list in the SQL. For {"A","A","B"} the
            // list is {"A","B"}. An empty input matches no rows, and a null input throws from
            // Distinct.
            var codes = priceTableCodes.Distinct().ToList();
            // Each RemoveRange runs its Where query now, loads the matching rows into the context
            // and marks them Deleted. The database changes only at SaveChanges, so a caller that
            // never saves deletes nothing.
            this.OriginalPriceTables.RemoveRange(this.OriginalPriceTables.Where(x => codes.Contains(x.PriceTableCode)));
            // Matches by PriceTableCode, not by the hierarchy key, so only the nodes that name a
            // listed table are removed.
            this.OriginalPriceTableHierarchies.RemoveRange(this.OriginalPriceTableHierarchies.Where(x => codes.Contains(x.PriceTableCode)));
            this.OriginalPriceTableFixedSurveyUnitPrices.RemoveRange(this.OriginalPriceTableFixedSurveyUnitPrices.Where(x => codes.Contains(x.PriceTableCode)));
            this.OriginalPriceTableUnitPriceTableConstitutionAggregates.RemoveRange(this.OriginalPriceTableUnitPriceTableConstitutionAggregates.Where(x => codes.Contains(x.PriceTableCode)));
            this.OriginalUnitPriceTableConstitutions.RemoveRange(this.OriginalUnitPriceTableConstitutions.Where(x => codes.Contains(x.PriceTableCode)));
            this.OriginalUnitPriceTableConstitutionPrices.RemoveRange(this.OriginalUnitPriceTableConstitutionPrices.Where(x => codes.Contains(x.PriceTableCode)));
            this.OriginalUnitPriceTableConstitutionQuantities.RemoveRange(this.OriginalUnitPriceTableConstitutionQuantities.Where(x => codes.Contains(x.PriceTableCode)));
            this.OriginalUnitPriceTableConstitutionRates.RemoveRange(this.OriginalUnitPriceTableConstitutionRates.Where(x => codes.Contains(x.PriceTableCode)));
            this.OriginalUnitPriceTableConstitutionUnitPrices.RemoveRange(this.OriginalUnitPriceTableConstitutionUnitPrices.Where(x => codes.Contains(x.PriceTableCode)));
            this.OriginalUnitPriceTableConstitutionYears.RemoveRange(this.OriginalUnitPriceTableConstitutionYears.Where(x => codes.Contains(x.PriceTableCode)));
            this.OriginalUnitPriceTableSpecialConstitutions.RemoveRange(this.OriginalUnitPriceTableSpecialConstitutions.Where(x => codes.Contains(x.PriceTableCode)));
            this.OriginalConstructionPackageContitutionRateItems.RemoveRange(this.OriginalConstructionPackageContitutionRateItems.Where(x => codes.Contains(x.PriceTableCode)));
            this.OriginalConstructionPackageContitutionRateTables.RemoveRange(this.OriginalConstructionPackageContitutionRateTables.Where(x => codes.Contains(x.PriceTableCode)));
            // The fourteen calls cover every set with a PriceTableCode column. The Formulas and
            // FormulaTypes rows stay, even when no address row still names their five values.
            this.OriginalConstructionPackageFormulaAddress.RemoveRange(this.OriginalConstructionPackageFormulaAddress.Where(x => codes.Contains(x.PriceTableCode)));
        }
    }
}
