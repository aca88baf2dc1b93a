using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
using Autodesk.Factory.Core;
using Autodesk.Factory.Core.Analytics;
using Autodesk.Factory.Core.AssetService;
using Autodesk.Factory.License;
using AD = Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.Factory.AutoCAD.Addin
{
    /// <summary>
    /// Base Class for Autocad Command like Import data, Export data  to  inherit, Please overwrite OnExecute method
    /// </summary>
    internal abstract class AddinCommand
    {
        // Keep command name list for analytics
        static Dictionary<string, Type> commandNames = new Dictionary<string, Type>(StringComparer.InvariantCultureIgnoreCase);

        public const string FactoryGroupName = "FACT";
        public const string GROUP_NAME = FactoryGroupName;

        /// <summary>
        /// What ACAD command string will this manaully running (can be null). For manually command is International.
        /// </summary>
        public string CommandString { get; set; }

        public bool RequiresActiveDocument { get; set; } = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="AddinCommand"/> class.
        /// </summary>
        protected AddinCommand()
        {
            // The short type name, not the full name, is the analytics key. The registry ignores
            // case, so "FooCommand" and "foocommand" from two different types count as a clash and
            // throw.
            string name = GetType().Name;
            if (commandNames.ContainsKey(name))
            {
                // we already have a command with this name, make sure it is the same class
                if (GetType() != commandNames[name])
                {
                    // if this fails, we need to go change at least one of the command names
                    // since commands must have unique names for analytics
                    throw new ApplicationException(
                        $"Command name '{name}' is used by two different commands: {GetType().FullName} and {commandNames[name].FullName}.  Please change this so that command names are unique for analytics");
                }
            }
            else
            {
                // This is a static dictionary that is not locked. Creating a command a second time
                // from the same type is allowed and leaves the entry as it is.
                commandNames.Add(name, GetType());
            }
            InternalName = name;
        }

        /// <summary>
        /// Gets the internal name for .NET
        /// </summary>
        /// <value>The name of the internal.</value>
        public string InternalName { get; private set; }

        /// <summary>
        /// Asks the licence wrapper each time. Execute does nothing at all when this returns false.
        /// </summary>
        public bool CheckLicence()
        {
            return AddInLicenseWrapper.Instance().ConfirmLicense();
        }

        /// <summary>
        /// Writes a warning to the command line and returns false when the active document is not
        /// in the Asset Builder environment. It expects a document to be open, because it reads
        /// doc.Editor.
        /// </summary>
        protected static bool IsExecuteCommandsInsideAB()
        {
            var doc = AD.Core.Application.DocumentManager.MdiActiveDocument;
            if (!AssetBuilderUtil.IsInAssetBuilderEnvironment(doc))
            {
                doc.Editor.WriteMessage(Properties.Resources.WarningMsg_WhenExecuteABCommandOutOfAB);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Determines whether this instance can execute
        /// </summary>
        public bool CanExecute()
        {
            return OnCanExecute();
        }

        /// <summary>
        /// A method that will reside in the ACAD assembly to instantiate the addin command.
        /// This is so the ACAD assembly can directly call the constructor if needed and override this method.
        /// </summary>
        public virtual void ACADEntryPoint()
        {
        }

        /// <summary>
        /// Allow the derived class to decide if we can execute
        /// </summary>
        /// <returns></returns>
        protected virtual bool OnCanExecute()
        {
            // default is true
            return true;
        }

        /// <summary>
        /// Executes this instance
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] // Add this to see full stack trace in _ACFCommand
        public virtual void Execute()
        {
            // The licence is checked before CanExecute because && stops early. If either check
            // fails, nothing runs and no analytics are recorded.
            if (CheckLicence() && CanExecute())
            {

                Trace.WriteLine($"*** Executing command: {InternalName}");

                try
                {
                    // Runs before OnExecute on the same active document, so every command starts
                    // from this prepared state.
                    DocumentUtil.MakeEditXrefAsLayout(AD.Core.Application.DocumentManager.MdiActiveDocument);
                    OnExecute(AD.Core.Application.DocumentManager.MdiActiveDocument);
                    Trace.WriteLine($"*** Finished command: {InternalName}");
                }
                catch (Exception ex)
                {
                    // We may be called from outside the sandbox (executing ACAD code), so
                    // catch and write command exceptions out, instead of allowing exceptions
                    // to bubble up into ACAD with no information
                    string message = string.Format(CultureInfo.CurrentCulture, Properties.Resources.InitializationErrorMsg, InternalName, ex.ToString());
                    // The active document can be null, for example when no drawing is open. In
                    // that case the error is dropped and nothing is shown.
                    if (AD.Core.Application.DocumentManager.MdiActiveDocument != null)
                    {
                        AD.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(message);
                    }
                }

                // attempt to record stats (report which command we are actually running)
                try
                {
                    // This is recorded after the command whether it succeeded or threw. A failure
                    // here must never reach the host.
                    AnalyticsDataRecorder.RecordCommand(InternalName);
                }
                catch
                {
                    // ignore any exceptions that occur from recording analytics
                }
            }
        }

        protected abstract void OnExecute(AD.Document mdiActiveDocument);
    }
}
