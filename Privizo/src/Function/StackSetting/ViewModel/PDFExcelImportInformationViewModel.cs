/*
 * Shows, without saving anything, what was taken from imported PDF and Excel files for the current
 * construction. InitializeInternal reads the construction once from App.RpConstructionManager. It
 * wraps each source file path in a FileViewModel that can open the file, and wraps each overview
 * source in a DetailViewModel that turns raw fields into display strings and Visibility flags. It
 * also copies the import option flags. The page never reports a change, and its Save writes
 * nothing, so nothing here goes back to the construction.
 */
using Prism.Mvvm;
using Privizo.Core.Entities.Construction;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Text;
using System.IO;
using Prism.Commands;
using Privizo.Model;
using Privizo.Properties;

namespace Privizo.Function.StackSetting.ViewModel
{
    public class PDFExcelImportInformationViewModel : AbstractSettingViewModel
    {
        public override string Title
        {
            get { return "PDF・Excel取込情報"; }
        }

        /// <summary>
        /// The flags are plain auto-properties that raise no change notification, so a later
        /// assignment in code would not reach a bound view.
        /// </summary>
        public bool IsExpenseKindConditionMatching { get; set; }

        public bool IsPriceTableSearching { get; set; }

        public bool IsPriceTableConditionMatching { get; set; }

        public bool IsExpenseAggregateCorrectionMatching { get; set; }

        public bool IsSameConditionSetConditionLink { get; set; }
        
        public bool IsSiteClosingCorrectionStateMatching { get; set; }

        public bool IsUnitEmptyToMemo { get; set; }


        /// <summary>
        /// Filled only by InitializeInternal. A plain List raises no collection change, so items
        /// added afterwards are not announced.
        /// </summary>
        public List<FileViewModel> SourceFiles { get; } = new List<FileViewModel>();

        public List<DetailViewModel> Details { get; } = new List<DetailViewModel>();

        protected override void InitializeInternal()
        {
            // The construction is read once here. The page keeps the wrapped paths, overviews and
            // flags as they were at this moment and does not follow later changes to the
            // construction.
            ConstructionEntity construction = App.RpConstructionManager.Value.Construction;

            // Neither list is cleared first, so calling this again would append a second set of
            // entries. Entries keep the order of PDFSourceFilePaths and PDFOverViewSources.
            SourceFiles.AddRange(construction.PDFSourceFilePaths.Select(x => new FileViewModel() { Path = x }));
            Details.AddRange(construction.PDFOverViewSources.Select( x => new DetailViewModel(x)));


            // Each flag is copied from construction.ImportingOption for display only. Save never
            // writes them back.
            IsExpenseKindConditionMatching = construction.ImportingOption.IsExpenseKindConditionMatching;
            IsPriceTableSearching = construction.ImportingOption.IsPriceTableSearching;
            IsPriceTableConditionMatching = construction.ImportingOption.IsPriceTableConditionMatching;
            IsExpenseAggregateCorrectionMatching = construction.ImportingOption.IsExpenseAggregateCorrectionMatching;
            IsSameConditionSetConditionLink = construction.ImportingOption.IsSameConditionSetConditionLink;
            IsSiteClosingCorrectionStateMatching = construction.ImportingOption.IsSiteClosingCorrectionStateMatching;
            IsUnitEmptyToMemo = construction.ImportingOption.IsUnitEmptyToMemo;

        }

        /// <summary>
        /// Always passes, because nothing on this page is checked.
        /// </summary>
        public override bool Validate()
        {
            return true;
        }

        /// <summary>
        /// Returning false marks the page as having nothing to save, whatever the flags hold.
        /// </summary>
        public override bool IsUpdateTarget()
        {
            return false;
        }

        /// <summary>
        /// Writes nothing, so the import options stay as they are stored on the construction.
        /// </summary>
        public override void Save()
        {
        }


        /// <summary>
        /// One entry per source file path. Path is set through the object initializer in
        /// InitializeInternal.
        /// </summary>
        public class FileViewModel : BindableBase
        {
            public string Path { get; set; }

            public DelegateCommand OpenCommand
            {
              // The getter builds a new DelegateCommand on every read. The can-execute check is
              // File.Exists(Path), which is false for a null, empty or missing path, so the
              // command is disabled for files that are gone. Process.Start on a file path opens it
              // with the shell's associated program. Any exception, such as a file with no
              // associated program, is caught and ignored.
              get{ return new DelegateCommand(
                  ()=> 
                  { 
                    try{ Process.Start(Path); }catch{}
                  },
                  ()=> 
                  { 
                    return File.Exists(Path);
                  });}
            }
        }

