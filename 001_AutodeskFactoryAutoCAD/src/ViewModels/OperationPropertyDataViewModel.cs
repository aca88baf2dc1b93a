/*
 * Builds and edits the property-palette rows for a selection of operation instances. At
 * construction InitPropertyData sets the title names and asks the base for the common rows. It
 * then sorts the selection into a job, general or operation group, and adds an operation category
 * plus, when every selected instance has a next connection, a connection category. Each editable
 * row reports edits through PropertyChanged to OnPropertyDataChanged or
 * OnOperationConnectionPropertyDataChanged, which lock the AutoCAD document and write converted
 * internal values into every selected instance, or its next connection, inside one transaction
 * before requesting analysis. Document option events keep the type drop-downs and units in step
 * with the preferences while subscribed.
 */
using Autodesk.Factory.AutoCAD.Addin;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.Core.Utilities;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Models;
using Autodesk.Factory.Models.API;
using Autodesk.Factory.Models.RealDWG.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Transportation = Autodesk.Factory.Models.RealDWG.Core.Transportation;
using Operation = Autodesk.Factory.Models.RealDWG.Core.Operation;
using Autodesk.Factory.AutoCAD.Runtime.Preferences;

namespace Autodesk.Factory.AutoCAD.ViewModels
{
    /// <summary>
    /// View model behind the property palette when the edited objects are operation instances;
    /// every member casts FactoryObjects entries to OperationInstance, so the selection is expected
    /// to hold only that type.
    /// </summary>
    class OperationPropertyDataViewModel : PropertyDataViewModel
    {
        /// <summary>
        /// Passes the selection and document to the base, then builds all rows at once, so the
        /// categories are complete as soon as the constructor returns.
        /// </summary>
        public OperationPropertyDataViewModel(IEnumerable<FactoryObject> editObjects,
                                                FactoryDocument factoryDocument) : base(editObjects, factoryDocument)
        {
            // Reads FactoryObjects and FactoryDocument, which the base constructor has already
            // populated.
            InitPropertyData();
        }

        /// <summary>
        /// Subscribes to the document option events and to operation-instance container changes, on
        /// top of whatever the base subscribes; UnAdvise removes exactly this set of handlers.
        /// </summary>
        protected override void Advise()
        {
            // Base subscriptions are added first so the base handlers are in place before the
            // operation-specific ones.
            base.Advise();

            // Unit changes made in the options are forwarded to the base unit handling through
            // OnFactoryOptionUnitChangeSubmitted.
            FactoryDocument.FactoryOptionUnitChangeSubmitted += OnFactoryOptionUnitChangeSubmitted;

            // Renaming, adding and deleting operation or transportation types all end in
            // OnDataTypeModified, which rebuilds the matching drop-down list.
            FactoryDocument.FactoryOptionDataTypeNameChangeSubmitted += OnFactoryOptionDataTypeRenamed;
            FactoryDocument.FactoryOptionNewDataTypeSubmitted += OnFactoryOptionNewDataType;
            FactoryDocument.FactoryOptionDeleteDataTypeSubmitted += OnFactoryOptionDeleteDataType;
            // Lets the view model detach itself when an operation instance is erased from the
            // model container.
            FactoryDocument.ResourceService.FactoryModel.ModelsContainer.OperationInstanceContainerModified +=
                ModelsContainer_OperationInstanceContainerModified;
        }

        /// <summary>
        /// Mirror of Advise; every handler added there is removed here after the base removes its
        /// own.
        /// </summary>
        protected override void UnAdvise()
        {
            base.UnAdvise();

            // Removing a handler that was never added is harmless for .NET events, so this stays
            // correct after ModelsContainer_OperationInstanceContainerModified has already
            // detached these handlers.
            FactoryDocument.FactoryOptionUnitChangeSubmitted -= OnFactoryOptionUnitChangeSubmitted;

            FactoryDocument.FactoryOptionDataTypeNameChangeSubmitted -= OnFactoryOptionDataTypeRenamed;
            FactoryDocument.FactoryOptionNewDataTypeSubmitted -= OnFactoryOptionNewDataType;
            FactoryDocument.FactoryOptionDeleteDataTypeSubmitted -= OnFactoryOptionDeleteDataType;
            FactoryDocument.ResourceService.FactoryModel.ModelsContainer.OperationInstanceContainerModified -=
                ModelsContainer_OperationInstanceContainerModified;
        }

        /// <summary>
        /// Maps a type-rename option change onto the drop-down row whose display name matches, and
        /// ignores any other change code.
        /// </summary>
        private void OnFactoryOptionDataTypeRenamed(object sender, FactoryOptionDataTypeNameChangeSubmittedArgs e)
        {
            // Operation type renames refresh the OperationType row; transportation renames refresh
            // the TransportationType row in the connection category.
            if (e.ChangeCode == OptionChangeCode.OperationTypeRename)
            {
                this.OnDataTypeModified(e.ChangeCode,
                                        pi => pi.DisplayName == Resources.OperationType);
            }
            else if (e.ChangeCode == OptionChangeCode.TransportationTypeRename)
            {
                this.OnDataTypeModified(e.ChangeCode,
                                        pi => pi.DisplayName == Resources.TransportationType);
            }
        }

        /// <summary>
        /// Same dispatch as the rename handler, for newly created operation or transportation
        /// types.
        /// </summary>
        private void OnFactoryOptionNewDataType(object sender, FactoryOptionDataTypeChangeSubmittedArgs e)
        {
            if (e.ChangeCode == OptionChangeCode.NewOperationType)
            {
                this.OnDataTypeModified(e.ChangeCode,
                                        pi => pi.DisplayName == Resources.OperationType);
            }
            else if (e.ChangeCode == OptionChangeCode.NewTransportationType)
            {
                this.OnDataTypeModified(e.ChangeCode,
                    pi => pi.DisplayName == Resources.TransportationType);
            }
        }

        /// <summary>
        /// Same dispatch as the rename handler, for deleted operation or transportation types.
        /// </summary>
        private void OnFactoryOptionDeleteDataType(object sender, FactoryOptionDataTypeChangeSubmittedArgs e)
        {
            if (e.ChangeCode == OptionChangeCode.DeleteOperationType)
            {
                this.OnDataTypeModified(e.ChangeCode,
                    pi => pi.DisplayName == Resources.OperationType);
            }
            else if (e.ChangeCode == OptionChangeCode.DeleteTransportationType)
            {
                this.OnDataTypeModified(e.ChangeCode,
                    pi => pi.DisplayName == Resources.TransportationType);
            }
        }

