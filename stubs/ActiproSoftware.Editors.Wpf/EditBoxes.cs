// Stand-in for ActiproSoftware's WPF edit boxes (not served here): DoubleEditBox and Int64EditBox,
// a nullable number edited in an EmbeddedTextBox (the template part "PART_TextBox"). Typing updates
// IntermediateValue; Enter or leaving the box commits it to Value (text that is no number gives
// null); a new Value is shown in the text box.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using ActiproSoftware.Windows.Controls.Primitives;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/editors", "ActiproSoftware.Windows.Controls.Editors")]

namespace ActiproSoftware.Windows.Controls.Editors
{
    public abstract class NumericEditBoxBase<T> : Control
        where T : struct
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(T?), typeof(NumericEditBoxBase<T>),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((NumericEditBoxBase<T>)d).ShowValue()));

        public static readonly DependencyProperty IntermediateValueProperty =
            DependencyProperty.Register(nameof(IntermediateValue), typeof(T?), typeof(NumericEditBoxBase<T>), new PropertyMetadata(null));

        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register(nameof(IsReadOnly), typeof(bool), typeof(NumericEditBoxBase<T>), new PropertyMetadata(false));

        private EmbeddedTextBox textBox;

        protected NumericEditBoxBase()
        {
            DefaultStyleKey = typeof(NumericEditBoxBase<T>);
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
            var text = new FrameworkElementFactory(typeof(EmbeddedTextBox), "PART_TextBox");
            text.SetValue(TextBox.IsReadOnlyProperty, new TemplateBindingExtension(IsReadOnlyProperty));
            text.SetValue(TextBox.ForegroundProperty, new TemplateBindingExtension(ForegroundProperty));
            text.SetValue(TextBox.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            text.SetValue(TextBox.BorderThicknessProperty, new Thickness(0));
            text.SetValue(TextBox.TextAlignmentProperty, TextAlignment.Right);
            border.AppendChild(text);
            // Because it is set as a local value, this template outranks any Template from a style
            // or theme, so unlike Actipro's themed edit boxes the look can't be changed by
            // restyling.
            Template = new ControlTemplate(GetType()) { VisualTree = border };
            Focusable = false;
        }

        public T? Value
        {
            get => (T?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>The value of the text as typed so far, before it is committed to Value.</summary>
        public T? IntermediateValue
        {
            get => (T?)GetValue(IntermediateValueProperty);
            set => SetValue(IntermediateValueProperty, value);
        }

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        public void SelectAll() => textBox?.SelectAll();

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            textBox = GetTemplateChild("PART_TextBox") as EmbeddedTextBox;
            if (textBox != null)
            {
                textBox.TextChanged += (s, e) => IntermediateValue = Parse(textBox.Text);
                textBox.LostFocus += (s, e) => Commit();
                textBox.PreviewKeyDown += (s, e) =>
                {
                    if (e.Key == Key.Enter)
                    {
                        Commit();
                    }
                };
                ShowValue();
            }
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            textBox?.Focus();
        }

        protected abstract T? Parse(string text);

        protected abstract string Format(T value);

        private void Commit()
        {
            if (!IsReadOnly)
            {
                Value = Parse(textBox.Text);
            }
        }

        private void ShowValue()
        {
            if (textBox != null)
            {
                textBox.Text = Value.HasValue ? Format(Value.Value) : "";
                IntermediateValue = Value;
            }
        }
    }

    public class DoubleEditBox : NumericEditBoxBase<double>
    {
        protected override double? Parse(string text) =>
            double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out var value) ? value : (double?)null;

        protected override string Format(double value) => value.ToString(CultureInfo.CurrentCulture);
    }

    public class Int64EditBox : NumericEditBoxBase<long>
    {
        protected override long? Parse(string text) =>
            long.TryParse(text, NumberStyles.Integer | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out var value) ? value : (long?)null;

        protected override string Format(long value) => value.ToString(CultureInfo.CurrentCulture);
    }
}
