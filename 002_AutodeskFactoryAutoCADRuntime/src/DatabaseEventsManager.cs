using Autodesk.AutoCAD.Windows;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

using DialogResult = Autodesk.AutoCAD.Windows.DialogResult;

namespace Autodesk.Factory.AutoCAD.Runtime
{
    /// <summary>
    /// Maintains a list of database events. This only checks for certain messages, and is mainly used for logging.
    /// </summary>
    public static class DatabaseEventsManager
    {
        private static readonly Dictionary<Database, DatabaseEventsHandler> databaseEvents = new Dictionary<Database, DatabaseEventsHandler>();

        /// <summary>
        /// Add a database to catch events for in our event handler.
        /// </summary>
        /// <param name="database">AutoCAD Database</param>
        public static void Add(Database database)
        {
            if (!databaseEvents.ContainsKey(database))
            {
                var dbEvent = new DatabaseEventsHandler(database);
                database.BeginSave += dbEvent.BeginSave;
                database.SystemVariableChanged += dbEvent.SystemVariableChanged;
                database.ObjectErased += dbEvent.ObjectErased;
                database.SaveComplete += dbEvent.SaveComplete;
                database.ObjectAppended += dbEvent.ObjectAppended;
                databaseEvents[database] = dbEvent;
            }
        }

        /// <summary>
        /// Remove a database from our event handler.
        /// </summary>
        /// <param name="database">AutoCAD Database</param>
        public static void Remove(Database database)
        {
            DatabaseEventsHandler dbEvent;
            if (databaseEvents.TryGetValue(database, out dbEvent))
            {
                databaseEvents.Remove(database);
                database.BeginSave -= dbEvent.BeginSave;
                database.SystemVariableChanged -= dbEvent.SystemVariableChanged;
                database.ObjectErased -= dbEvent.ObjectErased;
                database.SaveComplete -= dbEvent.SaveComplete;
                database.ObjectAppended -= dbEvent.ObjectAppended;
                dbEvent.Dispose();
            }
        }
    }
}
