using System;
using System.ComponentModel;
using System.Linq;
using Autodesk.Factory.AutoCAD.Addin.Objects;
using Autodesk.Factory.AutoCAD.Core.Solvers;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.Core.Utilities;

namespace Autodesk.Factory.AutoCAD.ViewModels
{
    /// <summary>
    /// The result of a document's analysis as its indicator windows show it: the transient graphics drawn for it, and
    /// the unit its travel distances are given in (the document's analysis length unit).
    /// </summary>
    internal sealed class OptimizationResultViewModel : TransientIntensityManager, INotifyPropertyChanged
    {
        public OptimizationResultViewModel(FactoryDocument factoryDocument)
            : base(factoryDocument)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// What the stations' intensities measure in the analysis that Initialize starts; it numbers as the document's
        /// intensity type (quantity, distance, cost).
        /// </summary>
        public TransportationAnalysisMode TransportationAnalysisMode { get; set; }

        /// <summary>
        /// The short name of the analysis length unit. Setting another unit saves it in the document and runs the
        /// active analysis again, so its distances come in the new unit; a name that is no length unit is ignored.
        /// </summary>
        public string TravelDistanceUnit
        {
            get { return FactoryDocument.MeterPreferences.AnalysisLengthUnit.ToDisplayStringInShort(); }
            set
            {
                LengthUnit[] units = Enum.GetValues(typeof(LengthUnit)).Cast<LengthUnit>().Where(u => u.ToDisplayStringInShort() == value).ToArray();
                if (units.Length == 0 || units[0] == FactoryDocument.MeterPreferences.AnalysisLengthUnit)
                    return;

                FactoryDocument.MeterPreferences.AnalysisLengthUnit = units[0];
                FactoryDocument.SaveMeterPreferences();
                if (FactoryDocument.Database.IsOptimizationActive)
                    FactoryDocument.Database.AnalysisEngine.Analyze();
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TravelDistanceUnit)));
            }
        }

        /// <summary>
        /// Starts the document's analysis anew in the mode set, its intensities relative to this run, and has the
        /// windows bound to this result show it.
        /// </summary>
        public void Initialize()
        {
            var analysisEngine = FactoryDocument.Database.AnalysisEngine;
            analysisEngine.IntensityType = (IntensityType)TransportationAnalysisMode;
            analysisEngine.Initialize();
            analysisEngine.ResetInitialValue = true;
            analysisEngine.Analyze();
            analysisEngine.ResetInitialValue = false;
            // Each station follows its base point while the analysis runs: moving one analyses again.
            foreach (var station in FactoryDocument.ResourceService.FactoryModel.ModelsContainer.RootResourceInstance.ChildInstances)
                Association.BuildAssociation(FactoryDocument, station, analysisEngine);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }

        /// <summary>
        /// Ends the document's analysis: stations still being moved count where they are drawn again, the analysis is
        /// made inactive and forgets its jobs and results, the stations no longer follow their base points, and the
        /// result's transient graphics go.
        /// </summary>
        public void StopAnalysis()
        {
            var database = FactoryDocument.Database;
            foreach (var station in FactoryDocument.ResourceService.FactoryModel.ModelsContainer.RootResourceInstance.ChildInstances)
                database.AnalysisEngine.RemoveMovedResource(station);
            Association.ResetAssociation(FactoryDocument.NativeDocument);
            database.StopOptimization();
            ClearTransients();
        }

        /// <summary>Takes the result's transient graphics off the drawing.</summary>
        public void ClearTransient()
        {
            ClearTransients();
        }
    }
}
