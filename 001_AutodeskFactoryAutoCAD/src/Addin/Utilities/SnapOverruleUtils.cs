/*
 * Switches off object snapping and intersection snapping for every AutoCAD entity, using two
 * overrules that report no snap points and no intersections. ToggleSnapOverruling adds both
 * overrules when turned on and removes and disposes them when turned off. The two static fields
 * hold them between calls and stay null while the overrules are off.
 */
using System;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Factory.AutoCAD.Addin.Utilities
{
    public class SnapOverruleUtils
    {
        private static OSOverrule _osOverrule;
        private static IntOverrule _geoOverrule;


        /// <summary>
        /// The null checks make repeated calls with the same value harmless: each overrule is
        /// registered at most once and removed at most once.
        /// </summary>
        public static void ToggleSnapOverruling(bool on)
        {
            if (on)
            {
                if (_osOverrule == null)
                {
                    _osOverrule = new OSOverrule();
                    Overrule.AddOverrule(RXObject.GetClass(typeof(Entity)), _osOverrule, false);
                }
                if (_geoOverrule == null)
                {
                    _geoOverrule = new IntOverrule();
                    Overrule.AddOverrule(RXObject.GetClass(typeof(Entity)), _geoOverrule, false);
                }
                // Turning on sets the global overruling switch; turning off leaves that switch as
                // it is.
                Overrule.Overruling = true;
            }
            else
            {
                if (_osOverrule != null)
                {
                    Overrule.RemoveOverrule(RXObject.GetClass(typeof(Entity)), _osOverrule);
                    _osOverrule.Dispose();
                    _osOverrule = null;
                }
                if (_geoOverrule != null)
                {
                    Overrule.RemoveOverrule(RXObject.GetClass(typeof(Entity)), _geoOverrule);
                    _geoOverrule.Dispose();
                    _geoOverrule = null;
                }
            }
        }

        public class OSOverrule : OsnapOverrule
        {
            public OSOverrule()
            {
                // The custom filter makes AutoCAD ask IsApplicable, which accepts every object.
                SetCustomFilter();
            }

            public override bool IsApplicable(RXObject overruledSubject)
            {
                return true;
            }

            public override void GetObjectSnapPoints(
            Entity ent,
            ObjectSnapModes mode,
            IntPtr gsm,
            Point3d pick,
            Point3d last,
            Matrix3d view,
            Point3dCollection snap,
            IntegerCollection geomIds)
            {
                // The snap collection is left untouched, so the entity offers no object snap
                // points.
                return;
            }

            public override void GetObjectSnapPoints(Entity ent, ObjectSnapModes mode, IntPtr gsm, Point3d pick, Point3d last, Matrix3d view, Point3dCollection snaps, IntegerCollection geomIds, Matrix3d insertion)
            {
                return;
            }

            public override bool IsContentSnappable(Entity entity)
            {
                // Reporting false also keeps AutoCAD from snapping to the contents of blocks.
                return false;
            }
        }

        public class IntOverrule : GeometryOverrule
        {
            public IntOverrule()
            {
                SetCustomFilter();
            }

            public override bool IsApplicable(RXObject overruledSubject)
            {
                return true;
            }

            public override void IntersectWith(
            Entity ent1,
            Entity ent2,
            Intersect intType,
            Plane proj,
            Point3dCollection points,
            IntPtr thisGsm,
            IntPtr otherGsm)
            {
                // Leaving the points collection empty reports that the two entities do not
                // intersect.
                return;
            }

            public override void IntersectWith(Entity ent1, Entity ent2, Intersect intType, Point3dCollection points,
            IntPtr thisGsm, IntPtr otherGsm)
            {
                return;
            }
        }
    }
}
