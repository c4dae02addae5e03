/*
 * Holds a machine operation's year as a string, built empty or from the given text.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 機械損料の年です。
    /// </summary>
    public class MachineOperationYearElement : StringValueBaseElement
    {
        public MachineOperationYearElement() { }
        public MachineOperationYearElement(string value) : base(value) { }
    }
}
