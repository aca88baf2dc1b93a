// Stand-in for the host's database services (part 002's needs): extended data, deep cloning with id mapping, save and system-variable events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using CadHost;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DxfCode { Start = 0, Text = 1, Operator = -4, ExtendedDataAsciiString = 1000, ExtendedDataRegAppName = 1001, ExtendedDataControlString = 1002, ExtendedDataHandle = 1005, ExtendedDataReal = 1040, ExtendedDataInteger16 = 1070, ExtendedDataInteger32 = 1071 }

    public abstract partial class DBObject
    {
        /// <summary>Extended data per registered application, in the order first set.</summary>
        internal List<(string App, TypedValue[] Values)> m_xdata = new List<(string, TypedValue[])>();
        bool m_xdataModified;

        /// <summary>All applications' data, each headed by its name (code 1001); null when there is none.</summary>
        public ResultBuffer XData
        {
            get { AssertReadEnabled(); return m_xdata.Count == 0 ? null : new ResultBuffer(m_xdata.SelectMany(Head).ToArray()); }
            set
            {
                // Any application name is accepted here, whereas AutoCAD throws when the name is
                // not registered in the RegApp table.
                AssertWriteEnabled();
                string app = null;
                var values = new List<TypedValue>();
                foreach (var v in (value?.AsArray() ?? new TypedValue[0]).Concat(new[] { new TypedValue((int)DxfCode.ExtendedDataRegAppName, null) }))
                {
                    if (v.TypeCode != (int)DxfCode.ExtendedDataRegAppName) { values.Add(v); continue; }
                    if (app != null)
                    {
                        var i = m_xdata.FindIndex(x => x.App == app);
                        if (values.Count == 0) { if (i >= 0) m_xdata.RemoveAt(i); }
                        else if (i >= 0) m_xdata[i] = (app, values.ToArray());
                        else m_xdata.Add((app, values.ToArray()));
                    }
                    app = (string)v.Value;
                    values.Clear();
                }
                m_xdataModified = true;
            }
        }

        public ResultBuffer GetXDataForApplication(string applicationName)
        {
            AssertReadEnabled();
            var i = m_xdata.FindIndex(x => string.Equals(x.App, applicationName, StringComparison.OrdinalIgnoreCase));
            return i < 0 ? null : new ResultBuffer(Head(m_xdata[i]).ToArray());
        }

        /// <summary>Whether the extended data was set while the object is open for write.</summary>
        public bool IsModifiedXData => m_xdataModified && IsWriteEnabled;

        static IEnumerable<TypedValue> Head((string App, TypedValue[] Values) x) =>
            new[] { new TypedValue((int)DxfCode.ExtendedDataRegAppName, x.App) }.Concat(x.Values);

        /// <summary>Files the extended data (entities file it with their own fields).</summary>
        internal void XDataOut(DwgFiler filer)
        {
            var all = m_xdata.SelectMany(Head).ToArray();
            filer.WriteInt32(all.Length);
            foreach (var v in all) { filer.WriteInt16(v.TypeCode); filer.WriteValue(v.Value); }
        }

        internal void XDataIn(DwgFiler filer)
        {
            var values = Enumerable.Range(0, filer.ReadInt32()).Select(_ => new TypedValue(filer.ReadInt16(), filer.ReadValue())).ToArray();
            m_xdata.Clear();
            m_xdataModified = false;
            var open = m_open;
            m_open = 2;
            XData = new ResultBuffer(values);
            m_open = open;
            m_xdataModified = false;
        }
    }

    public partial class DwgFiler
    {
        /// <summary>A value of any type the filer keeps, read back as written.</summary>
        internal void WriteValue(object value) => Write(value);
        internal object ReadValue() => Read<object>();
    }

    public partial class ObjectIdCollection : List<ObjectId>
    {
        public ObjectIdCollection() { }
        public ObjectIdCollection(ObjectId[] ids) : base(ids) { }
    }

    public partial class IdPair
    {
        public IdPair(ObjectId key, ObjectId value, bool isCloned, bool isPrimary, bool isOwnerXlated) { Key = key; Value = value; IsCloned = isCloned; IsPrimary = isPrimary; IsOwnerXlated = isOwnerXlated; }
        public ObjectId Key { get; }
        public ObjectId Value { get; }
        public bool IsCloned { get; }
        public bool IsPrimary { get; }
        public bool IsOwnerXlated { get; }
    }

    public partial class IdMapping : IEnumerable<IdPair>, IDisposable
    {
        readonly List<IdPair> m_pairs = new List<IdPair>();

        public void Add(IdPair pair) => m_pairs.Add(pair);
        public IdPair this[ObjectId key] => m_pairs.FirstOrDefault(p => p.Key == key) ?? throw new Runtime.Exception(ErrorStatus.KeyNotFound);
        public void Dispose() { }
        public IEnumerator<IdPair> GetEnumerator() => m_pairs.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class IdMappingEventArgs : EventArgs
    {
        public IdMappingEventArgs(IdMapping idMapping) { IdMapping = idMapping; }
        public IdMapping IdMapping { get; }
    }

    public delegate void IdMappingEventHandler(object sender, IdMappingEventArgs e);

    public partial class DatabaseIOEventArgs : EventArgs
    {
        public DatabaseIOEventArgs(string fileName) { FileName = fileName; }
        public string FileName { get; }
    }

    public delegate void DatabaseIOEventHandler(object sender, DatabaseIOEventArgs e);

    public partial class SystemVariableChangedEventArgs : EventArgs
    {
        public SystemVariableChangedEventArgs(string name, bool changed) { Name = name; Changed = changed; }
        public string Name { get; }
        public bool Changed { get; }
    }

    public delegate void SystemVariableChangedEventHandler(object sender, SystemVariableChangedEventArgs e);

    public sealed partial class Database
    {
        public event IdMappingEventHandler BeginDeepCloneTranslation;
        public event DatabaseIOEventHandler BeginSave;
        public event DatabaseIOEventHandler SaveComplete;
        public event SystemVariableChangedEventHandler SystemVariableChanged;

        internal void RaiseBeginSave(string fileName) => BeginSave?.Invoke(this, new DatabaseIOEventArgs(fileName));
        internal void RaiseSaveComplete(string fileName) => SaveComplete?.Invoke(this, new DatabaseIOEventArgs(fileName));
        internal void RaiseSystemVariableChanged(string name, bool changed) => SystemVariableChanged?.Invoke(this, new SystemVariableChangedEventArgs(name, changed));

        /// <summary>Copies the objects into the owner (a block of this drawing): each copy is appended, the mapping is
        /// handed to BeginDeepCloneTranslation, then references among the copied objects are turned to the copies.</summary>
        public void DeepCloneObjects(ObjectIdCollection identifiers, ObjectId id, IdMapping mapping, bool deferXlation)
        {
            // The deferXlation argument is ignored here, so references are always translated at
            // once, whereas AutoCAD, given true, leaves translation to a later call. Only
            // BeginDeepCloneTranslation is raised, not AutoCAD's other deep-clone events. The
            // owner must be a block table record and each source an entity, since both are cast.
            var copies = new List<DBObject>();
            using (var tr = TransactionManager.StartTransaction())
            {
                var owner = (BlockTableRecord)tr.GetObject(id, OpenMode.ForWrite);
                foreach (var source in identifiers)
                {
                    var copy = (Entity)tr.GetObject(source, OpenMode.ForRead).Clone();
                    mapping.Add(new IdPair(source, owner.AppendEntity(copy), true, true, true));
                    tr.AddNewlyCreatedDBObject(copy, true);
                    copies.Add(copy);
                }
                tr.Commit();
            }
            BeginDeepCloneTranslation?.Invoke(this, new IdMappingEventArgs(mapping));
            var map = mapping.ToDictionary(p => p.Key, p => p.Value);
            foreach (var copy in copies)
            {
                var filer = new DwgFiler(FilerType.IdXlateFiler);
                copy.DwgOutFields(filer);
                for (int i = 0; i < filer.Items.Count; i++)
                    if (filer.Items[i] is ObjectId old && map.TryGetValue(old, out var now)) filer.Items[i] = now;
                copy.DwgInFields(filer);
            }
        }
    }

}

namespace CadHost
{
    public static partial class Display
    {
        static partial void XData(Autodesk.AutoCAD.Runtime.RXObject subject, string appName, ref bool found) =>
            found = subject is Autodesk.AutoCAD.DatabaseServices.DBObject o && o.m_xdata.Any(x => string.Equals(x.App, appName, StringComparison.OrdinalIgnoreCase));
    }
}
