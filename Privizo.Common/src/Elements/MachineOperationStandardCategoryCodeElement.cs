/*
 * Holds a machine operation's standard category code as text, built empty or from the given
 * string.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 機械損料の基準分類コードです。
    /// </summary>
    public class MachineOperationStandardCategoryCodeElement : StringValueBaseElement
    {
        public MachineOperationStandardCategoryCodeElement() { }
        public MachineOperationStandardCategoryCodeElement(string value) : base(value) { }
    }
}
