using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Common;
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.Master.Corrections;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Entities.UnitPriceKind;
using Privizo.Core.UndoRedo;
using Privizo.Function.HasuuSettei.Model;
using Privizo.Function.PropertyPanel.Common.ViewModel.ConstructionPackages;
using Privizo.Model.Notifiers;
using Privizo.Model.Notifiers.Singletons;
using Privizo.Panels.ClassificationTreePanel.ViewModel;
using Privizo.Panels.ExpenseKindSettingPanel.Entities;
using Privizo.Panels.ExpenseKindSettingPanel.Managers;
using Privizo.Panels.InverseCalculationPanel.ViewModel;
using Privizo.Panels.SimulationPanel.ViewModel;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.Types;
using NLog;
using Xunit;

namespace Privizo.Tests
{
    public class PanelTests
    {
        /// <summary>
        /// The classification tree panel of an opened estimate, made as its view makes it: it
        /// lists the heading, selected as the estimate's selected row, and shows a heading added to
        /// the estimate at once. (The basic-unit-price aggregate panel takes WPF types in its
        /// constructor, which Mono lacks.)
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

        /// <summary>
        /// The rounding part of a construction package's property panel: the rounding position of
        /// the item shown first edited twice, both edits undone and the first redone: the package
        /// takes the first edit's position.
        /// </summary>
        [Fact]
        public void RedoOfAPackageRoundingEditWritesThatEditsValue()
        {
            var manager = Estimate.Open();
            var construction = manager.Construction;
            // Each item's rule as the round-setting master gives it: its cut-off a real unit.
            var roundSettings = Enum.GetValues(typeof(ConstructionPackageRoundingType)).Cast<ConstructionPackageRoundingType>().Select(x =>
            {
                var rule = new PriceRoundSettingEntity();
                rule.YenStopLength.Value = YenStopLengthType.YenStop1;
                return new ConstructionPackageRoundSettingEntity(new ConstitutionItemKeyElement(x.GetKey()), rule);
            });
            var package = new ConstructionPackageStackEntity(roundSettings, StackType.ConstructionPackage);
            manager.StackManager.Add(construction.StackNodes.RootStackId, package);
            construction.RpSelectedStackId.Value = package.StackId;
            var panel = new ConstructionPackageRoundingPropertyViewModel();

            panel.RpMarumeRoundPosition.Value = 2;
            panel.RpMarumeRoundPosition.Value = 3;
            UndoRedo.Undo();
            UndoRedo.Undo();
            UndoRedo.Redo();

            var shown = package.RoundSettings.Single(x => x.ConstitutionItemKey.Value == ConstructionPackageRoundingType.P.GetKey());
            Assert.Equal(2, shown.ConstitutionItemRoundSetting.RoundLength.Value);
        }

        /// <summary>
        /// The property panel's conversion to a special unit price on a row below another basic
        /// unit price: the row is converted and the price above it, which holds it, is rewrapped
        /// as a special basic unit price too.
        /// </summary>
        [Fact]
        public void ConvertingARowBelowABasicUnitPriceRewrapsThatPrice()
        {
            var manager = Estimate.Open();
            var construction = manager.Construction;
            construction.DynamicMasterData.CorrectionMasterData.Corrections = new Correction[0];
            var upper = construction.StackNodes.Select(x => x.Stack).OfType<BasicUnitPriceStackEntity>().Single();
            var row = new BasicUnitPriceStackEntity(BasicUnitPriceType.Material);
            manager.StackManager.Add(upper.StackId, row);

            ConvertSpecialUnitPriceCommandSingleton.Instance.Execute(construction.StackNodes.GetStackNode(row.StackId));

            Assert.IsType<SpecialBasicUnitPriceStackEntity>(construction.StackNodes.GetStack(upper.StackId));
            Assert.IsType<SpecialBasicUnitPriceStackEntity>(construction.StackNodes.GetStack(row.StackId));
        }

        /// <summary>
        /// The simulation panel opened a second time on an estimate whose site-closing correction
        /// was on at the import, its area set: a settings notice with nothing changed keeps the
        /// results.
        /// </summary>
        [SQLiteFact]
        public void SimulationPanelOpenedAgainKeepsItsResultsWhileTheCorrectionIsUnchanged()
        {
            TestFolder.Reset();
            var construction = Estimate.Open().Construction;
            construction.UnitPriceKind.StackArea = new StackAreaUnitPriceKindEntity(new StackAreaYearElement("2024"), new StackAreaMonthElement("04"), new StackAreaRevisionElement(1), new StackAreaOrdererCategoryCodeElement("01"));
            construction.UnitPriceKind.ExpenseKinds = new[] { new ExpenseKindUnitPriceKindEntity(new ExpenseKindYearElement("2024"), new ExpenseKindMonthElement("04"), new ExpenseKindRevisionElement(1), new ExpenseKindCategoryCodeElement("01")) };
            TestFolder.Master(new ExpenseKindDBFile("2024", "04", 1, "01").DatabaseFilePath);
            TestFolder.Execute(TestFolder.Master(new StackAreaDBFile("2024", "04", 1, "01").DatabaseFilePath), "INSERT INTO M_StackAreas VALUES('01', '直接工事費', 1); INSERT INTO M_StackAreaHierarchies VALUES(1, 0, '01', 1);");
            construction.SiteClosingCorrectionState.IsTarget.Value = true;
            new SimulationPanelViewModel(LogManager.GetLogger("logfile")).Dispose();
            var panel = new SimulationPanelViewModel(LogManager.GetLogger("logfile"));
            var notifier = new SiteClosingCorrectionSettingNotifier();
            try
            {
                panel.RpSelectedExpenseTargetArea.Value.RpExpenseTargetAreaStatusType.Value = ExpenseTargetAreaStatusType.Normal;

                notifier.Notify();

                Assert.Equal(SimulationOperationMode.Result, panel.RpOperationMode.Value);
            }
            finally
            {
                notifier.Dispose();
                panel.Dispose();
            }
        }

        /// <summary>
        /// The inverse calculation panel after an undo: the combine type it offers is made anew,
        /// and the view is told so that it binds to the new one.
        /// </summary>
        [Fact]
        public void InverseCalculationPanelAfterAnUndoTellsOfItsNewCombineType()
        {
            Estimate.Open();
            var panel = new InverseCalculationPanelViewModel();
            var changed = new List<string>();
            panel.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            try
            {
                // As the main window undoes: references dropped, the undo, then the refresh.
                UndoRedoNotifierSingleton.Instance.RemoveReference();
                UndoRedoNotifierSingleton.Instance.Refresh(UndoRedo.Undo());

                Assert.Contains(nameof(panel.RpCombineType), changed);
            }
            finally
            {
                panel.Dispose();
            }
        }
    }
}
