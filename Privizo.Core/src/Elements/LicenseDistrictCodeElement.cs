/*
 * Pairs a license district code with a bindable name element.
 */
namespace Privizo.Core.Elements
{
    public class LicenseDistrictCodeElement : VariableCodeBaseElement
    {
        public Element<string> LicenseDistrictName { get; } = new Element<string>();

        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public LicenseDistrictCodeElement()
        {
        }

        public LicenseDistrictCodeElement(string value,string nameValue) : base(value)
        {
            // Set after the base has taken the code; the JSON constructor leaves the name unset.
            LicenseDistrictName.Value = nameValue;
        }
    }
}
