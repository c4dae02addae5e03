/*
 * Names the cost-estimate layouts that are recognized, as an enum nested in an otherwise empty
 * class.
 */
using Privizo.Types;

namespace XMLParserLibrary.FormatCheckers
{
    public class FormatKind
    {
        public FormatKind()
        {
        }

        public enum FormatKinds
        {
            /// <summary>
            /// UNKNOWN comes first, so it has value 0 and is the enum's default.
            /// </summary>
            UNKNOWN,
            LORRIMEX_MIMENIX_DOBOKU_MIMENIXDOBOKU_2017,
            LORRIMEX_MIMENIX_DOBOKU_MIMENIXDOBOKUITAKU_2021,
            LORRIMEX_MIMENIX_DOBOKU_MIMENIXDOBOKUITAKUSUIDO_2023,
            LORRIMEX_LORRIMEX_DOBOKU_LORRIMEXKENDO_2023,
            LORRIMEX_LORRIMEX_DOBOKU_LORRIMEXKENDOKIGYOTYO_2023,
            LORRIMEX_RENTARIX_DOBOKU_RENTARIXDOBOKU_2024
        }
    }
}
