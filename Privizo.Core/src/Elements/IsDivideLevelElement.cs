/*
 * Holds the divide level flag as a bool, built from an int or a bool.
 */
namespace Privizo.Core.Elements
{
    public class IsDivideLevelElement : BoolValueBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public IsDivideLevelElement()
        {
        }

        public IsDivideLevelElement(int value) : base(value)
        {
        }

        public IsDivideLevelElement(bool value) : base(value)
        {
        }
    }
}
