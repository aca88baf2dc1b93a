/*
 * Keeps editable copies of the factory resource, operation, meter and meter-unit preferences for
 * the AutoCAD Options tab. The copies are cloned from the drawing's factory document when one
 * exists, and otherwise loaded as defaults from the drawing database. Each editable value is
 * wrapped in a property view model inside a category. Every property and category reports its
 * changes to one handler, which routes them by display name through a dictionary to an update
 * method. That method validates and parses the text, or converts the value on a unit change, and
 * writes the result into the copies. UpdateAutoCADFactoryPreferences clones the copies back into
 * the factory document, raises the preference event with the recorded unit changes and change
 * flags, and then clears them. RollbackChangeToFactoryPreferences drops the flags and reloads
 * everything.
 */
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.Runtime.Preferences;
using Autodesk.Factory.AutoCAD.Runtime.Utilities;
using Autodesk.Factory.Core.Misc;
using Autodesk.Factory.Core.Utilities;
using Autodesk.Factory.Models;
using Autodesk.Factory.Models.RealDWG.Core;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;

namespace Autodesk.Factory.AutoCAD.ViewModels
{
	/// <summary>
	/// Модель представления вкладки заводских параметров в окне AutoCAD Options
	/// </summary>
	internal sealed class FactoryOptionTabViewModel : ObservableObject
	{
		#region Constants
		/// <summary>
		/// Number of decimal places used to round doubles before showing them as text, both when a
		/// view is built and when a value is restored or converted. For example, 0.1234567 is shown
		/// as "0.12346", while the working preference may still hold the unrounded number.
		/// </summary>
		public const int DecimalDigits = 5;
		/// <summary>
		/// Matches the signature of double.Parse and int.Parse that take a string and an
		/// IFormatProvider. This lets ProcessPropertyValueChange accept either parser as a method
		/// group and infer T from it.
		/// </summary>
		private delegate T ParseHandle<T>(string s, IFormatProvider provider);
		#endregion

		#region Constructor
		/// <summary>
		/// The order of these steps matters. Commands are created first. InitDataFromPreferences
		/// then loads the working preferences and builds every category, subscribing each property
		/// to the shared handler. Only after that does the object subscribe to its own
		/// PropertyChanged. The Init methods write the index fields directly, so no index
		/// notification is raised during construction.
		/// </summary>
		public FactoryOptionTabViewModel(Autodesk.AutoCAD.ApplicationServices.Document doc)
		{
			m_nativeDoc = doc;
			// Find can give null when the drawing has no factory document. Every later use checks
			// for that, and in that case the preference defaults are read from the drawing
			// database instead.
			m_factoryDoc = FactoryDocument.Find(doc);
			InitCommands();
			InitDataFromPreferences();
			// Routing its own notifications to the shared handler is how a change of
			// CurrentTransportationIndex or CurrentOperationIndex gets copied into
			// OperationPreferences.
			PropertyChanged += FactoryOptionTabViewModel_PropertyChanged;

			// Keys are the localized display names of the properties. UpdateFactoryPreferences
			// looks up PropertyNameValue.DisplayName here, so a property is only written back when
			// its display name equals one of these resource strings. Names with no key are
			// ignored. A collection initializer calls Add, so two resources with identical text
			// would make the constructor throw ArgumentException.
			m_factoryPreferencesUpdaters = new Dictionary<string, Action<PropertyNameValue, string>>
			{
				{ Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_TravelSpeed, UpdateTravelSpeed },
				{ Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_CostRate, UpdateMaterialCostRate },
				{ Autodesk.Factory.AutoCAD.Addin.Properties.Resources.LoadTime, UpdateLoadTime },
				{ Autodesk.Factory.AutoCAD.Addin.Properties.Resources.UnloadTime, UpdateUnloadTime },
				{ Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Directionality, UpdateDirectionality },
				{ Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Flow_Type, UpdateContinuity },
				{ Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_SetupCostRate, UpdateSetupCostRate },
				{ Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_ProcessCostRate, UpdateProcessCostRate },
				{ Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_PercentUptime, UpdatePercentUptime },
				{ Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_SetupTime, UpdateSetupTime },
				{ Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_EnergyConsumptionCostRate, UpdateEnergyConsumptionCostRate },
				{ Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_ProcessTime, UpdateProcessTime },
				{ Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_DesiredProductionRate, UpdateDesiredProductionRate },
				{ Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_PartQuantity, UpdatePartQuantity },
				{ Autodesk.Factory.AutoCAD.Addin.Properties.Resources.BatchSize, UpdateBatchSize },
				{ Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_HoursPerShift, UpdateHoursPerShift },
				{ Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_NumberOfShifts, UpdateNumberOfShifts },
				{ Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_ColorBarTopBarValue, UpdateColorBarTopBarValue },
				{ Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_GaugeLowRangePercent, UpdateGaugeLowRangePercent },
				{ Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_GaugeHighRangePercent, UpdateGaugeHighRangePercent },
				{ Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_PowerConsumptionMax, UpdatePowerConsumptionMax }
			};
		}
		#endregion

		#region Properties

		#region From Factory Document
		/// <summary>
		/// The AutoCAD document this tab belongs to. Its Database supplies the defaults when no
		/// factory document exists, and it is passed to FactoryDocument.Add when saving must create
		/// one.
		/// </summary>
		private readonly Autodesk.AutoCAD.ApplicationServices.Document m_nativeDoc;
		#endregion

		#region From Factory Application
		/// <summary>
		/// Re-entrancy guard for the shared PropertyChanged handler. While it is true, every
		/// further notification is dropped, including those raised by the handler's own writes to
		/// DataValue or CategoryName.
		/// </summary>
		private bool m_propertyChanging;
		/// <summary>
		/// Set only around the writes to CategoryName that UpdateDataTypeNameInPreferences makes
		/// itself, so that those writes are not treated as a user rename.
		/// </summary>
		private bool m_internalRenaming;
		/// <summary>
		/// Not readonly, because UpdateAutoCADFactoryPreferences may create the factory document
		/// later when the caller forces it.
		/// </summary>
		private FactoryDocument m_factoryDoc;
		/// <summary>
		/// Bit flags accumulated with |= by add, delete and rename actions. They are handed to
		/// OnFactoryPreferenceEvents on save and reset to NoChanged by ResetAllFlags.
		/// </summary>
		private OptionChangeTypes m_optionChangesMade;
		#endregion

		#region Preferences
		/// <summary>
		/// Working copies of the preferences. Dialog edits land only here until
		/// UpdateAutoCADFactoryPreferences clones them into the factory document.
		/// </summary>
		private ResourcePreferences ResourcePreferences { get; set; }
		private OperationPreferences OperationPreferences { get; set; }
		private MeterPreferences MeterPreferences { get; set; }
		private MeterUnitDefaults MeterUnitDefaults { get; set; }

		/// <summary>
		/// The getter falls back to Inches when the meter unit defaults have not been loaded. The
		/// setter writes straight into the working copy, which reaches the document only on save.
		/// </summary>
		public LengthUnit MeterLengthUnitDefault
		{
			get
			{
				if (MeterUnitDefaults == null)
				{
					return LengthUnit.Inches;
				}
				else
				{
					return MeterUnitDefaults.LengthUnitDefault;
				}
			}
			set
			{
				MeterUnitDefaults.LengthUnitDefault = value;
			}
		}

		private readonly IDictionary<string, Action<PropertyNameValue, string>> m_factoryPreferencesUpdaters;
		/// <summary>
		/// Collects the properties whose unit was changed, grouped by data type name, for the
		/// preference event raised on save. It is cleared by ResetAllFlags.
		/// </summary>
		private UnitChangedProperties m_propertiesOfUnitChanged = new UnitChangedProperties();
		/// <summary>
		/// Cloning keeps the factory document untouched until the user saves, and rollback simply
		/// calls this method again to discard edits. The preference objects must be assigned before
		/// the Init calls below, because each of those reads from them.
		/// </summary>
		private void InitDataFromPreferences()
		{
			if (m_factoryDoc != null)
			{
				ResourcePreferences = (ResourcePreferences)m_factoryDoc.ResourcePreferences.Clone();
				OperationPreferences = (OperationPreferences)m_factoryDoc.OperationPreferences.Clone();
				MeterPreferences = (MeterPreferences)m_factoryDoc.MeterPreferences.Clone();
				MeterUnitDefaults = (MeterUnitDefaults)m_factoryDoc.MeterUnitDefaults.Clone();
			}
			else
			{
				ResourcePreferences = FactoryPreferences.GetDefaults<ResourcePreferences>(m_nativeDoc.Database);
				OperationPreferences = FactoryPreferences.GetDefaults<OperationPreferences>(m_nativeDoc.Database);
				MeterPreferences = FactoryPreferences.GetDefaults<MeterPreferences>(m_nativeDoc.Database);
				MeterUnitDefaults = FactoryPreferences.GetDefaults<MeterUnitDefaults>(m_nativeDoc.Database);
				// Only in the defaults branch is the analysis length unit set to the default
				// length unit. With an existing document, the cloned meter preferences keep
				// whatever analysis unit they had.
				MeterPreferences.AnalysisLengthUnit = MeterUnitDefaults.LengthUnitDefault;
			}
			// The view models are rebuilt from the freshly loaded preferences. The two type
			// collections are cleared and refilled in place, and the four default categories are
			// replaced with new instances.
			InitTransportationTypes();
			InitStationDefaults();
			InitOperationTypes();
			InitShiftDefaults();
			InitJobDefaults();
			InitIndicatorDefaults();
		}

