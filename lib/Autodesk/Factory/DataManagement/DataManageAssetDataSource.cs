using Autodesk.Factory.FileManagementSystem.Vault;

namespace Autodesk.Factory.DataManagement
{
    /// <summary>The assets kept in the data management system (the vault).</summary>
    public static class DataManageAssetDataSource
    {
        /// <summary>Whether the data management system is connected (a vault session is open).</summary>
        public static bool IsDMSystemConnected => VaultManagementSystem.Instance.IsActive();
    }
}
