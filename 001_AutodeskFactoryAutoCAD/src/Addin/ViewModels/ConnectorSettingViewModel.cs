/*
 * Edits the snap-to-connector switch and snap tolerance, copying both from the application
 * preferences when constructed. Edits stay local until SubmitChanges writes them back, which it
 * does only while the tolerance is valid. Validation is reported through IDataErrorInfo for
 * binding.
 */
using System;
using System.ComponentModel;
using Autodesk.Factory.AutoCAD.Addin.Properties;
using Autodesk.Factory.AutoCAD.Addin.Commands;
using Autodesk.Factory.Utils.Wpf.MvvmFoundation;

namespace Autodesk.Factory.AutoCAD.Addin.ViewModels
{
    public class ConnectorSettingViewModel : ObservableObject, IDataErrorInfo
    {
        #region Data Members
        /// <summary>
        /// shadow property for SnapConnectorEnabled
        /// </summary>
        bool m_snapToConnector;

        /// <summary>
        /// shadow property for SnapTolerance
        /// </summary>
        int? m_snapTolerance;
        #endregion

        #region Constructor
        public ConnectorSettingViewModel()
        {
            m_snapToConnector = FactoryApplication.AppPreferences.SnapToConnector;
            m_snapTolerance = FactoryApplication.AppPreferences.SnapTolerance;
        }
        #endregion

        #region Bounding Data

        #region SnapConnectorEnabled
        public bool SnapConnectorEnabled
        {
            get
            {
                return m_snapToConnector;
            }
            set
            {
                if (m_snapToConnector != value)
                {
                    m_snapToConnector = value;
                    this.OnPropertyChanged("SnapConnectorEnabled");
                }
            }
        }
        #endregion

        #region SnapTolerance
        public int? SnapTolerance
        {
            get
            {
                return m_snapTolerance;
            }
            set
            {
                if (m_snapTolerance != value)
                {
                    m_snapTolerance = value;
                    this.OnPropertyChanged("SnapTolerance");
                }
            }
        }
        #endregion

        #endregion

        #region Methods
        /// <summary>
        /// save all modifications
        /// </summary>
        public void SubmitChanges()
        {
            // While the tolerance is invalid nothing is saved, including the snap switch. Validity
            // also rules out null, so the cast below always has a value.
            if (IsToleranceValide()==true)
            {
                FactoryApplication.AppPreferences.SnapTolerance =(int)m_snapTolerance;
                FactoryApplication.SavePreferences();

                // The connector option is updated after the preferences have been saved.
                ConnectorsOptionHelper.UpdateOption(m_snapToConnector);
            }
        }
        #endregion

        #region IDataErrorInfo
        public string Error
        {
            // No whole-object error is reported; errors come only from the per-property indexer.
            get { return ""; }
        }

        /// <summary>
        /// Only SnapTolerance is checked; null means no error, so a valid value clears the tooltip.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;

                if (columnName.Equals("SnapTolerance"))
                {
                    if (IsToleranceValide() == false)
                        result = Resources.Tolerance_Error_Tooltip;
                }
                return result;
            }
        }
        #endregion

        #region Helper
        private bool IsToleranceValide()
        {
            // Valid range is 1 to 100 inclusive: null or 0 fails, 1 and 100 pass, 101 fails.
            if (SnapTolerance == null)
                return false;
            if (SnapTolerance > 0 && SnapTolerance <= 100)
                return true;
            return false;
        }
        #endregion
    }
}
