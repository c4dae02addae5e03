using System.Linq;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.Stack;
using Privizo.Panels.ClassificationTreePanel.ViewModel;
using Xunit;

namespace Privizo.Tests
{
    public class PanelTests
    {
        /// <summary>
        /// The classification tree panel of an opened estimate, made as its view makes it: it
        /// lists the heading, selected as the estimate's selected row, and shows a heading added to
        /// the estimate at once. (The basic-unit-price aggregate and inverse calculation panels
        /// take WPF types in their constructors, which Mono lacks.)
        /// </summary>
        [Fact]
        public void ClassificationTreeListsTheHeadingsAsTheyAreAdded()
        {
            var manager = Estimate.Open();
            var construction = manager.Construction;
            construction.RpSelectedStackId.Value = construction.StackNodes.Select(x => x.Stack).OfType<ClassificationStackEntity>().Single().StackId;
            var panel = new ClassificationTreePanelViewModel();
            try
            {
                Assert.Equal("土工", panel.RpSelectedTreeItem.Value.RpName.Value);

                var heading = new ClassificationStackEntity(construction.RoundSetting.Classification, Enumerable.Empty<ExpenseKindAggregateEntity>());
                heading.Name.Value = "舗装工";
                manager.StackManager.Add(construction.StackNodes.RootStackId, heading);

                Assert.Equal(new[] { "土工", "舗装工" }, panel.RootTreeItem.Value.ObChildTreeItems.Select(x => x.RpName.Value));
            }
            finally
            {
                panel.Dispose();
            }
        }
    }
}
