using Autodesk.Factory.AutoCAD.Addin.Commands;
using System;

namespace Autodesk.Factory.AutoCAD.Addin
{
    /// <summary>
    /// Bit flags, so values combine with OR and each must stay a distinct power of two.
    /// </summary>
    [Flags]
    internal enum AddinCommandFlags
    {
        /// <summary>
        /// No behavior requested.
        /// </summary>
        None = 0x00,

        /// <summary>
        /// When set, the optimization indicators are hidden.
        /// </summary>
        HideOptimizationIndicators = 0x01,

        /// <summary>
        /// When set, an instance of <see cref="FactoryDocument"/> is created using the current, active AutoCAD document (see <see cref="FactoryDocument.Add(AcApplication.Document, bool)"/>).
        /// </summary>
        AutoCreateFactoryDocument = 0x02,

        /// <summary>
        /// When set, the execution of this command will always succeed, even when an error occurs in the CommandEngine. See <see cref="FactoryCommand.IsAlwaysExecuted"/> for more information.
        /// </summary>
        AlwaysExecute = 0x04,
    }
}
