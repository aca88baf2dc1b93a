using System.Globalization;
using System.Resources;

namespace Autodesk.Factory.Core.Properties
{
    /// <summary>The strings of the product's core (Resource.resx beside this file).</summary>
    public static class Resource
    {
        static readonly ResourceManager s_manager = new ResourceManager("Autodesk.Factory.Core.Properties.Resource", typeof(Resource).Assembly);

        public static CultureInfo Culture { get; set; }

        public static string Annotation_AssetTag => s_manager.GetString(nameof(Annotation_AssetTag), Culture);
        public static string Annotation_Descriptor_Tag => s_manager.GetString(nameof(Annotation_Descriptor_Tag), Culture);
        public static string Annotation_Extended_AssetTag => s_manager.GetString(nameof(Annotation_Extended_AssetTag), Culture);
        public static string Annotation_Extended_Descriptor => s_manager.GetString(nameof(Annotation_Extended_Descriptor), Culture);
    }
}
