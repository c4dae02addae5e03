/*
 * Holds a machine operation's month as a string, built empty or from the given text.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 機械損料の月です。
    /// </summary>
    public class MachineOperationMonthElement : StringValueBaseElement
    {
        public MachineOperationMonthElement() { }
        public MachineOperationMonthElement(string value) : base(value) { }
    }
}
