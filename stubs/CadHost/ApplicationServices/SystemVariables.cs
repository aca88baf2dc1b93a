// Stand-in for the host's application core (part 002's needs): system variables kept per session, the user's coordinate system, document user data.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static partial class Application
    {
        static readonly Dictionary<string, object> s_variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            ["ROLLOVERTIPS"] = (short)1, ["TOOLTIPS"] = (short)1, ["ORTHOMODE"] = (short)0, ["BLOCKEDITOR"] = (short)0, ["CVPORT"] = (short)2,
            ["TILEMODE"] = (short)1, ["DYNMODE"] = (short)3, ["FILEDIA"] = (short)0,
        };

        public static DocumentCollection DocumentManager => ApplicationServices.Application.DocumentManager;

        /// <summary>An unknown name fails as the host fails it. INSUNITS and AUNITS are the active drawing's.</summary>
        public static object GetSystemVariable(string name)
        {
            var db = DocumentManager.MdiActiveDocument?.Database;
            if (db != null && name.Equals("INSUNITS", StringComparison.OrdinalIgnoreCase)) return (short)db.Insunits;
            if (db != null && name.Equals("AUNITS", StringComparison.OrdinalIgnoreCase)) return (short)db.Aunits;
            if (db != null && name.Equals("DBMOD", StringComparison.OrdinalIgnoreCase)) return db.Dbmod;
            return s_variables.TryGetValue(name, out var value) ? value : throw new Runtime.Exception(ErrorStatus.InvalidInput);
        }

        /// <summary>A known variable keeps its type: the value given is converted to it. Setting one of the active
        /// drawing's tells the drawing's SystemVariableChanged; the application's SystemVariableChanging and
        /// SystemVariableChanged are told of every one.</summary>
        public static void SetSystemVariable(string name, object value)
        {
            var old = GetSystemVariable(name);
            var db = DocumentManager.MdiActiveDocument?.Database;
            name = name.ToUpperInvariant();
            RaiseSystemVariableChanging(name);
            if (name == "INSUNITS") db.Insunits = (DatabaseServices.UnitsValue)Convert.ToInt32(value);
            else if (name == "AUNITS") db.Aunits = Convert.ToInt32(value);
            else s_variables[name] = Convert.ChangeType(value, old.GetType());
            if (name == "INSUNITS" || name == "AUNITS") db.RaiseSystemVariableChanged(name, true);
            RaiseSystemVariableChanged(name, !Equals(old, GetSystemVariable(name)));
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static partial class Application
    {
        public static object GetSystemVariable(string name) => Core.Application.GetSystemVariable(name);
        public static void SetSystemVariable(string name, object value) => Core.Application.SetSystemVariable(name, value);
    }

    public sealed partial class Document
    {
        public Hashtable UserData { get; } = new Hashtable();
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    public sealed partial class Editor
    {
        public Matrix3d CurrentUserCoordinateSystem { get; set; } = Matrix3d.Identity;

        /// <summary>Redraws the current space: every entity goes through the display (and its overrules).</summary>
        public void Regen()
        {
            var db = Document.Database;
            using (var tr = db.TransactionManager.StartTransaction())
                foreach (var id in (DatabaseServices.BlockTableRecord)tr.GetObject(db.CurrentSpaceId, DatabaseServices.OpenMode.ForRead))
                    CadHost.Display.Draw(tr.GetObject(id, DatabaseServices.OpenMode.ForRead));
        }
    }
}
