using System;

namespace Autodesk.Factory.Core.Data.Interfaces
{
    /// <summary>A transaction of the host's database, as the host-neutral core sees it: disposed without Commit, its changes are undone.</summary>
    public interface ITransactionWrapper : IDisposable
    {
        void Commit();
    }
}
