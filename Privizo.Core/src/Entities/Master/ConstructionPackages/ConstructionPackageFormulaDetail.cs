/*
 * One formula row of a construction package's survey unit price: its sequence, formula, the
 * constitution item whose rounding it inherits and its own round formula. The Source kind also
 * names which formula set the row belongs to.
 */
using Privizo.Types;

namespace Privizo.Core.Entities.Master.ConstructionPackages
{
    public class ConstructionPackageFormulaDetail
    {
        public long FormulaSequence { get; }
        public string Formula { get; }
        public string RoundInheritedType { get; }
        public string RoundFormula { get; }

        [Newtonsoft.Json.JsonConstructor]
        public ConstructionPackageFormulaDetail(long formulaSequence, string formula, string roundInheritedType, string roundFormula)
        {
            FormulaSequence = formulaSequence;
            Formula = formula;
            RoundInheritedType = roundInheritedType;
            RoundFormula = roundFormula;
        }
    }

    public class ConstructionPackageFormulaDetailSource : ConstructionPackageFormulaDetail
    {
        public ConstructionPackageFormulaType FormulaType { get; }

        [Newtonsoft.Json.JsonConstructor]
        public ConstructionPackageFormulaDetailSource(ConstructionPackageFormulaType formulaType, long formulaSequence, string formula, string roundInheritedType, string roundFormula)
            : base(formulaSequence, formula, roundInheritedType, roundFormula)
        {
            FormulaType = formulaType;
        }
    }
}
