/*
 * Reads the imported-document source of rows: the source itself, the grid entry it sits in, and
 * the summary text it carried.
 */
using Privizo.Core.Entities.PDFSource;
using Privizo.Core.Interfaces.PDFSource;
using Privizo.Core.Interfaces.Stack;
using XMLParserLibrary.Interfaces;

namespace Privizo.Core.Util
{
    public class PDFSourceUtility
    {
        /// <summary>The source of a row; null for rows that carry none.</summary>
        public static IPDFSource GetPDFSourceFromStack(IBaseStack stack)
        {
            switch (stack)
            {
                case IClassificationStack classification: return classification.PDFSource;
                case IPriceTableStack priceTable: return priceTable.PDFSource;
                case IConstructionPackageDetailStack detail: return detail.PDFSource;
                case IUnknownStack unknown: return unknown.PDFSource;
                case Entities.Stack.BasicUnitPriceStackEntity basicUnitPrice: return basicUnitPrice.PDFSource;
                case Entities.Stack.SystemUnitPriceStackEntity systemUnitPrice: return systemUnitPrice.PDFSource;
                case Entities.Stack.SpecialYardstickStackEntity yardstick: return yardstick.PDFSource;
                case Entities.Stack.SpecialMachineOperationStackEntity machineOperation: return machineOperation.PDFSource;
                case Entities.Stack.SpecialConstructionPackageStackEntity constructionPackage: return constructionPackage.PDFSource;
                default: return null;
            }
        }

        /// <summary>The grid entry a source sits in; null for sources without one.</summary>
        public static IGridContentsCoreEntity GetGridContentsCoreFromParent(IPDFSource source)
        {
            switch (source)
            {
                case PriceTablePDFSourceEntity priceTable: return priceTable.GridContentsCoreFromParent;
                case UnitPricePDFSourceEntity unitPrice: return unitPrice.GridContentsCoreFromParent;
                case RegistrationUnitPricePDFSourceEntity registration: return registration.GridContentsCoreFromParent;
                default: return null;
            }
        }

        /// <summary>The grid entry of a row's source.</summary>
        public static IGridContentsCoreEntity GetGridContentsCoreFromParent(IBaseStack stack) => GetGridContentsCoreFromParent(GetPDFSourceFromStack(stack));

        /// <summary>The summary a heading's breakdown line carried; null when there is none.</summary>
        public static string GetPDFSummary(IPDFSource source)
            => source is ClassificationPDFSourceEntity classification ? classification.UchiwakeEntity?.Summary : null;
    }
}
