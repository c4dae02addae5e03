using System.Linq;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.Stack;
using Privizo.Panels.ClassificationTreePanel.ViewModel;
using Privizo.Panels.ExpenseKindSettingPanel.Entities;
using Privizo.Panels.ExpenseKindSettingPanel.Managers;
using Privizo.SQLite.DBEntities;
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

        /// <summary>
        /// The expense-kind panel's check of an entered condition: a selected input condition left
        /// empty asks for a value, also for a kind whose conditions have no formula to calculate.
        /// </summary>
        [Fact]
        public void ExpenseKindInputLeftEmptyAsksForAValue()
        {
            var condition = new ExpenseKindConditionExtensionEntity(new ExpenseKindConditionExtensionDBEntity { ExpenseKindCode = "01", ConditionCode = "01", Node = 1, InputType = "10" }, false);
            condition.IsSelected.Value = true;
            var manager = new ExpenseKindConditionGrossCalculationManager(new ExpenseKindCommonTableEntity[0], new ExpenseKindConditionDisableConditionEntity[0], new[] { condition });

            manager.Calculate();

            Assert.Equal("入力してください", condition.InputValueErrorMassage);
        }
    }
}
