/*
 * Holds a rounding setting's name as text, built empty or from the given string.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 端数設定名称です。
    /// </summary>
    public class RoundSettingNameElement : StringValueBaseElement
    {
        public RoundSettingNameElement() { }
        public RoundSettingNameElement(string value) : base(value) { }
    }
}
