/*
 * Holds one row of a grid section in construction-package form: where it was read (PDF path, page,
 * line number), its serial number and code, name, standard and unit, a constitution rate, standard
 * and estimate area unit prices, the correction and management-category information attached to
 * it, and its summary lines. It implements IGridContentsCoreEntity alongside
 * GridContentsCoreEntity, so both kinds of row can sit in the same GridContentsEntity list. Code
 * reading that list must check which type it holds before using price fields, because this row has
 * no quantity, unit price or price.
 */
using XMLParserLibrary.Interfaces;
using XMLParserLibrary.Elements;
using System.Collections.Generic;

namespace XMLParserLibrary.Entities
{
    public class GridContentsCoreConstructionPackageEntity : IGridContentsCoreEntity
    {
        /// <summary>
        /// Every value is stored exactly as passed, with no checks or defaults. A null argument
        /// gives a null property, and the two sequences are kept by reference rather than copied.
        /// </summary>
        public GridContentsCoreConstructionPackageEntity(
            string pdfSourcePath
            , int page
            , int lineNumber
            , string nameSpaceSerialNumber
            , AttachConfirmHoseiInformation attachConfirmHoseiInformation
            , IEnumerable<AttachKanrikuInformationEntity> attachKanrikuInformations
            , ApproximateDoubleElemnt constitutionRate
            , string nameSpaceCode
            , string name
            , string standard
            , string quantityUnit
            , ApproximateDoubleElemnt standardAreaUnitPrice
            , ApproximateDoubleElemnt estimateAreaUnitPrice
            , IEnumerable<string> summaries
            )
        {
            PDFSourcePath = pdfSourcePath;
            Page = page;
            LineNumber = lineNumber;
            NameSpaceSerialNumber = nameSpaceSerialNumber;
            AttachConfirmHoseiInformation = attachConfirmHoseiInformation;
            AttachKanrikuInformations = attachKanrikuInformations;
            ConstitutionRate = constitutionRate;
            NameSpaceCode = nameSpaceCode;
            Name = name;
            Standard = standard;
            QuantityUnit = quantityUnit;
            StandardAreaUnitPrice = standardAreaUnitPrice;
            EstimateAreaUnitPrice = estimateAreaUnitPrice;
            Summaries = summaries;
        }
        public string PDFSourcePath { get;private set; }
        public int Page { get; private set; }
        public int LineNumber { get; private set; }
        public string NameSpaceSerialNumber { get; private set; }
        public AttachConfirmHoseiInformation AttachConfirmHoseiInformation { get; private set; }
        public IEnumerable<AttachKanrikuInformationEntity> AttachKanrikuInformations { get; private set; }
        public ApproximateDoubleElemnt ConstitutionRate { get; private set; }
        public string NameSpaceCode { get; private set; }
        public string Name { get; private set; }
        public string Standard { get; private set; }
        public string QuantityUnit { get; private set; }
        public ApproximateDoubleElemnt StandardAreaUnitPrice { get; private set; }
        public ApproximateDoubleElemnt EstimateAreaUnitPrice { get; private set; }
        public IEnumerable<string> Summaries { get; private set; }

    }
}
