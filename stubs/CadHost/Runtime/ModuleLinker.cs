// Stand-in for the host's runtime classes and module linker (part 001's needs): the product's language, a class's module file.
using System.Reflection;

namespace Autodesk.AutoCAD.Runtime
{
    public static partial class SystemObjects
    {
        public partial class Linker
        {
            /// <summary>The language of the running product: the stand-in is an English (United States) build.</summary>
            public int ProductLcid => 1033;
        }
    }

    public sealed partial class RXClass
    {
        /// <summary>The full path of the module (image) the class is defined in.</summary>
        public string ImageFullPath => m_type.Assembly.Location;
    }
}
