using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.Factory.AutoCAD.Addin.Views
{
    /// <summary>
    /// A box for a whole number: text that is no whole number leaves the value as it was, and an empty box is no value.
    /// </summary>
    public class IntegerUpDownValidation : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(int?),
            typeof(IntegerUpDownValidation), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((IntegerUpDownValidation)d).Text = ((int?)e.NewValue)?.ToString(CultureInfo.CurrentCulture)));

        public int? Value
        {
            get { return (int?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            int value;
            if (string.IsNullOrEmpty(Text))
                Value = null;
            else if (int.TryParse(Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value))
                Value = value;
        }
    }
}
