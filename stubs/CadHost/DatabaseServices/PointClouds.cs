// Stand-in for the host's point clouds (part 002's needs): definitions read their scans from a project file ("guid;name;x,y,z;scan file" a line), entities place them.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum PointCloudItemType { Project = 0, Scan = 1, Subscan = 2, Region = 3 }

    public partial class PointCloudItem
    {
        internal PointCloudItem(int id, string guid, string name, PointCloudItemType category) { Id = id; Guid = guid; Name = name; CategoryId = category; }
        public int Id { get; }
        public string Guid { get; }
        public string Name { get; }
        public PointCloudItemType CategoryId { get; }
        public bool Visibility { get; set; } = true;
    }

    public partial class PointCloudDefEx : DBObject
    {
        /// <summary>
        /// This stub reads a plain text list of scans, one line each, from this file, unlike the
        /// host's definition, which reads its own point cloud project format.
        /// </summary>
        string m_source = "";

        /// <summary>The project file the definition reads its scans from.</summary>
        public string SourceFileName
        {
            get { AssertReadEnabled(); return m_source; }
            set { AssertWriteEnabled(); m_source = value; }
        }

        public string ActiveFileName => SourceFileName;

        /// <summary>The scans of the project: id, name, origin (in the cloud's own coordinates) and scan file; none when the file is missing.</summary>
        public IReadOnlyList<(string Guid, string Name, Point3d Origin, string File)> Scans =>
            !File.Exists(SourceFileName) ? new (string, string, Point3d, string)[0] : File.ReadAllLines(SourceFileName)
                .Select(l => l.Split(';')).Where(f => f.Length == 4)
                .Select(f =>
                {
                    var xyz = f[2].Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                    return (f[0], f[1], new Point3d(xyz[0], xyz[1], xyz[2]), f[3]);
                }).ToList();

        public string getRcsFilePath(string scanGuid) => Scans.FirstOrDefault(s => s.Guid == scanGuid).File;

        public override void DwgOutFields(DwgFiler filer) { base.DwgOutFields(filer); filer.WriteString(m_source); }
        public override void DwgInFields(DwgFiler filer) { base.DwgInFields(filer); m_source = filer.ReadString(); }
    }

    public partial class PointCloudEx
    {
        ObjectId m_definition;
        Matrix3d m_ecs = Matrix3d.Identity;

        public ObjectId PointCloudDefExId
        {
            get { AssertReadEnabled(); return m_definition; }
            set { AssertWriteEnabled(); m_definition = value; }
        }

        /// <summary>Where the cloud is placed: its own coordinates to the drawing's.</summary>
        public Matrix3d Ecs
        {
            get { AssertReadEnabled(); return m_ecs; }
            set { AssertWriteEnabled(); m_ecs = value; }
        }

        PointCloudDefEx Definition
        {
            get { var def = (PointCloudDefEx)m_definition.Database.Find(m_definition); return def; }
        }

        public string ActiveFileName { get { AssertReadEnabled(); var def = Definition; return def.Read(() => def.ActiveFileName); } }

        /// <summary>The project and its scans.</summary>
        public IList<PointCloudItem> getPointCloudDataList()
        {
            AssertReadEnabled();
            var def = Definition;
            var scans = def.Read(() => def.Scans);
            return new[] { new PointCloudItem(0, "", Path.GetFileNameWithoutExtension(def.Read(() => def.ActiveFileName)), PointCloudItemType.Project) }
                .Concat(scans.Select((s, i) => new PointCloudItem(i + 1, s.Guid, s.Name, PointCloudItemType.Scan))).ToList();
        }

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteHardPointerId(m_definition);
            for (int i = 0; i < 16; i++) filer.WriteDouble(m_ecs[i / 4, i % 4]);
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            m_definition = filer.ReadHardPointerId();
            m_ecs = Matrix3d.FromElements(Enumerable.Range(0, 16).Select(_ => filer.ReadDouble()).ToArray());
        }
    }
}

namespace Autodesk.AutoCAD.Geometry
{
    public partial struct Matrix3d
    {
        /// <summary>The matrix of the 16 values, row by row.</summary>
        internal static Matrix3d FromElements(double[] values) => new Matrix3d(values);
    }
}
