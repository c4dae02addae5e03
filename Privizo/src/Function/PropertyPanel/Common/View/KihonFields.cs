/*
 * The basic fields of a line in the property panel: a caption and a text box bound to the line's
 * stack node view model (StackNodeVM of the panel's view model). The UnableEdit fields are read
 * only; the memo can be edited.
 */
using System.Windows.Controls;
using System.Windows.Data;

namespace Privizo.Function.PropertyPanel.Common.View
{
    public abstract class KihonField : UserControl
    {
        protected TextBox TextBox { get; } = new TextBox();

        protected KihonField(string caption, string property, bool isReadOnly)
        {
            TextBox.IsReadOnly = isReadOnly;
            TextBox.SetBinding(TextBox.TextProperty, new Binding($"StackNodeVM.{property}.Value") { Mode = isReadOnly ? BindingMode.OneWay : BindingMode.TwoWay });
            var panel = new DockPanel();
            panel.Children.Add(new Label { Content = caption, Width = 60 });
            panel.Children.Add(TextBox);
            Content = panel;
        }
    }

    public class KihonMeisyoUnableEdit : KihonField
    {
        public KihonMeisyoUnableEdit() : base("名称", "RpName", true) { }
        public TextBox NameTextBox => TextBox;
    }

    public class KihonKikakuUnableEdit : KihonField
    {
        public KihonKikakuUnableEdit() : base("規格", "RpStandardName", true) { }
        public TextBox StandardNameTextBox => TextBox;
    }

    public class KihonSuryoUnableEdit : KihonField
    {
        public KihonSuryoUnableEdit() : base("数量", "RpQuantity", true) { }
        public TextBox QuantityTextBox => TextBox;
    }

    public class KihonTaniUnableEdit : KihonField
    {
        public KihonTaniUnableEdit() : base("単位", "RpUnit", true) { }
        public TextBox UnitTextBox => TextBox;
    }

    public class KihonTankaUnableEdit : KihonField
    {
        public KihonTankaUnableEdit() : base("単価", "RpUnitPrice", true) { }
        public TextBox UnitPriceTextBox => TextBox;
    }

    public class KihonKingakuUnableEdit : KihonField
    {
        public KihonKingakuUnableEdit() : base("金額", "RpPrice", true) { }
        public TextBox PriceTextBox => TextBox;
    }

    public class KihonMemo : KihonField
    {
        public KihonMemo() : base("メモ", "RpMemo", false) { }
        public TextBox MemoTextBox => TextBox;
    }
}