		#endregion

		#endregion

		#region Commands

		/// <summary>
		/// Each RoutedCommand carries no execute logic of its own. WPF routes it to command
		/// bindings in the element tree, so these objects only identify the add and delete actions.
		/// </summary>
		private Lazy<RoutedCommand> m_addNewTransportationCommand;
		private Lazy<RoutedCommand> m_addNewOperationCommand;
		private Lazy<RoutedCommand> m_deleteOperationCommand;
		private Lazy<RoutedCommand> m_deleteTransportationCommand;

		/// <summary>
		/// Lazy defers creating each command until its property is first read. The same instance is
		/// then returned on every later read, so bindings always see one stable command object.
		/// </summary>
		private void InitCommands()
		{
			m_addNewTransportationCommand = new Lazy<RoutedCommand>(() => { return new RoutedCommand(); });
			m_addNewOperationCommand = new Lazy<RoutedCommand>(() => { return new RoutedCommand(); });
			m_deleteOperationCommand = new Lazy<RoutedCommand>(() => { return new RoutedCommand(); });
			m_deleteTransportationCommand = new Lazy<RoutedCommand>(() => { return new RoutedCommand(); });
		}

		public ICommand AddNewTransportationCommand => m_addNewTransportationCommand.Value;

		public ICommand AddNewOperationCommand => m_addNewOperationCommand.Value;

		public ICommand DeleteOperationCommand => m_deleteOperationCommand.Value;

		public ICommand DeleteTransportationCommand => m_deleteTransportationCommand.Value;

		/// <summary>
		/// Picks the resource default name, or a suffixed variant if that name is taken. It then
		/// adds the transportation to the working preferences, appends its view model and selects
		/// it.
		/// </summary>
		public void AddNewTransportation()
		{
			var name = Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_NewAddedTransportationName;
			// This LINQ query is deferred, so it is re-evaluated against the current
			// transportation list on every Contains call, including each iteration inside
			// GetItemUniqueName.
			var transportationNames = from i in OperationPreferences.Transportations
									  select i.Name;
			if (transportationNames.Contains(name))
			{
				name = GetItemUniqueName(transportationNames, name);
			}
			var newTransportation = OperationPreferences.AddNewTransportation(name);
			TransportationTypes.Add(CreateTransportation(newTransportation));
			// The new item is last, so Count - 1 selects it. The index setter also updates
			// CurrentTransportationType and, through the shared handler,
			// OperationPreferences.CurrentTransportationIndex.
			CurrentTransportationIndex = TransportationTypes.Count - 1;

			m_optionChangesMade |= OptionChangeTypes.AddTransportation;
		}

		/// <summary>
		/// Removes the named transportation from the working preferences and the first view model
		/// whose category name matches. It then moves the selection one step back; for example,
		/// selectedIndex 3 becomes 2, and 0 stays at 0.
		/// </summary>
		public void RemoveTransportation(string name, int selectedIndex)
		{
			OperationPreferences.RemoveTransportation(name);
			var existingTransportationCategory = TransportationTypes.FirstOrDefault(n => n.CategoryName == name);
			if (existingTransportationCategory != null)
			{
				TransportationTypes.Remove(existingTransportationCategory);
			}

			if (selectedIndex != 0)
			{
				CurrentTransportationIndex = selectedIndex - 1;
			}
			else
			{
				CurrentTransportationIndex = 0;
			}

			m_optionChangesMade |= OptionChangeTypes.DeleteTransportation;
		}

		/// <summary>
		/// Same flow as AddNewTransportation, applied to operation types and the AddOperation flag.
		/// </summary>
		public void AddNewOperation()
		{
			var name = Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_NewAddedOperationName;
			var operationNames = from i in OperationPreferences.Operations
								 select i.Name;
			if (operationNames.Contains(name))
			{
				name = GetItemUniqueName(operationNames, name);
			}
			var newOperation = OperationPreferences.AddNewOperation(name);
			OperationTypes.Add(CreateOperation(newOperation));
			CurrentOperationIndex = OperationTypes.Count - 1;

			m_optionChangesMade |= OptionChangeTypes.AddOperation;
		}

		/// <summary>
		/// Same flow as RemoveTransportation, applied to operation types. The selection moves one
		/// step back, or stays at 0.
		/// </summary>
		public void RemoveOperation(string name, int selectedIndex)
		{
			OperationPreferences.RemoveOperation(name);
			var existingOperationCategory = OperationTypes.FirstOrDefault(n => n.CategoryName == name);
			if (existingOperationCategory != null)
			{
				OperationTypes.Remove(existingOperationCategory);
			}

			if (selectedIndex != 0)
			{
				CurrentOperationIndex = selectedIndex - 1;
			}
			else
			{
				CurrentOperationIndex = 0;
			}

			m_optionChangesMade |= OptionChangeTypes.DeleteOperation;
		}

