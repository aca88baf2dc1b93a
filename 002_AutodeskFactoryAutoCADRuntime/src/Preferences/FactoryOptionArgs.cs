using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Factory.AutoCAD.Runtime.Preferences
{
    /// <summary>
    /// A property whose unit was changed in the options: its display name and its new unit.
    /// </summary>
    public class FactoryOptionUnitChangeDataWrapper
    {
        public string DisplayName { get; set; }

        public string Unit { get; set; }
    }

    /// <summary>
    /// The properties whose units were changed for one data type (the key: the type's name).
    /// </summary>
    public class UnitChangedProperty
    {
        public UnitChangedProperty(string key)
        {
            Key = key;
            Value = new List<FactoryOptionUnitChangeDataWrapper>();
        }

        public string Key { get; private set; }

        public List<FactoryOptionUnitChangeDataWrapper> Value { get; private set; }
    }

    /// <summary>
    /// The unit changes made in the options, by data type in the order first changed; a property
    /// changed again keeps only its last unit.
    /// </summary>
    public class UnitChangedProperties : IEnumerable<UnitChangedProperty>
    {
        private readonly List<UnitChangedProperty> m_changes = new List<UnitChangedProperty>();

        public void Insert(string dataType, FactoryOptionUnitChangeDataWrapper property)
        {
            var change = m_changes.Find(c => c.Key == dataType);
            if (change == null)
            {
                change = new UnitChangedProperty(dataType);
                m_changes.Add(change);
            }
            change.Value.RemoveAll(p => p.DisplayName == property.DisplayName);
            change.Value.Add(property);
        }

        public void Clear()
        {
            m_changes.Clear();
        }

        public IEnumerator<UnitChangedProperty> GetEnumerator()
        {
            return m_changes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Units of properties were changed in the options.
    /// </summary>
    public class FactoryOptionUnitChangeSubmittedArgs : EventArgs
    {
        public FactoryOptionUnitChangeSubmittedArgs(UnitChangedProperties propertiesOfUnitChanged, EditingDataType editingDataType)
        {
            PropertiesOfUnitChanged = propertiesOfUnitChanged;
            EditingDataType = editingDataType;
        }

        public UnitChangedProperties PropertiesOfUnitChanged { get; private set; }

        public EditingDataType EditingDataType { get; private set; }
    }

    /// <summary>
    /// An operation or transportation type was added or deleted in the options.
    /// </summary>
    public class FactoryOptionDataTypeChangeSubmittedArgs : EventArgs
    {
        public FactoryOptionDataTypeChangeSubmittedArgs(OptionChangeCode changeCode)
        {
            ChangeCode = changeCode;
        }

        public OptionChangeCode ChangeCode { get; private set; }
    }

    /// <summary>
    /// An operation or transportation type was renamed in the options.
    /// </summary>
    public class FactoryOptionDataTypeNameChangeSubmittedArgs : EventArgs
    {
        public FactoryOptionDataTypeNameChangeSubmittedArgs(OptionChangeCode changeCode)
        {
            ChangeCode = changeCode;
        }

        public OptionChangeCode ChangeCode { get; private set; }
    }
}
