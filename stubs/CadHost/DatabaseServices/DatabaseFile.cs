// Stand-in for the host's drawing files: a file format of the stand-in's own (each object's class and filed fields).
using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using CadHost;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DwgVersion { AC1032 = 33, Current = AC1032 }

    public enum FileOpenMode { OpenForReadAndReadShare = 1, OpenForReadAndWriteNoShare = 2, OpenForReadAndAllShare = 3, OpenTryForReadShare = 4 }

    public sealed partial class Database
    {
        const string Magic = "CADHOST-DRAWING-1";

        public string Filename { get; private set; } = "";

        /// <summary>Writes every object: handle, class (the record's for wrappers, else the host type), owner,
        /// erased state and the fields it files out.</summary>
        public void SaveAs(string fileName, DwgVersion version)
        {
            RaiseBeginSave(fileName);
            // The version argument is ignored and the file holds this stub's own format, unlike
            // AutoCAD, whose SaveAs writes a DWG file of the version asked for.
            using (var w = new BinaryWriter(File.Create(fileName)))
            {
                w.Write(Magic);
                w.Write(m_nextHandle);
                w.Write(BlockTableId.Handle.Value);
                w.Write(NamedObjectsDictionaryId.Handle.Value);
                w.Write(m_objects.Count);
                foreach (var o in m_objects.Values)
                {
                    var filer = new DwgFiler(FilerType.FileFiler);
                    o.DwgOutFields(filer);
                    w.Write(o.ObjectId.Handle.Value);
                    w.Write((NativeObjects.Get(o.UnmanagedObject) as INativeObject)?.ClassName ?? "." + o.GetType().FullName);
                    w.Write(o.OwnerId.Handle.Value);
                    w.Write(o.IsErased);
                    w.Write(filer.Items.Count);
                    filer.Items.ForEach(item => WriteItem(w, item));
                }
            }
            Filename = fileName;
            Dbmod = 0;
            RaiseSaveComplete(fileName);
        }

        /// <summary>Replaces this database's objects with those of the file.</summary>
        public void ReadDwgFile(string fileName, FileOpenMode mode, bool allowCPConversion, string password)
        {
            if (!File.Exists(fileName)) throw new Exception(ErrorStatus.FileNotFound);
            using (var r = new BinaryReader(File.OpenRead(fileName)))
            {
                // The open mode, code-page flag and password are ignored here, and only files in
                // this stub's own format can be read (any other file, a real DWG included, fails
                // with InvalidDwgVersion), unlike AutoCAD, which reads DWG files and applies the
                // sharing the open mode asks for.
                if (r.ReadString() != Magic) throw new Exception(ErrorStatus.InvalidDwgVersion);
                m_objects.Clear();
                m_xrefDatabases.Clear();
                Dbmod = 0;
                m_nextHandle = r.ReadInt64();
                BlockTableId = new ObjectId(this, r.ReadInt64());
                NamedObjectsDictionaryId = new ObjectId(this, r.ReadInt64());
                for (int n = r.ReadInt32(); n > 0; n--)
                {
                    var id = new ObjectId(this, r.ReadInt64());
                    var obj = Create(r.ReadString());
                    obj.m_id = id;
                    var owner = r.ReadInt64();
                    obj.OwnerId = owner == 0 ? ObjectId.Null : new ObjectId(this, owner);
                    obj.m_erased = r.ReadBoolean();
                    var filer = new DwgFiler(FilerType.FileFiler);
                    for (int i = r.ReadInt32(); i > 0; i--) filer.Items.Add(ReadItem(r));
                    obj.DwgInFields(filer);
                    obj.Close();
                    m_objects[id.Handle.Value] = obj;
                }
            }
            Filename = fileName;
        }

        static DBObject Create(string className)
        {
            if (!className.StartsWith("."))
                return (DBObject)RXObject.Create(NativeObjects.Add(NativeObjects.Create(className) ?? throw new Exception(ErrorStatus.NotImplementedYet)), true);
            var name = className.Substring(1);
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).First(t => t != null);
            return (DBObject)Activator.CreateInstance(type, true);
        }

        static readonly Type[] s_itemTypes =
        {
            typeof(short), typeof(int), typeof(long), typeof(ushort), typeof(uint), typeof(byte), typeof(double), typeof(bool),
            typeof(string), typeof(byte[]), typeof(Point3d), typeof(Vector3d), typeof(ObjectId)
        };

        static void WriteItem(BinaryWriter w, object item)
        {
            w.Write((byte)(item == null ? 255 : Array.IndexOf(s_itemTypes, item.GetType())));
            switch (item)
            {
                case short v: w.Write(v); break;
                case int v: w.Write(v); break;
                case long v: w.Write(v); break;
                case ushort v: w.Write(v); break;
                case uint v: w.Write(v); break;
                case byte v: w.Write(v); break;
                case double v: w.Write(v); break;
                case bool v: w.Write(v); break;
                case string v: w.Write(v); break;
                case byte[] v: w.Write(v.Length); w.Write(v); break;
                case Point3d p: w.Write(p.X); w.Write(p.Y); w.Write(p.Z); break;
                case Vector3d v: w.Write(v.X); w.Write(v.Y); w.Write(v.Z); break;
                case ObjectId id: w.Write(id.Handle.Value); break;
            }
        }

        object ReadItem(BinaryReader r)
        {
            switch (r.ReadByte())
            {
                case 0: return r.ReadInt16();
                case 1: return r.ReadInt32();
                case 2: return r.ReadInt64();
                case 3: return r.ReadUInt16();
                case 4: return r.ReadUInt32();
                case 5: return r.ReadByte();
                case 6: return r.ReadDouble();
                case 7: return r.ReadBoolean();
                case 8: return r.ReadString();
                case 9: return r.ReadBytes(r.ReadInt32());
                case 10: return new Point3d(r.ReadDouble(), r.ReadDouble(), r.ReadDouble());
                case 11: return new Vector3d(r.ReadDouble(), r.ReadDouble(), r.ReadDouble());
                case 12: var h = r.ReadInt64(); return h == 0 ? ObjectId.Null : new ObjectId(this, h);
                default: return null;
            }
        }
    }
}
