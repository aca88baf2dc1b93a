/*
 * WPF user control that exposes three string dependency properties (a value, a unit and a
 * magnitude) so they can take part in binding, styling and change notification. Each CLR property
 * only wraps GetValue/SetValue on its registered field. The value defaults to "0" and the other
 * two to an empty string.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.Factory.AutoCAD.Addin.Views
{
    /// <summary>
    /// Interaction logic for DigitalReadoutControl.xaml
    /// </summary>
    internal partial class DigitalReadoutControl : UserControl
    {
        

        /// <summary>
        /// The registered name must match the wrapper's name, because XAML and bindings reach the
        /// property by that name and bypass the wrapper.
        /// </summary>
        private static readonly DependencyProperty ValueTextProperty =
            DependencyProperty.Register("ValueText", typeof(string), typeof(DigitalReadoutControl),
                                        new UIPropertyMetadata("0"));

        private static readonly DependencyProperty UnitTextProperty =
            DependencyProperty.Register("UnitText", typeof(string), typeof(DigitalReadoutControl),
                                        new UIPropertyMetadata(String.Empty));

        private static readonly DependencyProperty MagnitudeTextProperty = 
             DependencyProperty.Register("MagnitudeText", typeof(string), typeof(DigitalReadoutControl), 
             new UIPropertyMetadata(String.Empty));


        

        /// <summary>
        /// initializes a new instance of the <see cref="DigitalReadoutControl"/> class.
        /// </summary>
        public DigitalReadoutControl()
        {
            InitializeComponent();
        }

        #region properties
        /// <summary>
        /// gets or sets the value text.
        /// </summary>
        /// <value>The value text.</value>
        public string ValueText
        {
            get
            {
                // The cast holds because registration with typeof(string) makes SetValue reject
                // other types; null is still allowed.
                return (string)GetValue(ValueTextProperty);
            }

            set
            {
                // Keep this setter to SetValue alone, since bindings set the property directly and
                // would skip any extra logic here.
                SetValue(ValueTextProperty, value);
            }
        }

        /// <summary>
        /// gets or sets the unit text.
        /// </summary>
        /// <value>The unit text.</value>
        public string UnitText
        {
            get
            {
                return (string)GetValue(UnitTextProperty);
            }

            set
            {
                SetValue(UnitTextProperty, value);
            }
        }

        public string MagnitudeText
        {
            get
            {
                return (string)GetValue(MagnitudeTextProperty);
            }

            set
            {
                SetValue(MagnitudeTextProperty, value);
            }
        }
        #endregion
    }
}
