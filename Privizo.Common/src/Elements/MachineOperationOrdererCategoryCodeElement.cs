/*
 * Holds a machine operation's orderer category code as text, built empty or from the given string.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 機械損料の発注者分類コードです。
    /// </summary>
    public class MachineOperationOrdererCategoryCodeElement : StringValueBaseElement
    {
        public MachineOperationOrdererCategoryCodeElement() { }
        public MachineOperationOrdererCategoryCodeElement(string value) : base(value) { }
    }
}
