using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Factory.Common.Dwg
{
    /// <summary>Makes a database the working one while it lives, and gives the former one back when disposed.</summary>
    public sealed class ResetWorkingDatabaseHelper : IDisposable
    {
        readonly Database m_previous;
        bool m_disposed;

        public ResetWorkingDatabaseHelper(Database database)
        {
            m_previous = HostApplicationServices.WorkingDatabase;
            HostApplicationServices.WorkingDatabase = database;
        }

        public void Dispose()
        {
            if (m_disposed) return;
            m_disposed = true;
            HostApplicationServices.WorkingDatabase = m_previous;
        }
    }
}
