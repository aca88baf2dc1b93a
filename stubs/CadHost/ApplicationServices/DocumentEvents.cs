// Stand-in for the host's document events and state (part 001's needs): the current document, documents destroyed, lock
// mode changes (a handler may veto one), the drawing's modified flags kept across a change, each document's window.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public partial class DocumentDestroyedEventArgs : EventArgs
    {
        public DocumentDestroyedEventArgs(string fileName) { FileName = fileName; }
        public string FileName { get; }
    }

    public delegate void DocumentDestroyedEventHandler(object sender, DocumentDestroyedEventArgs e);

    public partial class DocumentLockModeWillChangeEventArgs : EventArgs
    {
        public DocumentLockModeWillChangeEventArgs(Document document, DocumentLockMode currentMode, DocumentLockMode myNewMode, string globalCommandName)
        {
            Document = document; CurrentMode = currentMode; MyNewMode = myNewMode; GlobalCommandName = globalCommandName;
        }
        public Document Document { get; }
        public DocumentLockMode CurrentMode { get; }
        public DocumentLockMode MyNewMode { get; }
        public string GlobalCommandName { get; }
    }

    public delegate void DocumentLockModeWillChangeEventHandler(object sender, DocumentLockModeWillChangeEventArgs e);

    /// <summary>A lock mode changed; a handler's veto undoes the change.</summary>
    public partial class DocumentLockModeChangedEventArgs : EventArgs
    {
        public DocumentLockModeChangedEventArgs(Document document, DocumentLockMode myPreviousMode, DocumentLockMode myCurrentMode, string globalCommandName)
        {
            Document = document; MyPreviousMode = myPreviousMode; MyCurrentMode = myCurrentMode; GlobalCommandName = globalCommandName;
        }
        public Document Document { get; }
        public DocumentLockMode MyPreviousMode { get; }
        public DocumentLockMode MyCurrentMode { get; }
        public string GlobalCommandName { get; }
        internal bool Vetoed { get; private set; }
        public void Veto() => Vetoed = true;
    }

    public delegate void DocumentLockModeChangedEventHandler(object sender, DocumentLockModeChangedEventArgs e);

    public sealed partial class DocumentCollection
    {
        /// <summary>Another document (or none) became the current one.</summary>
        public event DocumentCollectionEventHandler DocumentBecameCurrent;
        /// <summary>A document is closed; it still counts among the documents while its handlers run.</summary>
        public event DocumentDestroyedEventHandler DocumentDestroyed;
        public event DocumentLockModeWillChangeEventHandler DocumentLockModeWillChange;
        public event DocumentLockModeChangedEventHandler DocumentLockModeChanged;

        internal void RaiseDocumentBecameCurrent(Document document) => DocumentBecameCurrent?.Invoke(this, new DocumentCollectionEventArgs(document));
        internal void RaiseDocumentDestroyed(string fileName) => DocumentDestroyed?.Invoke(this, new DocumentDestroyedEventArgs(fileName));
        internal void RaiseLockModeWillChange(DocumentLockModeWillChangeEventArgs e) => DocumentLockModeWillChange?.Invoke(this, e);
        internal void RaiseLockModeChanged(DocumentLockModeChangedEventArgs e) => DocumentLockModeChanged?.Invoke(this, e);
    }

    public sealed partial class Document
    {
        readonly Stack<short> m_dbmods = new Stack<short>();

        /// <summary>Keeps the drawing's modified flags, to be put back by PopDbmod.</summary>
        public void PushDbmod() => m_dbmods.Push(Database.Dbmod);

        /// <summary>Puts back the modified flags last kept, undoing what changed them since.</summary>
        public void PopDbmod() => Database.Dbmod = m_dbmods.Pop();

        /// <summary>The document's window.</summary>
        public Windows.Window Window => Windows.DocumentWindow.Of(this);

        /// <summary>Changes the lock mode for the command, telling the document manager before and after; a veto puts the
        /// mode back and fails the lock (a release, "#" and the command's name, can't be vetoed).</summary>
        internal void ChangeLockMode(DocumentLockMode mode, string globalCommandName)
        {
            var previous = LockMode;
            Application.DocumentManager.RaiseLockModeWillChange(new DocumentLockModeWillChangeEventArgs(this, previous, mode, globalCommandName));
            LockMode = mode;
            var e = new DocumentLockModeChangedEventArgs(this, previous, mode, globalCommandName);
            Application.DocumentManager.RaiseLockModeChanged(e);
            if (!e.Vetoed || globalCommandName.StartsWith("#")) return;
            LockMode = previous;
            throw new Exception(ErrorStatus.LockViolation);
        }
    }
}
