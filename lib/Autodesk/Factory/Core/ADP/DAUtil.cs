namespace Autodesk.Factory.Core.ADP
{
    /// <summary>
    /// The add-in's registration with the desktop analytics program (by its configuration file). The analytics
    /// service is a local stand-in: the registration is kept in this process.
    /// </summary>
    public sealed class DAUtil
    {
        static readonly DAUtil s_instance = new DAUtil();

        string m_configPath;

        DAUtil() { }

        public static DAUtil DAInstance() => s_instance;

        /// <summary>The configuration file the add-in is registered with; null when it is not.</summary>
        public string RegisteredConfigPath => m_configPath;

        public bool IsAddinRegistered() => m_configPath != null;

        public void RegisterAddin(string configPath) => m_configPath = configPath;

        public void UnregisterAddin() => m_configPath = null;
    }
}
