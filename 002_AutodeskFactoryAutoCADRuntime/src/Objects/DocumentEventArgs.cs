using Autodesk.AutoCAD.ApplicationServices;
using System;

namespace Autodesk.Factory.AutoCAD.Runtime.Objects
{
    /// <summary>
    /// Carries the native document with a notice about the active drawing; the value is fixed at
    /// construction and may be whatever the caller passed, including null.
    /// </summary>
    public class DocumentEventArgs : EventArgs
    {
        private readonly Document m_doc;

        /// <summary>
        /// This class is not used by external applications.
        /// </summary>
        /// <param name="doc">The current active document.</param>
        internal DocumentEventArgs(Document doc)
        {
            m_doc = doc;
        }

        /// <summary>
        /// The current active document.
        /// </summary> 
        public Document Document
        {
            get { return m_doc; }
        }
    }

    /// <summary>
    /// Pairs the factory document with the refresh options that apply to it, both fixed once the
    /// notice is built.
    /// </summary>
    public class FactoryDocumentEventArgs : EventArgs
    {
        private readonly FactoryDocument m_factoryDoc;
        private readonly RefreshOptions m_options;

        /// <summary>
        /// This class is public internal used only.
        /// </summary>
        /// <param name="factoryDoc">The Factory current active document.</param>
        /// <param name="options">The refresh options of the document.</param>
        public FactoryDocumentEventArgs(FactoryDocument factoryDoc, RefreshOptions options = RefreshOptions.All)
        {
            m_factoryDoc = factoryDoc;
            m_options = options;
        }

        /// <summary>
        /// The current active document.
        /// </summary> 
        public FactoryDocument FactoryDocument
        {
            get { return m_factoryDoc; }
        }

        /// <summary>
        /// The refresh options of the document.
        /// </summary> 
        public RefreshOptions Options
        {
            get { return m_options; }
        }
    }

    /// <summary>
    /// Class to hold a flag specifying whether Lisp has started for the drawing.
    /// </summary>
    internal static class LispRelatedExtensions
    {
        private const string LispStartedKey = "FACT_LispStarted";

        public static bool GetLispStarted(this Document doc)
        {
            // A drawing that has never had the flag set reads as false rather than throwing; a
            // stored value that is not a bool would fail the cast.
            return ((doc.UserData.ContainsKey(LispStartedKey)) && ((bool)doc.UserData[LispStartedKey]) == true);
        }

        public static void SetLispStarted(this Document doc, bool value)
        {
            // Overwrites any earlier value under the same key, so the flag lives in the drawing's
            // user data and follows that drawing only.
            doc.UserData[LispStartedKey] = value;
        }
    }
}
