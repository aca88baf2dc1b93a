/*
 * Watches Inventor files that back cached DWG objects and clears the ribbon's active document
 * whenever one of them is touched. Each watcher is keyed by the DWG path but watches the Inventor
 * file's folder, filtered to that single file name. AddFile creates and starts a watcher, and
 * RemoveFile stops it and drops the entry. Every change, creation, deletion or rename event hops
 * to the UI thread before it touches the ribbon view model.
 */
using System.Collections.Generic;
using System.IO;
using Autodesk.Factory.Core.Misc;

namespace Autodesk.Factory.AutoCAD.Addin.Objects
{
    internal class FileMonitor
    {
        private Dictionary<string, FileSystemWatcher> FilePathToSystemWatchers = new Dictionary<string, FileSystemWatcher>();

        /// <summary>
        /// Start a file watcher on a corresponding inventor file.
        /// </summary>
        /// <param name="dwgFilePath">The full file path of the cached dwg object.</param>
        /// <param name="invFilePath">The full file path of the corresponding inventor object.</param>
        public void AddFile(string dwgFilePath, string invFilePath)
        {
            // A missing Inventor file gets no watcher, so a file created later is not picked up
            // unless AddFile runs again.
            if (!File.Exists(invFilePath))
                return;

            // There is one watcher per DWG path. A second call for the same DWG is ignored even
            // when it names a different Inventor file.
            if (FilePathToSystemWatchers.ContainsKey(dwgFilePath))
                return;

            var fileInfo = new FileInfo(invFilePath);

            FileSystemWatcher fileWatcher = new FileSystemWatcher();
            fileWatcher.Path = fileInfo.DirectoryName;
            fileWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite | NotifyFilters.LastAccess;
            fileWatcher.Filter = fileInfo.Name;

            AddEvents(fileWatcher);

            FilePathToSystemWatchers.Add(dwgFilePath, fileWatcher);
        }

        /// <summary>
        /// Stop a file watcher on a corresponding inventor file.
        /// </summary>
        /// <param name="dwgFilePath">The full file path of the cached dwg object.</param>
        public void RemoveFile(string dwgFilePath)
        {
            FileSystemWatcher fileWatcher;
            if (FilePathToSystemWatchers.TryGetValue(dwgFilePath, out fileWatcher))
            {
                RemoveEvents(fileWatcher);

                FilePathToSystemWatchers.Remove(dwgFilePath);
            }
        }

        private void AddEvents(FileSystemWatcher fileWatcher)
        {
            fileWatcher.Changed += new FileSystemEventHandler(OnFileChanged);
            fileWatcher.Created += new FileSystemEventHandler(OnFileChanged);
            fileWatcher.Deleted += new FileSystemEventHandler(OnFileChanged);
            fileWatcher.Renamed += new RenamedEventHandler(OnFileRenamed);

            fileWatcher.EnableRaisingEvents = true;
        }

        private void RemoveEvents(FileSystemWatcher fileWatcher)
        {
            // Raising stops before the handlers are detached, so no further events fire once
            // removal has begun.
            fileWatcher.EnableRaisingEvents = false;

            fileWatcher.Changed -= new FileSystemEventHandler(OnFileChanged);
            fileWatcher.Created -= new FileSystemEventHandler(OnFileChanged);
            fileWatcher.Deleted -= new FileSystemEventHandler(OnFileChanged);
            fileWatcher.Renamed -= new RenamedEventHandler(OnFileRenamed);
        }

        private static void OnFileChanged(object source, FileSystemEventArgs e)
        {
            // FileSystemWatcher raises its events on a thread-pool thread, so the view-model
            // update is marshalled to the UI thread.
            RunInUiThread.WrapperInvoke(() =>
            {
                FactoryAddin.RibbonViewModel.ActiveDoc = null;
            });
        }

        private static void OnFileRenamed(object source, RenamedEventArgs e)
        {
            RunInUiThread.WrapperInvoke(() =>
            {
                FactoryAddin.RibbonViewModel.ActiveDoc = null;
            });
        }
    }
}
