// Stand-in for the host's document handling (part 002's needs): drawings created and opened, activated and closed with their events; document locks and events (no lisp and no view changes in the stand-in: those never fire).
using System;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public partial class DocumentCollectionEventArgs : EventArgs
    {
        public DocumentCollectionEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public sealed partial class DocumentCollection
    {
        public event DocumentCollectionEventHandler DocumentCreated;
        public event DocumentCollectionEventHandler DocumentToBeDeactivated;
        public event DocumentCollectionEventHandler DocumentActivated;
        public event DocumentCollectionEventHandler DocumentToBeDestroyed;

        public Document CurrentDocument => MdiActiveDocument;

        /// <summary>A new drawing from the template (a drawing file of the stand-in), or a default one; it becomes the active document.</summary>
        public Document Add(string templateFileName)
        {
            var db = new Database(templateFileName == null, false);
            if (templateFileName != null) db.ReadDwgFile(templateFileName, FileOpenMode.OpenForReadAndAllShare, false, null);
            return Created(new Document(db, "Drawing" + (m_documents.Count + 1) + ".dwg"));
        }

        /// <summary>The drawing file read into a new document named by its full path; it becomes the active document.</summary>
        public Document Open(string fileName, bool forReadOnly = false, string password = null)
        {
            var db = new Database(false, true);
            db.ReadDwgFile(fileName, forReadOnly ? FileOpenMode.OpenForReadAndReadShare : FileOpenMode.OpenForReadAndAllShare, false, password);
            return Created(new Document(db, Path.GetFullPath(fileName)) { IsReadOnly = forReadOnly });
        }

        Document Created(Document document)
        {
            m_documents.Add(document);
            DocumentCreated?.Invoke(this, new DocumentCollectionEventArgs(document));
            Activate(document);
            return document;
        }

        /// <summary>Makes the document the active one, telling the one left, that another became current, and the one activated.</summary>
        internal void Activate(Document document)
        {
            if (MdiActiveDocument == document) return;
            if (MdiActiveDocument != null) DocumentToBeDeactivated?.Invoke(this, new DocumentCollectionEventArgs(MdiActiveDocument));
            MdiActiveDocument = document;
            RaiseDocumentBecameCurrent(document);
            if (document != null) DocumentActivated?.Invoke(this, new DocumentCollectionEventArgs(document));
        }

        internal void Close(Document document)
        {
            DocumentToBeDestroyed?.Invoke(this, new DocumentCollectionEventArgs(document));
            RaiseDocumentDestroyed(document.Name);
            m_documents.Remove(document);
            if (MdiActiveDocument == document) Activate(m_documents.Count > 0 ? m_documents[m_documents.Count - 1] : null);
            document.Dispose();
        }
    }

    public enum DocumentLockMode { NotLocked = 0, AutoWrite = 1, ProtectedAutoWrite = 2, Read = 4, ProtectedRead = 8, Write = 16, ExclusiveWrite = 32 }

    /// <summary>Held while the document is changed from outside a command; nested locks count.</summary>
    public sealed partial class DocumentLock : IDisposable
    {
        readonly Document m_document;
        readonly DocumentLockMode m_previous;
        readonly string m_command;

        /// <summary>The lock mode changes for the command (its release for "#" and the command's name).</summary>
        internal DocumentLock(Document document, DocumentLockMode mode, string globalCommandName)
        {
            m_document = document;
            m_previous = document.LockMode;
            m_command = globalCommandName ?? "";
            document.ChangeLockMode(mode, m_command);
        }

        public void Dispose() => m_document.ChangeLockMode(m_previous, "#" + m_command);
    }

    public partial class CommandEventArgs : EventArgs
    {
        public CommandEventArgs(string globalCommandName) { GlobalCommandName = globalCommandName; }
        public string GlobalCommandName { get; }
    }

    public delegate void CommandEventHandler(object sender, CommandEventArgs e);

    public partial class LispWillStartEventArgs : EventArgs
    {
        public LispWillStartEventArgs(string firstLine) { FirstLine = firstLine; }
        public string FirstLine { get; }
    }

    public delegate void LispWillStartEventHandler(object sender, LispWillStartEventArgs e);

    public sealed partial class Document
    {
        public event CommandEventHandler CommandWillStart;
        public event CommandEventHandler CommandEnded;
        public event CommandEventHandler CommandCancelled;
        public event CommandEventHandler CommandFailed;
        public event LispWillStartEventHandler LispWillStart;
        public event EventHandler LispEnded;
        public event EventHandler LispCancelled;
        public event EventHandler ImpliedSelectionChanged;
        public event EventHandler ViewChanged;

        public bool IsActive => Application.DocumentManager.MdiActiveDocument == this;
        public DocumentLockMode LockMode { get; internal set; } = DocumentLockMode.NotLocked;
        public Autodesk.AutoCAD.DatabaseServices.TransactionManager TransactionManager => Database.TransactionManager;

        public DocumentLock LockDocument() => new DocumentLock(this, DocumentLockMode.Write, "");
        public DocumentLock LockDocument(DocumentLockMode lockMode, string globalCommandName, string localCommandName, bool promptIfFails) => new DocumentLock(this, lockMode, globalCommandName);

        /// <summary>Closes the document without saving it.</summary>
        public void CloseAndDiscard() => Application.DocumentManager.Close(this);

        /// <summary>A command's run on this document: started, then ended, cancelled (a cancelled prompt) or failed (an error).</summary>
        internal void OnCommandWillStart(string globalCommandName) => CommandWillStart?.Invoke(this, new CommandEventArgs(globalCommandName));
        internal void OnCommandEnded(string globalCommandName) => CommandEnded?.Invoke(this, new CommandEventArgs(globalCommandName));
        internal void OnCommandCancelled(string globalCommandName) => CommandCancelled?.Invoke(this, new CommandEventArgs(globalCommandName));
        internal void OnCommandFailed(string globalCommandName) => CommandFailed?.Invoke(this, new CommandEventArgs(globalCommandName));

        internal void RaiseImpliedSelectionChanged() => ImpliedSelectionChanged?.Invoke(this, EventArgs.Empty);
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public sealed partial class Document
    {
        /// <summary>Queues the text on the command line, to be read after what runs now: a new line or a space (outside
        /// parentheses and quotes) enters what precedes it; text after the last one is entered too; a cancel (Ctrl+C) has nothing to cancel here and is dropped.</summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            if (activate) Application.DocumentManager.Activate(this);
            var entries = new System.Collections.Generic.List<string>();
            var entry = new System.Text.StringBuilder();
            int depth = 0;
            bool quoted = false;
            foreach (var c in command.Replace("\x3", "").Replace("\r", ""))
            {
                if (c == '"') quoted = !quoted;
                else if (!quoted && c == '(') depth++;
                else if (!quoted && c == ')') depth--;
                if ((c == '\n' || c == ' ') && depth == 0 && !quoted) { entries.Add(entry.ToString()); entry.Clear(); }
                else entry.Append(c);
            }
            if (entry.Length > 0) entries.Add(entry.ToString());
            CadHost.CommandLine.Enqueue(entries.ToArray());
        }
    }
}
