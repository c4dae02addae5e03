/*
 * Extension method that looks up, by reflection on each call, the
 * ConstructionPackageRoundingKeyAttribute placed on the enum field matching a
 * ConstructionPackageRoundingType value, and returns its Value.
 */
using System.Linq;

namespace Privizo.Function.HasuuSettei.Model
{
    /// <summary>
    /// 工事品集計端数区分情報取得用Attribute依存処理
    /// </summary>
    internal static class ConstructionPackageRoundingKeyAttributeCommon
    {
        /// <summary>
        /// ConstructionPackageRoundingTypeから紐づくKey属性の値を返す
        /// </summary>
        /// <param name="value">判定したいConstructionPackageRoundingType</param>
        /// <returns>対応するKey属性の値。対応なしはnull</returns>
        public static string GetKey(this ConstructionPackageRoundingType value)
        {
            // For a value that is not a named member, such as a cast integer, ToString gives
            // digits and GetField returns null. The ?. then yields null instead of throwing.
            var attribute = value.GetType().GetField(value.ToString())?.GetCustomAttributes(typeof(ConstructionPackageRoundingKeyAttribute), false).FirstOrDefault();
            // The as-cast plus ?. also returns null when the field exists but carries no key
            // attribute.
            return (attribute as ConstructionPackageRoundingKeyAttribute)?.Value;
        }
    }
}
