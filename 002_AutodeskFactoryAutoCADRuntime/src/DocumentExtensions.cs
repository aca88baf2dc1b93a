using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Windows;
using Autodesk.Factory.AutoCAD.DatabaseServices;
using Autodesk.Factory.AutoCAD.Models;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.Core.DwgResources;
using Autodesk.Factory.Models;
using Autodesk.Factory.Models.API;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
namespace Autodesk.Factory.AutoCAD.Runtime
{
    public static class DocumentExtensions
    {
        private const string EnterStr = "\n";
        private const string CancelCommand = "\x3\x3";
        private const string ClearCommandLine = "";
        public static bool NeedsSave(this Document doc)
        {
            return !IsTitled(doc) || HasUnsavedChanges(doc);
        }
        private static bool IsTitled_(Document doc)
        {
            return (short)GetVariable(doc, "DWGTITLED") != 0;
        }
        /// <summary>Is the drawing titled (has a name)?</summary>
        /// <param name="doc">Document</param>
        /// <returns>Bool indicating if drawing has a name</returns>
        public static bool IsTitled(this Document doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }
            return IsTitled_(doc);
        }
        private static bool IsSaved_(Document doc)
        {
            return Path.GetExtension(doc.Database.Filename).ToUpperInvariant() == ".DWG";
        }
        /// <summary>Does the drawing have a saved DWG file name?
        /// Checks to see if the file extension is DWG</summary>
        /// <param name="doc">Document</param>
        /// <returns>Bool indicating if drawing has a saved file</returns>
        public static bool IsSaved(this Document doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }
            return IsSaved_(doc);
        }
        private static bool IsNew_(this Document doc)
        {
            return string.IsNullOrWhiteSpace(Path.GetDirectoryName(doc.Name));
        }
        /// <summary>Is this a new drawing that hasn't been named or saved?</summary>
        /// <param name="doc">Document</param>
        /// <returns>Bool indicating if drawing has no name or file</returns>
        public static bool IsNew(this Document doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }
            return IsNew_(doc);
        }
        /// <summary>Get DBMOD system variable for the drawing.</summary>
        /// <param name="doc">Document</param>
        /// <returns>DBMOD value for the drawing</returns>
        public static short DbMod(this Document doc)
        {
            return (short)GetVariable(doc, "DBMOD");
        }
        /// <summary>
        /// DBMOD contains a copy of the database modification flags
        /// of the current drawing. The bits carry following meanings:
        ///      Bit code Description
        ///      1 General Change
        ///      2 Direct Database Change
        ///      4 AppID table modified
        ///      8 DimStyle table modified
        ///      16 Document has been save partially
        ///      32 External Reference modified
        /// </summary>
        /// <param name="doc">Document</param>
        /// <returns>Bool indicating if drawing has changed</returns>
        public static bool HasUnsavedChanges(this Document doc)
        {
            return DbMod(doc) != 0;
        }
        /// <summary>
        /// Indicates if the database has been changed (similar to HasUnsavedChanges()).
        /// 
        /// DBMOD contains a copy of the database modification flags
        ///  of the current drawing. The bits carry following meanings:
        ///      Bit code Description
        ///      1 General Change
        ///      2 Direct Database Change
        ///      4 AppID table modified
        ///      8 DimStyle table modified
        ///      16 Document has been save partially
        ///      32 External Reference modified
        /// </summary>
        /// <param name="doc">Document</param>
        /// <returns>Bool indicating if database has changed</returns>
        public static bool HasDatabaseChanges(this Document doc)
        {
            return DbMod(doc) % 2 != 0;
        }
        /// <summary>GetVariable exposed in the MDI document. Handy shortcut accessor.</summary>
        /// <param name="doc">Document</param>
        /// <param name="variableName">System variable</param>
        /// <returns>Value of system variable (user is responsible for casting or conversion)</returns>
        public static object GetVariable(this Document doc, string variableName)
        {
            dynamic acadDoc = doc.GetAcadDocument();
            return acadDoc.GetVariable(variableName);
        }
        /// <summary>
        /// Get system variable specified, performs conversion with given overloaded generic parameter.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="doc">Document</param>
        /// <param name="variableName">System variable</param>
        /// <returns>Value converted to T</returns>
        public static T GetVariable<T>(this Document doc, string variableName)
        {
            dynamic acadDoc = doc.GetAcadDocument();
            object ret = acadDoc.GetVariable(variableName);
            return (T)Convert.ChangeType(ret, typeof(T), CultureInfo.CurrentCulture);
        }
        /// <summary>
        /// Has the document been modified by the Factory Design Utility or have
        /// stations been defined?
        /// </summary>
        /// <param name="doc">Document</param>
        /// <returns>Bool indicating if stations are defined in the document</returns>
        public static bool HasStations(this Document doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }
            FactoryDocument factDoc = FactoryDocument.Find(doc);
            return factDoc != null && factDoc.HasStations();
        }
        private static ModelsContainer GetModelsContainer(FactoryDocument factDoc)
        {
            if (!FactoryDWGModel.HasModelsContainer(factDoc.NativeDatabase))
            {
                return null;
            }
            return factDoc.ResourceService.FactoryModel.ModelsContainer;
        }
        public static bool HasStations(this FactoryDocument factDoc)
        {
            if (factDoc == null)
            {
                throw new ArgumentNullException(nameof(factDoc));
            }
            var objectId = GetModelsContainer(factDoc);
            if ((objectId == null || objectId.ObjectId.IsNull || (objectId.ObjectId.IsErased || !objectId.ObjectId.IsValid)) || objectId.ResourceRootId.IsNull)
            {
                return false;
            }
            return objectId.ResourceRootId.Use<Resource, ObjectId<Resource>[]>(r => r.Children).Any<ObjectId<Resource>>();
        }
        /// <summary>
        /// Does the drawing have any operations defined? Basically not a NC network yet. :)
        /// </summary>
        /// <param name="doc">Document</param>
        /// <returns>True if drawing has operations</returns>
        public static bool HasRoutings(this Document doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }
            FactoryDocument factDoc = FactoryDocument.Find(doc);
            if (factDoc == null)
            {
                return false;
            }
            ModelsContainer objectId = GetModelsContainer(factDoc);
            if ((objectId == null || objectId.ObjectId.IsNull || (objectId.ObjectId.IsErased || !objectId.ObjectId.IsValid)))
            {
                return false;
            }
            return objectId.OperationRoots.Any<ObjectId<Operation>>();
        }
        /// <summary>
        /// Does the drawing have any products to check out?
        /// </summary>
        /// <param name="factoryDoc">Drawing</param>
        /// <returns>True if drawing has products</returns>
        public static bool HasProducts(this FactoryDocument factoryDoc)
        {
            if (factoryDoc == null)
            {
                throw new ArgumentNullException(nameof(factoryDoc));
            }
            var objectId = GetModelsContainer(factoryDoc);
            if ((objectId == null || objectId.ObjectId.IsNull || (objectId.ObjectId.IsErased || !objectId.ObjectId.IsValid)))
            {
                return false;
            }
            return objectId.ProductRoots.Any<ObjectId<Product>>();
        }
        /// <summary>
        /// Does the drawing have any products to check out?
        /// </summary>
        /// <param name="doc">Drawing</param>
        /// <returns>True if drawing has products</returns>
        public static bool HasProducts(this Document doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }
            FactoryDocument factDoc = FactoryDocument.Find(doc);
            if (factDoc == null)
            {
                return false;
            }
            return factDoc.HasProducts();
        }
        public static void SendCommandToExecute(this FactoryDocument factoryDoc, string command, SendCommandOptions options = SendCommandOptions.DefaultWithCancel)
        {
            SendCommandToExecute(factoryDoc.NativeDocument, command, options);
        }
        /// <summary>Send a string to the command line to execute</summary>
        /// <param name="doc">Document</param>
        /// <param name="command">the command sequence to send</param>
        public static void SendCommandToExecute(this Document doc, string command, SendCommandOptions options = SendCommandOptions.DefaultWithCancel)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }
            if (string.IsNullOrWhiteSpace(command))
            {
                throw new ArgumentNullException(nameof(command));
            }
            var commandString = command + EnterStr;
            if ((options & SendCommandOptions.CancelCurrent) == SendCommandOptions.CancelCurrent)
            {
                if (!string.IsNullOrWhiteSpace(doc.CommandInProgress) || !doc.Editor.IsQuiescent)
                {
                    commandString = CancelCommand + commandString;
                }
                else
                {
                    doc.SendStringToExecute(ClearCommandLine, false, false, false);
                }
            }
            doc.SendStringToExecute(
                    commandString,
                    (options & SendCommandOptions.ActivateTarget) == SendCommandOptions.ActivateTarget,
                    (options & SendCommandOptions.WrapUpInActiveDocument) == SendCommandOptions.WrapUpInActiveDocument,
                    (options & SendCommandOptions.EchoCommand) == SendCommandOptions.EchoCommand);
        }
        /// <summary>Empty the command line and cancel any command that is in progress</summary>
        /// <param name="factoryDoc">Document</param>
        public static void ClearCommandEditor(this FactoryDocument factoryDoc)
        {
            if (factoryDoc == null)
            {
                throw new ArgumentNullException(nameof(factoryDoc));
            }
            ClearCommandEditor(factoryDoc.NativeDocument);
        }
        /// <summary>Empty the command line and cancel any command that is in progress.</summary>
        /// <param name="doc">Document</param>
        public static void ClearCommandEditor(this Document doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }
            doc.SendStringToExecute(CancelCommand, false, true, false);
        }
        public static DocumentLock LockDocument(this Document doc, string internalReason)
        {
            DocumentLockMode mode = DocumentLockMode.Write;
            return doc.LockDocument(mode, internalReason);
        }
        public static DocumentLock LockDocument(this Document doc, DocumentLockMode mode, string internalReason)
        {
            internalReason = null;
            return doc.LockDocument(mode, internalReason, internalReason, false);
        }
        /// <summary>Get the content resources associated to this drawing via an extension dictionary. If
        /// no resource data has been added to the model, an exception will be thrown.</summary>
        /// <param name="document">This DWG</param>
        /// <returns>The resource root</returns>
        public static ResourceService ResourceService(this Document document)
        {
            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }
            FactoryDocument factDoc = FactoryDocument.Find(document);
            if (factDoc == null)
            {
                throw new InvalidOperationException();
            }
            ResourceService svc = factDoc.ResourceService;
            if (svc == null)
            {
                throw new InvalidOperationException();
            }
            return svc;
        }
        private static void ValidateDocumentAndName(Document document, string name)
        {
            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentNullException(nameof(name));
            }
        }
        /// <summary>Sets a bool value in the user data for the document.
        /// This is stored in-memory and will not be persisted.</summary>
        /// <param name="document">Document</param>
        /// <param name="name">Name in user data collection for this document</param>
        /// <param name="value">Value to set</param>
        public static void SetValue(this Document document, string name, bool value)
        {
            ValidateDocumentAndName(document, name);
            document.UserData[name] = value;
        }
        /// <summary>Sets a user type value in the user data for the document.
        /// This is stored in-memory and will not be persisted.</summary>
        /// <typeparam name="T">User type</typeparam>
        /// <param name="document">Document</param>
        /// <param name="name">Name in user data collection for this document</param>
        /// <param name="value">Value to set</param>
        public static void SetValue<T>(this Document document, string name, T value)
        {
            ValidateDocumentAndName(document, name);
            document.UserData[name] = value;
        }
        /// <summary>Get the value for this document from the user data collection.
        /// This gets an in-memory object for this document. If the object isn't
        /// of the expected type an InvalidCastException will be thrown.
        /// If no value was stored for the given document with this name,
        /// the type's default value is returned.</summary>
        /// <param name="document">Document</param>
        /// <param name="name">Name in user data collection for this document</param>
        /// <returns>Value of type T</returns>
        public static T GetValue<T>(this Document document, string name)
        {
            ValidateDocumentAndName(document, name);
            if (!document.UserData.ContainsKey(name))
            {
                return default(T);
            }
            return (T)document.UserData[name];
        }
        public static void ClearValue(this Document document, string name)
        {
            ValidateDocumentAndName(document, name);
            if (document.UserData.ContainsKey(name))
            {
                document.UserData.Remove(name);
            }
        }


        public static bool HasInProgressRunningCommand(this Document document)
        {
            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }
            string cmdInProgress = document.CommandInProgress;
            // CommandInProgress will return name of cmd or "" if no cmd running, otherwise null.
            if (cmdInProgress != null && cmdInProgress.Length > 0)
            {
                // Another command from an inprogress command or explicitly from AutoCAD command-line?
                return true;
            }
            return false;
        }
    }
}
