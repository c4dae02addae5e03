/*
 * The formula sets of construction packages. A package's formulas are kept by the address of
 * its formula set (the year, month, revision and categories they are stored under), which the
 * package row carries.
 */
using Privizo.Common;
using Privizo.Core.Elements;
using Privizo.Core.Interfaces.Stack;
using Privizo.SQLite.DBEntities;
using Privizo.Types;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.Entities.Master.ConstructionPackages
{
    /// <summary>
    /// The value key of a formula set: two addresses with the same five fields are equal, and
    /// ConstructionPackageMasterData relies on this both to store each set once and to find it
    /// again from a package row.
    /// </summary>
    public class ConstructionPackageFormulaAddressEntity : ICloneable<ConstructionPackageFormulaAddressEntity>
    {
        /// <summary>
        /// Year and month are strings compared ordinally by Equals, so "4" and "04" name different
        /// addresses.
        /// </summary>
        public string ConstructionPackageYear { get; }
        public string ConstructionPackageMonth { get; }
        public short ConstructionPackageRevision { get; }
        public string ConstructionPackageOrdererCategoryCode { get; }
        public string ConstructionPackageStandardCategoryCode { get; }

        /// <summary>
        /// Newtonsoft.Json fills the get-only properties through this constructor.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public ConstructionPackageFormulaAddressEntity(string constructionPackageYear, string constructionPackageMonth, short constructionPackageRevision,
            string constructionPackageOrdererCategoryCode, string constructionPackageStandardCategoryCode)
        {
            ConstructionPackageYear = constructionPackageYear;
            ConstructionPackageMonth = constructionPackageMonth;
            ConstructionPackageRevision = constructionPackageRevision;
            ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode;
            ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode;
        }

        /// <summary>
        /// Copies the five values into a new instance, which Equals the original and has the same
        /// hash.
        /// </summary>
        public ConstructionPackageFormulaAddressEntity Clone() => new ConstructionPackageFormulaAddressEntity(ConstructionPackageYear, ConstructionPackageMonth,
            ConstructionPackageRevision, ConstructionPackageOrdererCategoryCode, ConstructionPackageStandardCategoryCode);

        /// <summary>
        /// A null, or an object of another type, fails the type pattern and gives false; otherwise
        /// all five fields must match.
        /// </summary>
        public override bool Equals(object obj) => obj is ConstructionPackageFormulaAddressEntity other && ConstructionPackageYear == other.ConstructionPackageYear
            && ConstructionPackageMonth == other.ConstructionPackageMonth && ConstructionPackageRevision == other.ConstructionPackageRevision
            && ConstructionPackageOrdererCategoryCode == other.ConstructionPackageOrdererCategoryCode && ConstructionPackageStandardCategoryCode == other.ConstructionPackageStandardCategoryCode;

        /// <summary>
        /// Hashes the same five fields as Equals, as a tuple, so equal addresses get equal hashes;
        /// null codes are accepted.
        /// </summary>
        public override int GetHashCode() => (ConstructionPackageYear, ConstructionPackageMonth, ConstructionPackageRevision, ConstructionPackageOrdererCategoryCode, ConstructionPackageStandardCategoryCode).GetHashCode();
    }

    /// <summary>The formulas of one address: the formula kinds with their display formulas, and the formula rows.</summary>
    public class ConstructionPackageFormulaSet
    {
        /// <summary>
        /// Add never stores a set with a null address; the five properties below read through this
        /// field.
        /// </summary>
        private readonly ConstructionPackageFormulaAddressEntity address;

        public string ConstructionPackageYear => address.ConstructionPackageYear;
        public string ConstructionPackageMonth => address.ConstructionPackageMonth;
        public short ConstructionPackageRevision => address.ConstructionPackageRevision;
        public string ConstructionPackageOrdererCategoryCode => address.ConstructionPackageOrdererCategoryCode;
        public string ConstructionPackageStandardCategoryCode => address.ConstructionPackageStandardCategoryCode;
        /// <summary>
        /// The formula kinds, each with its display order and display formula; GetDisplayFormulas
        /// sorts them and wraps them in elements.
        /// </summary>
        public IEnumerable<ConstructionPackageFormulaTypeDBEntity> FormulaHeaders { get; }
        /// <summary>
        /// The rows of every formula kind together; GetFormulaDetails picks out one kind and orders
        /// it by sequence.
        /// </summary>
        public IEnumerable<ConstructionPackageFormulaDetailSource> FormulaDetails { get; }

        [Newtonsoft.Json.JsonConstructor]
        public ConstructionPackageFormulaSet(ConstructionPackageFormulaAddressEntity address, IEnumerable<ConstructionPackageFormulaTypeDBEntity> formulaHeaders, IEnumerable<ConstructionPackageFormulaDetailSource> formulaDetails)
        {
            this.address = address;
            // ToArray runs any deferred query once and takes a snapshot, so later changes to the
            // passed sequences do not reach the set; a null sequence throws ArgumentNullException
            // here.
            FormulaHeaders = formulaHeaders.ToArray();
            FormulaDetails = formulaDetails.ToArray();
        }

        /// <summary>
        /// The key that ConstructionPackageMasterData compares with Equals, both when adding a set
        /// and when looking up a package row's formulas.
        /// </summary>
        public ConstructionPackageFormulaAddressEntity Address => address;

        /// <summary>The formula rows of one formula kind, in sequence.</summary>
        public IEnumerable<ConstructionPackageFormulaDetail> GetFormulaDetails(ConstructionPackageFormulaType formulaType)
            => FormulaDetails.Where(x => x.FormulaType == formulaType).OrderBy(x => x.FormulaSequence).ToArray();

        /// <summary>Each formula kind with its display formula, in display order.</summary>
        public IEnumerable<(Element<ConstructionPackageFormulaType> FormulaType, Element<string> DisplayFormula)> GetDisplayFormulas()
            => FormulaHeaders.OrderBy(x => x.DisplayOrder)
                .Select(x => (new Element<ConstructionPackageFormulaType>((ConstructionPackageFormulaType)x.FormulaType), new Element<string>(x.DisplayFormula)))
                .ToArray();
    }

    /// <summary>
    /// Keeps the formula sets of every address added so far, in the order they were added.
    /// </summary>
    public class ConstructionPackageMasterData
    {
        /// <summary>
        /// A public list with a setter; sets placed in it directly bypass the duplicate check in
        /// Add.
        /// </summary>
        public List<ConstructionPackageFormulaSet> FormulaSets { get; set; } = new List<ConstructionPackageFormulaSet>();

        /// <summary>Keeps the formulas of an address once; a later set for the same address is ignored.</summary>
        public void Add(ConstructionPackageFormulaAddressEntity address, IEnumerable<ConstructionPackageFormulaTypeDBEntity> formulaHeaders, IEnumerable<ConstructionPackageFormulaDetailSource> formulaDetails)
        {
            // A null address is skipped silently, and the scan over the stored sets makes the
            // first set for an address win: after Add(A, h1, d1), a second Add with an address
            // equal to A leaves h1 and d1 in place and never reads the new rows.
            if (address != null && !FormulaSets.Any(x => x.Address.Equals(address)))
            {
                // The set is built only after the check passes, so the headers and details of a
                // rejected address are never enumerated.
                FormulaSets.Add(new ConstructionPackageFormulaSet(address, formulaHeaders, formulaDetails));
            }
        }

        /// <summary>The formulas of a package row; null when they were never loaded.</summary>
        public ConstructionPackageFormulaSet GetConstructionPackageFormulaSet(IConstructionPackageStackCore stack)
            => FormulaSets.FirstOrDefault(x => x.Address.Equals(stack.ConstructionPackageFormulaAddress));
    }
}
