/*
 * Code-behind for an expandable property grid in which every instance shares one name-column
 * width. Dragging a cell's thumb sets the static width, which raises a static event. Each control
 * listens to that event between its Loaded and Unloaded events and copies the width to its own
 * name column. Text boxes push their text to the binding source and switch the view model's
 * Editing flag when focus changes. On losing focus, text the parameter's validator rejects is
 * replaced: a value with a unit is rebuilt from the stored internal value, the identifier gets a
 * name not yet used by the resource root's children, and anything else reverts to the internal
 * value.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Core.Utilities;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.Factory.AutoCAD.Addin.Views
{
    /// <summary>
    /// Interaction logic for BasicResourceDataExpandableControl.xaml
    /// </summary>
    internal partial class BasicStationDataExpandableControl : Autodesk.Factory.Core.Wpf.Controls.PropertyExpandableControlBase
    {
        /// <summary>
        /// Shared by all instances and set to 100 by the static constructor before any instance
        /// exists.
        /// </summary>
        private static double m_width;
        public static event EventHandler ResizableColumnWidthChanged;

        public static double ResizableColumnWidth {
            get {
                return m_width;
            } 
            set {
                // The event is raised only on a real change, so assigning the current width again
                // does not resize every control; the sender is null because the event is static.
                if (m_width != value) {
                    m_width = value;
                    if (ResizableColumnWidthChanged != null) {
                        ResizableColumnWidthChanged(null, EventArgs.Empty); 
                    }
                }
            }
        }

        static BasicStationDataExpandableControl() {
            m_width = 100;
        }

        public BasicStationDataExpandableControl()
        {
            InitializeComponent();
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Leaves 100 units for the other columns when there is room, e.g. a control 350 wide
            // caps the name column at 250, while one 80 wide lets it take all 80.
            if (e.NewSize.Width > 100)
            {
                nameColumn.MaxWidth = e.NewSize.Width - 100;
            }
            else
            {
                nameColumn.MaxWidth = e.NewSize.Width;
            }
        }

        private void TextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox t = (TextBox)sender;
            t.SelectAll();
            // Pushes the current text to the bound source before editing starts, so the parameter
            // holds what is shown.
            t.GetBindingExpression(TextBox.TextProperty).UpdateSource();

            PropertyNameValue currentParameter = t.DataContext as PropertyNameValue;
            if (currentParameter == null)
                return;

            Autodesk.Factory.AutoCAD.ViewModels.PropertyDataViewModel propertyDataVM = currentParameter.PropertyDataVM;
            // Set here and cleared again in the lost-focus handler.
            if (propertyDataVM != null)
                propertyDataVM.Editing = true;
        }

        private void TextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox t = (TextBox)sender;
            t.GetBindingExpression(TextBox.TextProperty).UpdateSource();

            PropertyNameValue currentParameter = t.DataContext as PropertyNameValue;    
            if (currentParameter == null)
                return;

            Autodesk.Factory.AutoCAD.ViewModels.PropertyDataViewModel propertyDataVM = currentParameter.PropertyDataVM;
            if (propertyDataVM != null)
                propertyDataVM.Editing = false;

            // The trimmed text is what the validator checks and what the unique identifier is
            // built from.
            string displayValue = currentParameter.DataValue.Trim();

            // Validate manual input data.
            if (currentParameter.PropertyValueValidator != null
                                && !currentParameter.PropertyValueValidator(displayValue))
            {
                if (!string.IsNullOrEmpty(currentParameter.Unit))
                {
                    // The "varies" text is not a number, so it is restored as is rather than
                    // parsed and converted.
                    if (currentParameter.InternalDataValue == Properties.Resources.Resource_Property_Varies)
                    {
                        currentParameter.DataValue = currentParameter.InternalDataValue;
                        return;
                    }
                    
                    double currentValue = 0;
                    // A desired production rate in the per-unit cost-rate unit is parsed directly
                    // in the current culture; every other unit goes through the converter, which
                    // also takes the document's hours per day.
                    if ((currentParameter.DisplayName == Properties.Resources.Options_DesiredProductionRate) && FactoryUnits.GetCostRateUnitEnum(currentParameter.Unit) == CostRateUnit.unit)
                    {
                        currentValue = double.Parse(currentParameter.InternalDataValue, CultureInfo.CurrentCulture);
                    }
                    else
                    {
                        // Assumes the active AutoCAD document has a factory document, since its
                        // preferences are read without a null check.
                        var fd = FactoryDocument.Find(Application.DocumentManager.MdiActiveDocument);
                        string internalUnit = FactoryUnits.GetInternalUnits(currentParameter.Unit);
                        double hoursPerDay = fd.ResourcePreferences.HoursPerDay;
                        currentValue = PropertyUnitConverter.Convert(currentParameter.InternalDataValue, internalUnit, currentParameter.Unit, hoursPerDay, true);
                    }
                    // When Smaller(0) holds, the field is cleared; otherwise the value is rounded
                    // to five decimals in the current culture, e.g. 2.1234567 becomes 2.12346.
                    currentParameter.DataValue = currentValue.Smaller(0) ? string.Empty : Math.Round(currentValue, 5).ToString(CultureInfo.CurrentCulture);
                }
                else
                {
                    if (currentParameter.DisplayName == Properties.Resources.Identifier)
                    {
                        // Collects the non-empty identifiers of the resource root's children; the
                        // Select and Where are deferred, so the query runs again at each Contains
                        // check in the loop below.
                        var idTable = FactoryObjectIdExtensions.Use(FactoryDocument.Find(Application.DocumentManager.MdiActiveDocument).ResourceService.FactoryModel.ModelsContainer.ResourceRootId,
                            (Resource r) => r.Children)
                            .Select(item => new { id = item, identifier = FactoryObjectIdExtensions.Use(item, (Resource r) => r.Identifier) })
                            .Where(c => !string.IsNullOrEmpty(c.identifier))
                            .Select(c => c.identifier);

                        int i = 1;
                        string uniqueName = string.Empty;

                        // Tries counters 1, 2, 3 and so on in MakeUniqueNameFormat with the typed
                        // text and keeps the first result no child already uses; e.g. if
                        // candidates 1 and 2 are taken, candidate 3 is chosen.
                        do
                        {
                            uniqueName = string.Format(CultureInfo.CurrentCulture, Properties.Resources.MakeUniqueNameFormat, displayValue, i);
                            i++;
                        } while (idTable.Contains(uniqueName));
                        // Set unique name.
                        currentParameter.DataValue = uniqueName;
                    }
                    else
                    {
                        // Rejected text without a unit, other than the identifier, reverts to the
                        // stored internal value.
                        currentParameter.DataValue = currentParameter.InternalDataValue;
                    }
                }
            }
        }

        private void CellRightThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            var thumb = sender as Thumb;
            if (thumb != null)
            {
                var cell = thumb.Tag as DataGridCell;
                if (cell != null)
                {
                    // The new width is the column's current width plus the drag offset, e.g. 120 +
                    // 15 = 135, and the setter passes it to every loaded control.
                    ResizableColumnWidth = cell.Column.ActualWidth + e.HorizontalChange;
                } 
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribing on Loaded and removing on Unloaded stops the static event from keeping
            // unloaded controls alive.
            ResizableColumnWidthChanged += BasicStationDataExpandableControl_ColumnWidthChanged;
        }

        void BasicStationDataExpandableControl_ColumnWidthChanged(object sender, EventArgs e)
        {
            // Reads the shared field that the setter has just updated.
            nameColumn.Width = m_width;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            ResizableColumnWidthChanged -= BasicStationDataExpandableControl_ColumnWidthChanged;
        }
    }
}
