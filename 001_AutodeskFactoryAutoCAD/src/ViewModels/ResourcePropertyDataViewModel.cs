/*
 * Builds the property-panel view model for one or more selected resource instances. It shows an
 * identifier entry in the general category, plus an options category with setup cost rate,
 * processing cost rate, percent uptime and energy consumption rate. Each numeric entry shows
 * either the shared value or the "varies" text; PropertyVaries decides which by comparing the
 * values that GetPropertyValue reads. Every edit goes through propertyChanged, which filters the
 * event, locks the native document, runs the entry's write inside a transaction, commits it, and
 * then calls AnalyzeOnPropertyChanged. Advise subscribes to the unit-change and container events,
 * and UnAdvise or an erase in the resource container removes those subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.Runtime.Preferences;
using Autodesk.Factory.Core.Utilities;
using Autodesk.Factory.Models;
using Autodesk.Factory.Models.API;
using Properties = Autodesk.Factory.AutoCAD.Addin.Properties;

namespace Autodesk.Factory.AutoCAD.ViewModels
{
    /// <summary>
    /// Works on the inherited FactoryObjects selection and Categories list, and casts each selected
    /// object to ResourceInstance when reading or writing rate values.
    /// </summary>
    internal class ResourcePropertyDataViewModel : PropertyDataViewModel
    {
        public ResourcePropertyDataViewModel(IEnumerable<FactoryObject> editObjects, FactoryDocument factoryDocument)
            : base(editObjects, factoryDocument)
        {
            // Runs after the base constructor, so FactoryObjects and FactoryDocument are already
            // set when the entries are built.
            InitPropertyData();
        }

        private void InitPropertyData()
        {
            SetObjectName();
            SecondaryName = string.Empty;

            InitCommonPropertyData(false);

            // The options category is added to Categories before it is filled, and entries appear
            // in call order: setup, processing, uptime, energy.
            var optionsCategory = new PropertyCategoryViewModel(null);
            Categories.Add(optionsCategory);

            // The identifier entry goes into the inherited general category instead of the options
            // category.
            CreateIdentifierProperty(GeneralCategory);
            CreateSetupCostRateProperty(optionsCategory);
            CreateProcessingCostRateProperty(optionsCategory);
            CreatePercentUptimeProperty(optionsCategory);
            CreateEnergyConsumptionRateProperty(optionsCategory);
        }

        protected override void Advise()
        {
            base.Advise();

            // The handlers added here must be removed in UnAdvise with the same delegates, or they
            // stay attached to the document.
            FactoryDocument.FactoryOptionUnitChangeSubmitted += OnFactoryOptionUnitChangeSubmitted;
            FactoryDocument.ResourceService.FactoryModel.ModelsContainer.ResourceInstanceContainerModified += ModelsContainer_ResourceInstanceContainerModified;
        }

        protected override void UnAdvise()
        {
            base.UnAdvise();

            // Also removed by ModelsContainer_ResourceInstanceContainerModified on erase, so
            // removal may run twice; removing a handler that is already gone does nothing for a C#
            // event.
            FactoryDocument.FactoryOptionUnitChangeSubmitted -= OnFactoryOptionUnitChangeSubmitted;
            FactoryDocument.ResourceService.FactoryModel.ModelsContainer.ResourceInstanceContainerModified -= ModelsContainer_ResourceInstanceContainerModified;
        }

        protected override void OnFactoryObjectRenamed(ObjectModifiedEventArgs<FactoryObject> e)
        {
            base.OnFactoryObjectRenamed(e);

            // The as cast yields null when the Resources tab model is another type, and then no
            // undo record is made for the rename.
            var resourceBrowserVM = FactoryDocument.GetBrowserViewModel(ResourceBrowserPalette.ResourceBrowserTab.Resources) as FactoryDocumentBrowserViewModel;

            if (resourceBrowserVM != null)
            {
                resourceBrowserVM.RecordChangeForUndo(e.ChangeCode);
            }
        }

        /// <summary>
        /// Picks the field by comparing the display label with resource strings, so the labels
        /// passed in must be exactly these. Any other label returns 0.
        /// </summary>
        private double GetPropertyValue(ResourceInstance resourceInstance, string property)
        {
            if (property == Properties.Resources.SetupCostRate)
            {
                return resourceInstance.SetupCostRate;
            }
            if (property == Properties.Resources.ProcessingCostRate)
            {
                return resourceInstance.ProcessingCostRate;
            }
            if (property == Properties.Resources.Options_PercentUptime)
            {
                return resourceInstance.PercentUptime;
            }
            if (property == Properties.Resources.Options_EnergyConsumptionCostRate)
            {
                return resourceInstance.EnergyConsumptionRate;
            }
            return 0;
        }

        /// <summary>
        /// Reports whether the selected objects disagree on a property, and gives the first
        /// object's value through value. For example, values 5, 5, 7 set value to 5 and return true
        /// at the third object; values 5, 5 return false with value 5. With no objects, value stays
        /// null and false is returned.
        /// </summary>
        private bool PropertyVaries(string property, out double? value)
        {
            value = null;
            foreach (var editObject in FactoryObjects)
            {
                ResourceInstance resourceInstance = editObject as ResourceInstance;
                double tempValue = GetPropertyValue(resourceInstance, property);
                // Comparison uses exact double equality, so values such as 0.1+0.2 and 0.3 count
                // as different.
                if (value == null)
                {
                    value = tempValue;
                }
                else if (tempValue != value)
                {
                    return true;
                }
            }
            return false;
        }

        private void CreateSetupCostRateProperty(PropertyCategoryViewModel category)
        {
            SinglePropertyNameValue prop;
            double? costRateValue;
            // When the values differ, the entry shows the unit text with the "varies" text, and
            // InternalDataValue holds the same text because no single number exists.
            if (PropertyVaries(Properties.Resources.SetupCostRate, out costRateValue))
            {
                prop = new SinglePropertyNameValue(Properties.Resources.SetupCostRate, FactoryDocument.ResourcePreferences.SetupCostRate.Unit.ToDisplayString(),
                        Properties.Resources.Resource_Property_Varies, isReadOnly: false)
                {
                    Tooltip = Properties.Resources.SetupCostRateTooltip,
                    InternalDataValue = Properties.Resources.Resource_Property_Varies,
                };
            }
            else
            {
                var hoursPerDay = FactoryDocument.ResourcePreferences.HoursPerDay;
                // Gets the same hours-per-day preference that the edit handler later uses to
                // convert the entered value back to the internal one.
                prop = new SinglePropertyNameValue(Properties.Resources.SetupCostRate, (double)costRateValue, FactoryDocument.ResourcePreferences.SetupCostRate.Unit,
                    hoursPerDay, isReadOnly: false)
                {
                    Tooltip = Properties.Resources.SetupCostRateTooltip
                };
            }
            prop.PropertyDataVM = this;
            prop.PropertyValueValidator = PropertyValidators.NonNegativeDoubleValidator;
            // The handler captures prop. Its dataValue argument is not used, because
            // ProcessPropertyValueChange parses the value from prop itself with double.Parse.
            prop.PropertyChanged += (sender, e) => propertyChanged(sender, e, dataValue =>
            {
                ProcessPropertyValueChange<double>(prop, double.Parse, setupCostRate =>
                {
                    // The unit is read from prop when the edit happens, so a unit switch made
                    // after this entry was created is respected.
                    CostRateUnit displayUnit = FactoryUnits.GetCostRateUnitEnum(prop.Unit);
                    double hoursPerDay = FactoryDocument.ResourcePreferences.HoursPerDay;
                    double value = PropertyUnitConverter.ConvertToInternalValue(setupCostRate, displayUnit, hoursPerDay);
                    // Stored in the current culture, which matches the default culture of the
                    // double.Parse call above.
                    prop.InternalDataValue = value.ToString(CultureInfo.CurrentCulture);
                    // Every selected object gets the same value, so a "varies" selection becomes
                    // one shared value after an edit.
                    foreach (var editObject in FactoryObjects)
                    {
                        ((ResourceInstance)editObject).SetupCostRate = value;
                    }
                });
            });

            category.Properties.Add(prop);
        }

        private void CreateProcessingCostRateProperty(PropertyCategoryViewModel category)
        {
            SinglePropertyNameValue prop;
            double? costRateValue;
            // Same pattern as the setup cost rate, but for the processing cost rate field and its
            // preference unit.
            if (PropertyVaries(Properties.Resources.ProcessingCostRate, out costRateValue))
            {
                prop = new SinglePropertyNameValue(Properties.Resources.ProcessingCostRate, FactoryDocument.ResourcePreferences.ProcessingCostRate.Unit.ToDisplayString(),
                        Properties.Resources.Resource_Property_Varies, isReadOnly: false)
                {
                    Tooltip = Properties.Resources.ProcessCostRateTooltip,
                    InternalDataValue = Properties.Resources.Resource_Property_Varies
                };
            }
            else
            {
                var hoursPerDay = FactoryDocument.ResourcePreferences.HoursPerDay;
                prop = new SinglePropertyNameValue(Properties.Resources.ProcessingCostRate, (double)costRateValue, FactoryDocument.ResourcePreferences.ProcessingCostRate.Unit,
                    hoursPerDay, isReadOnly: false)
                {
                    Tooltip = Properties.Resources.ProcessCostRateTooltip
                };
            }
            prop.PropertyDataVM = this;
            prop.PropertyValueValidator = PropertyValidators.NonNegativeDoubleValidator;
            prop.PropertyChanged += (sender, e) => propertyChanged(sender, e, dataValue =>
            {
                ProcessPropertyValueChange<double>(prop, double.Parse, processingCostRate =>
                {
                    CostRateUnit displayUnit = FactoryUnits.GetCostRateUnitEnum(prop.Unit);
                    double hoursPerDay = FactoryDocument.ResourcePreferences.HoursPerDay;
                    // Converted with the current hours per day, as in the setup cost rate handler.
                    double value = PropertyUnitConverter.ConvertToInternalValue(processingCostRate, displayUnit, hoursPerDay);
                    prop.InternalDataValue = value.ToString(CultureInfo.CurrentCulture);
                    foreach (var editObject in FactoryObjects)
                    {
                        ((ResourceInstance)editObject).ProcessingCostRate = value;
                    }
                });
            });

            category.Properties.Add(prop);
        }

        private void CreateEnergyConsumptionRateProperty(PropertyCategoryViewModel category)
        {
            SinglePropertyNameValue prop;
            double? costRateValue;
            // Same pattern as the cost rates.
            if (PropertyVaries(Properties.Resources.Options_EnergyConsumptionCostRate, out costRateValue))
            {
                prop = new SinglePropertyNameValue(Properties.Resources.Options_EnergyConsumptionCostRate, FactoryDocument.ResourcePreferences.EnergyConsumptionCostRate.Unit.ToDisplayString(),
                        Properties.Resources.Resource_Property_Varies, isReadOnly: false)
                {
                    Tooltip = Properties.Resources.EnergyConsumptionCostRateTooltip,
                    InternalDataValue = Properties.Resources.Resource_Property_Varies
                };
            }
            else
            {
                // Unlike the cost rates, this constructor takes the preference object itself and
                // no hours-per-day value.
                prop = new SinglePropertyNameValue(Properties.Resources.Options_EnergyConsumptionCostRate,
                    (double)costRateValue, FactoryDocument.ResourcePreferences.EnergyConsumptionCostRate, isReadOnly: false)
                {
                    Tooltip = Properties.Resources.EnergyConsumptionCostRateTooltip
                };
            }
            prop.PropertyDataVM = this;
            prop.PropertyValueValidator = PropertyValidators.NonNegativeDoubleValidator;

            prop.PropertyChanged += (sender, e) => propertyChanged(sender, e, dataValue =>
            {
                ProcessPropertyValueChange<double>(prop, double.Parse, energyConsumptionCostRate =>
                {
                    EnergyConsumptionRateUnit displayUnit = FactoryUnits.GetEnergyConsumptionRateUnitEnum(prop.Unit);
                    // The conversion has no hours-per-day factor, matching the constructor above.
                    double value = PropertyUnitConverter.ConvertToInternalValue(energyConsumptionCostRate, displayUnit);
                    prop.InternalDataValue = value.ToString(CultureInfo.CurrentCulture);
                    foreach (var editObject in FactoryObjects)
                    {
                        ((ResourceInstance)editObject).EnergyConsumptionRate = value;
                    }
                });
            });

            category.Properties.Add(prop);
        }

        private void CreateIdentifierProperty(PropertyCategoryViewModel category)
        {
            var modelsContainer = FactoryDocument.ResourceService.FactoryModel.ModelsContainer;
            // Only the first selected object supplies the identifier, the ObjectId passed to the
            // validator, and the target of the write.
            var resourceInstance = FactoryObjects.ElementAt(0) as ResourceInstance;
            // With more than one object selected the text is "varies", and the boolean passed to
            // the constructor is true exactly in that case.
            string val = FactoryObjects.Count > 1 ? Properties.Resources.Resource_Property_Varies : resourceInstance.Identifier;
            var prop = new SinglePropertyNameValue(Properties.Resources.Identifier, val, FactoryObjects.Count > 1, "")
            {
                Tooltip = Properties.Resources.ResourceIdTooltip
            };
            prop.PropertyDataVM = this;
            // Uniqueness is checked against the children of the resource root, with the first
            // instance's ObjectId passed along with the candidate value.
            prop.PropertyValueValidator = (valueToValidator) => PropertyValidators.UniqueIdentifierValidator(modelsContainer.ResourceRootId.Use(r => r.Children), resourceInstance.ObjectId, valueToValidator);
            prop.PropertyChanged += (sender, e) => propertyChanged(sender, e, dataValue =>
            {
                // Trimmed before validation, so surrounding spaces are neither stored nor counted
                // in the uniqueness check. An invalid value leaves Identifier unchanged.
                dataValue = dataValue.Trim();
                if (prop.PropertyValueValidator(dataValue))
                {
                    resourceInstance.Identifier = dataValue;
                }
            });

            category.Properties.Add(prop);
        }

        private void CreatePercentUptimeProperty(PropertyCategoryViewModel category)
        {
            SinglePropertyNameValue prop;
            double? param;
            if (PropertyVaries(Properties.Resources.Options_PercentUptime, out param))
            {
                // Percent uptime is built from a plain text value with no unit, unlike the rate
                // entries.
                prop = new SinglePropertyNameValue(Properties.Resources.Options_PercentUptime, Properties.Resources.Resource_Property_Varies, false, "")
                {
                    Tooltip = Properties.Resources.PercentUptimeTooltip
                };
            }
            else
            {
                prop =
                    new SinglePropertyNameValue(Properties.Resources.Options_PercentUptime, ((double)param).ToString(CultureInfo.CurrentCulture), false, "")
                    {
                        Tooltip = Properties.Resources.PercentUptimeTooltip
                    };
            }

            prop.PropertyDataVM = this;
            // Copies the shown text, either the "varies" text or the formatted number, so the
            // internal value starts out matching the display.
            prop.InternalDataValue = prop.DataValue;
            // Input must pass the percentage check instead of the non-negative check used by the
            // rates.
            prop.PropertyValueValidator = PropertyValidators.PercentageValidator;
            prop.PropertyChanged += (sender, e) => propertyChanged(sender, e, dataValue =>
            {
                ProcessPropertyValueChange<double>(prop, double.Parse, percentUptime =>
                {
                    // No unit conversion here: the parsed number is stored as entered.
                    prop.InternalDataValue = percentUptime.ToString(CultureInfo.CurrentCulture);
                    foreach (var editObject in FactoryObjects)
                    {
                        ((ResourceInstance)editObject).PercentUptime = percentUptime;
                    }
                });
            });

            category.Properties.Add(prop);
        }

        /// <summary>
        /// Shared gate for every entry's edits. It runs the given write only for real DataValue
        /// changes on a PropertyNameValue.
        /// </summary>
        private void propertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e, Action<string> action)
        {
            var sv = sender as PropertyNameValue;

            if (sv == null)
                return;

            // A unit switch rewrites the displayed value without a user edit, so the model must
            // not be written again from it.
            if (sv.PropertyChangingCausedByUnitChange)
                return;

            // Other notifications, such as changes to the unit or the tooltip, fall through
            // without touching the database.
            if (e.PropertyName != "DataValue")
                return;

            var doc = FactoryDocument.NativeDocument;
            // The document lock is taken before the transaction starts. If action throws, the
            // transaction is disposed without Commit and AnalyzeOnPropertyChanged is not reached.
            using (doc.LockDocument("FACT_propertyChanged"))
            using (var trans = doc.Database.TransactionManager.StartTransaction())
            {
                action(sv.DataValue);

                trans.Commit();
            }

            // Runs only after the transaction is committed and the lock is released.
            AnalyzeOnPropertyChanged();
        }

        private void OnFactoryOptionUnitChangeSubmitted(object sender, FactoryOptionUnitChangeSubmittedArgs e)
        {
            // Hands the unit change to the inherited handling so the shown values can be
            // redisplayed in the new unit.
            OnPropertyUnitChanged(e);
        }

        private void ModelsContainer_ResourceInstanceContainerModified(object sender, ObjectContainerModifiedEventArgs<ResourceInstance> e)
        {
            // Reacts to an erase of any instance in the container, not only a selected one, and
            // then drops both of this class's subscriptions.
            if (e.ChangeCode == ModifyCode.Erased)
            {
                FactoryDocument.FactoryOptionUnitChangeSubmitted -= OnFactoryOptionUnitChangeSubmitted;
                FactoryDocument.ResourceService.FactoryModel.ModelsContainer.ResourceInstanceContainerModified -= ModelsContainer_ResourceInstanceContainerModified;
            }
        }
    }
}
