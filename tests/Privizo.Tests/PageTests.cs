using Privizo.Pages.ReportExpenseDetails.ViewModel;
using Xunit;

namespace Privizo.Tests
{
    public class PageTests
    {
        /// <summary>
        /// The report copy's expense page: initializing it shows the estimate's one area as the one
        /// column of a single construction, not marked as the main area. (The stack pages can't be
        /// made under Mono: their view models take the main window's, and their rows derive from a
        /// view model holding WPF brushes.)
        /// </summary>
        [Fact]
        public void ReportExpensePageShowsTheEstimatesAreaOnInitializing()
        {
            Estimate.Open();
            App.InitReportConstruction();
            var page = new ReportExpenseDetailsViewModel();
            Assert.Empty(page.HeaderItems);

            page.RcInitialize.Execute();

            Assert.Equal(ReportExpenseDetailsOperationMode.SingleConstruction, page.RpReportExpenseDetailsOperationMode.Value);
            var header = Assert.Single(page.HeaderItems);
            Assert.Equal("単独工事", header.ExpenseTargetAreaName);
            Assert.False(header.RpIsMainArea.Value);
        }
    }
}