        /// <summary>
        /// Rebuilds the value list of the first drop-down row that the selector matches, taking
        /// names straight from the current preferences and keeping the old selected index. Only the
        /// first matching row across all categories is changed, because the loop breaks after it.
        /// </summary>
        private void OnDataTypeModified(OptionChangeCode changeCode, Func<PropertyNameValue, bool> selector)
        {
            foreach (var category in Categories)
            {
                // FirstOrDefault returns null when this category has no matching row, for example
                // when the connection category was never created, and the loop moves to the next
                // category.
                var pi = category.Properties.FirstOrDefault(selector);
                if (pi != null)
                {
                    // Only collection rows carry a value list; a matching row of any other type is
                    // passed over.
                    var cpi = pi as CollectionPropertyNameValues;
                    if (cpi != null)
                    {
                        // The old index is kept as a position, not a name, so after a delete or
                        // insert the same slot number may now show a different type name.
                        var oldIndex = cpi.DataValueIndex;

                        // The new list holds the names from the preferences in their stored order,
                        // the same order the change handlers later use to index back into the
                        // preferences.
                        IList<string> newDataValues = new List<string>();

                        // Transportation change codes rebuild from the transportation preferences,
                        // operation change codes from the operation preferences.
                        if (changeCode == OptionChangeCode.TransportationTypeRename ||
                            changeCode == OptionChangeCode.NewTransportationType ||
                            changeCode == OptionChangeCode.DeleteTransportationType)
                        {
                            foreach (Transportation item in FactoryDocument.OperationPreferences.Transportations)
                            {
                                newDataValues.Add(item.Name);
                            }
                        }
                        else if (changeCode == OptionChangeCode.OperationTypeRename ||
                            changeCode == OptionChangeCode.NewOperationType ||
                            changeCode == OptionChangeCode.DeleteOperationType)
                        {
                            foreach (Operation item in FactoryDocument.OperationPreferences.Operations)
                            {
                                newDataValues.Add(item.Name);
                            }
                        }
                        else
                        {
                            // Any other change code is rejected; the three option handlers only
                            // pass the six codes tested above.
                            throw new ArgumentOutOfRangeException("changeCode");
                        }

                        // there is a "Varies" created if related item has different value, keep this item whenever possible
                        if (cpi.DataValueCollection.ElementAt(oldIndex) == Resources.Resource_Property_Varies)
                        {
                            // Varies is appended after the real names, matching how the Varies
                            // helpers build the lists and how the change handlers treat an index
                            // equal to the preference count as Varies. Example: old list Drill,
                            // Mill, Varies with index 2 becomes Drill, Mill, Lathe, Varies with
                            // index 3 after a new type Lathe is added.
                            newDataValues.Add(Resources.Resource_Property_Varies);
                            oldIndex = newDataValues.Count - 1;
                        }

                        // The list is replaced before the index is set, so the index is applied to
                        // the new list.
                        cpi.DataValueCollection = newDataValues;
                        cpi.DataValueIndex = oldIndex;

                        // Stops after the first matching row; later categories are not searched.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// When any operation instance is erased from the model container, this view model drops
        /// its document option handlers and this container handler itself; other change codes are
        /// ignored.
        /// </summary>
        void ModelsContainer_OperationInstanceContainerModified(object sender, ObjectContainerModifiedEventArgs<OperationInstance> e)
        {
            // Only the erase code triggers the detach; it does not check whether the erased
            // instance is one of those shown.
            if (e.ChangeCode == ModifyCode.Erase)
            {
                FactoryDocument.FactoryOptionUnitChangeSubmitted -= OnFactoryOptionUnitChangeSubmitted;

                FactoryDocument.FactoryOptionDataTypeNameChangeSubmitted -= OnFactoryOptionDataTypeRenamed;
                FactoryDocument.FactoryOptionNewDataTypeSubmitted -= OnFactoryOptionNewDataType;
                FactoryDocument.FactoryOptionDeleteDataTypeSubmitted -= OnFactoryOptionDeleteDataType;
                FactoryDocument.ResourceService.FactoryModel.ModelsContainer.OperationInstanceContainerModified -=
                    ModelsContainer_OperationInstanceContainerModified;
            }
        }

        /// <summary>
        /// Updates the palette titles when one of the shown operation instances is renamed, records
        /// the change for undo in the Processes browser, and refreshes the palette when the
        /// instance has a next connection. Objects that are not operation instances are ignored
        /// before the base sees the event.
        /// </summary>
        protected override void OnFactoryObjectRenamed(ObjectModifiedEventArgs<FactoryObject> e)
        {
            var operationInstance = e.ObjectModified as OperationInstance;
            if (operationInstance == null)
            {
                return;
            }

            // Names are recomputed before the base handling runs, so the base works with the new
            // ObjectName and SecondaryName.
            this.SetObjectName(operationInstance);
            base.OnFactoryObjectRenamed(e);

            // The Processes tab view model owns the undo record; the cast yields null for any
            // other browser type and the undo step is then skipped.
            var vm = FactoryDocument.GetBrowserViewModel(ResourceBrowserPalette.ResourceBrowserTab.Processes) 
                            as FactoryDocumentBrowserViewModel;
            if (vm != null)
            {
                vm.RecordChangeForUndo(e.ChangeCode);
            }

            // if there is its upstream operations 
            // update the property palette
            if (operationInstance.NextOperation == null)
            {
                // Without a next connection there are no connection rows that show this instance's
                // name, so no palette refresh is needed.
                return;
            }

            // The palette is refreshed only when its palette set exists and is visible.
            ResourcePropertyPalette opPropPalette =
                PaletteContainer.GetPaletteSet<ResourcePropertyPalette>();
            if (opPropPalette.PaletteSet != null && opPropPalette.PaletteSet.Visible)
            {
                opPropPalette.Refresh(FactoryDocument.NativeDocument);
            }
        }

        /// <summary>
        /// Sets ObjectName to the instance's display name and SecondaryName to the formatted
        /// display name of the resource it is tied to. A null argument throws
        /// ArgumentNullException.
        /// </summary>
        private void SetObjectName(OperationInstance operationInstance)
        {
            if (operationInstance == null)
            {
                throw new ArgumentNullException("operationInstance");
            }

            FactoryObject resource;
            // An instance with no parent operation instance takes its resource from the part of
            // its input product; otherwise the primary resource instance is used.
            if (operationInstance.ParentOperationInstance == null)
            {
                // an independent operation instance. 
                resource = operationInstance.InputPart.Part;
            }
            else
            {
                resource = operationInstance.PrimaryResourceInstance;
            }

            // ObjectName is set even when no resource is found, in which case SecondaryName keeps
            // its previous value.
            ObjectName =  operationInstance.DisplayName;
            if (resource != null)
            {
                // The first format argument is always empty and the resource display name fills
                // the second.
                SecondaryName = string.Format(CultureInfo.CurrentCulture, Resources.OperationTreeNameFormat,
                    string.Empty,
                    resource.DisplayName);
            }
        }

        /// <summary>
        /// Sorts the selection into one of three layouts. A selection in which every instance lacks
        /// a primary resource instance is a job; a mix of instances with and without one is
        /// general; one in which every instance has one is an operation selection. The connection
        /// flag is set only for an operation selection where every instance has a next operation.
        /// </summary>
        private void GetPropertyCategories(out bool bGeneral, out bool bJob, out bool bOperantionConnection)
        {
            // All outputs start false, so an empty selection reports no category at all.
            bGeneral = false; bJob = false; bOperantionConnection = false;
            // bFlag1 records that some instance lacks a primary resource instance; bFlag2 records
            // that some instance has one.
            bool bFlag1 = false, bFlag2 = false;

            // Has no resource instance  = Independent 
            // Dependent has no output
            // Has resource instance& project product arrow ? Job + Dependent + Other  : General :: Dependent
            foreach (OperationInstance oper in FactoryObjects)
            {
                // Instances without a primary resource instance only set bFlag1 and never affect
                // the connection flag.
                if (oper.PrimaryResourceInstance == null)
                    bFlag1 = true;
                else
                {
                    // The first instance with a resource turns the connection flag on; because
                    // bFlag2 is then set, it cannot be turned on again after any later instance
                    // clears it.
                    if (!bFlag2)
                    {
                        bFlag2 = true;
                        bOperantionConnection = true;
                    }

                    // A single resource-bearing instance without a next operation clears the flag
                    // for the whole selection. Example: three instances with resources where the
                    // second has no next operation gives false.
                    if (oper.NextOperation == null)
                        bOperantionConnection = false;
                }
            }
            // Any instance without a resource rules out the connection category; with both kinds
            // present the selection is general, otherwise it is a job.
            if (bFlag1)
            {
                if (bFlag2) bGeneral = true; else bJob = true;
                bOperantionConnection = false;
            }
        }

        /// <summary>
        /// Sets SecondaryName for a multi-selection to the one shared resource name, or to Varies
        /// as soon as two different names are met.
        /// </summary>
        private void SetSecondaryName()
        {
            string fobjName = null;
            string firstName = null;
            foreach (OperationInstance oper in FactoryObjects)
            {
                // Uses the same resource choice as SetObjectName, based on whether the instance
                // has a parent operation instance.
                if (oper.ParentOperationInstance == null)
                    fobjName = oper.InputPart.Part.DisplayName;
                else
                    fobjName = oper.PrimaryResourceInstance.DisplayName;
                // An empty or null first name is replaced by the next one, so only non-empty names
                // take part in the comparison.
                if (string.IsNullOrEmpty(firstName))
                    firstName = fobjName;
                else if (firstName != fobjName)
                {
                    // Stops at the first differing name; later instances are not read.
                    SecondaryName = string.Format(CultureInfo.CurrentCulture, Resources.OperationTreeNameFormat,
                        string.Empty,
                        Resources.Resource_Property_Varies);
                    return;
                }
            }
            // Reached when every name matched, or was empty; firstName is null when all names were
            // empty or the selection was empty.
            SecondaryName = string.Format(CultureInfo.CurrentCulture, Resources.OperationTreeNameFormat,
                string.Empty,
                firstName);
        }

        /// <summary>
        /// if selections with different operation object Varies will show on SingleName
        /// Currently all FO get its display name from internal name setting
        /// </summary>
        private void InitPropertyData()
        {
            // init name and secondary name for different selection, if one opinst show one object name else show Varies
            if (FactoryObjects.Count == 1)
            {
                // A single selection shows that instance's own name and resource.
                var opInst = (OperationInstance)FactoryObjects.ElementAt(0);
                this.SetObjectName(opInst);
            }
            else
            {
                // Multi-selection name from the base, with SecondaryName set from the shared
                // resource name or Varies.
                SetObjectName(); // Name
                SetSecondaryName(); // resource SecondaryName
            }

            // Common rows come from the base before any operation-specific category is added, so
            // they appear first.
            InitCommonPropertyData(false);

            bool bGeneral = false, bJob = false, bOperantionConnection = false;
            // The three flags decide how far the build goes: general stops after the common rows,
            // job adds one category of job rows, and an operation selection adds operation rows
            // plus, if allowed, the connection category.
            GetPropertyCategories(out bGeneral, out bJob, out bOperantionConnection);

            if (bGeneral)
            {
                // A mixed selection shows only the common rows.
                return;
            }

            // The unnamed category holds either the job rows or the operation rows, never both.
            var category = new PropertyCategoryViewModel(null);
            Categories.Add(category);

            if (bJob)
            {
                InitJobProperties(category);
                return;
            }

            // From here on every instance has a primary resource instance, which
            // OperationTypeVaries relies on to find units.
            InitOperationInstanceProperties(category);

            if (!bOperantionConnection)
            {
                return;
            }

            // Added only when every instance has a next connection, since the connection helpers
            // read NextOperation from every selected instance without a null check on the
            // connection itself.
            var connectionCategory = new PropertyCategoryViewModel(Resources.OperationConnection);
            Categories.Add(connectionCategory);
            InitOperationConnectionProperties(connectionCategory);
        }

        // Job Category properties get function#################################################
        private double GetProductPropertyValue(OperationProduct inputProduct, string property)
        {
            // A null input product reads as 0.0, so it compares equal to a real zero value in
            // JobPropertyVaries.
            if (inputProduct == null)
            {
                return 0.0;
            }

            // Both values are read through the input product's owning operation; property names
            // other than part quantity and batch size give 0.0.
            if (property == Resources.PartQuantity)
            {
                return inputProduct.Operation.InputProduct.Quantity;
            }
            else if (property == Resources.BatchSize)
            {
                return inputProduct.Operation.InputProduct.BatchSize;
            }

            return 0.0;
        }

        /// <summary>
        /// Reports whether a job property differs across the selection. On return value holds the
        /// first instance's value, or null when the selection is empty; the scan stops at the first
        /// difference.
        /// </summary>
        private bool JobPropertyVaries(string property, out double? value)
        {
            value = null;
            double tempValue;
            foreach (var obj in FactoryObjects)
            {
                // A direct cast, so any selected object that is not an operation instance throws
                // InvalidCastException.
                var opInst = ((OperationInstance)obj);
                var inputPart = opInst.InputPart;
                tempValue = GetProductPropertyValue(inputPart, property);
                // The first instance sets the reference value and every later instance is compared
                // with it exactly, with no tolerance on the doubles.
                if (value == null)
                {
                    value = tempValue;
                }
                else if (tempValue != value.Value)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds three job rows: desired production rate in the unit chosen in the preferences, part
        /// quantity and batch size. Each shows Varies when the selection disagrees. A null category
        /// throws ArgumentNullException.
        /// </summary>
        private void InitJobProperties(PropertyCategoryViewModel category)
        {
            if (category == null)
            {
                throw new ArgumentNullException("category");
            }

            // The production rate row is shown in the unit chosen in the operation preferences,
            // not in the internal unit.
            var desiredUnit = FactoryDocument.OperationPreferences.DesiredProductionRate.Unit;
            string sInternalValue = string.Empty;
            double? value = null;

            string sPropValue = string.Empty;
            double? propInternalValue = null;
            // When the rates differ both the shown text and the stored internal text become Varies
            // and no conversion is done.
            if (DesiredProductionRateVaries(out value))
            {
                sInternalValue = Resources.Resource_Property_Varies;
                sPropValue = Resources.Resource_Property_Varies;
            }
            else
            {
                // For units per day the internal value is shown without conversion.
                if (desiredUnit == CostRateUnit.UnitsPerDay)
                {
                    sInternalValue = value == null ? string.Empty : value.Value.ToString(CultureInfo.CurrentCulture);
                    propInternalValue = value;
                }
                else
                {
                    // The internal text keeps the unconverted value, while the shown value is
                    // converted from the internal cost-rate unit to the chosen unit using the
                    // hours per day from the resource preferences.
                    sInternalValue = value == null ? string.Empty : value.Value.ToString(CultureInfo.CurrentCulture);
                    double hoursPerDay = FactoryDocument.ResourcePreferences.HoursPerDay;
                    // A value of -1 is passed through unconverted; any other value is converted
                    // from the internal text, which was formatted with the current culture.
                    propInternalValue = value == -1 ? value :
                        PropertyUnitConverter.Convert(sInternalValue,
                            CostRate.InternalUnit,
                            desiredUnit, hoursPerDay);
                }
            }

            // display
            if (propInternalValue != null)
            {
                // The shown value is rounded to five decimal places, so 12.3456789 shows as
                // 12.34568 while InternalDataValue keeps the unrounded text.
                var displayValue = Math.Round(propInternalValue.Value, 5);
                sPropValue = displayValue.ToString(CultureInfo.CurrentCulture);
            }
            // The unit text comes from the preferences unit, so a change made on this row is read
            // in that unit by the desired-rate branch of OnPropertyDataChanged.
            var dataDesiredProduction = new SinglePropertyNameValue(Resources.DesiredProductionRate, desiredUnit.ToDisplayString(), sPropValue, false)
            {
                Tooltip = Resources.DesiredProductionRateTooltip
            };
            dataDesiredProduction.PropertyDataVM = this;
            // The validator checks the text typed by the user before the change handler writes it
            // to the model.
            dataDesiredProduction.PropertyValueValidator = PropertyValidators.NonNegativeDoubleValidator;
            dataDesiredProduction.InternalDataValue = sInternalValue;
            // Edits on this row go through OnPropertyDataChanged, which writes per-day or
            // converted values into every selected instance.
            dataDesiredProduction.PropertyChanged += OnPropertyDataChanged;
            category.Properties.Add(dataDesiredProduction);

            // Add part quantity and batch size
            // part quanityt
            if (JobPropertyVaries(Resources.PartQuantity, out value))
            {
                sInternalValue = Resources.Resource_Property_Varies;
            }
            else
            {
                sInternalValue = value == null ? string.Empty : value.Value.ToString(CultureInfo.CurrentCulture);
            }
            // The third argument is true exactly when no value could be read, that is when the
            // selection was empty.
            var dataPartQuantity = new SinglePropertyNameValue(Resources.PartQuantity, sInternalValue, string.IsNullOrEmpty(sInternalValue), string.Empty)
            {
                Tooltip = Resources.PartQuantityTooltip
            };
            dataPartQuantity.PropertyDataVM = this;
            dataPartQuantity.PropertyValueValidator = PropertyValidators.NonNegativeDoubleValidator;
            dataPartQuantity.InternalDataValue = sInternalValue;
            dataPartQuantity.PropertyChanged += OnPropertyDataChanged;
            category.Properties.Add(dataPartQuantity);

            // Batch size reuses the same value variable; JobPropertyVaries resets it to null
            // before scanning.
            if (JobPropertyVaries(Resources.BatchSize, out value))
            {
                sInternalValue = Resources.Resource_Property_Varies;
            }
            else
            {
                // Batch size is read as a double and formatted with the current culture, so a
                // whole value such as 5 prints without decimals.
                sInternalValue = value == null ? string.Empty : value.Value.ToString(CultureInfo.CurrentCulture);
            }
            var dataBatchSize = new SinglePropertyNameValue(Resources.BatchSize, sInternalValue, string.IsNullOrEmpty(sInternalValue), string.Empty)
            {
                Tooltip = Resources.BatchSizeTooltip
            };
            dataBatchSize.PropertyDataVM = this;
            // Batch size accepts only positive integers, matching the int.Parse used when the edit
            // is applied.
            dataBatchSize.PropertyValueValidator = PropertyValidators.PositiveIntegerValidator;
            dataBatchSize.InternalDataValue = sInternalValue;
            dataBatchSize.PropertyChanged += OnPropertyDataChanged;
            category.Properties.Add(dataBatchSize);
        }

        // Operations Instance Properties Generation funcitions#################################################
        private double GetOperationInstancePropertyValue(OperationInstance operationInstance, string property)
        {
            if (operationInstance == null)
            {
                return 0.0;
            }

            if (property == Resources.ProcessingTime)
            {
                return operationInstance.ProcessingTime;
            }
            else if (property == Resources.SetupTime)
            {
                return operationInstance.SetupTime;
            }

            return 0.0;
        }

        /// <summary>
        /// Same scan as JobPropertyVaries but over the instances' own processing or setup times.
        /// Because of the as cast, an object that is not an operation instance reads as 0.0 instead
        /// of throwing.
        /// </summary>
        private bool OperationInstancePropertyVaries(string property, out double? value)
        {
            value = null;
            double tempValue;
            foreach (var obj in FactoryObjects)
            {
                var opInst = obj as OperationInstance;
                tempValue = GetOperationInstancePropertyValue(opInst, property);
                if (value == null)
                {
                    value = tempValue;
                }
                else if (tempValue != value.Value)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gives the display unit a row should use after a unit change, by rerunning the same type
        /// scan used to build the rows. Operation rows use the processing and setup time units;
        /// every other data type is treated as transportation. An unknown property name gives an
        /// empty string.
        /// </summary>
        protected override string GetPropertyUnit(EditingDataType currentType, string property)
        {
            int? index;
            List<string> optionValues;
            if (currentType == EditingDataType.Operation)
            {
                // These initial values are overwritten by the out parameters; C# requires out
                // variables to be assigned by the called method anyway.
                var processingTimeUnit = Time.InternalUnit;
                var setupTimeUnit = Time.InternalUnit;
                OperationTypeVaries(out index, out optionValues,
                                    out processingTimeUnit, out setupTimeUnit);
                if (property == Resources.ProcessingTime)
                {
                    return processingTimeUnit.ToDisplayString();
                }
                else if (property == Resources.SetupTime)
                {
                    return setupTimeUnit.ToDisplayString();
                }
            }
            else
            {
                var travelSpeedUnit = Speed.InternalUnit;
                var costRateUnit = CostRate.InternalUnit;
                var loadTimeUnit = Time.InternalUnit;
                var unloadTimeUnit = Time.InternalUnit;
                // Reads NextOperation from every selected instance, so this branch relies on every
                // instance having a next connection.
                TransportationTypeVaries(out index, out optionValues,
                                         out travelSpeedUnit, out costRateUnit,
                                         out loadTimeUnit, out unloadTimeUnit);
                if (property == Resources.TravelSpeed)
                {
                    return travelSpeedUnit.ToDisplayString();
                }
                else if (property == Resources.CostRate)
                {
                    return costRateUnit.ToDisplayString();
                }
                else if (property == Resources.LoadTime)
                {
                    return loadTimeUnit.ToDisplayString();
                }
                else if (property == Resources.UnloadTime)
                {
                    return unloadTimeUnit.ToDisplayString();
                }
            }

            return string.Empty;
        }

        /// <param name="index">nullable, if index is not equal, mark as null</param>
        /// <param name="operationTypes">a list of all the valuable operation types</param>
        /// <returns>true if differs</returns>
        private bool OperationTypeVaries(out int? index,out List<string> operationTypes,
                            out TimeUnit processingTimeUnit,out TimeUnit setupTimeUnit)
        {
            // index stays null when no instance has a primary resource instance; the caller then
            // selects position 0.
            index = null;
            // varies or the opeartion type is same with one of following
            operationTypes = new List<string>(FactoryDocument.OperationPreferences.Operations.Select(i => i.Name));

            // First set as default, if no exist, set to the first item value
            processingTimeUnit = Time.InternalUnit;
            // Both units start at the internal unit so a selection with no usable instance still
            // has a unit.
            setupTimeUnit = Time.InternalUnit;

            bool bTypeVaries = false;
            bool bProcessTimeVaries = false;
            bool bSetupTimeVaries = false;

            // The first object seeds the reference type, which the first resource-bearing instance
            // below replaces. ElementAt(0) throws on an empty selection, so the selection must not
            // be empty.
            var firstObject = (OperationInstance)FactoryObjects.ElementAt(0);
            var operTmp = firstObject.OperationType;

            foreach (var o in FactoryObjects)
            {
                var opInst = (OperationInstance)o;
                // Instances without a resource are ignored for both the type and the unit checks.
                if (opInst.PrimaryResourceInstance == null)                 // No Resource
                {
                    continue;
                }

                // The first resource-bearing instance sets the reference type, its position in the
                // list and its default units; later instances are only compared with this
                // reference.
                if (!index.HasValue)
                {
                    index = 0;

                    operTmp = opInst.OperationType;
                    // index counts the entries passed before the match. Example: with types A, B,
                    // C and a reference of C, index ends at 2. With no match it ends equal to the
                    // list count.
                    foreach (var operation in FactoryDocument.OperationPreferences.Operations)
                    {
                        if (operation.OperationID.Equals(operTmp))
                        {
                            processingTimeUnit = operation.OperationProps.ProcessingTime.Unit;
                            setupTimeUnit = operation.OperationProps.SetupTime.Unit;
                            break;
                        }
                        index = index + 1;
                    }

                    // The reference instance is not compared with itself.
                    continue;
                }

                // Each instance is compared with the reference type, not with the one before it.
                if (!operTmp.Equals(opInst.OperationType))
                {
                    // Varies is appended only once, at the end of the real type names, and the
                    // selection index moves to it.
                    if (!bTypeVaries)
                    {
                        bTypeVaries = true;

                        operationTypes.Add(Resources.Resource_Property_Varies);
                        index = operationTypes.Count - 1;
                    }

                    // Looks up the differing instance's type in the preferences to compare its
                    // default units.
                    var operationDefaults = FactoryDocument.OperationPreferences.Operations.Where(operation =>
                        operation.OperationID == opInst.OperationType);
                    // Single throws InvalidOperationException unless exactly one preference entry
                    // has that id. Once a unit has fallen back to the internal unit it is not
                    // compared again.
                    if (!bProcessTimeVaries &&
                        operationDefaults.Single().OperationProps.ProcessingTime.Unit != processingTimeUnit)
                    {
                        bProcessTimeVaries = true;
                        processingTimeUnit = Time.InternalUnit;
                    }
                    // Example: a reference type in minutes and another type in hours set the setup
                    // time unit to the internal time unit.
                    if (!bSetupTimeVaries &&
                        operationDefaults.Single().OperationProps.SetupTime.Unit != setupTimeUnit)
                    {
                        bSetupTimeVaries = true;
                        setupTimeUnit = Time.InternalUnit;
                    }

                    // Nothing further can change once the type and both units have all varied, so
                    // the scan ends early.
                    if (bTypeVaries && bProcessTimeVaries && bSetupTimeVaries)
                    {
                        break;
                    }
                }
            }

            return bTypeVaries;
        }

        /// <summary>
        /// Adds the operation-type drop-down and the processing and setup time rows, each showing
        /// Varies when the selection disagrees. A null category throws ArgumentNullException.
        /// </summary>
        private void InitOperationInstanceProperties(PropertyCategoryViewModel category)
        {
            if (category == null)
            {
                throw new ArgumentNullException("category");
            }

            int? index;
            List<string> operationTypes;

            var processingTimeUnit = Time.InternalUnit;
            var setupTimeUnit = Time.InternalUnit;
            // The return value is not needed here because Varies, when present, is already in the
            // list and selected by index.
            OperationTypeVaries(out index, out operationTypes,
                                out processingTimeUnit, out setupTimeUnit);
            // A null index means no instance had a resource, and position 0 is selected.
            PropertyNameValue dataOperationType =
                new CollectionPropertyNameValues(Resources.OperationType,
                                                 index.HasValue ? index.Value : 0, operationTypes)
                { Tooltip = Resources.OperationTypeTooltip };
            // This row gets no PropertyDataVM or validator, unlike the numeric rows below.
            dataOperationType.PropertyChanged += OnPropertyDataChanged;
            category.Properties.Add(dataOperationType);

            double? value;
            // Hours per day is passed to the time rows for unit conversion.
            double hoursPerDay = FactoryDocument.ResourcePreferences.HoursPerDay;
            // ProcessingTime
            if (OperationInstancePropertyVaries(Resources.ProcessingTime, out value))
            {
                // The Varies row keeps Varies in both the shown and internal text, so the edit
                // handler has no single value to convert.
                dataOperationType = new SinglePropertyNameValue(Resources.ProcessingTime, processingTimeUnit.ToDisplayString(),
                    Resources.Resource_Property_Varies, false)
                {
                    Tooltip = Resources.ProcessingTimeTooltip,
                    InternalDataValue = Resources.Resource_Property_Varies
                };
            }
            else
            {
                // value is not null here because an empty selection makes every earlier call with
                // ElementAt(0) throw first. The row is given the internal value together with the
                // display unit and hours per day.
                dataOperationType = new SinglePropertyNameValue(Resources.ProcessingTime, value.Value, processingTimeUnit, hoursPerDay, false)
                {
                    Tooltip = Resources.ProcessingTimeTooltip
                };
            }
            // The variable is reused for each row; handlers and validator are set on the row just
            // created before it is added.
            dataOperationType.PropertyDataVM = this;
            dataOperationType.PropertyValueValidator = PropertyValidators.NonNegativeDoubleValidator;
            dataOperationType.PropertyChanged += OnPropertyDataChanged;
            category.Properties.Add(dataOperationType);

            // SetupTime
            if (OperationInstancePropertyVaries(Resources.SetupTime, out value))
            {
                dataOperationType = new SinglePropertyNameValue(Resources.SetupTime, setupTimeUnit.ToDisplayString(),
                    Resources.Resource_Property_Varies, false)
                {
                    Tooltip = Resources.SetupTimeTooltip,
                    InternalDataValue = Resources.Resource_Property_Varies
                };
            }
            else
            {
                dataOperationType = new SinglePropertyNameValue(Resources.SetupTime, value.Value,
                    setupTimeUnit, hoursPerDay, false)
                {
                    Tooltip = Resources.SetupTimeTooltip
                };
            }
            dataOperationType.PropertyDataVM = this;
            dataOperationType.PropertyValueValidator = PropertyValidators.NonNegativeDoubleValidator;
            dataOperationType.PropertyChanged += OnPropertyDataChanged;
            category.Properties.Add(dataOperationType);
        }

        // Operations Connections Properties Generation funcitions#################################################
        private bool TransportationTypeVaries(out int? index, out List<string> transportationTypes,
                            out SpeedUnit travelSpeedUnit,out CostRateUnit costRateUnit,
                            out TimeUnit loadTimeUnit,out TimeUnit unloadTimeUnit)
        {
            // Unlike the operation scan, no instance is skipped, so every selected instance must
            // have a non-null NextOperation.
            index = null;
            // varies or the opeartion type is same with one of following
            transportationTypes = new List<string>(FactoryDocument.OperationPreferences.Transportations.Select(i => i.Name));

            // First set as default, if no exist, set to the first item value
            travelSpeedUnit = Speed.InternalUnit;
            costRateUnit = CostRate.InternalUnit;
            loadTimeUnit = Time.InternalUnit;
            unloadTimeUnit = Time.InternalUnit;

            bool bTypeVaries = false;
            bool bSpeedUnitVaries = false;
            bool bCostUnitVaries = false;
            bool bLoadTimeUnitVaries = false;
            bool bUnloadTimeUnitVaries = false;

            // ElementAt(0) throws on an empty selection.
            var firstObject = ((OperationInstance)FactoryObjects.ElementAt(0));
            var connection = firstObject.NextOperation;
            var transTmp = connection.TransportationType;
            
            // if select multiple, First set to default, if no exist, set to the first item value
            foreach (var o in FactoryObjects)
            {
                // Get all info from last Operation_Instance.NextOperation_Connection
                var opInst = (OperationInstance)o;
                // The reference is the first instance's connection; each later connection is
                // compared with that first transportation type.
                connection = opInst.NextOperation;

                if (!index.HasValue)
                {
                    index = 0;

                    transTmp = connection.TransportationType;
                    // index ends at the position of the matching transportation, or at the list
                    // count when none matches.
                    foreach (var transport in FactoryDocument.OperationPreferences.Transportations)
                    {
                        if (transport.TransportationID.Equals(transTmp))
                        {
                            travelSpeedUnit = transport.TransportationProps.MaterialTravelSpeed.Unit;
                            costRateUnit = transport.TransportationProps.MaterialCostRate.Unit;
                            loadTimeUnit = transport.TransportationProps.LoadTime.Unit;
                            unloadTimeUnit = transport.TransportationProps.UnloadTime.Unit;
                            break;
                        }

                        index = index + 1;
                    }

                    continue;
                }

                // Only connections whose type differs from the reference take part in the unit
                // checks.
                if (!transTmp.Equals(connection.TransportationType))
                {
                    if (!bTypeVaries)
                    {
                        bTypeVaries = true;

                        // Appended once, after all real names, so its index equals the number of
                        // transportations.
                        transportationTypes.Add(Resources.Resource_Property_Varies);
                        index = transportationTypes.Count - 1;
                    }

                    // The lambda reads the loop's current connection, so each differing type is
                    // looked up in the preferences.
                    var transportDefaults = FactoryDocument.OperationPreferences.Transportations.Where(transportation =>
                                                transportation.TransportationID == connection.TransportationType);

                    // if changed then will do nothing, to make every group of object in same unit
                    if (!bSpeedUnitVaries
                        && transportDefaults.Single().TransportationProps.MaterialTravelSpeed.Unit != travelSpeedUnit)
                    {
                        bSpeedUnitVaries = true;
                        travelSpeedUnit = Speed.InternalUnit;
                    }
                    if (!bCostUnitVaries
                        && transportDefaults.Single().TransportationProps.MaterialCostRate.Unit != costRateUnit)
                    {
                        bCostUnitVaries = true;
                        costRateUnit = CostRate.InternalUnit;
                    }
                    if (!bLoadTimeUnitVaries
                        && transportDefaults.Single().TransportationProps.LoadTime.Unit != loadTimeUnit)
                    {
                        bLoadTimeUnitVaries = true;
                        loadTimeUnit = Time.InternalUnit;
                    }
                    if (!bUnloadTimeUnitVaries
                        && transportDefaults.Single().TransportationProps.UnloadTime.Unit != unloadTimeUnit)
                    {
                        bUnloadTimeUnitVaries = true;
                        unloadTimeUnit = Time.InternalUnit;
                    }

                    // Stops once the type and all four units have varied.
                    if (bTypeVaries && bSpeedUnitVaries && bCostUnitVaries 
                        && bLoadTimeUnitVaries  && bUnloadTimeUnitVaries )
                    {
                        break;
                    }
                }
            }

            return bTypeVaries;
        }

        /// <summary>
        /// Reads one connection value in internal units; a null connection or unknown name gives
        /// 0.0.
        /// </summary>
        private double GetOperationConnectionPropertyValue(OperationConnection opConnection, string property)
        {
            if (opConnection == null)
            {
                return 0.0;
            }

            if (property == Resources.TravelSpeed)
            {
                return opConnection.Speed;
            }
            else if (property == Resources.CostRate)
            {
                return opConnection.CostRate;
            }
            else if (property == Resources.LoadTime)
            {
                return opConnection.LoadTime;
            }
            else if (property == Resources.UnloadTime)
            {
                return opConnection.UnloadTime;
            }

            return 0.0;
        }

        /// <summary>
        /// Same exact-compare scan as the other helpers, over each instance's next connection; a
        /// null next connection reads as 0.0.
        /// </summary>
        private bool OperationConnectionPropertyVaries(string property, out double? value)
        {
            value = null;
            double tempValue;
            foreach (var obj in FactoryObjects)
            {
                var opInst = ((OperationInstance)obj);
                var opConnection = opInst.NextOperation;
                tempValue = GetOperationConnectionPropertyValue(opConnection, property);
                if (value == null)
                {
                    value = tempValue;
                }
                else if (tempValue != value.Value)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds the two-entry directionality list, bidirectional at 0 and unidirectional at 1,
        /// and selects the first instance's setting. At the first disagreement Varies is appended
        /// at position 2 and true is returned.
        /// </summary>
        private bool DirectionalitiesVaries(out int? index, out List<string> directionalities)
        {
            index = null;
            directionalities = new List<string>();
            directionalities.Add(Resources.Directionality_Bidirectional);
            directionalities.Add(Resources.Directionality_Unidirectional);

            var processConn = false;
            foreach (var o in FactoryObjects)
            {
                var opInst = ((OperationInstance)o);
                var opConnection = opInst.NextOperation;
                // The first instance sets the reference; NextOperation must not be null here.
                if (!index.HasValue)
                {
                    processConn = opConnection.IsBidirectional;
                    index = processConn ? 0 : 1;
                }
                else if (processConn != opConnection.IsBidirectional)
                {
                    // Example: one bidirectional and one unidirectional connection give the list
                    // Bidirectional, Unidirectional, Varies with index 2.
                    directionalities.Add(Resources.Resource_Property_Varies);
                    index = directionalities.Count - 1;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same pattern as DirectionalitiesVaries for flow type, with continuous at 0 and discrete
        /// at 1.
        /// </summary>
        private bool ContinuiousVaries(out int? index, out List<string> continuities)
        {
            index = null;
            continuities = new List<string>();
            continuities.Add(Resources.FlowType_Continuous);
            continuities.Add(Resources.FlowType_Discrete);

            var processConn = false;
            foreach (var o in FactoryObjects)
            {
                var opInst = ((OperationInstance)o);
                var opConnection = opInst.NextOperation;
                if (!index.HasValue)
                {
                    processConn = opConnection.IsContinuous;
                    index = processConn ? 0 : 1;
                }
                else if (processConn != opConnection.IsContinuous)
                {
                    continuities.Add(Resources.Resource_Property_Varies);
                    index = continuities.Count - 1;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Fills the connection category: read-only start and end texts, the transportation-type
        /// drop-down, speed, cost rate, load and unload time rows, and the directionality and
        /// flow-type drop-downs. A null category throws ArgumentNullException.
        /// </summary>
        private void InitOperationConnectionProperties(PropertyCategoryViewModel connectionCategory)
        {
            if (connectionCategory == null)
            {
                throw new ArgumentNullException("connectionCategory");
            }

            // The start and end texts are taken from the first selected instance's next
            // connection; for a multi-selection both name parts show Varies instead.
            var nextOpInstance = (OperationInstance)FactoryObjects.ElementAt(0);
            var nextOpConnection = nextOpInstance.NextOperation;

            // The start text is added only when the start instance exists and both the start
            // operation and its instance's primary resource are valid.
            if (nextOpConnection.StartOperationInstance != null)
            {
                if (nextOpConnection.StartOperation.IsValid)
                {
                    if (nextOpConnection.StartOperationInstance.PrimaryResource.IsValid)
                    {
                        // The format takes the operation name first and the resource name second,
                        // each read through Use.
                        var displayValue = string.Format(CultureInfo.CurrentCulture, Resources.OperationConnectionFormat,
                            FactoryObjects.Count > 1 ? Resources.Resource_Property_Varies : nextOpConnection.StartOperation.Use(op => op.DisplayName),
                            FactoryObjects.Count > 1 ? Resources.Resource_Property_Varies :
                                nextOpConnection.StartOperationInstance.PrimaryResource.Use(r => r.DisplayName));

                        var dataOperationStart = new SinglePropertyNameValue(Resources.OperationConnectionStart,
                                                                             displayValue,
                                                                             true, string.Empty)
                        {
                            Tooltip = Resources.OperationStartTooltip
                        };

                        dataOperationStart.PropertyDataVM = this;
                        connectionCategory.Properties.Add(dataOperationStart);
                    }
                }
            }

            // The end text follows the same checks as the start text, using the end operation and
            // its instance.
            if (nextOpConnection.EndOperationInstance != null)
            {
                if (nextOpConnection.EndOperation.IsValid)
                {
                    if (nextOpConnection.EndOperationInstance.PrimaryResource.IsValid)
                    {
                        var displayValue = string.Format(CultureInfo.CurrentCulture, Resources.OperationConnectionFormat,
                            FactoryObjects.Count > 1 ? Resources.Resource_Property_Varies : nextOpConnection.EndOperation.Use(r => r.DisplayName),
                            FactoryObjects.Count > 1 ? Resources.Resource_Property_Varies :
                                nextOpConnection.EndOperationInstance.PrimaryResource.Use(r => r.DisplayName));

                        var dataOperationEnd = new SinglePropertyNameValue(Resources.OperationConnectionEnd,
                                                                           displayValue,
                                                                           true, string.Empty)
                        {
                            Tooltip = Resources.OperationEndTooltip
                        };
                        dataOperationEnd.PropertyDataVM = this;
                        connectionCategory.Properties.Add(dataOperationEnd);
                    }
                }
            }

            // Overwritten by TransportationTypeVaries; the values here only satisfy definite
            // assignment.
            var travelSpeedUnit = Speed.InternalUnit;
            var costRateUnit = CostRate.InternalUnit;
            var loadTimeUnit = Time.InternalUnit;
            var unloadTimeUnit = Time.InternalUnit;

            // Transportation       Quote from properties category
            int? index;
            List<string> transportationTypes;
            // The return value is unused because Varies, when present, is already the selected
            // entry.
            TransportationTypeVaries(out index, out transportationTypes,
                                     out travelSpeedUnit, out costRateUnit,
                                     out loadTimeUnit, out unloadTimeUnit);
            PropertyNameValue dataOperationType =
                new CollectionPropertyNameValues(Resources.TransportationType,
                                                 index.HasValue ? index.Value : 0, transportationTypes)
                { Tooltip = Resources.TransportationTypeTooltip };
            // All connection rows report to OnOperationConnectionPropertyDataChanged rather than
            // OnPropertyDataChanged.
            dataOperationType.PropertyChanged += OnOperationConnectionPropertyDataChanged;
            connectionCategory.Properties.Add(dataOperationType);

            // Speed       Quote from properties category
            double? value;
            // Travel speed is shown in the speed unit and is the only connection value built
            // without hours per day.
            if (OperationConnectionPropertyVaries(Resources.TravelSpeed, out value))
            {
                dataOperationType = new SinglePropertyNameValue(Resources.TravelSpeed, travelSpeedUnit.ToDisplayString(),
                    Resources.Resource_Property_Varies, false)
                {
                    Tooltip = Resources.TravelSpeedTooltip,
                    InternalDataValue = Resources.Resource_Property_Varies
                };
            }
            else
            {
                dataOperationType = new SinglePropertyNameValue(Resources.TravelSpeed, value.Value,
                    travelSpeedUnit, false)
                {
                    Tooltip = Resources.TravelSpeedTooltip
                };
            }
            dataOperationType.PropertyDataVM = this;
            // Speed must be strictly positive, while cost rate and the two times accept zero.
            dataOperationType.PropertyValueValidator = PropertyValidators.PositiveDoubleValidator;
            dataOperationType.PropertyChanged += OnOperationConnectionPropertyDataChanged;
            connectionCategory.Properties.Add(dataOperationType);

            // Cost rate and the time rows below convert through hours per day.
            double hoursPerDay = FactoryDocument.ResourcePreferences.HoursPerDay;
            if (OperationConnectionPropertyVaries(Resources.CostRate, out value))
            {
                dataOperationType = new SinglePropertyNameValue(Resources.CostRate, costRateUnit.ToDisplayString(),
                    Resources.Resource_Property_Varies, false)
                {
                    Tooltip = Resources.CostRateTooltip,
                    InternalDataValue = Resources.Resource_Property_Varies
                };
            }
            else
            {
                dataOperationType = new SinglePropertyNameValue(Resources.CostRate, value.Value,
                    costRateUnit, hoursPerDay, false)
                {
                    Tooltip = Resources.CostRateTooltip
                };
            }
            dataOperationType.PropertyDataVM = this;
            dataOperationType.PropertyValueValidator = PropertyValidators.NonNegativeDoubleValidator;
            dataOperationType.PropertyChanged += OnOperationConnectionPropertyDataChanged;
            connectionCategory.Properties.Add(dataOperationType);

            // Load time follows the same pattern with its own unit from the transportation
            // defaults.
            if (OperationConnectionPropertyVaries(Resources.LoadTime, out value))
            {
                dataOperationType = new SinglePropertyNameValue(Resources.LoadTime, loadTimeUnit.ToDisplayString(),
                    Resources.Resource_Property_Varies, false)
                {
                    Tooltip = Resources.LoadTimeTooltip,
                    InternalDataValue = Resources.Resource_Property_Varies
                };
            }
            else
            {
                dataOperationType = new SinglePropertyNameValue(Resources.LoadTime, value.Value,
                    loadTimeUnit, hoursPerDay, false)
                {
                    Tooltip = Resources.LoadTimeTooltip
                };
            }
            dataOperationType.PropertyDataVM = this;
            dataOperationType.PropertyValueValidator = PropertyValidators.NonNegativeDoubleValidator;
            dataOperationType.PropertyChanged += OnOperationConnectionPropertyDataChanged;
            connectionCategory.Properties.Add(dataOperationType);

            // Unload time follows the same pattern.
            if (OperationConnectionPropertyVaries(Resources.UnloadTime, out value))
            {
                dataOperationType = new SinglePropertyNameValue(Resources.UnloadTime, unloadTimeUnit.ToDisplayString(),
                    Resources.Resource_Property_Varies, false)
                {
                    Tooltip = Resources.UnloadTimeTooltip,
                    InternalDataValue = Resources.Resource_Property_Varies
                };
            }
            else
            {
                dataOperationType = new SinglePropertyNameValue(Resources.UnloadTime, value.Value,
                    unloadTimeUnit, hoursPerDay, false)
                {
                    Tooltip = Resources.UnloadTimeTooltip
                };
            }
            dataOperationType.PropertyDataVM = this;
            dataOperationType.PropertyValueValidator = PropertyValidators.NonNegativeDoubleValidator;
            dataOperationType.PropertyChanged += OnOperationConnectionPropertyDataChanged;
            connectionCategory.Properties.Add(dataOperationType);


            // Directionality       Quote from properties category
            DirectionalitiesVaries(out index, out transportationTypes);
            var dataDirectionality = new CollectionPropertyNameValues(Resources.Directionality, index.Value, transportationTypes)
            { Tooltip = Resources.DirectionalityTooltip };
            dataDirectionality.PropertyDataVM = this;
            dataDirectionality.PropertyChanged += OnOperationConnectionPropertyDataChanged;
            connectionCategory.Properties.Add(dataDirectionality);

            // Flow Type        Quote from properties category
            ContinuiousVaries(out index, out transportationTypes);
            var dataFlowtype = new CollectionPropertyNameValues(Resources.Flow_Type, index.Value, transportationTypes)
            { Tooltip = Resources.FlowTypeTooltip };
            dataFlowtype.PropertyDataVM = this;
            dataFlowtype.PropertyChanged += OnOperationConnectionPropertyDataChanged;
            connectionCategory.Properties.Add(dataFlowtype);
        }

        /// <summary>
        /// Forwards option unit changes to the base handler.
        /// </summary>
        void OnFactoryOptionUnitChangeSubmitted(object sender, FactoryOptionUnitChangeSubmittedArgs e)
        {
            base.OnPropertyUnitChanged(e);
        }

        /// <summary>
        /// Applies a transportation type and all of its default values to the next connection of
        /// every selected instance, converting each stored default to internal units, then
        /// refreshes the palette so the rows show the new values.
        /// </summary>
        private void SetConnectionPropertyValueFromTransportationDefaults(Transportation transportationDefaults)
        {
            double hoursPerDay = FactoryDocument.ResourcePreferences.HoursPerDay;
            foreach (var instance in FactoryObjects)
            {
                var operInst = (OperationInstance)instance;
                var nextOperConn = operInst.NextOperation;

                nextOperConn.TransportationType = transportationDefaults.TransportationID;
                // Cost rate is converted from the whole stored default, while the times and speed
                // pass value and unit separately.
                nextOperConn.CostRate = PropertyUnitConverter.ConvertToInternalValue(
                                            transportationDefaults.TransportationProps.MaterialCostRate, hoursPerDay);
                nextOperConn.IsBidirectional = transportationDefaults.TransportationProps.IsBidirectional;
                nextOperConn.IsContinuous = transportationDefaults.TransportationProps.IsContinuous;

                nextOperConn.LoadTime = PropertyUnitConverter.ConvertToInternalValue(
                                            transportationDefaults.TransportationProps.LoadTime.Value,
                                            transportationDefaults.TransportationProps.LoadTime.Unit, hoursPerDay);
                nextOperConn.UnloadTime = PropertyUnitConverter.ConvertToInternalValue(
                                            transportationDefaults.TransportationProps.UnloadTime.Value,
                                            transportationDefaults.TransportationProps.UnloadTime.Unit, hoursPerDay);
                // Speed conversion takes no hours-per-day argument.
                nextOperConn.Speed = PropertyUnitConverter.ConvertToInternalValue(
                                            transportationDefaults.TransportationProps.MaterialTravelSpeed.Value,
                                            transportationDefaults.TransportationProps.MaterialTravelSpeed.Unit);
            }

            // Refreshes only when the palette is visible.
            RefreshPropertyPallette();
        }

        /// <summary>
        /// Writes one numeric internal value to the next connection of every selected instance; an
        /// unknown property name writes nothing.
        /// </summary>
        private void SetOperationConnectionProperty(string property, double internalValue)
        {
            foreach (var instance in FactoryObjects)
            {
                var operInst = (OperationInstance)instance;
                var nextOperConn = operInst.NextOperation;

                if (property == Resources.TravelSpeed)
                {
                    nextOperConn.Speed = internalValue;
                }
                else if (property == Resources.CostRate)
                {
                    nextOperConn.CostRate = internalValue;
                }
                else if (property == Resources.LoadTime)
                {
                    nextOperConn.LoadTime = internalValue;
                }
                else if (property == Resources.UnloadTime)
                {
                    nextOperConn.UnloadTime = internalValue;
                }
            }
        }

        /// <summary>
        /// Writes a boolean to every selected connection: directionality sets IsBidirectional, flow
        /// type sets IsContinuous, and any other name writes nothing.
        /// </summary>
        private void SetOperationConnectionProperty(string property, bool value)
        {
            foreach (var instance in FactoryObjects)
            {
                var operInst = (OperationInstance)instance;
                var nextOperConn = operInst.NextOperation;

                if (property == Resources.Directionality)
                {
                    nextOperConn.IsBidirectional = value;
                }
                else if (property == Resources.Flow_Type)
                {
                    nextOperConn.IsContinuous = value;
                }
            }
        }

        /// <summary>
        /// Applies an edit from a connection row. Under a document lock and one transaction, it
        /// sets defaults for a new transportation type, sets a boolean for directionality or flow
        /// type, or parses, converts and writes a numeric value. It then commits and runs analysis
        /// if something was written.
        /// </summary>
        private void OnOperationConnectionPropertyDataChanged(
            object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var propertyData = sender as PropertyNameValue;
            // Notifications caused by unit changes, or for properties other than the value or its
            // index, are ignored.
            if (!NeedProcessPropertyDataChanged(propertyData, e))
            {
                return;
            }

            bool analysisDataChanged = false;
            // Model writes need the document lock, and the database transaction groups every
            // connection's change into one commit.
            Autodesk.AutoCAD.ApplicationServices.Document doc = FactoryDocument.NativeDocument;
            double hoursPerDay = FactoryDocument.ResourcePreferences.HoursPerDay;
            using (doc.LockDocument("FACT_OnPropertyDataChanged"))
            {
                using (var trans = doc.Database.TransactionManager.StartTransaction())
                {
                    // The three drop-down rows are handled by index; the numeric rows are handled
                    // by parsing text.
                    if (propertyData.DisplayName == Resources.TransportationType
                        || propertyData.DisplayName == Resources.Directionality
                        || propertyData.DisplayName == Resources.Flow_Type)
                    {
                        var cpropertyData = (CollectionPropertyNameValues)propertyData;
                        
                        if (propertyData.DisplayName == Resources.TransportationType)
                        {
                            // The index equal to the transportation count is the appended Varies
                            // entry, and a negative index means nothing is selected; both leave
                            // the model unchanged. Returning inside the using blocks disposes the
                            // transaction without Commit, which aborts it in AutoCAD.
                            if (cpropertyData.DataValueIndex < 0
                                || cpropertyData.DataValueIndex == FactoryDocument.OperationPreferences.Transportations.Count)
                            {
                                // varies selected skip it
                                return;
                            }

                            // The index maps straight to the preferences because the list was
                            // built from them in the same order.
                            var transportDefaults = FactoryDocument.OperationPreferences.Transportations[cpropertyData.DataValueIndex];
                            SetConnectionPropertyValueFromTransportationDefaults(transportDefaults);
                            analysisDataChanged = true;
                        }
                        else
                        {
                            // Indices 0 and 1 are the two real entries; 2 is Varies and is
                            // skipped.
                            if (cpropertyData.DataValueIndex < 0 || cpropertyData.DataValueIndex > 1)
                            {
                                // varies selected skip it
                                return;
                            }

                            // Index 0 means true: bidirectional for directionality and continuous
                            // for flow type.
                            SetOperationConnectionProperty(propertyData.DisplayName, 
                                                            cpropertyData.DataValueIndex == 0 ? true : false);
                            analysisDataChanged = true;
                        }
                    }
                    else if (propertyData.DisplayName == Resources.TravelSpeed)
                    {
                        // ProcessPropertyValueChange receives the parser and a callback; the
                        // callback is what converts, stores and writes the value, and the flag is
                        // set only if it runs.
                        this.ProcessPropertyValueChange(propertyData, double.Parse, travelSpeed =>
                        {
                            // The unit is read from the row text, so a value typed after a unit
                            // change is read in the unit shown.
                            SpeedUnit travelSpeedUnit = propertyData.Unit.GetSpeedUnitEnum();
                            double travelSpeedInternalValue =
                                PropertyUnitConverter.ConvertToInternalValue(travelSpeed, travelSpeedUnit);

                            // InternalDataValue keeps the internal value as text in the current
                            // culture, the format used when the rows were built.
                            propertyData.InternalDataValue = travelSpeedInternalValue.ToString(CultureInfo.CurrentCulture);

                            SetOperationConnectionProperty(Resources.TravelSpeed, travelSpeedInternalValue);

                            analysisDataChanged = true;
                        });
                    }
                    else if (propertyData.DisplayName == Resources.CostRate)
                    {
                        this.ProcessPropertyValueChange(propertyData, double.Parse, costRate =>
                        {
                            // Cost rate conversion uses hours per day.
                            CostRateUnit costRateUnit = propertyData.Unit.GetCostRateUnitEnum();
                            double costRateInternalValue =
                                PropertyUnitConverter.ConvertToInternalValue(costRate, costRateUnit, hoursPerDay);

                            propertyData.InternalDataValue = costRateInternalValue.ToString(CultureInfo.CurrentCulture);

                            SetOperationConnectionProperty(Resources.CostRate, costRateInternalValue);
                            analysisDataChanged = true;
                        });
                    }
                    else if (propertyData.DisplayName == Resources.LoadTime)
                    {
                        this.ProcessPropertyValueChange(propertyData, double.Parse, loadTime =>
                        {
                            // Load and unload times convert from the row's time unit using hours
                            // per day.
                            TimeUnit loadTimeUnit = propertyData.Unit.GetTimeUnitEnum();
                            double loadTimeInternalValue =
                                PropertyUnitConverter.ConvertToInternalValue(loadTime, loadTimeUnit, hoursPerDay);

                            propertyData.InternalDataValue = loadTimeInternalValue.ToString(CultureInfo.CurrentCulture);

                            SetOperationConnectionProperty(Resources.LoadTime, loadTimeInternalValue);
                            analysisDataChanged = true;
                        });
                    }
                    else if (propertyData.DisplayName == Resources.UnloadTime)
                    {
                        this.ProcessPropertyValueChange(propertyData, double.Parse, unloadTime =>
                        {
                            TimeUnit unloadTimeUnit = propertyData.Unit.GetTimeUnitEnum();
                            double unloadTimeInternalValue =
                                PropertyUnitConverter.ConvertToInternalValue(unloadTime, unloadTimeUnit, hoursPerDay);

                            propertyData.InternalDataValue = unloadTimeInternalValue.ToString(CultureInfo.CurrentCulture);

                            SetOperationConnectionProperty(Resources.UnloadTime, unloadTimeInternalValue);
                            analysisDataChanged = true;
                        });
                    }

                    // Commit is reached for every handled row, and also for a display name no
                    // branch matches, in which case nothing was written.
                    trans.Commit();
                }
            }

            // Analysis runs after the commit and after the lock is released.
            if (analysisDataChanged)
            {
                AnalyzeOnPropertyChanged();
            }
        }

        /// <summary>
        /// Asks the resource property palette to rebuild from the native document, only when its
        /// palette set exists and is visible.
        /// </summary>
        private void RefreshPropertyPallette()
        {
            ResourcePropertyPalette opPropPalette =
                        PaletteContainer.GetPaletteSet<ResourcePropertyPalette>();
            if (opPropPalette.PaletteSet != null && opPropPalette.PaletteSet.Visible)
            {
                opPropPalette.Refresh(FactoryDocument.NativeDocument);
            }
        }

        /// <summary>
        /// Applies an operation type and its default processing and setup times, converted to
        /// internal units, to every selected instance, then refreshes the palette.
        /// </summary>
        private void SetOperationPropertyValueFromOperationDefaults(Operation operationDefaults)
        {
            double hoursPerDay = FactoryDocument.ResourcePreferences.HoursPerDay;
            foreach (var instance in FactoryObjects)
            {
                var operInst = (OperationInstance)instance;

                operInst.OperationType = operationDefaults.OperationID;
                operInst.ProcessingTime = PropertyUnitConverter.ConvertToInternalValue(
                                            operationDefaults.OperationProps.ProcessingTime.Value,
                                            operationDefaults.OperationProps.ProcessingTime.Unit, hoursPerDay);
                operInst.SetupTime = PropertyUnitConverter.ConvertToInternalValue(
                                            operationDefaults.OperationProps.SetupTime.Value,
                                            operationDefaults.OperationProps.SetupTime.Unit, hoursPerDay);
            }

            RefreshPropertyPallette();
        }

        /// <summary>
        /// Writes one internal value to every selected instance. For desired production rate the
        /// unit picks the field: units per day writes the per-day field and any other unit writes
        /// the per-minute field.
        /// </summary>
        private void SetOperationInstanceProperty(string property, double internalValue,
                                                        CostRateUnit propertyDataUnit = CostRateUnit.UnitsPerDay)
        {
            foreach (var instance in FactoryObjects)
            {
                var operInst = (OperationInstance)instance;

                if (property == Resources.DesiredProductionRate)
                {
                    if (propertyDataUnit == CostRateUnit.UnitsPerDay)
                    {
                        operInst.DesiredProductionRateUnitPerDay = internalValue;
                    }
                    else
                    {
                        operInst.DesiredProductionRateUnitPerMin = internalValue;
                    }
                }
                else if (property == Resources.ProcessingTime)
                {
                    operInst.ProcessingTime = internalValue;
                }
                else if (property == Resources.SetupTime)
                {
                    operInst.SetupTime = internalValue;
                }
            }
        }

        /// <summary>
        /// Sets the input product quantity on each selected instance through its object id opened
        /// for write, inside the caller's transaction.
        /// </summary>
        private void SetProductQuantity(double quantity)
        {
            foreach (var instance in FactoryObjects)
            {
                ((OperationInstance)instance).ObjectId.UseForWrite<Autodesk.Factory.AutoCAD.Models.Operation, double>(operation =>
                    operation.InputProduct.Quantity = quantity);
            }
        }

        /// <summary>
        /// Same as SetProductQuantity, for the input product batch size.
        /// </summary>
        private void SetProductBatchSize(int batchSize)
        {
            foreach (var instance in FactoryObjects)
            {
                ((OperationInstance)instance).ObjectId.UseForWrite<Autodesk.Factory.AutoCAD.Models.Operation, int>(r =>
                    r.InputProduct.BatchSize = batchSize);
            }
        }

        /// <summary>
        /// Applies an edit from an operation or job row under a document lock and one transaction,
        /// then runs analysis if a value was written. Operation type copies the chosen type's
        /// defaults; the numeric rows parse the text, convert where needed and write to every
        /// selected instance.
        /// </summary>
        private void OnPropertyDataChanged(
            object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var propertyData = sender as PropertyNameValue;
            if (!NeedProcessPropertyDataChanged(propertyData, e))
            {
                return;
            }

            bool analysisDataChanged = false;
            Autodesk.AutoCAD.ApplicationServices.Document doc = FactoryDocument.NativeDocument;
            double hoursPerDay = FactoryDocument.ResourcePreferences.HoursPerDay;
            using (doc.LockDocument("FACT_OnPropertyDataChanged"))
            {
                using (var trans = doc.Database.TransactionManager.StartTransaction())
                {
                    if (propertyData.DisplayName == Resources.OperationType)
                    {
                        var cpropertyData = (CollectionPropertyNameValues)propertyData;
                        // An index equal to the operation count is the appended Varies entry; a
                        // negative index means nothing is selected. Both return before Commit, so
                        // the transaction is aborted when disposed.
                        if (cpropertyData.DataValueIndex < 0 
                            || cpropertyData.DataValueIndex == FactoryDocument.OperationPreferences.Operations.Count)
                        {
                            // varies selected skip it
                            return;
                        }

                        // The index maps straight to the preference list because the drop-down was
                        // built from it in the same order.
                        var operationDefaults = FactoryDocument.OperationPreferences.Operations[cpropertyData.DataValueIndex];
                        this.SetOperationPropertyValueFromOperationDefaults(operationDefaults);
                        analysisDataChanged = true;
                    }
                    else if (propertyData.DisplayName == Resources.ProcessingTime)
                    {
                        // The processing time text is parsed with double.Parse, converted from the
                        // row's time unit using hours per day and written to every instance.
                        this.ProcessPropertyValueChange(propertyData, double.Parse, processingTime =>
                        {
                            TimeUnit processingTimeUnit = propertyData.Unit.GetTimeUnitEnum();
                            double processingTimeInternalValue =
                                PropertyUnitConverter.ConvertToInternalValue(processingTime, processingTimeUnit, hoursPerDay);

                            propertyData.InternalDataValue = processingTimeInternalValue.ToString(CultureInfo.CurrentCulture);

                            SetOperationInstanceProperty(Resources.ProcessingTime, processingTimeInternalValue);

                            analysisDataChanged = true;
                        });
                    }
                    else if (propertyData.DisplayName == Resources.SetupTime)
                    {
                        // Setup time follows the same path as processing time.
                        this.ProcessPropertyValueChange(propertyData, double.Parse, setupTime =>
                        {
                            TimeUnit setupTimeUnit = propertyData.Unit.GetTimeUnitEnum();
                            double setupTimeInternalValue =
                                PropertyUnitConverter.ConvertToInternalValue(setupTime, setupTimeUnit, hoursPerDay);

                            propertyData.InternalDataValue = setupTimeInternalValue.ToString(CultureInfo.CurrentCulture);

                            SetOperationInstanceProperty(Resources.SetupTime, setupTimeInternalValue);
                            analysisDataChanged = true;
                        });
                    }
                    else if (propertyData.DisplayName == Resources.PartQuantity)
                    {
                        // Quantity is stored as typed, with no unit conversion.
                        this.ProcessPropertyValueChange(propertyData, double.Parse, quantity =>
                        {
                            propertyData.InternalDataValue = quantity.ToString(CultureInfo.CurrentCulture);

                            SetProductQuantity(quantity);
                            analysisDataChanged = true;
                        });
                    }
                    else if (propertyData.DisplayName == Resources.BatchSize)
                    {
                        // Batch size is parsed with int.Parse, in line with the positive integer
                        // validator on the row.
                        this.ProcessPropertyValueChange(propertyData, int.Parse, batchSize =>
                        {
                            propertyData.InternalDataValue = batchSize.ToString(CultureInfo.CurrentCulture);

                            SetProductBatchSize(batchSize);
                            analysisDataChanged = true;
                        });
                    }
                    else if (propertyData.DisplayName == Resources.DesiredProductionRate)
                    {

                        // The unit is read from the row before parsing, so the callback uses the
                        // unit shown when the edit was made.
                        CostRateUnit sPropertyDataUnit = propertyData.Unit.GetCostRateUnitEnum();
                        this.ProcessPropertyValueChange(propertyData, double.Parse, desiredProductionRate =>
                        {
                            double desiredProductionRateValue = 0.0;

                            // Per-day values are stored unchanged; any other unit is converted to
                            // the internal value using hours per day. Both are then written
                            // through SetOperationInstanceProperty, which picks the field by unit.
                            if (sPropertyDataUnit == CostRateUnit.UnitsPerDay)
                            {
                                desiredProductionRateValue = desiredProductionRate;
                            }
                            else
                            {
                                desiredProductionRateValue =
                                    PropertyUnitConverter.ConvertToInternalValue(desiredProductionRate, sPropertyDataUnit, hoursPerDay);
                            }

                            SetOperationInstanceProperty(Resources.DesiredProductionRate, desiredProductionRateValue,
                                                            sPropertyDataUnit);

                            // InternalDataValue is set after the model write, here holding the
                            // per-day value or the converted internal value.
                            propertyData.InternalDataValue = desiredProductionRateValue.ToString(CultureInfo.CurrentCulture);
                            analysisDataChanged = true;
                        });
                    }

                    trans.Commit();
                }
            }

            if (analysisDataChanged)
            {
                AnalyzeOnPropertyChanged();
            }
        }

        /// <summary>
        /// Filters PropertyChanged notifications down to real user edits: both arguments must be
        /// non-null, the change must not come from a unit change, and the property must be
        /// DataValue or DataValueIndex. Notifications for any other property name return false.
        /// </summary>
        private bool NeedProcessPropertyDataChanged(PropertyNameValue propertyData,
            System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (propertyData == null || args == null)
            {
                return false;
            }

            if (propertyData.PropertyChangingCausedByUnitChange)
            {
                return false;
            }

            // These two names are the only notifications that carry a new value; DataValue is used
            // by text rows and DataValueIndex by drop-down rows.
            if (args.PropertyName != "DataValue"
                && args.PropertyName != "DataValueIndex")
            {
                return false;
            }

            return true;
        }
    }
}
