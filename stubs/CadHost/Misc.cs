// Stand-in for the host's remaining pieces part 002 calls: text styles and fonts, transparency, more draw primitives, view transforms, highlighting, measurement, host folders, module loading.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.Colors
{
    public partial struct Transparency
    {
        public Transparency(byte alpha) { Alpha = alpha; }
        public byte Alpha { get; }
    }
}

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public enum PositionBehavior { Default = 0, World = 1, Screen = 2 }

    public partial class FontDescriptor
    {
        public FontDescriptor(string typeface, bool bold, bool italic, int characterSet, int pitchAndFamily)
        {
            TypeFace = typeface; Bold = bold; Italic = italic; CharacterSet = characterSet; PitchAndFamily = pitchAndFamily;
        }
        public string TypeFace { get; }
        public bool Bold { get; }
        public bool Italic { get; }
        public int CharacterSet { get; }
        public int PitchAndFamily { get; }
    }

    public partial class TextStyle
    {
        public TextStyle(string fontName, string bigFontName, double textSize, double xScale, double obliqueAngle, double trackingPercent,
            bool isBackward, bool isUpsideDown, bool isVertical, bool isOverlined, bool isUnderlined, bool isStrikethrough)
        {
            TextSize = textSize; XScale = xScale; ObliqueAngle = obliqueAngle; TrackingPercent = trackingPercent;
            Font = new FontDescriptor(fontName ?? "", false, false, 0, 0);
        }
        public double TextSize { get; set; }
        public double XScale { get; set; }
        public double ObliqueAngle { get; set; }
        public double TrackingPercent { get; set; }
        public FontDescriptor Font { get; set; }
    }

    public partial class SubEntityTraits
    {
        public Transparency Transparency { get; set; } = new Transparency(255);
        public IntPtr SelectionMarker { get; private set; }
        public void SetSelectionMarker(IntPtr marker) => SelectionMarker = marker;
    }

    public partial class Geometry
    {
        public bool Polyline(Point3dCollection points, Vector3d normal, IntPtr subEntityMarker) => Record(nameof(Polyline), points.ToArray(), normal);
        public bool Text(Point3d position, Vector3d normal, Vector3d direction, string message, bool raw, TextStyle textStyle) =>
            Record(nameof(Text), position, message, textStyle.TextSize);
        /// <summary>Positions the following primitives (the stand-in draws them where given).</summary>
        public bool PushPositionTransform(PositionBehavior behavior, Point3d offset) => true;
        public bool PushPositionTransform(PositionBehavior behavior, Point2d offset) => true;
        public bool PopModelTransform() => true;
    }

    /// <summary>The stand-in's view is a plan view: eye and world coordinates are the same.</summary>
    public partial class Viewport
    {
        public Matrix3d EyeToWorldTransform => Matrix3d.Identity;
        public Matrix3d WorldToEyeTransform => Matrix3d.Identity;
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public sealed partial class Document
    {
        /// <summary>The document's automation object (the host's COM document).</summary>
        public object GetAcadDocument() => new Autodesk.AutoCAD.Interop.AcadDocument(this);
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum MeasurementValue { English = 0, Metric = 1 }

    public sealed partial class Database
    {
        /// <summary>MEASUREMENT: English units in a new drawing.</summary>
        public MeasurementValue Measurement { get; set; }

        /// <summary>LUNITS: how lengths are shown (1 scientific, 2 decimal, 3 engineering, 4 architectural, 5 fractional).</summary>
        public int Lunits { get; set; } = 2;
    }

    public abstract partial class DBObject
    {
        /// <summary>Whether the object has been opened for write (or is new) since it was last closed.</summary>
        public bool IsModified => IsWriteEnabled;
    }

    public abstract partial class Entity
    {
        /// <summary>Whether the entity is shown highlighted.</summary>
        public bool IsHighlighted { get; private set; }
        public void Highlight() => IsHighlighted = true;
        public void Unhighlight() => IsHighlighted = false;
    }

    public partial class HostApplicationServices
    {
        public static HostApplicationServices Current { get; } = new HostApplicationServices();

        /// <summary>The user's roaming folder of the host (made when first asked for).</summary>
        public string RoamableRootFolder =>
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CadHost")).FullName;
    }
}

namespace Autodesk.AutoCAD.Geometry
{
    public partial struct Vector3d
    {
        public Vector3d Negate() => -this;
    }
}

namespace Autodesk.AutoCAD.Runtime
{
    public sealed partial class RXClass
    {
        /// <summary>The class's name in drawing exchange files: its name in capitals.</summary>
        public string DxfName => Name.ToUpperInvariant();
    }

    public static partial class SystemObjects
    {
        public static Linker DynamicLinker { get; } = new Linker();

        /// <summary>The stand-in has no native modules: a module asked for is recorded as loaded.</summary>
        public partial class Linker
        {
            readonly List<string> m_loaded = new List<string>();

            public IReadOnlyList<string> LoadedModules => m_loaded;

            public bool LoadModule(string fileName, bool printErrors, bool asCommand)
            {
                if (!m_loaded.Contains(fileName, StringComparer.OrdinalIgnoreCase)) m_loaded.Add(fileName);
                return true;
            }
        }
    }
}
