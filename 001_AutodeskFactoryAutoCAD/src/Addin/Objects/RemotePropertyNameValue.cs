/*
 * Bindable name/value rows for property grids, each with an optional unit and the list of units
 * the user may pick from. PropertyNameValue holds the label, the label with unit, the tooltip,
 * primary and secondary text values and the unit, raising change notifications through
 * ObservableObject. SinglePropertyNameValue adds a read-only flag and constructors that turn typed
 * quantities into rounded display text. CollectionPropertyNameValues holds a list of choices and
 * the selected index. Every public constructor ends in the private one that sets DisplayName and
 * stores the units list; the unit and the label with unit are set after that.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.ViewModels;
using Autodesk.Factory.Core.Utilities;
using Autodesk.Factory.Linq;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    internal class PropertyNameValue : ObservableObject
    {
        /// <summary>
        /// The label shown in the grid, normally the name combined with the unit through
        /// Resources.PropertyNameFormat.
        /// </summary>
        private string m_displayNameWithUnits;
        private string m_toolTip;
        private string m_dataValue;
        private string m_secondaryDataValue;
        /// <summary>
        /// Stores the list reference passed in rather than a copy, so later changes the caller
        /// makes to that list show up here.
        /// </summary>
        private readonly IList<string> m_unitsCollection;
        private string m_unit = null;

        #region constructors

        private PropertyNameValue(string name, IList<string> units, bool unused)
        {
            // DisplayName is the raw name; the calling constructors set DisplayNameWithUnits
            // separately.
            DisplayName = name;
            m_unitsCollection = units;
            PropertyChangingCausedByUnitChange = false;
        }

        private PropertyNameValue(string name, IList<string> units, string unit, string displayName)
            : this(name, units, false)
        {
            Unit = unit;
            DisplayNameWithUnits = displayName;
        }

        /// <summary>
        /// Used by the single-unit public constructors. It starts from a new empty list so the
        /// constructor below can add the unit to it.
        /// </summary>
        private PropertyNameValue(string name, string unit, string displayName)
            : this(name, new List<string>(), unit, displayName)
        {
            // no additional work
        }

        /// <summary>
        /// Unitless row: Unit is the empty string, so HasUnit is false and the label is just the
        /// name.
        /// </summary>
        public PropertyNameValue(string name)
            : this(name, string.Empty, name)
        {
            // no additional work
        }

        public PropertyNameValue(string name, string unit)
            : this(name, unit, string.Format(CultureInfo.CurrentCulture, Resources.PropertyNameFormat, name, unit))
        {
            // An empty unit leaves UnitsCollection empty, while the label is still built with the
            // format string.
            if (!string.IsNullOrEmpty(unit))
            {
                UnitsCollection.Add(unit);
            }
        }

        public PropertyNameValue(string name, IList<string> units, string unit = null)
            : this(name, units, false)
        {
            // An empty list is rejected with ArgumentNullException as well, because the default
            // unit below is taken from index 0.
            if (units == null || units.IsEmpty())
            {
                throw new ArgumentNullException("units");
            }

            // With units ["h", "min"] and no unit given, Unit becomes "h". A unit that is given is
            // used even if it is not in the list.
            Unit = string.IsNullOrEmpty(unit) ? UnitsCollection[0] : unit;
            DisplayNameWithUnits = string.Format(CultureInfo.CurrentCulture, Resources.PropertyNameFormat, name, Unit);
        }

        #endregion

        #region Properties
        public PropertyDataViewModel PropertyDataVM { get; set; }
        public string DisplayName { get; private set; }

        public string DisplayNameWithUnits
        {
            get
            {
                return m_displayNameWithUnits;
            }

            set
            {
                // Assigning the same value raises no notification, which keeps bound views from
                // refreshing needlessly. The other text setters below follow the same pattern.
                if (value != m_displayNameWithUnits)
                {
                    m_displayNameWithUnits = value;
                    OnPropertyChanged("DisplayNameWithUnits");
                }
            }
        }

        public string Tooltip
        {
            get
            {
                return m_toolTip;
            }

            set
            {
                if (value != m_toolTip)
                {
                    m_toolTip = value;
                    OnPropertyChanged("Tooltip");
                }
            }
        }

        public string DataValue
        {
            get
            {
                return m_dataValue;
            }

            set
            {
                if (value != m_dataValue)
                {
                    m_dataValue = value;
                    OnPropertyChanged("DataValue");
                }
            }
        }

        public string SecondaryDataValue
        {
            get
            {
                return m_secondaryDataValue;
            }

            set
            {
                if (value != m_secondaryDataValue)
                {
                    m_secondaryDataValue = value;
                    OnPropertyChanged("SecondaryDataValue");
                }
            }
        }

        /// <summary>
        /// The internal-value constructors of SinglePropertyNameValue fill this with the
        /// unconverted value as current-culture text.
        /// </summary>
        public string InternalDataValue { get; set; }

        /// <summary>
        /// Takes the text to check and returns whether it is acceptable. The PropertyValidators
        /// predicates fit this shape; the shift and identifier ones fit it once their extra
        /// arguments are bound.
        /// </summary>
        public Func<string, bool> PropertyValueValidator { get; set; }

        public IList<string> UnitsCollection
        {
            get
            {
                return m_unitsCollection;
            }
        }

        public string Unit
        {
            get
            {
                return m_unit;
            }
            set
            {
                // Unlike the other setters, this one raises a notification on every assignment,
                // even when the value is unchanged. HasUnit gets no notification of its own.
                m_unit = value;

                OnPropertyChanged("Unit");
            }
        }

        public bool HasUnit
        {
            get
            {
                // True for any non-empty unit, including one that is not in UnitsCollection.
                return !string.IsNullOrEmpty(Unit);
            }
        }

        public bool HasSecondaryDataValue
        {
            get
            {
                return !string.IsNullOrEmpty(m_secondaryDataValue);
            }
        }

        public bool PropertyChangingCausedByUnitChange { get; set; }

        #endregion
    }

    internal class SinglePropertyNameValue : PropertyNameValue
    {
        public SinglePropertyNameValue(string name, string theValue, bool isReadOnly = false, string secondaryDataValue = "")
            : base(name)
        {
            DataValue = theValue;
            // Defaults to an empty string, so HasSecondaryDataValue is false unless a secondary
            // value is given.
            SecondaryDataValue = secondaryDataValue;
            IsReadOnly = isReadOnly;
        }

        /// <summary>
        /// Generally used in Asset Properties and Resource Properties.
        /// </summary>
        public SinglePropertyNameValue(string name, string unit, string theValue, bool isReadOnly = false)
            : base(name, unit)
        {
            DataValue = theValue;
            SecondaryDataValue = string.Empty;
            IsReadOnly = isReadOnly;
        }

        /// <summary>
        /// Generally used in Job/Site Properties and Resource Properties.
        /// </summary>
        public SinglePropertyNameValue(string name, IList<string> unitCollection, string unit, string theValue, bool isReadOnly = false)
            : base(name, unitCollection, unit)
        {
            // Goes through the list constructor, so an empty unit falls back to the first entry of
            // unitCollection and an empty list throws.
            DataValue = theValue;
            SecondaryDataValue = string.Empty;
            IsReadOnly = isReadOnly;
        }

        /// <summary>
        /// Gets whether the value is read-only.
        /// </summary>
        public bool IsReadOnly { get; private set; }

        #region Round value to string

        /// <summary>
        /// Rounds half to even at the fifth decimal. For example, 0.1 + 0.2 (0.30000000000000004)
        /// shows as "0.3", and in a comma-decimal culture 2.5 shows as "2,5".
        /// </summary>
        private static string RoundToString(double value)
        {
            // Always round the display value to 5 digits decimal to avoid shortcomings of double type
            return Math.Round(value, 5).ToString(CultureInfo.CurrentCulture);
        }

        #endregion

        #region Constructor with unit conversion support to display value

        /// <summary>
        /// This constructor is used to create an instance specifically for Cost Rate.
        /// </summary>
        internal SinglePropertyNameValue(string displayName, IList<string> unitCollection, CostRate rate)
            : this(displayName, unitCollection, rate.Unit.ToDisplayString(), RoundToString(rate.Value))
        {
        }

        /// <summary>
        /// This constructor is used to create an instance specifically for Energy Consumption Rate.
        /// </summary>
        internal SinglePropertyNameValue(string displayName, IList<string> unitCollection, EnergyConsumptionRate rate)
            : this(displayName, unitCollection, rate.Unit.ToDisplayString(), RoundToString(rate.Value))
        {
        }

        /// <summary>
        /// This constructor is used to create an instance specifically for Speed.
        /// </summary>
        internal SinglePropertyNameValue(string displayName, IList<string> unitCollection, Speed speed)
            : this(displayName, unitCollection, speed.Unit.ToDisplayString(), RoundToString(speed.Value))
        {
        }

        /// <summary>
        /// This constructor is used to create an instance specifically for Temporal duration.
        /// </summary>
        internal SinglePropertyNameValue(string displayName, IList<string> unitCollection, Time time)
            : this(displayName, unitCollection, time.Unit.ToDisplayString(), RoundToString(time.Value))
        {
        }

        /// <summary>
        /// Shared by the internal-value constructors. The value has already been converted into the
        /// display unit, so only rounding to text remains.
        /// </summary>
        private SinglePropertyNameValue(string displayName, string unit, double convertedValue, bool isReadOnly = false)
            : this(displayName, unit, RoundToString(convertedValue), isReadOnly)
        {
        }

        #endregion

        #region Constructor with unit conversion support from internal value

        /// <summary>
        /// This constructor is used to create an instance specifically for Cost Rate.
        /// </summary>
        internal SinglePropertyNameValue(string displayName, double internalValue, CostRateUnit rateUnit, double workHoursPerDay, bool isReadOnly = false)
            : this(displayName, rateUnit.ToDisplayString(), PropertyUnitConverter.Convert(internalValue, CostRate.InternalUnit, rateUnit, workHoursPerDay), isReadOnly)
        {
            // NOTE: We only cache the internal value but do not use it anywhere.
            InternalDataValue = internalValue.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// This constructor is used to create an instance specifically for Energy Consumption Rate.
        /// </summary>
        internal SinglePropertyNameValue(string displayName, double internalValue, EnergyConsumptionRate rate, bool isReadOnly = false)
            : this(displayName, rate.Unit.ToDisplayString(), PropertyUnitConverter.Convert(internalValue, EnergyConsumptionRate.InternalUnit, rate.Unit), isReadOnly)
        {
            // NOTE: We only cache the internal value but do not use it anywhere.
            InternalDataValue = internalValue.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// This constructor is used to create an instance specifically for work duration.
        /// </summary>
        internal SinglePropertyNameValue(string displayName, double internalValue, TimeUnit timeUnit, double workHoursPerDay, bool isReadOnly = false)
            : this(displayName, timeUnit.ToDisplayString(), PropertyUnitConverter.Convert(internalValue, Time.InternalUnit, timeUnit, workHoursPerDay), isReadOnly)
        {
            // NOTE: We only cache the internal value but do not use it anywhere.
            InternalDataValue = internalValue.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// This constructor is used to create an instance specifically for Speed.
        /// </summary>
        internal SinglePropertyNameValue(string displayName, double internalValue, SpeedUnit speedUnit, bool isReadOnly = false)
            : this(displayName, speedUnit.ToDisplayString(), PropertyUnitConverter.Convert(internalValue, Speed.InternalUnit, speedUnit), isReadOnly)
        {
            // NOTE: We only cache the internal value but do not use it anywhere.
            InternalDataValue = internalValue.ToString(CultureInfo.CurrentCulture);
        }
        #endregion
    }

    internal class CollectionPropertyNameValues : PropertyNameValue
    {
        private IList<string> m_dataValues;
        private int m_dataValueIndex;

        public CollectionPropertyNameValues(string name, int theValueIndex, IList<string> theValues)
            : base(name)
        {
            // Null and empty lists both throw, so DataValueCollection starts with at least one
            // entry.
            if (theValues == null || theValues.IsEmpty())
            {
                throw new ArgumentNullException("theValues");
            }

            m_dataValues = theValues;
            // The index is taken as given, and base(name) leaves this row without a unit.
            DataValueIndex = theValueIndex;
        }

        public int DataValueIndex
        {
            get
            {
                return m_dataValueIndex;
            }

            set
            {
                // Raises a notification on every assignment, including one that leaves the index
                // unchanged.
                m_dataValueIndex = value;
                OnPropertyChanged("DataValueIndex");
            }
        }

        public IList<string> DataValueCollection
        {
            get
            {
                return m_dataValues;
            }

            set
            {
                // Replacing the list does not reset DataValueIndex, so the index keeps pointing at
                // the same position in the new list.
                m_dataValues = value;
                OnPropertyChanged("DataValueCollection");
            }
        }
    }
}
