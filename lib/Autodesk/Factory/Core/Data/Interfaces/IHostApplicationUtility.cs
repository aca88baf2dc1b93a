using System;
using Autodesk.Factory.Core.Data.Constants;

namespace Autodesk.Factory.Core.Data.Interfaces
{
    /// <summary>The CAD program hosting the product, as the product's parts ask it.</summary>
    public interface IHostApplicationUtility
    {
        string ProductName { get; }

        IntPtr MainWindowHandle { get; }

        /// <summary>Whether properties can be shown in the drawing.</summary>
        bool DisplayInCADSupported { get; }

        /// <summary>Runs a command on layout files or the vault; whether it did what was asked.</summary>
        bool InvokeCommand(HostApplicationCommand command);

        /// <summary>A transaction on the database of the native object.</summary>
        ITransactionWrapper StartTransaction(object nativeObject, string reason);
    }

    /// <summary>Writes data-model values the host's way.</summary>
    public interface IStringValueConverter
    {
        /// <summary>The value of the units type in the units of the native object's document (or back into the data model's).</summary>
        string ValueAsString(object nativeObject, string stringValue, string unitsType, bool dataModelToDocument, bool includeUnits);
    }
}
