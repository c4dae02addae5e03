/*
 * Holds how yen stop rounds, reusing RoundMethodType through ValueBaseElement, with no int
 * constructor.
 */
using Privizo.Types;
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 円止めの丸め方法です。
    /// </summary>
    public class YenStopMethodElement : ValueBaseElement<RoundMethodType>
    {
        public YenStopMethodElement() { }
        public YenStopMethodElement(RoundMethodType value) : base(value) { }
    }
}