		/// <summary>
		/// Returns false when no factory document exists. Otherwise it checks each root operation
		/// instance of the model and then follows that instance's chain of next operations. It
		/// returns true as soon as any instance uses the given operation type name.
		/// </summary>
		public bool IsOperationTypeInUse(string name)
		{
			//not in any FOF opened
			if (m_factoryDoc == null)
			{
				return false;
			}

			foreach (var plant in m_factoryDoc.ResourceService.FactoryModel.ModelsContainer.RootOperationInstances)
			{
				var rootOperationInstance = plant.RootOperationInstance;
				if (rootOperationInstance != null)
				{
					if (rootOperationInstance.OperationTypeName == name)
					{
						return true;
					}

					if (IsNextOperationsInUse(name, rootOperationInstance))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Each call looks at the single NextOperation connection of the given instance and
		/// recurses into the connection's end instance. The recursion depth therefore equals the
		/// length of the chain, and the walk stops at the first instance without a next connection.
		/// </summary>
		private bool IsNextOperationsInUse(string name, OperationInstance previousOperation)
		{
			var currentNextConnection = previousOperation.NextOperation;
			if (currentNextConnection != null)
			{
				var nextOperation = currentNextConnection.EndOperationInstance;
				if (nextOperation.OperationTypeName == name)
				{
					return true;
				}

				if (IsNextOperationsInUse(name, nextOperation))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Also returns false when the factory document is disposed. Transportation types live on
		/// connections, not on instances, so the check starts from each root's first connection and
		/// recurses along the chain.
		/// </summary>
		public bool IsTransportationTypeInUse(string name)
		{
			//not in any FOF opened
			if (m_factoryDoc == null || m_factoryDoc.IsDisposed)
			{
				return false;
			}

			foreach (var plant in m_factoryDoc.ResourceService.FactoryModel.ModelsContainer.RootOperationInstances)
			{
				var rootOperationInstance = plant.RootOperationInstance;
				if (rootOperationInstance != null)
				{
					var firstConnection = rootOperationInstance.NextOperation;
					if (firstConnection != null)
					{
						if (firstConnection.TransportationTypeName == name || IsNextConnectionsInUse(name, firstConnection.EndOperationInstance))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Checks the outgoing connection of the given instance and then recurses from its end
		/// instance. It returns false once an instance has no next connection.
		/// </summary>
		private bool IsNextConnectionsInUse(string name, OperationInstance previousOperation)
		{
			var currentNextConnection = previousOperation.NextOperation;
			if (currentNextConnection != null)
			{
				if (currentNextConnection.TransportationTypeName == name || IsNextConnectionsInUse(name, currentNextConnection.EndOperationInstance))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The four default categories are plain auto-properties. Rollback replaces them with new
		/// instances through InitDataFromPreferences.
		/// </summary>
		public PropertyCategoryViewModel StationDefaults { get; set; }

		public PropertyCategoryViewModel ShiftDefaults { get; set; }

		public PropertyCategoryViewModel JobDefaults { get; set; }

		public PropertyCategoryViewModel IndicatorDefaults { get; set; }


		/// <summary>
		/// The collection instance is never replaced. Init clears and refills it, so anything bound
		/// to it keeps observing the same collection.
		/// </summary>
		private ObservableCollection<PropertyCategoryViewModel> m_transportationTypes = new ObservableCollection<PropertyCategoryViewModel>();
		public ObservableCollection<PropertyCategoryViewModel> TransportationTypes => m_transportationTypes;

		private PropertyCategoryViewModel m_currentTransportationType;
		public PropertyCategoryViewModel CurrentTransportationType
		{
			get { return m_currentTransportationType; }
			set
			{
				m_currentTransportationType = value;
				OnPropertyChanged(nameof(CurrentTransportationType));
			}
		}

		private int m_currentTransportationIndex;
		/// <summary>
		/// Negative values are ignored, so the -1 a WPF selector reports for "no selection" leaves
		/// the current type in place. A value at or above Count makes the ObservableCollection
		/// indexer throw ArgumentOutOfRangeException.
		/// </summary>
		public int CurrentTransportationIndex
		{
			get { return m_currentTransportationIndex; }
			set
			{
				if (value < 0)
				{
					return;
				}

				m_currentTransportationIndex = value;
				CurrentTransportationType = TransportationTypes[m_currentTransportationIndex];
				OnPropertyChanged(nameof(CurrentTransportationIndex));
			}
		}

		/// <summary>
		/// Set to false when a rename of the current transportation type is rejected by
		/// ResourceUtilities.IsValidName. It is reset to true after a duplicate name is
		/// auto-suffixed, and when the types are reloaded.
		/// </summary>
		private bool m_validTransportationTypeName;
		public bool ValidTransportationTypeName
		{
			get { return m_validTransportationTypeName; }
			set
			{
				m_validTransportationTypeName = value;
				OnPropertyChanged(nameof(ValidTransportationTypeName));
			}
		}

		private bool m_validOperationTypeName;
		public bool ValidOperationTypeName
		{
			get { return m_validOperationTypeName; }
			set
			{
				m_validOperationTypeName = value;
				OnPropertyChanged(nameof(ValidOperationTypeName));
			}
		}

		private ObservableCollection<PropertyCategoryViewModel> m_operationTypes = new ObservableCollection<PropertyCategoryViewModel>();
		public ObservableCollection<PropertyCategoryViewModel> OperationTypes => m_operationTypes;

		private PropertyCategoryViewModel m_currentOperationType;
		public PropertyCategoryViewModel CurrentOperationType
		{
			get { return m_currentOperationType; }
			set
			{
				m_currentOperationType = value;
				OnPropertyChanged(nameof(CurrentOperationType));
			}
		}

		private int m_currentOperationIndex;
		/// <summary>
		/// Mirrors CurrentTransportationIndex. Negative values are ignored, and the setter also
		/// updates CurrentOperationType and notifies.
		/// </summary>
		public int CurrentOperationIndex
		{
			get { return m_currentOperationIndex; }
			set
			{
				if (value < 0)
				{
					return;
				}

				m_currentOperationIndex = value;
				CurrentOperationType = OperationTypes[m_currentOperationIndex];
				OnPropertyChanged(nameof(CurrentOperationIndex));
			}
		}

		private PropertyCategoryViewModel m_machineProcessingPropertySet;
		public PropertyCategoryViewModel MachineProcessingPropertySet => m_machineProcessingPropertySet;

		#endregion

		#region Primary Functions
		/// <summary>
		/// 根据用户在对话框的输入值来更新软件的首选项
		/// </summary>
		public void UpdateAutoCADFactoryPreferences(bool forceFactoryDoc)
		{
			// When the caller forces it and the drawing has no factory document, one is created so
			// that the edited preferences have somewhere to be saved.
			if ((m_factoryDoc == null) && forceFactoryDoc)
			{
				m_factoryDoc = FactoryDocument.Add(m_nativeDoc, true);
			}
			if (m_factoryDoc != null)
			{
				// The working copies are cloned again before saving, so later dialog edits to the
				// copies do not reach the objects the document now holds.
				m_factoryDoc.SaveResourcePreferences((ResourcePreferences)ResourcePreferences.Clone());
				m_factoryDoc.SaveOperationPreferences((OperationPreferences)OperationPreferences.Clone());
				m_factoryDoc.SaveMeterUnitDefaults((MeterUnitDefaults)MeterUnitDefaults.Clone());
				//优化结果为空的 或者 没有运行过优化则更新为分析单位默认值为全局值：
				if ((m_factoryDoc.Database.AnalysisEngine == null) || !m_factoryDoc.Database.AnalysisEngine.HaveEverDoneAnalyze)
				{
					// If no analysis engine exists, or no analysis has ever run, the analysis
					// length unit follows the new default length unit. Otherwise the meter
					// preferences keep the unit used for the existing results.
					MeterPreferences.AnalysisLengthUnit = MeterUnitDefaults.LengthUnitDefault;
				}
				m_factoryDoc.SaveMeterPreferences((MeterPreferences)MeterPreferences.Clone());

				// The listeners receive the unit changes and flags gathered since the last reset.
				// The call must come before ResetAllFlags clears them.
				m_factoryDoc.OnFactoryPreferenceEvents(m_propertiesOfUnitChanged, CurrentEditingDataType, m_optionChangesMade);
			}
			// The application-level preferences are saved even when there is no factory document.
			FactoryApplication.SavePreferences();

			ResetAllFlags();
		}

		/// <summary>
		/// Does nothing without a factory document. It reruns the analysis and redraws the screen
		/// only when optimization is active on the document's database.
		/// </summary>
		public void RefreshOptimizationResult()
		{
			if (m_factoryDoc == null)
			{
				return;
			}
			if (m_factoryDoc.Database.IsOptimizationActive)
			{
				m_factoryDoc.Database.AnalysisEngine.Analyze();
				m_factoryDoc.NativeDocument.Editor.UpdateScreen();
			}
		}

		/// <summary>
		/// 不保存修改，关闭工厂选项
		/// </summary>
		public void RollbackChangeToFactoryPreferences()
		{
			// Flags are cleared and the working copies are re-cloned from the document, or re-read
			// as defaults. This discards every edit made since the last save.
			ResetAllFlags();
			InitDataFromPreferences();
		}

		private void ResetAllFlags()
		{
			m_propertiesOfUnitChanged.Clear();
			m_optionChangesMade = OptionChangeTypes.NoChanged;
		}

		/// <summary>
		/// Set by the caller to indicate which group is being edited. It chooses the key under
		/// which unit changes are recorded and is passed along with the preference event.
		/// </summary>
		public EditingDataType CurrentEditingDataType { get; set; }

		private void InsertPropertyOfUnitChanged(PropertyNameValue property)
		{
			if (property == null)
			{
				throw new ArgumentNullException(nameof(property));
			}

			// Unit changes to transportation or operation properties are keyed by the current
			// type's category name. Every other editing type, including MachineProcessing, falls
			// back to "GLOBAL".
			string dataType = "GLOBAL";
			switch (CurrentEditingDataType)
			{
				case EditingDataType.TransportationType:
					dataType = CurrentTransportationType.CategoryName;
					break;
				case EditingDataType.OperationType:
					dataType = CurrentOperationType.CategoryName;
					break;
				case EditingDataType.MachineProcessing:
					break;
				default:
					break;
			}

			// Stores the property's display name and its new unit under the chosen data type key,
			// for the event raised on save.
			m_propertiesOfUnitChanged.Insert(dataType, new FactoryOptionUnitChangeDataWrapper() { DisplayName = property.DisplayName, Unit = property.Unit });
		}

		#endregion

		#region Initialization
		/// <summary>
		/// The selected index comes from the preferences. The backing fields are set directly, so
		/// no change notification is raised during initialization. If the stored index is not a
		/// valid position in the rebuilt list, the indexer throws.
		/// </summary>
		private void InitTransportationTypes()
		{
			TransportationTypes.Clear();
			foreach (Transportation i in OperationPreferences.Transportations)
			{
				PropertyCategoryViewModel newItem = CreateTransportation(i);
				TransportationTypes.Add(newItem);
			}
			m_currentTransportationIndex = OperationPreferences.CurrentTransportationIndex;
			m_currentTransportationType = TransportationTypes[m_currentTransportationIndex];
			m_validTransportationTypeName = true;
		}

		/// <summary>
		/// Station defaults form a category with a null name. Cost rates and energy cost rate use
		/// the unit-aware constructor, which takes a unit string collection and the preference
		/// value object. Percent uptime is a plain text value rounded to DecimalDigits.
		/// </summary>
		private void InitStationDefaults()
		{
			StationDefaults = new PropertyCategoryViewModel(null);
			PropertyNameValue setupCostRate = new SinglePropertyNameValue(
					Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_SetupCostRate,
					FactoryUnits.CostRateUnitStringCollection,
					ResourcePreferences.SetupCostRate)
			{
				Tooltip = Autodesk.Factory.AutoCAD.Addin.Properties.Resources.SetupCostRateTooltip
			};
			setupCostRate.PropertyValueValidator = PropertyValidators.NonNegativeDoubleValidator;
			// Every property in this file subscribes to the same handler. The handler tells
			// properties apart only by their DisplayName and by the name of the member that
			// changed.
			setupCostRate.PropertyChanged += FactoryOptionTabViewModel_PropertyChanged;

			PropertyNameValue processCostRate = new SinglePropertyNameValue(
					Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_ProcessCostRate,
					FactoryUnits.CostRateUnitStringCollection,
					ResourcePreferences.ProcessingCostRate)
			{
				Tooltip = Autodesk.Factory.AutoCAD.Addin.Properties.Resources.ProcessCostRateTooltip
			};
			processCostRate.PropertyValueValidator = PropertyValidators.NonNegativeDoubleValidator;
			processCostRate.PropertyChanged += FactoryOptionTabViewModel_PropertyChanged;

			PropertyNameValue percentUptime = new SinglePropertyNameValue(Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_PercentUptime, Math.Round(ResourcePreferences.PercentUptime, FactoryOptionTabViewModel.DecimalDigits).ToString(CultureInfo.CurrentCulture), false, "")
			{
				Tooltip = Autodesk.Factory.AutoCAD.Addin.Properties.Resources.PercentUptimeTooltip
			};
			percentUptime.PropertyValueValidator = PropertyValidators.PercentageValidator;
			percentUptime.PropertyChanged += FactoryOptionTabViewModel_PropertyChanged;

			PropertyNameValue energyConsumptionRate = new SinglePropertyNameValue(
					Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_EnergyConsumptionCostRate,
					FactoryUnits.EnergyConsumptionRateUnitStringCollection,
					ResourcePreferences.EnergyConsumptionCostRate)
			{
				Tooltip = Autodesk.Factory.AutoCAD.Addin.Properties.Resources.EnergyConsumptionCostRateTooltip
			};
			energyConsumptionRate.PropertyValueValidator = PropertyValidators.NonNegativeDoubleValidator;
			energyConsumptionRate.PropertyChanged += FactoryOptionTabViewModel_PropertyChanged;
			StationDefaults.Properties.Add(setupCostRate);
			StationDefaults.Properties.Add(processCostRate);
			StationDefaults.Properties.Add(percentUptime);
			StationDefaults.Properties.Add(energyConsumptionRate);
		}

		/// <summary>
		/// Builds the category for one transportation type, named after it, with six properties in
		/// the order they are added to Properties. The category itself is also subscribed, so that
		/// renaming it reaches UpdateDataTypeNameInPreferences.
		/// </summary>
		private PropertyCategoryViewModel CreateTransportation(Transportation transportation)
		{
			if (transportation == null)
			{
				throw new ArgumentNullException(nameof(transportation));
			}

			var transportationType = new PropertyCategoryViewModel(transportation.Name);
			PropertyNameValue costRate = new SinglePropertyNameValue(
					Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_CostRate,
					FactoryUnits.CostRateUnitStringCollection,
					transportation.TransportationProps.MaterialCostRate)
			{
				Tooltip = Autodesk.Factory.AutoCAD.Addin.Properties.Resources.CostRateTooltip
			};
			costRate.PropertyValueValidator = PropertyValidators.NonNegativeDoubleValidator;
			costRate.PropertyChanged += FactoryOptionTabViewModel_PropertyChanged;

			PropertyNameValue travelSpeed = new SinglePropertyNameValue(
					Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_TravelSpeed,
					FactoryUnits.SpeedUnitStringCollection,
					transportation.TransportationProps.MaterialTravelSpeed)
			{
				Tooltip = Autodesk.Factory.AutoCAD.Addin.Properties.Resources.TravelSpeedTooltip
			};
			travelSpeed.PropertyValueValidator = PropertyValidators.PositiveDoubleValidator;
			travelSpeed.PropertyChanged += FactoryOptionTabViewModel_PropertyChanged;

			PropertyNameValue loadTime = new SinglePropertyNameValue(
					Autodesk.Factory.AutoCAD.Addin.Properties.Resources.LoadTime,
					FactoryUnits.TimeUnitStringCollection,
					transportation.TransportationProps.LoadTime)
			{
				Tooltip = Autodesk.Factory.AutoCAD.Addin.Properties.Resources.LoadTimeTooltip
			};
			loadTime.PropertyValueValidator = PropertyValidators.NonNegativeDoubleValidator;
			loadTime.PropertyChanged += FactoryOptionTabViewModel_PropertyChanged;

			PropertyNameValue unloadTime = new SinglePropertyNameValue(
					Autodesk.Factory.AutoCAD.Addin.Properties.Resources.UnloadTime,
					FactoryUnits.TimeUnitStringCollection,
					transportation.TransportationProps.UnloadTime)
			{
				Tooltip = Autodesk.Factory.AutoCAD.Addin.Properties.Resources.UnloadTimeTooltip
			};
			unloadTime.PropertyValueValidator = PropertyValidators.NonNegativeDoubleValidator;
			unloadTime.PropertyChanged += FactoryOptionTabViewModel_PropertyChanged;

			// Index 0 means bidirectional and 1 unidirectional, matching the order of the strings
			// added below. UpdateDirectionality maps index 0 back to true, so the list order must
			// not change.
			int directionalityIndex = transportation.TransportationProps.IsBidirectional ? 0 : 1;
			List<string> DirectionalityStrings = new List<string>();
			DirectionalityStrings.Add(Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Directionality_Bidirectional);
			DirectionalityStrings.Add(Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Directionality_Unidirectional);
			PropertyNameValue directionality = new CollectionPropertyNameValues(
					Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Directionality,
					directionalityIndex,
					DirectionalityStrings)
			{
				Tooltip = Autodesk.Factory.AutoCAD.Addin.Properties.Resources.DirectionalityTooltip
			};
			directionality.PropertyChanged += FactoryOptionTabViewModel_PropertyChanged;

			// Index 0 is continuous and 1 is discrete, in the same order as the strings below.
			// UpdateContinuity relies on index 0 meaning continuous.
			int continuityIndex = transportation.TransportationProps.IsContinuous ? 0 : 1;
			List<string> ContinuityStrings = new List<string>();
			ContinuityStrings.Add(Autodesk.Factory.AutoCAD.Addin.Properties.Resources.FlowType_Continuous);
			ContinuityStrings.Add(Autodesk.Factory.AutoCAD.Addin.Properties.Resources.FlowType_Discrete);
			PropertyNameValue flowType = new CollectionPropertyNameValues(
					Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Flow_Type,
					continuityIndex,
					ContinuityStrings)
			{
				Tooltip = Autodesk.Factory.AutoCAD.Addin.Properties.Resources.FlowTypeTooltip
			};
			flowType.PropertyChanged += FactoryOptionTabViewModel_PropertyChanged;

			transportationType.Properties.Add(travelSpeed);
			transportationType.Properties.Add(costRate);
			transportationType.Properties.Add(loadTime);
			transportationType.Properties.Add(unloadTime);
			transportationType.Properties.Add(directionality);
			transportationType.Properties.Add(flowType);
			// UpdateDataTypeNameInPreferences recognises a transportation category by the presence
			// of the cost-rate property, so that property must stay in this category.
			transportationType.PropertyChanged += FactoryOptionTabViewModel_PropertyChanged;
			return transportationType;
		}

		private void InitOperationTypes()
		{
			OperationTypes.Clear();
			foreach (Operation i in OperationPreferences.Operations)
			{
				PropertyCategoryViewModel newItem = CreateOperation(i);
				OperationTypes.Add(newItem);
			}
			// As with transportations, the stored index is applied to the rebuilt list through the
			// backing fields, without raising notifications.
			m_currentOperationIndex = OperationPreferences.CurrentOperationIndex;
			m_currentOperationType = OperationTypes[m_currentOperationIndex];
			m_validOperationTypeName = true;
		}

		/// <summary>
		/// Builds an operation type category with processing and setup time. Renames are recognised
		/// by the presence of the processing-time property, so that property must stay in this
		/// category.
		/// </summary>
		private PropertyCategoryViewModel CreateOperation(Operation operation)
		{
			if (operation == null)
			{
				throw new ArgumentNullException(nameof(operation));
			}

			PropertyCategoryViewModel operationType = new PropertyCategoryViewModel(operation.Name);
			PropertyNameValue processingTime = new SinglePropertyNameValue(
					Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_ProcessTime,
					FactoryUnits.TimeUnitStringCollection,
					operation.OperationProps.ProcessingTime)
			{
				Tooltip = Autodesk.Factory.AutoCAD.Addin.Properties.Resources.ProcessingTimeTooltip
			};
			processingTime.PropertyValueValidator = PropertyValidators.NonNegativeDoubleValidator;
			processingTime.PropertyChanged += FactoryOptionTabViewModel_PropertyChanged;

			PropertyNameValue setupTime = new SinglePropertyNameValue(
					Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_SetupTime,
					FactoryUnits.TimeUnitStringCollection,
					operation.OperationProps.SetupTime)
			{
				Tooltip = Autodesk.Factory.AutoCAD.Addin.Properties.Resources.SetupTimeTooltip
			};
			setupTime.PropertyValueValidator = PropertyValidators.NonNegativeDoubleValidator;
			setupTime.PropertyChanged += FactoryOptionTabViewModel_PropertyChanged;

			operationType.Properties.Add(processingTime);
			operationType.Properties.Add(setupTime);

			operationType.PropertyChanged += FactoryOptionTabViewModel_PropertyChanged;
			return operationType;
		}

		/// <summary>
		/// Hours per shift and number of shifts are plain text values. Their validators are
		/// attached after both properties exist, because each lambda captures the other property
		/// and passes it to the validator along with the new text.
		/// </summary>
		private void InitShiftDefaults()
		{
			ShiftDefaults = new PropertyCategoryViewModel(null);

			PropertyNameValue hoursPerShift = new SinglePropertyNameValue(Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_HoursPerShift, ResourcePreferences.HoursPerShift.ToString(CultureInfo.CurrentCulture), false, "")
			{
				Tooltip = Autodesk.Factory.AutoCAD.Addin.Properties.Resources.HoursPerShiftTooltip
			};
			hoursPerShift.PropertyChanged += FactoryOptionTabViewModel_PropertyChanged;
			PropertyNameValue numberOfShifts = new SinglePropertyNameValue(Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_NumberOfShifts, ResourcePreferences.NumberOfShifts.ToString(CultureInfo.CurrentCulture), false, "")
			{
				Tooltip = Autodesk.Factory.AutoCAD.Addin.Properties.Resources.NumberOfShiftsTooltip
			};
			numberOfShifts.PropertyChanged += FactoryOptionTabViewModel_PropertyChanged;

			// The lambda captures hoursPerShift itself rather than its text, so each validation
			// sees that property's state at the moment it runs.
			numberOfShifts.PropertyValueValidator = (valueToValidator) =>
			{
				return PropertyValidators.NumberOfShiftsValidator(hoursPerShift, valueToValidator);
			};
			hoursPerShift.PropertyValueValidator = (valueToValidator) =>
			{
				return PropertyValidators.HoursPerShiftValidator(numberOfShifts, valueToValidator);
			};
			ShiftDefaults.Properties.Add(hoursPerShift);
			ShiftDefaults.Properties.Add(numberOfShifts);
		}

		/// <summary>
		/// Desired production rate uses the cost-rate unit strings and the unit-aware constructor.
		/// Part quantity and batch size are plain text values.
		/// </summary>
		private void InitJobDefaults()
		{
			JobDefaults = new PropertyCategoryViewModel(null);
			PropertyNameValue desiredProductionRate = new SinglePropertyNameValue(
					Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_DesiredProductionRate,
					FactoryUnits.CostRateUnitStringCollection,
					OperationPreferences.DesiredProductionRate)
			{
				Tooltip = Autodesk.Factory.AutoCAD.Addin.Properties.Resources.DesiredProductionRateTooltip
			};
			desiredProductionRate.PropertyValueValidator = PropertyValidators.NonNegativeDoubleValidator;
			desiredProductionRate.PropertyChanged += FactoryOptionTabViewModel_PropertyChanged;

			PropertyNameValue partQuantity = new SinglePropertyNameValue(Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_PartQuantity, OperationPreferences.PartQuantity.ToString(CultureInfo.CurrentCulture), false, "")
			{
				Tooltip = Autodesk.Factory.AutoCAD.Addin.Properties.Resources.PartQuantityTooltip
			};
			partQuantity.PropertyValueValidator = PropertyValidators.NonNegativeDoubleValidator;
			partQuantity.PropertyChanged += FactoryOptionTabViewModel_PropertyChanged;

			PropertyNameValue batchSize = new SinglePropertyNameValue(Autodesk.Factory.AutoCAD.Addin.Properties.Resources.BatchSize, OperationPreferences.BatchSize.ToString(CultureInfo.CurrentCulture), false, "")
			{
				Tooltip = Autodesk.Factory.AutoCAD.Addin.Properties.Resources.BatchSizeTooltip
			};
			batchSize.PropertyValueValidator = PropertyValidators.PositiveIntegerValidator;
			batchSize.PropertyChanged += FactoryOptionTabViewModel_PropertyChanged;

			JobDefaults.Properties.Add(desiredProductionRate);
			JobDefaults.Properties.Add(partQuantity);
			JobDefaults.Properties.Add(batchSize);
		}

		/// <summary>
		/// Indicator defaults are plain text values without tooltips. The low and high gauge
		/// validators check each other's bound against the stored MeterPreferences values, not
		/// against the other field's current text.
		/// </summary>
		private void InitIndicatorDefaults()
		{
			IndicatorDefaults = new PropertyCategoryViewModel(null);
			PropertyNameValue colorBarTopBarValue = new SinglePropertyNameValue(Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_ColorBarTopBarValue, MeterPreferences.ColorBarTopBarValue.ToString(CultureInfo.CurrentCulture), false, "");
			colorBarTopBarValue.PropertyValueValidator = PropertyValidators.PositiveIntegerValidator;
			colorBarTopBarValue.PropertyChanged += FactoryOptionTabViewModel_PropertyChanged;

			PropertyNameValue gaugeLowRangePercent = new SinglePropertyNameValue(Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_GaugeLowRangePercent, MeterPreferences.GaugeLowRangePercent.ToString(CultureInfo.CurrentCulture), false, "");
			gaugeLowRangePercent.PropertyValueValidator = (dataValue) =>
			{
				if (PropertyValidators.PercentageValidator(dataValue))
				{
					// Parsing happens only after the percentage validator accepted the text. For
					// example, with a stored high bound of 80, entering 90 here is rejected when
					// Larger reports it above 80, and the update method then restores the previous
					// text.
					if (double.Parse(dataValue, CultureInfo.CurrentCulture).Larger(MeterPreferences.GaugeHighRangePercent))
					{
						return false;
					}
					return true;
				}
				return false;
			};
			gaugeLowRangePercent.PropertyChanged += FactoryOptionTabViewModel_PropertyChanged;

			PropertyNameValue gaugeHighRangePercent = new SinglePropertyNameValue(Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_GaugeHighRangePercent, MeterPreferences.GaugeHighRangePercent.ToString(CultureInfo.CurrentCulture), false, "");
			gaugeHighRangePercent.PropertyValueValidator = (dataValue) =>
			{
				if (PropertyValidators.PercentageValidator(dataValue))
				{
					// This mirrors the low-range check: a high value that Smaller reports below
					// the stored low percent is rejected. Because the stored bound changes only on
					// acceptance, each side compares against the other's last accepted value.
					if (double.Parse(dataValue, CultureInfo.CurrentCulture).Smaller(MeterPreferences.GaugeLowRangePercent))
					{
						return false;
					}
					return true;
				}
				return false;
			};
			gaugeHighRangePercent.PropertyChanged += FactoryOptionTabViewModel_PropertyChanged;

			PropertyNameValue powerConsumptionMax = new SinglePropertyNameValue(Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_PowerConsumptionMax, MeterPreferences.PowerConsumptionMax.ToString(CultureInfo.CurrentCulture), false, "");
			powerConsumptionMax.PropertyValueValidator = PropertyValidators.NonNegativeDoubleValidator;
			powerConsumptionMax.PropertyChanged += FactoryOptionTabViewModel_PropertyChanged;

			IndicatorDefaults.Properties.Add(colorBarTopBarValue);
			IndicatorDefaults.Properties.Add(gaugeLowRangePercent);
			IndicatorDefaults.Properties.Add(gaugeHighRangePercent);
			IndicatorDefaults.Properties.Add(powerConsumptionMax);
		}

		#endregion

		#region Event handler
		/// <summary>
		/// Senders are told apart by type. A PropertyNameValue is routed to its updater. A category
		/// is handled only when its CategoryName changed. Otherwise the sender is this object,
		/// reporting one of its own index properties.
		/// </summary>
		private void FactoryOptionTabViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			//解决：PropertyDetails_PropertyChanged在编辑某个属性时多次触发的问题
			if (m_propertyChanging)
			{
				return;
			}

			// The flag covers all senders at once. Anything raised synchronously while an update
			// runs is dropped, including DataValue being rewritten with normalized text or the
			// previous value.
			m_propertyChanging = true;
			var propertyNameValue = sender as PropertyNameValue;
			var currentPropertyCategory = sender as PropertyCategoryViewModel;
			if (propertyNameValue != null)
			{
				UpdateFactoryPreferences(propertyNameValue, e.PropertyName);
			}
			else if (currentPropertyCategory != null && e.PropertyName == nameof(PropertyCategoryViewModel.CategoryName))
			{
				UpdateDataTypeNameInPreferences(currentPropertyCategory);
			}
			else if (e.PropertyName == nameof(CurrentTransportationIndex))
			{
				// The index fields are copied rather than read from the event, because the setters
				// update the fields before raising the notification.
				OperationPreferences.CurrentTransportationIndex = m_currentTransportationIndex;
			}
			else if (e.PropertyName == nameof(CurrentOperationIndex))
			{
				OperationPreferences.CurrentOperationIndex = m_currentOperationIndex;
			}
			m_propertyChanging = false;
		}

		/// <summary>
		/// Tries the resource format with counters 1, 2, 3 and so on, returning the first result
		/// not present in the collection. The do loop runs at least once, so a formatted name is
		/// returned even when existingName is not taken. The collection is enumerated again on
		/// every try.
		/// </summary>
		private static string GetItemUniqueName(IEnumerable<string> nameCollection, string existingName)
		{
			int i = 1;
			var newName = string.Empty;
			do
			{
				newName = string.Format(CultureInfo.CurrentCulture, Autodesk.Factory.AutoCAD.Addin.Properties.Resources.MakeUniqueNameFormat, existingName, i);
				i++;
			} while (nameCollection.Contains(newName));
			return newName;
		}
		#endregion

		#region Helper functions
		/// <summary>
		/// 重命名当前数据类型后发生的事件处理
		/// </summary>
		private void UpdateDataTypeNameInPreferences(PropertyCategoryViewModel propertyCategory)
		{
			// This skips the CategoryName writes this method makes itself after suffixing a
			// duplicate name.
			if (m_internalRenaming)
			{
				return;
			}

			// There is no explicit type tag on a category. A transportation category is recognised
			// by holding a property with the cost-rate display name, and an operation category by
			// holding the processing-time property.
			if (propertyCategory.Properties.FirstOrDefault(n => n.DisplayName == Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_CostRate) != null)
			{
				var transportationNames = (from i in OperationPreferences.Transportations
										   select i.Name).ToList();
				// The current entry is removed so that the type does not collide with its own
				// name. This assumes the renamed category is the one at the current transportation
				// index.
				transportationNames.RemoveAt(m_currentTransportationIndex);

				string name = propertyCategory.CategoryName;

				// A name that duplicates another transportation is not rejected. A unique suffixed
				// name is written to the preferences and pushed back into the category, so the
				// view shows the adjusted name.
				if (transportationNames.Contains(name))
				{
					var newName = GetItemUniqueName(transportationNames, name);

					OperationPreferences.CurrentTransportation.Name = newName;
					ValidTransportationTypeName = true;
					m_internalRenaming = true;
					CurrentTransportationType.CategoryName = newName;
					m_internalRenaming = false;
				}
				else
				{
					// A non-duplicate name is accepted only if IsValidName allows it. On rejection
					// an error is reported and the method returns before setting the rename flag,
					// so the preferences keep the old name.
					ValidTransportationTypeName = ResourceUtilities.IsValidName(name);
					if (ValidTransportationTypeName)
					{
						OperationPreferences.CurrentTransportation.Name = propertyCategory.CategoryName;
					}
					else
					{
						ErrorReporter.ReportError(Autodesk.Factory.AutoCAD.Addin.Properties.Resources.InvalidInput, Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_Invalid_Type_Name);
						return;
					}
				}
				m_optionChangesMade |= OptionChangeTypes.RenameTransportation;
			}
			else if (propertyCategory.Properties.FirstOrDefault(n => n.DisplayName == Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_ProcessTime) != null)
			{
				var operationNames = (from i in OperationPreferences.Operations
									  select i.Name).ToList();
				// As for transportations, the current operation's own name is excluded before
				// checking for duplicates.
				operationNames.RemoveAt(m_currentOperationIndex);

				string name = propertyCategory.CategoryName;

				if (operationNames.Contains(name))
				{
					var newName = GetItemUniqueName(operationNames, name);
					OperationPreferences.CurrentOperation.Name = newName;
					ValidOperationTypeName = true;
					m_internalRenaming = true;
					CurrentOperationType.CategoryName = newName;
					m_internalRenaming = false;
				}
				else
				{
					// Invalid operation names follow the same path as transportation names: the
					// error is reported, and both the preferences and the change flags are left
					// untouched.
					ValidOperationTypeName = ResourceUtilities.IsValidName(name);
					if (ValidOperationTypeName)
					{
						OperationPreferences.CurrentOperation.Name = propertyCategory.CategoryName;
					}
					else
					{
						ErrorReporter.ReportError(Autodesk.Factory.AutoCAD.Addin.Properties.Resources.InvalidInput, Autodesk.Factory.AutoCAD.Addin.Properties.Resources.Options_Invalid_Type_Name);
						return;
					}
				}
				m_optionChangesMade |= OptionChangeTypes.RenameOperation;
			}
		}

		/// <summary>
		/// 更新对应属性的改变
		/// </summary>
		private void UpdateFactoryPreferences(PropertyNameValue propertyNameValue, string changedPropertyName)
		{
			// Display names with no registered updater are ignored, so a property that has no
			// entry in the dictionary never changes the preferences.
			if (m_factoryPreferencesUpdaters.TryGetValue(propertyNameValue.DisplayName, out Action<PropertyNameValue, string> preferenceUpdater))
			{
				preferenceUpdater(propertyNameValue, changedPropertyName);
			}
		}

		/// <summary>
		/// 对字符串类型的属性的数值的修改
		/// </summary>
		private void ProcessPropertyValueChange<T>(PropertyNameValue propertyData, string originalValue, Action<T> changedAction, ParseHandle<T> parseHandler)
		{
			// When a validator is set and rejects the text, the previous text is written back and
			// nothing is stored. Otherwise the text is parsed with the current culture, replaced
			// by the parsed value's own ToString text, and handed to the action. For example,
			// "1.50" becomes 1.5 and the field shows "1.5" in a culture that uses '.' as its
			// decimal separator.
			if (propertyData.PropertyValueValidator != null)
			{
				if (!propertyData.PropertyValueValidator(propertyData.DataValue))
				{
					propertyData.DataValue = originalValue;
					return;
				}
			}
			T newValue = parseHandler(propertyData.DataValue, CultureInfo.CurrentCulture);
			propertyData.DataValue = newValue.ToString();
			changedAction(newValue);
		}

		/// <summary>
		/// The display gets the value rounded to DecimalDigits, while the action stores the
		/// unrounded value. For example, 1.234567 is shown as "1.23457" but stored as 1.234567. The
		/// change is then recorded for the save event.
		/// </summary>
		private void ProcessUnitChange(PropertyNameValue propertyNameValue, double newValue, Action<double> unitChangeAction)
		{
			//保证带出的单位正确
			propertyNameValue.DataValue = Math.Round(newValue, FactoryOptionTabViewModel.DecimalDigits).ToString(CultureInfo.CurrentCulture);
			unitChangeAction(newValue);
			InsertPropertyOfUnitChanged(propertyNameValue);
		}

		/// <summary>
		/// The original object still carries the old unit while the converter runs. That is why
		/// every unit-change action writes Value and Unit only after the conversion. HoursPerDay
		/// comes from the working resource preferences, so a pending shift edit affects the result.
		/// </summary>
		private void ProcessCostRateUnitChange(PropertyNameValue propertyNameValue, CostRate original, Action<double> unitChangeAction)
		{
			var newUnit = FactoryUnits.GetCostRateUnitEnum(propertyNameValue.Unit);
			var hoursPerDay = ResourcePreferences.HoursPerDay;
			var newValue = PropertyUnitConverter.Convert(original, newUnit, hoursPerDay);

			ProcessUnitChange(propertyNameValue, newValue, unitChangeAction);
		}

		/// <summary>
		/// Time conversion uses the same order and the same HoursPerDay source as cost-rate
		/// conversion.
		/// </summary>
		private void ProcessTimeUnitChange(PropertyNameValue propertyNameValue, Time original, Action<double> unitChangeAction)
		{
			var newUnit = FactoryUnits.GetTimeUnitEnum(propertyNameValue.Unit);
			var hoursPerDay = ResourcePreferences.HoursPerDay;
			var newValue = PropertyUnitConverter.Convert(original, newUnit, hoursPerDay);

			ProcessUnitChange(propertyNameValue, newValue, unitChangeAction);
		}

		/// <summary>
		/// Speed conversion takes no HoursPerDay, only the original value and the new unit.
		/// </summary>
		private void ProcessSpeedUnitChange(PropertyNameValue propertyNameValue, Speed original, Action<double> unitChangeAction)
		{
			var newUnit = FactoryUnits.GetSpeedUnitEnum(propertyNameValue.Unit);
			var newValue = PropertyUnitConverter.Convert(original, newUnit);

			ProcessUnitChange(propertyNameValue, newValue, unitChangeAction);
		}

		/// <summary>
		/// The energy cost rate passes its old unit and value separately, rather than as one
		/// object, and converts them to the unit now selected in the property.
		/// </summary>
		private void ProcessEnergyConsumptionUnitChange(PropertyNameValue propertyNameValue, EnergyConsumptionRateUnit originalUnit, double originalValue, Action<double> unitChangeAction)
		{
			EnergyConsumptionRateUnit newUnit = FactoryUnits.GetEnergyConsumptionRateUnitEnum(propertyNameValue.Unit);
			var newValue = PropertyUnitConverter.Convert(originalValue, originalUnit, newUnit);

			ProcessUnitChange(propertyNameValue, newValue, unitChangeAction);
		}

		#endregion

		#region  Update different preference

		/// <summary>
		/// The handler branches on which member changed. DataValue is a typed-in number; Unit is a
		/// unit picked from the list. The fallback text is the stored material cost rate of the
		/// transportation at the current index, rounded to DecimalDigits.
		/// </summary>
		private void UpdateMaterialCostRate(PropertyNameValue propertyNameValue, string changedPropertyName)
		{
			if (changedPropertyName == nameof(PropertyNameValue.DataValue))
			{
				var original = Math.Round(OperationPreferences.Transportations[m_currentTransportationIndex].TransportationProps.MaterialCostRate.Value, FactoryOptionTabViewModel.DecimalDigits).ToString(CultureInfo.CurrentCulture);
				ProcessPropertyValueChange(propertyNameValue, original, (newMaterialCostRateValue) =>
				{
					OperationPreferences.Transportations[m_currentTransportationIndex].TransportationProps.MaterialCostRate.Value = newMaterialCostRateValue;
				}, double.Parse);
			}
			else if (changedPropertyName == nameof(SinglePropertyNameValue.Unit))
			{
				// The conversion reads OperationPreferences.CurrentTransportation, whereas the
				// text branch reads the list entry at m_currentTransportationIndex.
				ProcessCostRateUnitChange(propertyNameValue, OperationPreferences.CurrentTransportation.TransportationProps.MaterialCostRate, (newValue) =>
				   {
					   OperationPreferences.CurrentTransportation.TransportationProps.MaterialCostRate.Value = newValue;
					   OperationPreferences.Transportations[m_currentTransportationIndex].TransportationProps.MaterialCostRate.Unit = FactoryUnits.GetCostRateUnitEnum(propertyNameValue.Unit);
				   });
			}
		}

		/// <summary>
		/// The fallback text is the stored speed of the current transportation, rounded to
		/// DecimalDigits.
		/// </summary>
		private void UpdateTravelSpeed(PropertyNameValue propertyNameValue, string changedPropertyName)
		{
			if (changedPropertyName == nameof(PropertyNameValue.DataValue))
			{
				var original = Math.Round(OperationPreferences.Transportations[m_currentTransportationIndex].TransportationProps.MaterialTravelSpeed.Value, FactoryOptionTabViewModel.DecimalDigits).ToString(CultureInfo.CurrentCulture);
				ProcessPropertyValueChange(propertyNameValue, original, (newTravelSpeed) =>
				{
					OperationPreferences.Transportations[m_currentTransportationIndex].TransportationProps.MaterialTravelSpeed.Value = newTravelSpeed;
				}, double.Parse);
			}
			else if (changedPropertyName == nameof(SinglePropertyNameValue.Unit))
			{
				ProcessSpeedUnitChange(propertyNameValue, OperationPreferences.Transportations[m_currentTransportationIndex].TransportationProps.MaterialTravelSpeed, (newValue) =>
				{
					OperationPreferences.Transportations[m_currentTransportationIndex].TransportationProps.MaterialTravelSpeed.Value = newValue;
					OperationPreferences.Transportations[m_currentTransportationIndex].TransportationProps.MaterialTravelSpeed.Unit = FactoryUnits.GetSpeedUnitEnum(propertyNameValue.Unit);
				});
			}
		}

		/// <summary>
		/// Setup cost rate lives in the resource preferences, so it does not depend on which
		/// transportation or operation is selected.
		/// </summary>
		private void UpdateSetupCostRate(PropertyNameValue propertyNameValue, string changedPropertyName)
		{
			if (changedPropertyName == nameof(PropertyNameValue.DataValue))
			{
				var original = Math.Round(ResourcePreferences.SetupCostRate.Value, FactoryOptionTabViewModel.DecimalDigits).ToString(CultureInfo.CurrentCulture);
				ProcessPropertyValueChange(propertyNameValue, original, (newSetupCostRate) =>
				{
					ResourcePreferences.SetupCostRate.Value = newSetupCostRate;
				}, double.Parse);
			}
			else if (changedPropertyName == nameof(SinglePropertyNameValue.Unit))
			{
				ProcessCostRateUnitChange(propertyNameValue, ResourcePreferences.SetupCostRate, (newValue) =>
				{
					ResourcePreferences.SetupCostRate.Value = newValue;
					ResourcePreferences.SetupCostRate.Unit = FactoryUnits.GetCostRateUnitEnum(propertyNameValue.Unit);
				});
			}
		}

		/// <summary>
		/// On a unit change, the old unit and value are read before the action overwrites them.
		/// </summary>
		private void UpdateEnergyConsumptionCostRate(PropertyNameValue propertyNameValue, string changedPropertyName)
		{
			if (changedPropertyName == nameof(PropertyNameValue.DataValue))
			{
				var original = Math.Round(ResourcePreferences.EnergyConsumptionCostRate.Value, FactoryOptionTabViewModel.DecimalDigits).ToString(CultureInfo.CurrentCulture);
				ProcessPropertyValueChange(propertyNameValue, original, (newEnergyConsumption) =>
				{
					ResourcePreferences.EnergyConsumptionCostRate.Value = newEnergyConsumption;
				}, double.Parse);
			}
			else if (changedPropertyName == nameof(SinglePropertyNameValue.Unit))
			{
				ProcessEnergyConsumptionUnitChange(propertyNameValue, ResourcePreferences.EnergyConsumptionCostRate.Unit, ResourcePreferences.EnergyConsumptionCostRate.Value, (newValue) =>
				{
					ResourcePreferences.EnergyConsumptionCostRate.Value = newValue;
					ResourcePreferences.EnergyConsumptionCostRate.Unit = FactoryUnits.GetEnergyConsumptionRateUnitEnum(propertyNameValue.Unit);
				});
			}
		}

		/// <summary>
		/// Load and unload time are edited on the transportation at the current index, with time
		/// units converted through HoursPerDay.
		/// </summary>
		private void UpdateLoadTime(PropertyNameValue propertyNameValue, string changedPropertyName)
		{
			if (changedPropertyName == nameof(PropertyNameValue.DataValue))
			{
				var original = Math.Round(OperationPreferences.Transportations[m_currentTransportationIndex].TransportationProps.LoadTime.Value, FactoryOptionTabViewModel.DecimalDigits).ToString(CultureInfo.CurrentCulture);

				ProcessPropertyValueChange(propertyNameValue, original, (newLoadTime) =>
				{
					OperationPreferences.Transportations[m_currentTransportationIndex].TransportationProps.LoadTime.Value = newLoadTime;
				}, double.Parse);
			}
			else if (changedPropertyName == nameof(SinglePropertyNameValue.Unit))
			{
				ProcessTimeUnitChange(propertyNameValue, OperationPreferences.Transportations[m_currentTransportationIndex].TransportationProps.LoadTime, (newValue) =>
				{
					OperationPreferences.Transportations[m_currentTransportationIndex].TransportationProps.LoadTime.Value = newValue;
					OperationPreferences.Transportations[m_currentTransportationIndex].TransportationProps.LoadTime.Unit = FactoryUnits.GetTimeUnitEnum(propertyNameValue.Unit);
				});
			}
		}

		private void UpdateUnloadTime(PropertyNameValue propertyNameValue, string changedPropertyName)
		{
			if (changedPropertyName == nameof(PropertyNameValue.DataValue))
			{
				var original = Math.Round(OperationPreferences.Transportations[m_currentTransportationIndex].TransportationProps.UnloadTime.Value, FactoryOptionTabViewModel.DecimalDigits).ToString(CultureInfo.CurrentCulture);

				ProcessPropertyValueChange(propertyNameValue, original, (newUnloadTime) =>
				{
					OperationPreferences.Transportations[m_currentTransportationIndex].TransportationProps.UnloadTime.Value = newUnloadTime;
				}, double.Parse);
			}
			else if (changedPropertyName == nameof(SinglePropertyNameValue.Unit))
			{
				ProcessTimeUnitChange(propertyNameValue, OperationPreferences.Transportations[m_currentTransportationIndex].TransportationProps.UnloadTime, (newValue) =>
				{
					OperationPreferences.Transportations[m_currentTransportationIndex].TransportationProps.UnloadTime.Value = newValue;
					OperationPreferences.Transportations[m_currentTransportationIndex].TransportationProps.UnloadTime.Unit = FactoryUnits.GetTimeUnitEnum(propertyNameValue.Unit);
				});
			}
		}

		/// <summary>
		/// Only a change of the selected index matters. Index 0 maps to bidirectional, matching the
		/// string order used when the property was built.
		/// </summary>
		private void UpdateDirectionality(PropertyNameValue propertyNameValue, string changedPropertyName)
		{
			if (changedPropertyName == nameof(CollectionPropertyNameValues.DataValueIndex))
			{
				var collectionPropertyNameValues = (CollectionPropertyNameValues)propertyNameValue;
				OperationPreferences.Transportations[m_currentTransportationIndex].TransportationProps.IsBidirectional = (collectionPropertyNameValues.DataValueIndex == 0);
			}
		}

		/// <summary>
		/// Index 0 maps to continuous, in the same order as the flow type strings added in
		/// CreateTransportation.
		/// </summary>
		private void UpdateContinuity(PropertyNameValue propertyNameValue, string changedPropertyName)
		{
			if (changedPropertyName == nameof(CollectionPropertyNameValues.DataValueIndex))
			{
				var collectionPropertyNameValues = (CollectionPropertyNameValues)propertyNameValue;
				OperationPreferences.Transportations[m_currentTransportationIndex].TransportationProps.IsContinuous = (collectionPropertyNameValues.DataValueIndex == 0);
			}
		}

		private void UpdateProcessCostRate(PropertyNameValue propertyNameValue, string changedPropertyName)
		{
			if (changedPropertyName == nameof(PropertyNameValue.DataValue))
			{
				var original = Math.Round(ResourcePreferences.ProcessingCostRate.Value, FactoryOptionTabViewModel.DecimalDigits).ToString(CultureInfo.CurrentCulture);
				ProcessPropertyValueChange(propertyNameValue, original, (newProcessingCostRate) =>
				{
					ResourcePreferences.ProcessingCostRate.Value = newProcessingCostRate;
				}, double.Parse);
			}
			else if (changedPropertyName == nameof(SinglePropertyNameValue.Unit))
			{
				ProcessCostRateUnitChange(propertyNameValue, ResourcePreferences.ProcessingCostRate, (newValue) =>
				{
					ResourcePreferences.ProcessingCostRate.Value = newValue;
					ResourcePreferences.ProcessingCostRate.Unit = FactoryUnits.GetCostRateUnitEnum(propertyNameValue.Unit);
				});
			}
		}

		/// <summary>
		/// Percent uptime has no unit, so only typed-in text is handled, and it is checked by the
		/// percentage validator before parsing.
		/// </summary>
		private void UpdatePercentUptime(PropertyNameValue propertyNameValue, string changedPropertyName)
		{
			if (changedPropertyName == nameof(PropertyNameValue.DataValue))
			{
				var original = Math.Round(ResourcePreferences.PercentUptime, FactoryOptionTabViewModel.DecimalDigits).ToString(CultureInfo.CurrentCulture);

				ProcessPropertyValueChange(propertyNameValue, original, (newPercentUptime) =>
				{
					ResourcePreferences.PercentUptime = newPercentUptime;
				}, double.Parse);
			}
		}

		/// <summary>
		/// Processing and setup time edit the operation at m_currentOperationIndex, so that index
		/// must point at the category being edited.
		/// </summary>
		private void UpdateProcessTime(PropertyNameValue propertyNameValue, string changedPropertyName)
		{
			if (changedPropertyName == nameof(PropertyNameValue.DataValue))
			{
				var original = Math.Round(OperationPreferences.Operations[m_currentOperationIndex].OperationProps.ProcessingTime.Value, FactoryOptionTabViewModel.DecimalDigits).ToString(CultureInfo.CurrentCulture);

				ProcessPropertyValueChange(propertyNameValue, original, (newProcessTime) =>
				{
					OperationPreferences.Operations[m_currentOperationIndex].OperationProps.ProcessingTime.Value = newProcessTime;
				}, double.Parse);
			}
			else if (changedPropertyName == nameof(SinglePropertyNameValue.Unit))
			{
				ProcessTimeUnitChange(propertyNameValue, OperationPreferences.Operations[m_currentOperationIndex].OperationProps.ProcessingTime, (newValue) =>
				{
					OperationPreferences.Operations[m_currentOperationIndex].OperationProps.ProcessingTime.Value = newValue;
					OperationPreferences.Operations[m_currentOperationIndex].OperationProps.ProcessingTime.Unit = FactoryUnits.GetTimeUnitEnum(propertyNameValue.Unit);
				});
			}
		}

		private void UpdateSetupTime(PropertyNameValue propertyNameValue, string changedPropertyName)
		{
			if (changedPropertyName == nameof(PropertyNameValue.DataValue))
			{
				var original = Math.Round(OperationPreferences.Operations[m_currentOperationIndex].OperationProps.SetupTime.Value, FactoryOptionTabViewModel.DecimalDigits).ToString(CultureInfo.CurrentCulture);

				ProcessPropertyValueChange(propertyNameValue, original, (newSetupTime) =>
				{
					OperationPreferences.Operations[m_currentOperationIndex].OperationProps.SetupTime.Value = newSetupTime;
				}, double.Parse);
			}
			else if (changedPropertyName == nameof(SinglePropertyNameValue.Unit))
			{
				ProcessTimeUnitChange(propertyNameValue, OperationPreferences.Operations[m_currentOperationIndex].OperationProps.SetupTime, (newValue) =>
				{
					OperationPreferences.Operations[m_currentOperationIndex].OperationProps.SetupTime.Value = newValue;
					OperationPreferences.Operations[m_currentOperationIndex].OperationProps.SetupTime.Unit = FactoryUnits.GetTimeUnitEnum(propertyNameValue.Unit);
				});
			}
		}

		/// <summary>
		/// Desired production rate uses the cost-rate unit enum for both parsing and conversion.
		/// </summary>
		private void UpdateDesiredProductionRate(PropertyNameValue propertyNameValue, string changedPropertyName)
		{
			if (changedPropertyName == nameof(PropertyNameValue.DataValue))
			{
				var original = Math.Round(OperationPreferences.DesiredProductionRate.Value, FactoryOptionTabViewModel.DecimalDigits).ToString(CultureInfo.CurrentCulture);

				ProcessPropertyValueChange(propertyNameValue, original, (newProductionRate) =>
				{
					OperationPreferences.DesiredProductionRate.Value = newProductionRate;
				}, double.Parse);
			}
			else if (changedPropertyName == nameof(SinglePropertyNameValue.Unit))
			{
				var originalUnit = OperationPreferences.DesiredProductionRate.Unit;
				var newUnit = FactoryUnits.GetCostRateUnitEnum(propertyNameValue.Unit);

				// If either unit maps to Unknown, no conversion is attempted. The value is reset
				// to 10 and the text to "10". Otherwise the value is converted with HoursPerDay,
				// shown rounded and stored unrounded. In both cases the new unit is stored
				// afterwards and the change is recorded.
				if (originalUnit == CostRateUnit.Unknown || newUnit == CostRateUnit.Unknown)
				{
					OperationPreferences.DesiredProductionRate.Value = 10;
					propertyNameValue.DataValue = "10";
				}
				else
				{
					var hoursPerDay = ResourcePreferences.HoursPerDay;
					var newValue = PropertyUnitConverter.Convert(OperationPreferences.DesiredProductionRate, newUnit, hoursPerDay);
					propertyNameValue.DataValue = Math.Round(newValue, FactoryOptionTabViewModel.DecimalDigits).ToString(CultureInfo.CurrentCulture);
					OperationPreferences.DesiredProductionRate.Value = newValue;
				}
				OperationPreferences.DesiredProductionRate.Unit = FactoryUnits.GetCostRateUnitEnum(propertyNameValue.Unit);
				InsertPropertyOfUnitChanged(propertyNameValue);
			}
		}

		/// <summary>
		/// Number of shifts is parsed as an int. The text must pass the shift validator, which also
		/// consults the hours-per-shift property, before int.Parse runs.
		/// </summary>
		private void UpdateNumberOfShifts(PropertyNameValue propertyNameValue, string changedPropertyName)
		{
			if (changedPropertyName == nameof(PropertyNameValue.DataValue))
			{
				var original = ResourcePreferences.NumberOfShifts.ToString(CultureInfo.CurrentCulture);
				ProcessPropertyValueChange(propertyNameValue, original, (newNumberOfShiftsValue) =>
				{
					ResourcePreferences.NumberOfShifts = newNumberOfShiftsValue;
				}, int.Parse);
			}
		}

		/// <summary>
		/// Hours per shift is parsed as a double, and its validator receives the number-of-shifts
		/// property for the cross-check.
		/// </summary>
		private void UpdateHoursPerShift(PropertyNameValue propertyNameValue, string changedPropertyName)
		{
			if (changedPropertyName == nameof(PropertyNameValue.DataValue))
			{
				var original = Math.Round(ResourcePreferences.HoursPerShift, FactoryOptionTabViewModel.DecimalDigits).ToString(CultureInfo.CurrentCulture);
				ProcessPropertyValueChange(propertyNameValue, original, (newHoursPerShiftValue) =>
				{
					ResourcePreferences.HoursPerShift = newHoursPerShiftValue;
				}, double.Parse);
			}
		}

		private void UpdatePartQuantity(PropertyNameValue propertyNameValue, string changedPropertyName)
		{
			if (changedPropertyName == nameof(PropertyNameValue.DataValue))
			{
				var original = Math.Round(OperationPreferences.PartQuantity, FactoryOptionTabViewModel.DecimalDigits).ToString(CultureInfo.CurrentCulture);

				ProcessPropertyValueChange(propertyNameValue, original, (newPartQuantity) =>
				{
					OperationPreferences.PartQuantity = newPartQuantity;
				}, double.Parse);
			}
		}

		/// <summary>
		/// Batch size is parsed as an int after the text passes the validator assigned in
		/// InitJobDefaults.
		/// </summary>
		private void UpdateBatchSize(PropertyNameValue propertyNameValue, string changedPropertyName)
		{
			if (changedPropertyName == nameof(PropertyNameValue.DataValue))
			{
				var original = OperationPreferences.BatchSize.ToString(CultureInfo.CurrentCulture);
				ProcessPropertyValueChange(propertyNameValue, original, (newBatchSize) =>
				{
					OperationPreferences.BatchSize = newBatchSize;
				}, int.Parse);
			}
		}

		/// <summary>
		/// The colour bar top value is parsed as an int. The fallback text is the stored integer,
		/// without rounding.
		/// </summary>
		private void UpdateColorBarTopBarValue(PropertyNameValue propertyNameValue, string changedPropertyName)
		{
			if (changedPropertyName == nameof(PropertyNameValue.DataValue))
			{
				var original = MeterPreferences.ColorBarTopBarValue.ToString(CultureInfo.CurrentCulture);
				ProcessPropertyValueChange(propertyNameValue, original, (newTopBarValue) =>
				{
					MeterPreferences.ColorBarTopBarValue = newTopBarValue;
				}, int.Parse);
			}
		}

		/// <summary>
		/// Once a low bound is accepted, it becomes the stored value that the high-range validator
		/// compares against.
		/// </summary>
		private void UpdateGaugeLowRangePercent(PropertyNameValue propertyNameValue, string changedPropertyName)
		{
			if (changedPropertyName == nameof(PropertyNameValue.DataValue))
			{
				var original = Math.Round(MeterPreferences.GaugeLowRangePercent, FactoryOptionTabViewModel.DecimalDigits).ToString(CultureInfo.CurrentCulture);
				ProcessPropertyValueChange(propertyNameValue, original, (newGaugeLowRangePercent) =>
				{
					MeterPreferences.GaugeLowRangePercent = newGaugeLowRangePercent;
				}, double.Parse);
			}
		}

		/// <summary>
		/// Once a high bound is accepted, the low-range validator compares new entries against it.
		/// </summary>
		private void UpdateGaugeHighRangePercent(PropertyNameValue propertyNameValue, string changedPropertyName)
		{
			if (changedPropertyName == nameof(PropertyNameValue.DataValue))
			{
				var original = Math.Round(MeterPreferences.GaugeHighRangePercent, FactoryOptionTabViewModel.DecimalDigits).ToString(CultureInfo.CurrentCulture);
				ProcessPropertyValueChange(propertyNameValue, original, (newGaugeHighRangePercent) =>
				{
					MeterPreferences.GaugeHighRangePercent = newGaugeHighRangePercent;
				}, double.Parse);
			}
		}

		/// <summary>
		/// The maximum power consumption has no unit, so only typed-in text changes are handled.
		/// </summary>
		private void UpdatePowerConsumptionMax(PropertyNameValue propertyNameValue, string changedPropertyName)
		{
			if (changedPropertyName == nameof(PropertyNameValue.DataValue))
			{
				var original = Math.Round(MeterPreferences.PowerConsumptionMax, FactoryOptionTabViewModel.DecimalDigits).ToString(CultureInfo.CurrentCulture);
				ProcessPropertyValueChange(propertyNameValue, original, (newPowerConsumptionMax) =>
				{
					MeterPreferences.PowerConsumptionMax = newPowerConsumptionMax;
				}, double.Parse);
			}
		}
		#endregion
	}
}
