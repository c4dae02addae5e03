/*
 * Carries a correction's text, a flag marking the correction invalid, and its detail entries. The
 * defaults keep Information empty and DetailInformations an empty sequence, so the parameterless
 * and two-argument constructors never leave them null. The three-argument constructor stores
 * whatever sequence it is given, including null.
 */
using System.Linq;
using System.Collections.Generic;

namespace XMLParserLibrary.Entities
{
    public class HoseiInformation
    {
        public HoseiInformation()
        {
        }
        public HoseiInformation(string information, bool isInvalidCorrection = false)
        {
            Information = information;
            IsInvalidCorrection = isInvalidCorrection;
        }
        public HoseiInformation(string information, IEnumerable<DetailHoseiInformation> detailInformations, bool isInvalidCorrection = false)
        {
            Information = information;
            IsInvalidCorrection = isInvalidCorrection;
            DetailInformations = detailInformations;
        }
        public string Information { get; private set; } = string.Empty;
        public bool IsInvalidCorrection { get; private set; }
        public IEnumerable<DetailHoseiInformation> DetailInformations { get; private set; } = Enumerable.Empty<DetailHoseiInformation>();
    }
}
