/*
 * Holds one ordinary row of a grid section: where it was read (PDF path, page, line number), its
 * line information, serial number, code, name and standard, its bound conditions, and its
 * quantity, unit price and price. It also carries summary lines, syozappi mark numbers, link text,
 * and the attached correction, management-category, unit-price correction and used
 * registered-unit-price information. It is the IGridContentsCoreEntity counterpart of
 * GridContentsCoreConstructionPackageEntity and is gathered into GridContentsEntity. Every value
 * is fixed at construction except NameSpaceConditions.
 */
using System.Collections.Generic;
using XMLParserLibrary.Elements;
using XMLParserLibrary.Interfaces;

namespace XMLParserLibrary.Entities
{
    public class GridContentsCoreEntity : IGridContentsCoreEntity
    {
        /// <summary>
        /// Assigns every argument unchanged with no validation, and null is accepted for any
        /// reference argument. Sequences are kept by reference, so if a caller later changes a list
        /// it passed in, this row sees the change too.
        /// </summary>
        public GridContentsCoreEntity(
            string pdfSourcePath
            , int page
            , int lineNumber
            , LineInformationEntity lineInformation
            , string nameSpaceSerialNumber
            , AttachConfirmHoseiInformation attachConfirmHoseiInformation
            , IEnumerable<AttachKanrikuInformationEntity> attachKanrikuInformations
            , string nameSpaceCode
            , string name
            , string standard
            , IEnumerable<PDFConditionEntity> nameSpaceConditions
            , string quantityUnit
            , ApproximateDoubleElemnt quantity
            , ApproximateDoubleElemnt unitPrice
            , ApproximateDoubleElemnt price
            , IEnumerable<string> summaries
            , IEnumerable<int> syozappiMarkNumbers
            , string linkInformation
            , AttachTankaHoseiInformationEntity tankaHosei
            , IEnumerable<UsedTourokutankaInformationEntity> usedTourokuTankaInformations
            )
        {
            PDFSourcePath = pdfSourcePath;
            Page = page;
            LineNumber = lineNumber;
            LineInformation = lineInformation;
            NameSpaceSerialNumber = nameSpaceSerialNumber;
            AttachConfirmHoseiInformation = attachConfirmHoseiInformation;
            AttachKanrikuInformations = attachKanrikuInformations;
            NameSpaceCode = nameSpaceCode;
            Name = name;
            Standard = standard;
            NameSpaceConditions = nameSpaceConditions;
            QuantityUnit = quantityUnit;
            Quantity = quantity;
            UnitPrice = unitPrice;
            Price = price;
            Summaries = summaries;
            SyozappiMarkNumbers = syozappiMarkNumbers;
            LinkInformation = linkInformation;
            // tankaHosei is the one parameter whose name differs from its property; it fills
            // AttachTankaHoseiInformation.
            AttachTankaHoseiInformation = tankaHosei;
            UsedTourokuTankaInformations = usedTourokuTankaInformations;
        }
        public string PDFSourcePath { get; private set; }
        public int Page { get; private set; }
        public int LineNumber { get; private set; }
        public LineInformationEntity LineInformation { get; private set; }
        public string NameSpaceSerialNumber { get; private set; }
        public AttachConfirmHoseiInformation AttachConfirmHoseiInformation { get; private set; }
        public IEnumerable<AttachKanrikuInformationEntity> AttachKanrikuInformations { get; private set; }
        public string NameSpaceCode { get; private set; }
        public string Name { get; private set; }
        public string Standard { get; private set; }
        /// <summary>
        /// Unlike the other properties, this one has a public setter. Conditions can therefore be
        /// attached or replaced after the row is built, and every holder of this row sees the
        /// change.
        /// </summary>
        public IEnumerable<PDFConditionEntity> NameSpaceConditions { get; set; }
        public string QuantityUnit { get; private set; }
        public ApproximateDoubleElemnt Quantity { get; private set; }
        public ApproximateDoubleElemnt UnitPrice { get; private set; }
        public ApproximateDoubleElemnt Price { get; private set; }
        public IEnumerable<string> Summaries { get; private set; }
        public IEnumerable<int> SyozappiMarkNumbers { get; private set; }
        public string LinkInformation { get; private set; }
        public AttachTankaHoseiInformationEntity AttachTankaHoseiInformation { get; private set; }
        public IEnumerable<UsedTourokutankaInformationEntity> UsedTourokuTankaInformations { get; private set; }

    }
}
