using System.Globalization;
using System.Resources;

namespace Autodesk.Factory.Models.Properties
{
    /// <summary>The strings of the product's models (Resources.resx beside this file).</summary>
    public static class Resources
    {
        static readonly ResourceManager s_manager = new ResourceManager("Autodesk.Factory.Models.Properties.Resources", typeof(Resources).Assembly);

        public static CultureInfo Culture { get; set; }

        /// <summary>A name made unique: {0} the name, {1} a number.</summary>
        /// <summary>The name of the operation type preferences start with.</summary>
        public static string DefaultOperationTypeName => s_manager.GetString(nameof(DefaultOperationTypeName), Culture);

        /// <summary>The name of the transportation type preferences start with.</summary>
        public static string DefaultTransportationTypeName => s_manager.GetString(nameof(DefaultTransportationTypeName), Culture);

        public static string MakeUniqueNameFormat => s_manager.GetString(nameof(MakeUniqueNameFormat), Culture);
    }
}
