/*
 * Holds process-wide factory state: the document manager, the current edit context and the user
 * preferences. The static constructor creates the document manager, registers a CurrentEditContext
 * singleton in the Unity container, and loads preferences. Preferences come from an XML file under
 * the host's roamable root folder. If that file is missing, unreadable or malformed, default
 * preferences are used. SavePreferences writes the same file back. The chaining-style lookup maps
 * a drawing's measurement system to an ANSI or ISO style file.
 */
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.Runtime.Preferences;
using Autodesk.Factory.Core.AssetChaining;
using Autodesk.Factory.Core.Main;
using Autodesk.Factory.DwgUtils;
using AcApp = Autodesk.AutoCAD.ApplicationServices;
using AcDb = Autodesk.AutoCAD.DatabaseServices;
using System;
using System.IO;
using System.Xml.Serialization;
using Autodesk.Factory.Models.API;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.AutoCAD.Runtime.Utilities;

namespace Autodesk.Factory.AutoCAD
{
    static public class FactoryApplication
    {
        /// <summary>
        /// Resolved from the Unity container on every access; it returns the instance the static
        /// constructor registered.
        /// </summary>
        public static ICurrentEditContext CurrentEditContext => FactoryCore.UnityContainer.Resolve<ICurrentEditContext>();

        static FactoryApplication()
        {
            s_documentManager = new FactoryDocumentManager();

            // Register singleton instance in Unity container
            FactoryCore.UnityContainer.RegisterInstance<ICurrentEditContext>(new CurrentEditContext());

            LoadPreferences();
        }

        /// <summary>
        /// Opening errors propagate to the caller; only deserialization failures
        /// (InvalidOperationException) are swallowed, and they leave the field unchanged.
        /// </summary>
        private static void LoadPreferences(string fileName)
        {
            using (var reader = new StreamReader(fileName))
            {
                try
                {
                    var xs = new XmlSerializer(typeof(ApplicationPreferences));
                    ApplicationPreferences = xs.Deserialize(reader) as ApplicationPreferences;
                }
                catch (InvalidOperationException)
                {
                    //deserialization failed, the file is corrupted, can be safely ignored
                }
            }
        }

        /// <summary>
        /// IOException from reading is swallowed as well. Any failure leaves the field null, so the
        /// constructor defaults of ApplicationPreferences apply.
        /// </summary>
        private static void LoadPreferences()
        {
            if (File.Exists(FactoryPreferencesFileName))
            {
                try
                {
                    LoadPreferences(FactoryPreferencesFileName);
                }
                catch (IOException)
                {
                }
            }

            if (ApplicationPreferences == null)
                ApplicationPreferences = new ApplicationPreferences();
        }

        private static string FactoryPreferencesFileName
        {
            get
            {
                return
                    Path.Combine(AcDb.HostApplicationServices.Current.RoamableRootFolder,
                                 "FactoryPreferences.xml");
            }
        }

        /// <summary>
        ///	Get the Factory specific chaining style provider from given database
        /// </summary>
        public static ChainingStyleProvider GetFactoryAssetChainingStyle(AcDb.MeasurementValue databaseMeasure)
        {
            // English drawings get the ANSI style file and Metric drawings get the ISO one; any
            // other value throws.
            switch (databaseMeasure)
            {
                case AcDb.MeasurementValue.English:
                    return new ChainingStyleProvider
                    {
                        StyleFile = FactoryCoreSettings.AssetChainingStyleFilePathANSI
                    };
                case AcDb.MeasurementValue.Metric:
                    return new ChainingStyleProvider
                    {
                        StyleFile = FactoryCoreSettings.AssetChainingStyleFilePathISO
                    };
                default:
                    throw new ArgumentOutOfRangeException("databaseMeasure");
            }
        }

        private static readonly FactoryDocumentManager s_documentManager;

        static public FactoryDocumentManager DocumentManager
        {
            get { return s_documentManager; }
        }

        private static ApplicationPreferences ApplicationPreferences;

        public static ApplicationPreferences AppPreferences
        {
            get { return ApplicationPreferences; }
        }

        /// <summary>
        /// Overwrites the preferences file. Unlike loading, I/O and serialization errors here are
        /// not caught and reach the caller.
        /// </summary>
        public static void SavePreferences()
        {
            using (TextWriter writer = new StreamWriter(FactoryPreferencesFileName))
            {
                var xs = new XmlSerializer(typeof(ApplicationPreferences));
                xs.Serialize(writer, ApplicationPreferences);
            }
        }
    }


    /// <summary>
    /// XmlSerializer runs the parameterless constructor before reading, so any property absent from
    /// a stored file keeps the default set there.
    /// </summary>
    [Serializable]
    public class ApplicationPreferences
    {
        public ApplicationPreferences()
        {
            SelectionMode = FactorySelectionMode.TopDown;
            SnapToConnector = true;
            SnapTolerance = 20;
            OnlyShowAssetsWith2D = true;
        }

        public FactorySelectionMode SelectionMode { get; set; }

        /// <summary>
        /// The window position properties stay null until assigned.
        /// </summary>
        public double? OptimizationWindowLeft { get; set; }

        public double? OptimizationWindowTop { get; set; }

        public double? MachineWindowLeft { get; set; }

        public double? MachineWindowTop { get; set; }

        public bool SnapToConnector { get; set; }

        public int SnapTolerance { get; set; }

        public bool OnlyShowAssetsWith2D { get; set; }
    }
}
