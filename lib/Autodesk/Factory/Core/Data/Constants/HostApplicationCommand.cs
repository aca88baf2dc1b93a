namespace Autodesk.Factory.Core.Data.Constants
{
    /// <summary>The commands the product asks the host program to run (on layout files and the vault).</summary>
    public enum HostApplicationCommand
    {
        VAULT_LOGIN,
        VAULT_SAVECHANGES,
        ADD_NEW_LAYOUT_FILE,
        ADD_NEW_LAYOUT_FILE_FROM_TEMPLATE,
        ADD_EXISTING_LAYOUT_FILE,
        OPEN_FACTORY_LAYOUT_FROM_VAULT,
    }
}

namespace Autodesk.Factory.Core.Data.Constants.MarkerInterface
{
    /// <summary>Marks the value converter that writes values the CAD host's way (its units and their names).</summary>
    public interface IMarkerInterfaceACADApplicationStringValueConverter
    {
    }
}
