/*
 * Holds a ConstructionPackageFormulaType fixed at construction; its private setter bypasses
 * SetProperty, so it raises no change notification.
 */
using Privizo.Types;

namespace Privizo.Core.Elements
{
    public class FormulaTypeElement : BaseElement
    {
        public ConstructionPackageFormulaType Value { get; private set; }

        public FormulaTypeElement(ConstructionPackageFormulaType value)
        {
            Value = value;
        }
    }
}