        /// <summary>
        /// Every Visibility property starts at the enum default, Visibility.Visible, and the
        /// constructor only ever sets Collapsed. A row therefore shows unless a rule below hides
        /// it. All values are set once in the constructor and have private setters.
        /// </summary>
        public class DetailViewModel : BindableBase
        {
            public string FilePath { get; private set; }
            public int TotalPageCount { get; private set; }

            /// <summary>
            /// Never assigned in the constructor, so it stays Visible.
            /// </summary>
            public Visibility IsGappeiVisibility { get; private set; }

            public string Year { get; private set; }
            public Visibility IsYearVisibility { get; private set; }

            public string FilingDate { get; private set; }
            public Visibility IsFilingDateVisibility { get; private set; }

            public string SectionName { get; private set; }
            public Visibility IsSectionNameVisibility { get; private set; }

            public string ContactName { get; private set; }
            public Visibility IsContactNameVisibility { get; private set; }

            public string Staffs { get; private set; }
            public Visibility IsStaffsVisibility { get; private set; }

            public string TelephoneNumber { get; private set; }
            public Visibility IsTelephoneNumberVisibility { get; private set; }

            /// <summary>
            /// Starts as string.Empty, but the constructor may overwrite it with a null Value. The
            /// IsNullOrEmpty check below treats both the same way.
            /// </summary>
            public string ConstructionName { get; private set; } = string.Empty;
            public Visibility IsConstructionNameVisibility { get; private set; }

            public string ConstructionPlace { get; private set; } = string.Empty;
            public Visibility IsConstructionPlaceVisibility { get; private set; }

            public string ConstructionDescription { get; private set; } = string.Empty;
            public Visibility IsConstructionDescriptionVisibility { get; private set; }

            public string ConstructionReason { get; private set; } = string.Empty;
            public Visibility IsConstructionReasonVisibility { get; private set; }

            public int? DesignMoney { get; private set; }
            public Visibility IsDesignMoneyVisibility { get; private set; }

            public int? ConstructionPrice { get; private set; }
            public Visibility IsConstructionPriceVisibility { get; private set; }

            public int? ConsumptionTax { get; private set; }
            public Visibility IsConsumptionTaxVisibility { get; private set; }

            public string PerformancePeriodOrDeadline { get; private set; }
            public Visibility IsPerformancePeriodOrDeadlineVisibility { get; private set; }

            public string FixedOrApproximateContract { get; private set; }
            public Visibility IsFixedOrApproximateContractVisibility { get; private set; }

            public string OtherSpecialProvisions { get; private set; }
            public Visibility IsOtherSpecialProvisionsVisibility { get; private set; }

            public string SiteExplanation { get; private set; }
            public Visibility IsSiteExplanationVisibility { get; private set; }

            public string Prepaid { get; private set; }
            public Visibility IsPrepaidVisibility { get; private set; }

            public string PartialPayment { get; private set; }
            public Visibility IsPartialPaymentVisibility { get; private set; }

            public string PartialPaymentDetails { get; private set; }
            public Visibility IsPartialPaymentDetailsVisibility { get; private set; }

            public string PartialPaymentCriteria { get; private set; }
            public Visibility IsPartialPaymentCriteriaVisibility { get; private set; }

            public string BusinessContent { get; private set; }
            public Visibility IsBusinessContentVisibility { get; private set; }

