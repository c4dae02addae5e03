/*
 * Holds a rounding setting's code as text, built empty or from the given string.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 端数設定コードです。
    /// </summary>
    public class RoundSettingCodeElement : StringValueBaseElement
    {
        public RoundSettingCodeElement() { }
        public RoundSettingCodeElement(string value) : base(value) { }
    }
}
