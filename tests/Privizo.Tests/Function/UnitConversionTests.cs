using System.Linq;
using Privizo.Core.Entities.Stack;
using Privizo.Core.UndoRedo;
using Privizo.Function.PropertyPanel.Kisotanka.ViewModel;
using Xunit;

namespace Privizo.Tests.Function
{
    public class UnitConversionTests
    {
        /// <summary>
        /// A conversion undone, then redone after the dialog was opened again on another row,
        /// brings back the unit and factor it converted to.
        /// </summary>
        [Fact]
        public void RedoWritesTheConvertedUnitAfterTheSelectionChanged()
        {
            var price = Estimate.Open().Construction.StackNodes.Select(x => x.Stack).OfType<BasicUnitPriceStackEntity>().Single();
            var dialog = new UnitConversionViewModel(price);
            dialog.Units.Add(new UnitConversionViewModel.UnitViewModel("kg", 1000m, null));
            dialog.Units.Add(new UnitConversionViewModel.UnitViewModel("m3", 2m, null));
            dialog.RpSelectdUnit.Value = dialog.Units[1];
            dialog.RcConvert.Execute();

            UndoRedo.Undo();
            dialog.RpSelectdUnit.Value = dialog.Units[0];
            UndoRedo.Redo();

            Assert.Equal("m3", price.Unit.Value);
            Assert.Equal(2m, price.UnitConversionFactor.Value);
        }
    }
}
