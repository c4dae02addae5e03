/*
 * Turns an expense value entity into read-only strings and lists for a printable report. The
 * orderer names and application type are copied as they are, and blank accompanying lines are
 * dropped. The applicable date is formatted with the Japanese era calendar, and each root
 * condition becomes a condition view model whose path is joined into one line.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Prism.Mvvm;

namespace Privizo.Panels.ExpenseKindSettingPanel.ViewModel
{
   public class ExpensePDFSourceViewModel : BindableBase
   {
      public IList<ExpenseConditionPDFSourceViewModel> Conditions { get; } = new List<ExpenseConditionPDFSourceViewModel>();
      public ExpensePDFSourceViewModel(XMLParserLibrary.Entities.ExpenseValueEntity source)
      {
         this.OrdererLargeCategoryName = source.Hattyumoto1.Value;
         this.OrdererSmallCategoryName = source.Hattyumoto2.Value;
         // Null or empty entries are removed, so the report never shows blank information lines.
         this.OrdererAccompanyingInformations = source.HattyumotoAccompanyingInformations.Where(x => !string.IsNullOrEmpty(x)).ToList();
         var jpCulture = new CultureInfo("ja-JP", false);
         jpCulture.DateTimeFormat.Calendar = new JapaneseCalendar();
         // "gg" is the era name and "y" the year within that era under JapaneseCalendar. A missing
         // date stays null instead of throwing.
         this.ApplicableYearVersion = source.ApplicableYearVersion.Value?.ToString("ggy年M月d日", jpCulture) ?? null;
         this.ApplicationType = source.ApplicationType.Value;
         // Replaces the empty list from the property initializer with one entry per root
         // condition, in source order.
         this.Conditions = source.ExpenseKindRootConditions.Select(x => new ExpenseConditionPDFSourceViewModel(x)).ToList();
      }

      public string OrdererLargeCategoryName { get; }
      public string OrdererSmallCategoryName { get; }
      public IList<string> OrdererAccompanyingInformations { get; }
      public string ApplicableYearVersion { get; }
      public string ApplicationType { get; }
   }

   public class ExpenseConditionPDFSourceViewModel : BindableBase
   {
      public ExpenseConditionPDFSourceViewModel(XMLParserLibrary.Entities.ExpenseKindConditionValueEntity srouce)
      {
         this.RootText = srouce.RootText;
         // Joins the condition path in order, so ["A", "B", "C"] becomes "A > B > C". An empty
         // path gives an empty string.
         this.Condition = string.Join(" > ", srouce.Conditions);
      }

      public string RootText { get; }
      public string Condition { get; }
   }
}
