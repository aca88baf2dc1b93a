using System;
using System.Windows.Input;
using Autodesk.Factory.AutoCAD.Addin.Utilities;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Windows;

namespace Autodesk.Factory.AutoCAD.Addin.Ribbon
{
    /// <summary>
    /// Runs a ribbon button's command parameter as a command line in the active drawing. The asset builder's 3D move and
    /// rotate buttons can run only while the 3D model is being validated.
    /// </summary>
    internal sealed class SendStringToExecuteCommandHandler : ICommand
    {
        /// <summary>
        /// Whether the asset builder's 3D model is being validated now: the active drawing's asset builder holds the 3D model
        /// that FACT_Validate3D imported.
        /// </summary>
        public static bool IsValidating3dModel
        {
            get
            {
                var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                return doc != null && AssetBuilderUtil.IsImport3DModelValid(FactoryDocument.Find(doc));
            }
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc != null && parameter is RibbonItem item && item.CommandParameter is string command)
                doc.SendStringToExecute(command, true, false, true);
        }
    }
}
