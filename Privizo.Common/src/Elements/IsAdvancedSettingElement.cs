/*
 * Holds as a bool whether the advanced setting is used, through ValueBaseElement<bool>.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 詳細設定を使うかどうかです。
    /// </summary>
    public class IsAdvancedSettingElement : ValueBaseElement<bool>
    {
        public IsAdvancedSettingElement() { }
        public IsAdvancedSettingElement(bool value) : base(value) { }
    }
}
