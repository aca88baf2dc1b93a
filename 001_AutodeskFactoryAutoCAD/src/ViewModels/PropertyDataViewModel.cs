/*
 * Holds the shared state behind the resource property palette for one selection of factory
 * objects, which derived view models fill with categories of editable properties.
 * InitCommonPropertyData reads ObjectName and SecondaryName when it builds the general category,
 * so SetObjectName and any secondary name must come first. Valid edits to the name field are
 * written to every selected object under a document lock. StartListenEvents and EndListenEvents
 * hook and unhook the rename and undo/redo notifications that feed back into that field or refresh
 * the palette. Unit changes are matched to properties by display name, converted, and rounded to
 * five decimals.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Factory.Core.Data;
using Autodesk.Factory.Core.Utilities;
using Autodesk.Factory.Linq;
using Autodesk.Factory.AutoCAD.Addin;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.Runtime.Preferences;
using Autodesk.Factory.Models;
using Autodesk.Factory.Models.API;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;

namespace Autodesk.Factory.AutoCAD.ViewModels
{
    /// <summary>
    /// ViewModel class for containing all the data that needs to be 
    /// displayed in the ResourcePropertyPalette
    /// </summary>
    internal abstract class PropertyDataViewModel : ObservableObject
    {
        /// <summary>
        /// Matches the shape of the Parse(string, IFormatProvider) overloads on numeric types such
        /// as double.Parse, so those can be passed directly to ProcessPropertyValueChange.
        /// </summary>
        protected delegate T ParseHandle<T>(string s, IFormatProvider provider);

        private readonly FactoryDocument m_factoryDocument;
        /// <summary>
        /// A private copy of the selection taken at construction, so later changes to the caller's
        /// sequence do not alter what this view model edits.
        /// </summary>
        private readonly List<FactoryObject> m_factoryObjects;
        
        private ObservableCollection<PropertyCategoryViewModel> m_categories = new ObservableCollection<PropertyCategoryViewModel>();

        /// <summary>
        /// Stays null until InitCommonPropertyData runs; derived classes reach it through
        /// GeneralCategory to add their own properties beside the name.
        /// </summary>
        private PropertyCategoryViewModel m_generalCategory;
        private PropertyNameValue m_nameProperty;
        /// <summary>
        /// Guards StartListenEvents and EndListenEvents so each event is hooked at most once and
        /// unhooked only if it was hooked.
        /// </summary>
        private bool m_bEditing;
        private bool m_hookedEvents;
        private string m_objectName;

        protected PropertyDataViewModel(IEnumerable<FactoryObject> editObjects, FactoryDocument factoryDocument)
        {
            // A selection with no objects is rejected, so every later loop over FactoryObjects has
            // at least one element.
            if (editObjects.IsEmpty())
                throw new ArgumentOutOfRangeException("editObjects");

            m_factoryDocument = factoryDocument;
            m_factoryObjects = new List<FactoryObject>(editObjects);
        }

        public FactoryDocument FactoryDocument
        {
            get { return m_factoryDocument; }
        }

        protected ICollection<FactoryObject> FactoryObjects
        {
            get { return m_factoryObjects; }
        }

        protected PropertyCategoryViewModel GeneralCategory
        {
            get { return m_generalCategory; }
        }

        public bool Editing
        {
            get { return m_bEditing; }
            set
            {
                // Raises the change notification only on a real change, unlike ObjectName, which
                // notifies on every assignment.
                if (m_bEditing != value)
                {
                    m_bEditing = value;

                    OnPropertyChanged("Editing");
                }
            }
        }

        /// <summary>
        /// Need to Listen Events When ResourcePropertyPalette Display.
        /// </summary>
        public void StartListenEvents()
        {
            // Repeated calls while already listening do nothing, which keeps Advise from adding
            // duplicate handlers.
            if (m_hookedEvents)
                return;

            m_hookedEvents = true;
            Advise();
        }

        /// <summary>
        /// Need to Remove Listening Events When ResourcePropertyPalette won't Display.
        /// </summary>
        public void EndListenEvents()
        {
            // Calling this without an earlier StartListenEvents is harmless, because UnAdvise then
            // never runs.
            if (!m_hookedEvents)
                return;

            m_hookedEvents = false;
            UnAdvise();
        }

        protected void SetObjectName()
        {
            String name = null;
            // The first non-empty name becomes the reference, and any later name that differs ends
            // the loop with the Varies text. For names "Pump", "Pump", "Valve" the result is
            // Varies. For "Pump", "Pump" it is "Pump". If a later object has an empty name, it
            // also differs from the reference and gives Varies.
            foreach (FactoryObject curObj in FactoryObjects)
            {
                if (String.IsNullOrEmpty(name))
                {
                    name = curObj.DisplayName;
                }
                else
                {
                    if (name != curObj.DisplayName)
                    {
                        ObjectName = Resources.Resource_Property_Varies;
                        return;
                    }
                }
            }
            // Reached only when no two names differed; if every name was null or empty, ObjectName
            // ends up null or empty.
            ObjectName = name;
        }

        /// <summary>
        /// Initializes common properties
        /// </summary>
        protected void InitCommonPropertyData(bool bReadOnly = false)
        {
            // Each call creates and appends a new general category, so this is meant to run once
            // per view model.
            m_generalCategory = new PropertyCategoryViewModel(Resources.General);

            m_nameProperty = new SinglePropertyNameValue(Resources.ResourceName, ObjectName, bReadOnly, SecondaryName)
            {
                Tooltip = Resources.ResourceNameTooltip
            };

            m_nameProperty.PropertyDataVM = this;
            m_nameProperty.PropertyChanged += m_nameProperty_PropertyChanged;
            // InternalDataValue starts equal to the shown text, so both copies of the name agree
            // before any edit.
            m_nameProperty.InternalDataValue = m_nameProperty.DataValue;
            m_nameProperty.PropertyValueValidator = n => PropertyValidators.ResourceNameValidator(n);

            // The name field is the first entry in the general category, and the category is
            // appended to whatever Categories already holds.
            m_generalCategory.Properties.Add(m_nameProperty);
            Categories.Add(m_generalCategory);
        }

        /// <summary>
        /// Any property change on the name field triggers this, not just a change of its text. A
        /// value that fails the name validator is ignored and the objects keep their names.
        /// </summary>
        private void m_nameProperty_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(m_nameProperty.PropertyValueValidator(m_nameProperty.DataValue))
            {
                ObjectName = m_nameProperty.DataValue;
                m_nameProperty.InternalDataValue = ObjectName;

                //Updating object data...
                using (FactoryDocument.NativeDocument.LockDocument("FACT_propertyChanged"))
                {
                    foreach (FactoryObject obj in FactoryObjects)
                    {
                        if (obj.DisplayName != ObjectName)
                        {
                            obj.DisplayName = ObjectName;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Start listening models' events, override if need to listen more events.
        /// </summary>
        protected virtual void Advise()
        {
            // Every handler added here must be removed in UnAdvise; overrides should call the base
            // method so these two subscriptions stay paired.
            FactoryDocument.ResourceService.FactoryModel.ModelsContainer.FactoryObjectRenamed += ModelsContainer_FactoryObjectRenamed;
            FactoryDocument.UndoRedoComplete += FactoryDocument_UndoRedoComplete;
        }

        /// <summary>
        /// UnHook all Events
        /// </summary>
        protected virtual void UnAdvise()
        {
            FactoryDocument.ResourceService.FactoryModel.ModelsContainer.FactoryObjectRenamed -= ModelsContainer_FactoryObjectRenamed;
            FactoryDocument.UndoRedoComplete -= FactoryDocument_UndoRedoComplete;
        }

        private void FactoryDocument_UndoRedoComplete(object sender, EventArgs e)
        {
            // A refresh is requested only when the palette exists and is visible, so hidden
            // palettes are not rebuilt after each undo or redo.
            var paletteSet = PaletteContainer.GetPaletteSet<ResourcePropertyPalette>();
            if (paletteSet.PaletteSet != null && paletteSet.PaletteSet.Visible)
            {
                paletteSet.Refresh(FactoryDocument.NativeDocument);
            }
        }

        /// <summary>
        /// When the factory object is renamed (for example in the Resource Browser)
        /// This function will be triggered to update the name
        /// </summary>
        private void ModelsContainer_FactoryObjectRenamed(object sender, ObjectModifiedEventArgs<FactoryObject> e)
        {
            FactoryObject renamedObject = e.ObjectModified;
            // Renames of objects outside this selection are ignored.
            if (renamedObject == null || !FactoryObjects.Contains(renamedObject))
                return;

            // The shown name follows whichever selected object fired the event, even when the
            // selection holds several objects with different names.
            ObjectName = renamedObject.DisplayName;
            OnFactoryObjectRenamed(e);
        }

        /// <summary>
        /// virtual method when the factory object has renamed
        /// </summary>
        protected virtual void OnFactoryObjectRenamed(ObjectModifiedEventArgs<FactoryObject> e)
        {
            // The name field exists only after InitCommonPropertyData, so a rename that arrives
            // earlier updates ObjectName alone. An empty SecondaryName leaves the field's
            // secondary text unchanged.
            if (m_nameProperty != null)
            {
                m_nameProperty.DataValue = ObjectName;
                m_nameProperty.InternalDataValue = ObjectName;
                if (!string.IsNullOrEmpty(SecondaryName))
                {
                    m_nameProperty.SecondaryDataValue = SecondaryName;
                }
            }
        }

        /// <summary>
        /// Gets the collection of categories and their associated properties.
        /// </summary>
        public ObservableCollection<PropertyCategoryViewModel> Categories
        {
            get { return m_categories; }
        }

        /// <summary>
        /// Gets the current object being edited's name.
        /// </summary>
        public string ObjectName
        {
            get { return m_objectName; }
            set
            {
                // Notifies even when the value is unchanged, so bindings refresh whenever a
                // handler reassigns the name.
                m_objectName = value;
                OnPropertyChanged("ObjectName");
            }
        }

        public string SecondaryName { get; set; }

        protected void ProcessPropertyValueChange<T>(PropertyNameValue propertyData, ParseHandle<T> parseHandler, Action<T> changeAction)
        {
            if (propertyData == null)
                throw new ArgumentNullException("propertyData");
            if (parseHandler == null)
                throw new ArgumentNullException("parseHandler");
            if (changeAction == null)
                throw new ArgumentNullException("changeAction");

            // With no validator attached, nothing is parsed and changeAction never runs. When the
            // validator passes, the text is parsed with the current culture and rewritten from the
            // parsed value, so for a double "2.50" is shown again as "2.5" before the change is
            // applied.
            if (propertyData.PropertyValueValidator != null)
            {
                if (propertyData.PropertyValueValidator(propertyData.DataValue))
                {
                    T objValue = parseHandler(propertyData.DataValue, System.Globalization.CultureInfo.CurrentCulture);
                    propertyData.DataValue = objValue.ToString();
                    changeAction(objValue);
                }
            }
        }

        protected bool DesiredProductionRateVaries(out double? value)
        {
            value = null;
            // The explicit loop type casts each selected object, so this helper assumes the
            // selection holds only OperationInstance objects. Which stored rate is compared, per
            // day or per minute, follows the document's preferred unit.
            foreach (OperationInstance _factObj in FactoryObjects)
            {
                var objDesiredProductionRate =
                    ((FactoryDocument.OperationPreferences.DesiredProductionRate.Unit ==
                      CostRateUnit.UnitsPerDay)
                         ? _factObj.DesiredProductionRateUnitPerDay
                         : _factObj.DesiredProductionRateUnitPerMin);
                // Objects without a rate are skipped, so for rates null, 5, 5 the result is false
                // with value 5. For 5, 6 it returns true as soon as 6 is seen, leaving value at 5.
                if (objDesiredProductionRate == null)
                {
                    continue;
                }
                if (!value.HasValue)
                {
                    value = objDesiredProductionRate;
                }
                else
                {
                    if (objDesiredProductionRate != value.Value)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        protected virtual String GetPropertyUnit(EditingDataType currentType, String property)
        {
            // Derived view models override this to supply the unit a property uses for a custom
            // type; the base has no unit to offer.
            return String.Empty;
        }

        private void propertyUnitChanged(EditingDataType currentType, UnitChangedProperty propertyList,
                                         FactoryOptionUnitChangeDataWrapper propertyNameValue
                                         , PropertyCategoryViewModel category)
        {
            // Properties are matched by display name, and a property already showing the target
            // unit needs no conversion.
            PropertyNameValue foundPropNameValue = category.Properties.FirstOrDefault(n => n.DisplayName == propertyNameValue.DisplayName);
            if (foundPropNameValue == null || foundPropNameValue.Unit == propertyNameValue.Unit)
            {
                return;
            }

            PropertyNameValue foundProperty = foundPropNameValue;
            String oldUnit = foundProperty.Unit;

            // For trips and operations the unit can depend on the type selected in the type field,
            // so that field is looked up first.
            if (currentType != EditingDataType.Transportation)
            {
                String typeDefinitionName = currentType == EditingDataType.Trip
                                                ? Resources.TransportationType
                                                : Resources.OperationType;
                CollectionPropertyNameValues foundDefinitionProperty =
                    category.Properties.FirstOrDefault(n => n.DisplayName == typeDefinitionName) as
                    CollectionPropertyNameValues;
               
                if (foundDefinitionProperty == null)
                {
                    return;
                }

                // When the selected type is not the one this unit change is for, an index inside
                // the preference list stops processing. An index past the list keeps going, with
                // the old unit taken from GetPropertyUnit instead of the field's shown unit.
                if (foundDefinitionProperty.DataValueCollection[foundDefinitionProperty.DataValueIndex] !=
                    propertyList.Key)
                {
                    int typeCount = currentType == EditingDataType.Trip ? 
                        FactoryDocument.OperationPreferences.Transportations.Count : 
                        FactoryDocument.OperationPreferences.Operations.Count;
                    if (foundDefinitionProperty.DataValueIndex < typeCount)
                    {
                        // it is not a predefined "Trip" or "Operation", so we continue to process this property.
                        // otherwise, we just skip processing this property.
                        return;
                    }

                    oldUnit = this.GetPropertyUnit(currentType, propertyNameValue.DisplayName);
                }
            }

            // This flag is raised only after all early returns and lowered at the end, marking the
            // value updates below as caused by a unit switch rather than by user input.
            foundProperty.PropertyChangingCausedByUnitChange = true;
            string oldInternalUnit = FactoryUnits.GetInternalUnits(oldUnit);
            string newDataValue = null;
            // AutoCAD database transaction bug! We have to pay attention to manage transactions.
            // We had better not to access the database here which will start a new transaction.
            // Because the current transaction may be still not committed yet.
            // It will sometimes cause an exception and AutoCAD crashes.
            double hoursPerDay = FactoryDocument.ResourcePreferences.HoursPerDay;
            if (foundProperty.DisplayName == Resources.DesiredProductionRate)
            {
                // Both units are mapped to the cost rate enum so that a switch to or from per day
                // can be detected whatever the unit strings look like.
                var original = FactoryUnits.GetCostRateUnitEnum(foundProperty.Unit);
                var current = FactoryUnits.GetCostRateUnitEnum(propertyNameValue.Unit);
                // because the real unit value (/minute) will be covered with the new DesiredProductionRate,
                // so we first store the value and convert the "Per Day" value to "Per Mintue" mannually
                // then assign the "Per Minute" value to the InternalDataValue property.
                if (original == CostRateUnit.UnitsPerDay || current == CostRateUnit.UnitsPerDay)
                {
                    // The rates are read from the objects inside a document lock and a transaction
                    // that is committed once the values have been taken.
                    using (FactoryDocument.NativeDocument.LockDocument("OnPropertyUnitChanged"))
                    {
                        using (Transaction transaction = FactoryDocument.NativeDocument.Database.TransactionManager.StartTransaction())
                        {
                            double? desiredProductionRate;
                            // When the objects disagree, both the shown and the internal value
                            // become the Varies text, so no number is converted. When every
                            // object's rate is null, desiredProductionRate stays null and the
                            // empty value is kept further down.
                            if (DesiredProductionRateVaries(out desiredProductionRate))
                            {
                                foundProperty.InternalDataValue = Resources.Resource_Property_Varies;
                                newDataValue = Resources.Resource_Property_Varies;
                            }
                            else if (desiredProductionRate.HasValue)
                            {
                                // From per day the stored rate is placed in InternalDataValue and
                                // converted to the new unit with the document's hours per day,
                                // then rounded to five decimals.
                                if (original == CostRateUnit.UnitsPerDay)
                                {
                                    foundProperty.InternalDataValue = desiredProductionRate.Value.ToString(CultureInfo.CurrentCulture);
                                    var value = Math.Round(PropertyUnitConverter.Convert(
                                        foundProperty.InternalDataValue, oldInternalUnit, propertyNameValue.Unit, hoursPerDay, true), 5);
                                    newDataValue = value.ToString(CultureInfo.CurrentCulture);
                                }

                                // Checked after the per-day source case, so when the target is per
                                // day the stored rate is shown directly, with no conversion.
                                if (current == CostRateUnit.UnitsPerDay)
                                {
                                    newDataValue = desiredProductionRate.Value.ToString(CultureInfo.CurrentCulture);
                                    foundProperty.InternalDataValue = newDataValue;
                                }
                            }

                            transaction.Commit();
                        }
                    }
                }
            }

            // Reached for every other property, and for a production rate switch that involves no
            // per-day unit. A Varies value stays Varies, and an empty one stays empty, because
            // there is no single number to convert.
            if(String.IsNullOrEmpty(newDataValue))
            {
                if (foundProperty.DataValue == Resources.Resource_Property_Varies)
                {
                    newDataValue = Resources.Resource_Property_Varies;
                } 
                else if (String.IsNullOrEmpty(foundProperty.InternalDataValue))
                {
                    newDataValue = string.Empty;
                }
                else
                {
                    // The internal value is converted from the old internal unit to the new unit
                    // using hours per day and rounded to five decimals, so a converted 0.1234567
                    // is shown as 0.12346.
                    newDataValue = Math.Round(PropertyUnitConverter.Convert(
                        foundProperty.InternalDataValue, oldInternalUnit, propertyNameValue.Unit, hoursPerDay, true), 5)
                        .ToString(CultureInfo.CurrentCulture);
                }
            }

            // The shown value, the unit and the label are all updated before the flag is cleared.
            // The label is rebuilt from the display name and new unit through the
            // PropertyNameFormat resource.
            foundProperty.DataValue = newDataValue;
            foundProperty.Unit = propertyNameValue.Unit;
            
            foundProperty.DisplayNameWithUnits = string.Format(CultureInfo.CurrentCulture, Resources.PropertyNameFormat, 
                foundProperty.DisplayName, foundProperty.Unit);
            foundProperty.PropertyChangingCausedByUnitChange = false;
        }

        protected void OnPropertyUnitChanged(FactoryOptionUnitChangeSubmittedArgs e)
        {
            // Every changed property is tried against every category; categories that lack a
            // property with that display name return early, so only matching entries change.
            foreach (UnitChangedProperty unitChangeProperty in e.PropertiesOfUnitChanged)
            {
                foreach (FactoryOptionUnitChangeDataWrapper propertyNameValue in unitChangeProperty.Value)
                {
                    foreach (PropertyCategoryViewModel category in Categories)
                    {
                        propertyUnitChanged(e.EditingDataType, unitChangeProperty, propertyNameValue, category);
                    }
                }
            }
        }

        protected void AnalyzeOnPropertyChanged()
        {
            // if we are in Auto analysis mode, enable analyze
            if (FactoryDocument.Database.IsOptimizationActive)
            {
                FactoryDocument.Database.AnalysisEngine.Analyze();
                FactoryDocument.NativeDocument.Editor.UpdateScreen();
            }
        }
    }
}
