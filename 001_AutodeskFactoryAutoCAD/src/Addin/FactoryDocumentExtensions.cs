/*
 * Looks up the single OptimizationContainer kept in the native document's user data under
 * OptimizationContainer.UserDataKey, which OptimizationContainer.Create stores. Callers get either
 * a container or an exception, never null.
 */
using System;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices.Core;

using Autodesk.Factory.AutoCAD.Addin;
using Autodesk.Factory.AutoCAD.Runtime;
using Autodesk.Factory.AutoCAD.Runtime.Objects;
using Autodesk.Factory.AutoCAD.ViewModels;

using MessageBox = System.Windows.MessageBox;

namespace Autodesk.Factory.AutoCAD.Addin
{
    public static class FactoryDocumentExtensions
    {
        internal static OptimizationContainer GetOptimizationContainer(this FactoryDocument factoryDoc)
        {
            var optimizationContainer = factoryDoc.NativeDocument.GetValue<OptimizationContainer>(OptimizationContainer.UserDataKey);
            if (optimizationContainer == null)
            {
                // A missing container, for example before Create has run for this document, is
                // reported as InvalidOperationException instead of being returned as null.
                throw new System.InvalidOperationException("optimizationContainer");
            }
            return optimizationContainer;
        }
    }
}
