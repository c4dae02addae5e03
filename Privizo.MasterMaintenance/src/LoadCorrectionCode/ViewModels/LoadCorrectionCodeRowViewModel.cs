/*
 * Builds read-only, all-string rows from two database entity types: one row per correction code,
 * and one per target basic unit price type keyed by correction code. Each constructor copies its
 * entity once, turning enum-coded columns into display names and number or flag columns into text
 * with ToString, so rows never change after construction.
 */
using Prism.Mvvm;
using Privizo.MariaDB.DBEntities;
using Privizo.Types;

namespace Privizo.MasterMaintenance.Pages.LoadCorrectionCode.ViewModels
{
    public class CorrectionCodeRowViewModel : BindableBase
    {
        public CorrectionCodeRowViewModel(CorrectionCodeDBEntity entity)
        {
            CorrectionCode = entity.CorrectionCode;
            CorrectionName = entity.CorrectionName;
            CorrectionIconFileName = entity.CorrectionIconFileName;
            // The enum is qualified with global:: because this class's own CorrectionType property
            // would otherwise hide that name; None is passed to ToEnum as the default.
            CorrectionType = entity.CorrectionType.ToEnum(global::Privizo.Types.CorrectionType.None).GetDisplayName();
            CorrectionTarget = entity.CorrectionTarget.ToEnum(CorrectionTargetType.None).GetDisplayName();
            Remarks = entity.Remarks;
            CanNotPDFMatching = entity.CanNotPDFMatching.ToString();
            CorrectionNameRegex = entity.CorrectionNameRegex;
            PriorityOrder = entity.PriorityOrder.ToString();
        }
        public string CorrectionCode { get; }
        public string CorrectionName { get; }
        public string CorrectionIconFileName { get; }
        public string CorrectionType { get; }
        public string CorrectionTarget { get; }
        public string Remarks { get; }
        public string CanNotPDFMatching { get; }
        public string CorrectionNameRegex { get; }
        public string PriorityOrder { get; }
    }

    /// <summary>
    /// Not a BindableBase, since get-only properties raise no change notifications.
    /// </summary>
    public class CorrectionTargetBasicUnitPriceTypesRowViewModel
    {
        public CorrectionTargetBasicUnitPriceTypesRowViewModel(CorrectionTargetBasicUnitPriceTypeDBEntity entity)
        {
            CorrectionCode = entity.CorrectionCode;
            TargetBasicUnitPriceTypeSequence = entity.TargetBasicUnitPriceTypeSequence.ToString();
            TargetBasicUnitPriceType = entity.TargetBasicUnitPriceType.ToEnum(BasicUnitPriceType.None).GetDisplayName();
        }
        public string CorrectionCode { get; }
        public string TargetBasicUnitPriceTypeSequence { get; }
        public string TargetBasicUnitPriceType { get; }
    }
}
