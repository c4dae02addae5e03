/*
 * Describes how a breakdown line is treated: a line-information type together with either a
 * syozappi mark and rate, or, for the RituSentaku type, a mark and selection text.
 */
using System;
using Newtonsoft.Json;

namespace XMLParserLibrary.Entities
{
    public class LineInformationEntity
    {
        [JsonConstructor]
        public LineInformationEntity()
        {
        }
        /// <summary>
        /// RituSentaku is rejected here with ArgumentException, so that type can only come from the
        /// constructor below, or from JSON, which uses the parameterless constructor and skips this
        /// check. Lines built through this constructor always have SelectInformation null.
        /// </summary>
        public LineInformationEntity(LineInformationType lineInformationType, int? syozappiMarkinformation = null, double? syozappiRituinformation = null)
        {
            if (lineInformationType == LineInformationType.RituSentaku)
            {
                throw new ArgumentException();
            }
            LineInformationType = lineInformationType;
            SyozappiMarkinformation = syozappiMarkinformation;
            SyozappiRituinformation = syozappiRituinformation;
        }
        public LineInformationEntity(int? syozappiMarkinformation, string selectInformation)
        {
            LineInformationType = LineInformationType.RituSentaku;
            SyozappiMarkinformation = syozappiMarkinformation;
            SelectInformation = selectInformation;
        }
        public LineInformationType LineInformationType { get; private set; }
        public int? SyozappiMarkinformation { get; private set; }
        public double? SyozappiRituinformation { get; private set; }
        public string SelectInformation { get; private set; }
    }
}
