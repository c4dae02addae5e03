using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Master.Corrections;
using Privizo.Core.Entities.Stack;
using Privizo.Core.UndoRedo;
using Privizo.Function.Popup.Correction.ViewModel;
using Privizo.Model.Corrections.Utilities;
using Privizo.Model.Notifiers;
using Privizo.SQLite.DBEntities;
using Privizo.Types;
using Reactive.Bindings;
using Xunit;

namespace Privizo.Tests.Function
{
    public class CorrectionPopupTests
    {
        /// <summary>
        /// The estimate with a correction master of one unit-price correction "C1" (constant 1.2)
        /// that the heading carries (as every heading does) and its basic unit price links, each
        /// row holding it as CorrectionCreationUtility builds it.
        /// </summary>
        private static (ClassificationStackEntity Heading, BasicUnitPriceStackEntity Price) Open()
        {
            var construction = Estimate.Open().Construction;
            var master = construction.DynamicMasterData.CorrectionMasterData;
            master.Corrections = new[]
            {
                new Correction(new CorrectionCodeElement("C1"), new CorrectionNameElement("夜間"), new CorrectionIconFileNameElement(string.Empty), new CorrectionTypeElement(CorrectionType.Constant),
                    new CorrectionTargetElement(CorrectionTargetType.UnitPrice), new RemarksElement(string.Empty), new CanNotPDFMatchingElement(false), new CorrectionNameRegexElement(string.Empty),
                    new PriorityElement(1), new DisplayOrderElement(1), new ReadOnlyElement<CorrectionOriginType>(CorrectionOriginType.Normal), new IsAlternativeCorrectionElement(false), new PriorityOrderElement(0)),
            };
            master.CorrectionConstantValues = new[] { new CorrectionConstantValue(new CorrectionCodeElement("C1"), new ConstantValueElement("1.2")) };
            var heading = construction.StackNodes.Select(x => x.Stack).OfType<ClassificationStackEntity>().Single();
            heading.Corrections.Add(CorrectionCreationUtility.GetAllCorrections(construction).Single());
            var price = construction.StackNodes.Select(x => x.Stack).OfType<BasicUnitPriceStackEntity>().Single();
            price.SourceUnitPrice.Value = "1200";
            price.Corrections.Add(CorrectionCreationUtility.GetBasicUnitPriceDBToCorrections(master, new[] { new BasicUnitPriceToCorrectionDBEntity { CorrectionCode = "C1" } }, price.BasicUnitPriceType).Single());
            return (heading, price);
        }

        /// <summary>
        /// The popup as CorrectionPopupView runs it for the selected row: a transaction from load
        /// to close, one item per correction, an item's edit applied as its item view model does
        /// (set on the item, then ApplyValues). Mono has no PresentationFramework for the view
        /// model constructor's designer check, so the view model is made as that constructor
        /// leaves it, without its subscriptions.
        /// </summary>
        private static void EditInPopup(StackEntity row, Action<CorrectionDetailViewModel> edit)
        {
            Core.CoreContext.Construction.RpSelectedStackId.Value = row.StackId;
            var popup = (CorrectionPopupViewModel)FormatterServices.GetUninitializedObject(typeof(CorrectionPopupViewModel));
            typeof(CorrectionPopupViewModel).GetField("<RpIsNothingGuide>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(popup, new ReactiveProperty<bool>());
            typeof(CorrectionPopupViewModel).GetField("<CorrectionNotifier>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(popup, new CorrectionNotifier());
            CorrectionDetailViewModel[] items = null;
            popup.CreateUpperItems = x => items = x.ToArray();

            var transaction = UndoRedo.StartTransactionMode();
            popup.ConstructPopupView();
            var item = Assert.Single(items);
            edit(item);
            item.ApplyValues();
            UndoRedo.ExitTransactionMode(transaction, AddUndoStackReasonType.Correction, null);
        }

        /// <summary>
        /// Ticking the line's correction gives the corrected unit price at once; undo takes the
        /// tick and the price back.
        /// </summary>
        [Fact]
        public void ATickedCorrectionCorrectsTheUnitPriceUntilUndone()
        {
            var (_, price) = Open();

            EditInPopup(price, x => x.IsSelected = true);

            Assert.True(price.Corrections.Single().IsSelected.Value);
            Assert.Equal(1440m, decimal.Parse(price.UnitPrice.Value));
            Assert.Equal(AddUndoStackReasonType.Correction, UndoRedo.Undo());
            Assert.False(price.Corrections.Single().IsSelected.Value);
            Assert.Equal(1200m, decimal.Parse(price.UnitPrice.Value));
        }

        /// <summary>
        /// A correction ticked on a heading goes down to the rows below with the same code, fixed
        /// by the heading there, and corrects their prices.
        /// </summary>
        [Fact]
        public void ACorrectionTickedOnAHeadingIsFixedOnTheRowsBelow()
        {
            var (heading, price) = Open();

            EditInPopup(heading, x => x.IsSelected = true);

            var correction = price.Corrections.Single();
            Assert.True(correction.IsSelected.Value);
            Assert.True(correction.IsFixedByParent.Value);
            Assert.Equal(1440m, decimal.Parse(price.UnitPrice.Value));
        }

        /// <summary>
        /// A line's correction that was ticked but set invalid under a heading with it ticked:
        /// made valid again in the popup, it is fixed by the heading and corrects the price.
        /// </summary>
        [Fact]
        public void ACorrectionMadeValidAgainUnderATickedHeadingIsFixedByIt()
        {
            var (heading, price) = Open();
            heading.Corrections.Single().IsSelected.Value = true;
            var correction = price.Corrections.Single();
            correction.IsSelected.Value = true;
            correction.IsInvalid.Value = true;

            EditInPopup(price, x => x.IsInvalid = false);

            Assert.True(correction.IsFixedByParent.Value);
            Assert.Equal(1440m, decimal.Parse(price.UnitPrice.Value));
        }

        /// <summary>
        /// The row's correction list: a ticked correction taken off the row leaves its selected
        /// items.
        /// </summary>
        [Fact]
        public void ATickedCorrectionTakenOffTheRowLeavesTheSelectedItems()
        {
            var (_, price) = Open();
            var list = new Pages.Stack.Common.ViewModels.Corrections.CorrectionViewModel(price, false);
            price.Corrections.Single().IsSelected.Value = true;
            Assert.Single(list.SelectedItems);

            price.Corrections.RemoveAt(0);

            Assert.Empty(list.SelectedItems);
        }
    }
}