            /// <summary>
            /// Each field becomes a display value plus its Visibility, and the rule depends on the
            /// kind of field. Text fields hide when null or empty, amounts hide when null, and flag
            /// fields map to fixed labels or hide on null.
            /// </summary>
            public DetailViewModel(XMLParserLibrary.Entities.OverViewEntity overViewEntity)
            {
                FilePath = overViewEntity.FilePath;
                TotalPageCount = overViewEntity.TotalPageCount;
                

                var sb = new StringBuilder();
                // YearJapaneseCalendar and Year are dereferenced without the null check that the
                // other wrappers get, so both must be non-null. The era text and the numeric year
                // are joined with no separator. If both are null or empty, Year is empty and the
                // row is hidden.
                if (!string.IsNullOrEmpty(overViewEntity.YearJapaneseCalendar.Value))
                {
                    sb.Append(overViewEntity.YearJapaneseCalendar.Value);
                }
                if (overViewEntity.Year.Value != null)
                {
                    sb.Append(overViewEntity.Year.Value.ToString());
                }
                Year = sb.ToString();
                if (string.IsNullOrEmpty(Year))
                {
                    IsYearVisibility = Visibility.Collapsed; 
                }

                // The text fields that follow all use the same pattern. A null wrapper leaves the
                // property null, and a wrapper whose Value is null or empty leaves it null or
                // empty. Either way the row is collapsed.
                if (overViewEntity.FilingDate != null)
                {
                    FilingDate = overViewEntity.FilingDate.Value;
                }
                if (string.IsNullOrEmpty(FilingDate))
                {
                    IsFilingDateVisibility = Visibility.Collapsed;
                }

                if (overViewEntity.SectionName != null)
                {
                    SectionName = overViewEntity.SectionName.Value;
                }
                if (string.IsNullOrEmpty(SectionName))
                {
                    IsSectionNameVisibility = Visibility.Collapsed;
                }

                if (overViewEntity.ContactName != null)
                {
                    ContactName = overViewEntity.ContactName.Value;
                }
                if (string.IsNullOrEmpty(ContactName))
                {
                    IsContactNameVisibility = Visibility.Collapsed;
                }

                if (overViewEntity.Staffs != null)
                {
                    Staffs = overViewEntity.Staffs.Value;
                }
                if (string.IsNullOrEmpty(Staffs))
                {
                    IsStaffsVisibility = Visibility.Collapsed;
                }

                if (overViewEntity.TelephoneNumber != null)
                {
                    TelephoneNumber = overViewEntity.TelephoneNumber.Value;
                }
                if (string.IsNullOrEmpty(TelephoneNumber))
                {
                    IsTelephoneNumberVisibility = Visibility.Collapsed;
                }

                if (overViewEntity.ConstructionName != null)
                {
                    ConstructionName = overViewEntity.ConstructionName.Value;
                }
                if (string.IsNullOrEmpty(ConstructionName))
                {
                    IsConstructionNameVisibility = Visibility.Collapsed;
                }

                if (overViewEntity.ConstructionPlace != null)
                {
                    ConstructionPlace = overViewEntity.ConstructionPlace.Value;
                }
                if (string.IsNullOrEmpty(ConstructionPlace))
                {
                    IsConstructionPlaceVisibility = Visibility.Collapsed;
                }

                if (overViewEntity.ConstructionDescription != null)
                {
                    ConstructionDescription = overViewEntity.ConstructionDescription.Value;
                }
                if (string.IsNullOrEmpty(ConstructionDescription))
                {
                    IsConstructionDescriptionVisibility = Visibility.Collapsed;
                }

                if (overViewEntity.ConstructionReason != null)
                {
                    ConstructionReason = overViewEntity.ConstructionReason.Value;
                }
                if (string.IsNullOrEmpty(ConstructionReason))
                {
                    IsConstructionReasonVisibility = Visibility.Collapsed;
                }

                // Amounts are nullable ints and only a missing amount hides the row, so an amount
                // of 0 is still shown.
                if (overViewEntity.TotalDesignMoney != null)
                {
                    DesignMoney = overViewEntity.TotalDesignMoney.Value;
                }
                if (DesignMoney == null)
                {
                    IsDesignMoneyVisibility = Visibility.Collapsed;
                }

                if (overViewEntity.TotalConstructionPrice != null)
                {
                    ConstructionPrice = overViewEntity.TotalConstructionPrice.Value;
                }
                if (ConstructionPrice == null)
                {
                    IsConstructionPriceVisibility = Visibility.Collapsed;
                }

                if (overViewEntity.TotalConsumptionTax != null)
                {
                    ConsumptionTax = overViewEntity.TotalConsumptionTax.Value;
                }
                if (ConsumptionTax == null)
                {
                    IsConsumptionTaxVisibility = Visibility.Collapsed;
                }


              
                // The row shows only when exactly one of IsPerformancePeriod and IsDeadline is
                // true, the other is false, and contents exist. For example, true/false or
                // false/true shows the contents. True/true, false/false or a null
                // IsPerformancePeriod collapses the row. Contents whose Value is empty still leave
                // the row visible.
                bool? IsPapelodo = overViewEntity.IsPerformancePeriod;
                if (IsPapelodo != null && overViewEntity.IsPerformancePeriod == true && overViewEntity.IsDeadline == false && overViewEntity.PerformancePeriodOrDeadlineContents != null ||
                    IsPapelodo != null && overViewEntity.IsPerformancePeriod == false && overViewEntity.IsDeadline == true && overViewEntity.PerformancePeriodOrDeadlineContents != null)
                {
                    PerformancePeriodOrDeadline = overViewEntity.PerformancePeriodOrDeadlineContents.Value;
                }
                else
                {
                    IsPerformancePeriodOrDeadlineVisibility = Visibility.Collapsed;
                }


                // A null flag is treated as false, so this row is never collapsed and always
                // carries one of the two labels. When the else-if is reached, its condition always
                // holds.
                bool? IsFaoac = overViewEntity.IsApproximateContract;
                if (IsFaoac == null || overViewEntity.IsApproximateContract == false)
                {
                    FixedOrApproximateContract = "確定契約";
                }
                else if (IsFaoac != null && overViewEntity.IsApproximateContract == true)
                {
                    FixedOrApproximateContract = "概算契約";
                }


                
                if (overViewEntity.OtherSpecialProvisions != null)
                {
                    OtherSpecialProvisions = overViewEntity.OtherSpecialProvisions.Value;
                }
                if (string.IsNullOrEmpty(OtherSpecialProvisions))
                {
                    IsOtherSpecialProvisionsVisibility = Visibility.Collapsed;
                }


                // There are three outcomes. False gives the first label. True with a
                // SiteExplanationContract gives the second label followed by that object's
                // ToString(). Null, or true without a contract, hides the row.
                bool? IsSe = overViewEntity.IsSiteExplanation;
                if (IsSe != null && overViewEntity.IsSiteExplanation == false)
                {
                    SiteExplanation = "不要";
                }
                else if (IsSe != null && overViewEntity.IsSiteExplanation == true && overViewEntity.SiteExplanationContract != null)
                {
                    SiteExplanation = "要 : " + overViewEntity.SiteExplanationContract?.ToString();
                }
                else
                {
                    IsSiteExplanationVisibility = Visibility.Collapsed;
                }


                // Null hides the row, while false and true each pick a fixed label.
                bool? IsPrepaid = overViewEntity.IsPrepaid;
                if (IsPrepaid != null && overViewEntity.IsPrepaid == false)
                {
                    Prepaid = "なし";
                }
                else if (IsPrepaid != null && overViewEntity.IsPrepaid == true)
                {
                    Prepaid = "あり";
                }
                else
                {
                    IsPrepaidVisibility = Visibility.Collapsed;
                }


                // This flag also decides the details row. False or null hides the details whatever
                // PartialPaymentDetails holds, and null hides the flag row too. Details are read
                // only when the flag is true, and they still collapse if empty. The true label
                // ends with a trailing space as written.
                bool? IsPartialPayment = overViewEntity.IsPartialPayment;
                if (IsPartialPayment != null && overViewEntity.IsPartialPayment == false)
                {
                    PartialPayment = "しない";
                    IsPartialPaymentDetailsVisibility = Visibility.Collapsed;
                }
                else if (IsPartialPayment != null && overViewEntity.IsPartialPayment == true)
                {
                    PartialPayment = "する ";
                    if (overViewEntity.PartialPaymentDetails != null)
                    {
                        PartialPaymentDetails = overViewEntity.PartialPaymentDetails.Value;
                    }

                    if (string.IsNullOrEmpty(PartialPaymentDetails))
                    {
                        IsPartialPaymentDetailsVisibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    IsPartialPaymentVisibility = Visibility.Collapsed;
                    IsPartialPaymentDetailsVisibility = Visibility.Collapsed;
                }

                
                // Criteria are not tied to IsPartialPayment: the row shows whenever it has text,
                // even when partial payment is false or null.
                if (overViewEntity.PartialPaymentCriteria != null)
                {
                    PartialPaymentCriteria = overViewEntity.PartialPaymentCriteria.Value;
                }
                if (string.IsNullOrEmpty(PartialPaymentCriteria))
                {
                    IsPartialPaymentCriteriaVisibility = Visibility.Collapsed;
                }


                if (overViewEntity.BusinessContent != null)
                {
                    BusinessContent = overViewEntity.BusinessContent.Value;
                }
                if (string.IsNullOrEmpty(BusinessContent))
                {
                    IsBusinessContentVisibility = Visibility.Collapsed;
                }


            }
        }


    }
}
