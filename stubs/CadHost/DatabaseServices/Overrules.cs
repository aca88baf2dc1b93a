// Stand-in for the host's overrules and display (part 002's needs): overrules registered per class, drawing and visibility run through them.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public partial class DrawableTraits { }

    public abstract partial class Drawable
    {
        protected virtual int SubSetAttributes(DrawableTraits traits) => 0;
        protected virtual bool SubWorldDraw(WorldDraw wd) => true;
        protected virtual void SubViewportDraw(ViewportDraw vd) { }

        internal bool OwnWorldDraw(WorldDraw wd) { SubSetAttributes(new DrawableTraits()); return SubWorldDraw(wd); }
        internal void OwnViewportDraw(ViewportDraw vd) => SubViewportDraw(vd);
    }
}

namespace Autodesk.AutoCAD.Runtime
{
    public abstract partial class Overrule : RXObject
    {
        static readonly List<(RXClass Class, Overrule Overrule)> s_overrules = new List<(RXClass, Overrule)>();
        bool m_customFilter;
        string m_xdataApp;

        public static bool Overruling { get; set; }

        /// <summary>The overrules added, per class, in the order they are consulted.</summary>
        public static IReadOnlyList<(RXClass Class, Overrule Overrule)> Registered => s_overrules;

        public static void AddOverrule(RXClass targetClass, Overrule overrule, bool addAtLast)
        {
            if (addAtLast) s_overrules.Add((targetClass, overrule)); else s_overrules.Insert(0, (targetClass, overrule));
        }

        public static void RemoveOverrule(RXClass targetClass, Overrule overrule) => s_overrules.Remove((targetClass, overrule));

        public void SetCustomFilter() => m_customFilter = true;
        public void SetXDataFilter(string appName) => m_xdataApp = appName;

        public virtual bool IsApplicable(RXObject overruledSubject) => true;

        /// <summary>The overrules of type T that apply to the subject now: overruling on, class matched, filters passed.</summary>
        internal static IEnumerable<T> For<T>(RXObject subject) where T : Overrule =>
            !Overruling ? Enumerable.Empty<T>() : s_overrules
                .Where(o => o.Overrule is T && RXClass.Get(subject.GetType()).IsDerivedFrom(o.Class))
                .Select(o => (T)o.Overrule)
                .Where(o => (!o.m_customFilter || o.IsApplicable(subject)) && (o.m_xdataApp == null || CadHost.Display.HasXData(subject, o.m_xdataApp)));
    }

    public abstract partial class DrawableOverrule : Overrule
    {
        public virtual bool WorldDraw(Drawable drawable, WorldDraw wd) => drawable.OwnWorldDraw(wd);
        public virtual void ViewportDraw(Drawable drawable, ViewportDraw vd) => drawable.OwnViewportDraw(vd);
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum Visibility { Visible = 0, Invisible = 1, Default = 2 }

    public abstract partial class VisibilityOverrule : Overrule
    {
        public virtual Visibility Visibility(Entity entity) => DatabaseServices.Visibility.Default;
    }
}

namespace CadHost
{
    /// <summary>The host's display pipeline without pixels: draws an entity through the overrules that apply and
    /// records what was drawn; decides visibility through the visibility overrules.</summary>
    public static partial class Display
    {
        /// <summary>World draw, then viewport draw when world draw asks for it (returns false).</summary>
        public static (RecordingWorldDraw World, RecordingViewportDraw Viewport) Draw(Drawable drawable, double pixelsPerUnit = 1)
        {
            var wd = new RecordingWorldDraw();
            var vd = new RecordingViewportDraw();
            vd.Viewport.PixelsPerUnit = pixelsPerUnit;
            var overrule = Overrule.For<DrawableOverrule>(drawable).FirstOrDefault();
            var done = overrule?.WorldDraw(drawable, wd) ?? drawable.OwnWorldDraw(wd);
            if (!done)
            {
                if (overrule != null) overrule.ViewportDraw(drawable, vd); else drawable.OwnViewportDraw(vd);
            }
            return (wd, vd);
        }

        /// <summary>Hidden when any applying visibility overrule says invisible.</summary>
        public static bool IsVisible(Entity entity) =>
            Overrule.For<VisibilityOverrule>(entity).All(o => o.Visibility(entity) != Visibility.Invisible);

        /// <summary>Filled in where the host keeps extended data: whether the subject carries data of the application.</summary>
        static partial void XData(RXObject subject, string appName, ref bool found);

        internal static bool HasXData(RXObject subject, string appName)
        {
            bool found = false;
            XData(subject, appName, ref found);
            return found;
        }
    }
}
