using System;

namespace Autodesk.Factory.AutoCAD.ViewModels
{
    /// <summary>The addresses of the product's built-in tree images (resources of this assembly).</summary>
    public static class BuiltInImages
    {
        /// <summary>
        /// A WPF pack URI into this add-in's own assembly; each image must be built into that
        /// assembly as a resource under Images.
        /// </summary>
        const string Folder = "pack://application:,,,/Autodesk.Factory.AutoCAD.Addin;component/Images/";

        public static Uri DefaultUri { get; } = new Uri(Folder + "Default.png");
        public static Uri JobUri { get; } = new Uri(Folder + "Job.png");
        public static Uri OperationUri { get; } = new Uri(Folder + "Operation.png");
        public static Uri PartUri { get; } = new Uri(Folder + "Part.png");
        public static Uri ProductUri { get; } = new Uri(Folder + "Product.png");
    }
}
