using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Factory.AutoCAD.Runtime.Utilities;
using Autodesk.Factory.Core.Settings;
using Autodesk.Factory.Utils.Exceptions;

using SysAppContext = Autodesk.AutoCAD.Runtime.SystemObjects;

namespace Autodesk.Factory.AutoCAD.Runtime
{
    /// <summary>
    /// Provide basic functionality for AutoCAD application.
    /// </summary>
    public abstract class RuntimeApplication : IExtensionApplication
    {
        /// <summary>
        /// Perform plugin initialization.
        /// </summary>
        /// <remarks>Loaded by either code loading or demand loading.</remarks>
        public void Initialize()
        {
            OnInitialize();
        }

        protected virtual void OnInitialize()
        {

            // Initiate Global Exception Logger
            GlobalExceptionLogger.Initialize();

            // This forces AutoDesk Vault client runtime to be loaded.
            // If the client DLLs are not loaded at this point then
            // they will resolve the assembly binding late
            // and that will cause source control to prompt with
            // a dialog asking where to look for the assemblies.
            SysAppContext.DynamicLinker.LoadModule("AcConnectWebServices.arx", true, false);

            AddOverrule<Polyline, ExplicitPathVisibility>(true);
            AddOverrule<BlockReference, BIMEConnectorOverrule>(true);

            // Initialize AnnotationSettings instance.
            var acadDatabase = Application.DocumentManager.MdiActiveDocument.Database;
            var isMetric = acadDatabase.Measurement == MeasurementValue.Metric;
            AnnotationSettings.InitializeCurrentSettings(isMetric);

            // Regen to make effective changes.
            var doc = Application.DocumentManager.MdiActiveDocument;
            var editor = doc.Editor;
            editor.Regen();
        }

        /// <summary>
        /// Perform MDC unloading and terminate operation.
        /// </summary>
        public void Terminate()
        {
            OnTerminate();
        }

        protected virtual void OnTerminate()
        {
        }

        private static TOverrule AddOverrule<TEntity, TOverrule>(bool bAtLast)
            where TEntity : Entity
            where TOverrule : Overrule, new()
        {
            TOverrule overrule = null;
            TOverrule overrulePtr;
            try
            {
                overrule = new TOverrule();
                Overrule.AddOverrule(RXObject.GetClass(typeof(TEntity)), overrule, bAtLast);
                overrulePtr = overrule;
                overrule = null;
            }
            finally
            {
                overrule?.Dispose();
            }
            Overrule.Overruling = true;
            return overrulePtr;
        }
    }
}
