/*
 * Backs a labelled check box whose XAML binds every inner setting, by ElementName, to the
 * dependency properties registered here. A host sets only these properties, and the inner CheckBox
 * and TextBlock follow them. IsChecked and CheckBoxIsEnabled bind two-way by default, so a host
 * binding on them also receives changes made inside the control. Each CLR property only forwards
 * to GetValue or SetValue, and WPF bindings reach the registered property directly without passing
 * through these wrappers.
 */
using System.Windows;
using System.Windows.Input;

namespace Privizo.Function.Common.View
{
    /// <summary>
    /// CustomCheckBox.xaml の相互作用ロジック
    /// </summary>
    public partial class CustomCheckBox
    {
        // Dependency Property
        public static readonly DependencyProperty IsCheckedProperty
            = DependencyProperty.Register(nameof(IsChecked), typeof(bool?), typeof(CustomCheckBox),
                new FrameworkPropertyMetadata(false) { BindsTwoWayByDefault = true });

        /// <summary>
        /// Registered under the name "CheckBoxIsEnabled" even though the field is named
        /// IsCheckBoxEnabledProperty; the XAML binding and the CLR wrapper both use the registered
        /// name, so that string and the wrapper's name must stay equal.
        /// </summary>
        public static readonly DependencyProperty IsCheckBoxEnabledProperty
            = DependencyProperty.Register("CheckBoxIsEnabled", typeof(bool), typeof(CustomCheckBox),
                new FrameworkPropertyMetadata(true) { BindsTwoWayByDefault = true });

        /// <summary>
        /// With the default null the inner CheckBox only toggles; when a command is set, it runs on
        /// each click, and a false CanExecute disables the inner CheckBox.
        /// </summary>
        public static readonly DependencyProperty CheckBoxCommandProperty
            = DependencyProperty.Register("CheckBoxCommand", typeof(ICommand), typeof(CustomCheckBox), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Typed as string; the binding turns it into a Thickness, so "0,0,0,0" means zero on all
        /// four sides and "3" would mean 3 on every side.
        /// </summary>
        public static readonly DependencyProperty CheckBoxMarginProperty
            = DependencyProperty.Register("CheckBoxMargin", typeof(string), typeof(CustomCheckBox), new FrameworkPropertyMetadata("0,0,0,0"));

        public static readonly DependencyProperty TextProperty
            = DependencyProperty.Register(nameof(Text), typeof(string), typeof(CustomCheckBox), new FrameworkPropertyMetadata(string.Empty));

        public static readonly DependencyProperty TextBlockMarginProperty
            = DependencyProperty.Register("TextBlockMargin", typeof(string), typeof(CustomCheckBox), new FrameworkPropertyMetadata("3,2,0,0"));

        /// <summary>
        /// An int that the binding widens to the TextBlock's double FontSize, so fractional sizes
        /// cannot be given here.
        /// </summary>
        public static readonly DependencyProperty TextBlockFontSizeProperty
            = DependencyProperty.Register("TextBlockFontSize", typeof(int), typeof(CustomCheckBox), new FrameworkPropertyMetadata(12));

        public static readonly DependencyProperty TextBlockFontFamilyProperty
            = DependencyProperty.Register("TextBlockFontFamily", typeof(string), typeof(CustomCheckBox), new FrameworkPropertyMetadata("Meiryo"));

        /// <summary>
        /// Becomes the pixel width of the first grid column, for example 16; the text column takes
        /// whatever width remains.
        /// </summary>
        public static readonly DependencyProperty GridCheckBoxWidthProperty
            = DependencyProperty.Register("GridCheckBoxWidth", typeof(int), typeof(CustomCheckBox), new FrameworkPropertyMetadata(16));

        public CustomCheckBox()
        {
            InitializeComponent();
        }

        // 独自プロパティ
        public bool? IsChecked
        {
            // Nullable so the value passes to and from the inner CheckBox's bool? IsChecked
            // unchanged; it defaults to false, not null.
            get => (bool?)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public bool CheckBoxIsEnabled
        {
            get => (bool)GetValue(IsCheckBoxEnabledProperty);
            set => SetValue(IsCheckBoxEnabledProperty, value);
        }

        public ICommand CheckBoxCommand
        {
            get => (ICommand)GetValue(CheckBoxCommandProperty);
            set => SetValue(CheckBoxCommandProperty, value);
        }

        public string CheckBoxMargin
        {
            get => (string)GetValue(CheckBoxMarginProperty);
            set => SetValue(CheckBoxMarginProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string TextBlockMargin
        {
            get => (string)GetValue(TextBlockMarginProperty);
            set => SetValue(TextBlockMarginProperty, value);
        }

        public int TextBlockFontSize
        {
            get => (int)GetValue(TextBlockFontSizeProperty);
            set => SetValue(TextBlockFontSizeProperty, value);
        }

        public string TextBlockFontFamily
        {
            get => (string)GetValue(TextBlockFontFamilyProperty);
            set => SetValue(TextBlockFontFamilyProperty, value);
        }

        public int GridCheckBoxWidth
        {
            get => (int)GetValue(GridCheckBoxWidthProperty);
            set => SetValue(GridCheckBoxWidthProperty, value);
        }
    }
}
