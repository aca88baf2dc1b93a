using System;
using System.IO;
using System.Windows.Forms;
using Vault;

namespace Autodesk.Factory.FileManagementSystem.Vault
{
    /// <summary>The document vault the layouts may be kept in (the vault server's stand-in): active while someone is signed in to it.</summary>
    public sealed class VaultManagementSystem
    {
        VaultManagementSystem()
        {
        }

        public static VaultManagementSystem Instance { get; } = new VaultManagementSystem();

        /// <summary>Whether the vault client is there to work with.</summary>
        public bool IsAvailable() => true;

        /// <summary>Whether a vault session is open (someone is signed in to the vault).</summary>
        public bool IsActive() => VaultServer.StoreFolder != null;

        /// <summary>Signs in to the vault; the sign-in is the vault's own, so this tells whether a session is open after it.</summary>
        public static bool LoginVault() => Instance.IsActive();

        /// <summary>The name a new layout file gets: Layout and the time it is made.</summary>
        public static string GenerateAutoFileName() => "Layout_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");
    }

    /// <summary>The dialogs that pick files of the vault.</summary>
    public static class VaultDialogUtils
    {
        /// <summary>Gives the vault's select dialog the help it shows.</summary>
        public sealed class FactoryVaultSelectDialogHelpProvider
        {
            public static FactoryVaultSelectDialogHelpProvider Instance { get; } = new FactoryVaultSelectDialogHelpProvider();

            public Action ShowHelpAction { get; set; }
        }

        /// <summary>
        /// Lets the user pick a file of the vault (its latest revision); null when cancelled or while no vault session is open.
        /// The file must exist when mustExist, and the dialog opens in the initial folder (below the vault's root) on the initial file name.
        /// </summary>
        public static string GetFileFromVaultByDialog(string title, string filter, bool mustExist, bool multiSelect, string initialFolder, string initialFileName)
        {
            if (!VaultManagementSystem.Instance.IsActive()) return null;
            using (var dialog = new OpenFileDialog
            {
                Title = title,
                Filter = filter,
                CheckFileExists = mustExist,
                Multiselect = multiSelect,
                InitialDirectory = Path.Combine(VaultServer.StoreFolder, initialFolder ?? ""),
                FileName = initialFileName ?? "",
                ShowHelp = FactoryVaultSelectDialogHelpProvider.Instance.ShowHelpAction != null,
            })
            {
                dialog.HelpRequest += (sender, e) => FactoryVaultSelectDialogHelpProvider.Instance.ShowHelpAction?.Invoke();
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
            }
        }
    }
}
