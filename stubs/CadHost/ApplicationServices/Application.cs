// Stand-in for the host application: its documents (one new drawing at start) and its events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using CadHost;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static partial class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static event EventHandler QuitWillStart;

        internal static void RaiseQuitWillStart() => QuitWillStart?.Invoke(null, EventArgs.Empty);
    }

    public sealed partial class DocumentCollection : IEnumerable<Document>
    {
        readonly List<Document> m_documents = new List<Document>();

        internal DocumentCollection() { MdiActiveDocument = Add(new Database(true, false)); }

        public Document MdiActiveDocument { get; set; }
        public int Count => m_documents.Count;

        public Document GetDocument(Database database) => m_documents.FirstOrDefault(d => d.Database == database);

        internal Document Add(Database database)
        {
            var doc = new Document(database, "Drawing" + (m_documents.Count + 1) + ".dwg");
            m_documents.Add(doc);
            return doc;
        }

        public IEnumerator<Document> GetEnumerator() => m_documents.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed partial class Document : DisposableWrapper
    {
        /// <summary>Rollover tooltip monitors attached by the native side (their handles).</summary>
        internal readonly List<IntPtr> RolloverMonitors = new List<IntPtr>();

        internal Document(Database database, string name)
        {
            UnmanagedObject = NativeObjects.Add(this);
            Database = database;
            Name = name;
            Editor = new EditorInput.Editor(this);
        }

        public Database Database { get; }
        public EditorInput.Editor Editor { get; }
        public string Name { get; }
    }
}
