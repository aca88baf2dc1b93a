using License;

namespace Autodesk.Factory.License
{
    /// <summary>
    /// The add-in's licence: checked out of the licence service the first time a command asks, held for the session
    /// and handed back when the add-in unloads. A refused check-out is asked again at the next command.
    /// </summary>
    public sealed class AddInLicenseWrapper
    {
        const string Feature = "Factory";

        static readonly AddInLicenseWrapper s_instance = new AddInLicenseWrapper();

        bool m_licensed;

        AddInLicenseWrapper()
        {
        }

        public static AddInLicenseWrapper Instance() => s_instance;

        /// <summary>True while the add-in holds a licence; asks the licence service for one when it holds none.</summary>
        public bool ConfirmLicense()
        {
            if (!m_licensed)
                m_licensed = LicenseServer.CheckOut(Feature);
            return m_licensed;
        }

        public void ReleaseLicense()
        {
            if (!m_licensed)
                return;
            LicenseServer.CheckIn(Feature);
            m_licensed = false;
        }
    }
}
