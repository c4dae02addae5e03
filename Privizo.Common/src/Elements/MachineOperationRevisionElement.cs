/*
 * Holds a machine operation's revision number as a short through ValueBaseElement<short>.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 機械損料の改訂番号です。
    /// </summary>
    public class MachineOperationRevisionElement : ValueBaseElement<short>
    {
        public MachineOperationRevisionElement() { }
        public MachineOperationRevisionElement(short value) : base(value) { }
    }
}
