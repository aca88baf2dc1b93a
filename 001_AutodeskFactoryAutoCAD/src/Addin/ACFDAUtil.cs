/*
 * Registers and unregisters the add-in with the ADP integration service through
 * DAUtil.DAInstance(), pointing registration at a UPI config file beside this assembly. Both calls
 * catch every exception and only write its message to Trace.
 */
using Autodesk.Factory.Core.ADP;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Autodesk.Factory.AutoCAD.Addin
{
    public static class ACFDAUtil
    {
        public static void RegisterFactoryAddin()
        {
            try
            {
                // Registration happens only while IsAddinRegistered reports false, so a second
                // call does not register again.
                if (!DAUtil.DAInstance().IsAddinRegistered())
                    DAUtil.DAInstance().RegisterAddin(GetUpiConfigPath());
            }
            catch (Exception ex)
            {
                Trace.WriteLine("RegisterFactoryAddin throws" + ex.Message);
            }
        }

        /// <summary>
        /// Unregisters the addin from ADP integration services.
        /// </summary>
        public static void UnregisterFactoryAddin()
        {
            try
            {
                DAUtil.DAInstance().UnregisterAddin();
            }
            catch (Exception ex)
            {
                Trace.WriteLine("UnregisterFactoryAddin throws" + ex.Message);
            }
        }

        public static string GetUpiConfigPath()
        {
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "UPI", "upiConfig.xml");
        }

    }
}
