using System;
using System.IO;
using System.Linq;

namespace Autodesk.Factory.Core.AssetService.Utility
{
    /// <summary>The users who accepted the online library's terms of use: their ids, one a line, in the user's settings folder.</summary>
    public static class TermsOfUseUtil
    {
        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Factory", "TermsOfUseAccepted.txt");

        public static bool IsTermsOfUseAccepted(string userId) =>
            File.Exists(FilePath) && File.ReadAllLines(FilePath).Contains(userId, StringComparer.Ordinal);

        public static void AcceptTermsOfUse(string userId)
        {
            if (IsTermsOfUseAccepted(userId))
                return;
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.AppendAllLines(FilePath, new[] { userId });
        }
    }

    /// <summary>
    /// Whether signing in loads the user's assets of the online library; an instance sets it for as long as it lives, and
    /// disposing it puts back the setting before.
    /// </summary>
    public sealed class LoadUserCloudAssetsOnLogInSwitcher : IDisposable
    {
        readonly bool m_previous;

        public LoadUserCloudAssetsOnLogInSwitcher(bool loadUserCloudAssets)
        {
            m_previous = LoadUserCloudAssetsOnLogIn;
            LoadUserCloudAssetsOnLogIn = loadUserCloudAssets;
        }

        /// <summary>Whether signing in loads the user's assets of the online library.</summary>
        public static bool LoadUserCloudAssetsOnLogIn { get; private set; } = true;

        public void Dispose() => LoadUserCloudAssetsOnLogIn = m_previous;
    }
}
