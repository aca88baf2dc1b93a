// Stand-in for the host's filer: objects write their fields into it and read them back in the same order.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum FilerType { FileFiler, CopyFiler, UndoFiler, BagFiler, IdXlateFiler, PageFiler, DeepCloneFiler, IdFiler, PurgeFiler, WblockCloneFiler }

    /// <summary>Keeps the written values in order; reading takes them back from the start.</summary>
    public partial class DwgFiler : RXObject
    {
        internal readonly List<object> Items = new List<object>();
        int m_position;

        public DwgFiler(FilerType filerType = FilerType.UndoFiler) { FilerType = filerType; }

        public FilerType FilerType { get; }
        public ErrorStatus FilerStatus => ErrorStatus.OK;

        /// <summary>Starts reading again at the first value.</summary>
        public void Rewind() => m_position = 0;

        void Write(object value) => Items.Add(value);

        T Read<T>() => m_position < Items.Count ? (T)Items[m_position++] : throw new Exception(ErrorStatus.InvalidInput);

        public void WriteInt16(short value) => Write(value);
        public void WriteInt32(int value) => Write(value);
        public void WriteInt64(long value) => Write(value);
        public void WriteUInt16(ushort value) => Write(value);
        public void WriteUInt32(uint value) => Write(value);
        public void WriteByte(byte value) => Write(value);
        public void WriteDouble(double value) => Write(value);
        public void WriteBoolean(bool value) => Write(value);
        public void WriteString(string value) => Write(value);
        public void WriteBytes(byte[] value) => Write(value);
        public void WritePoint3d(Point3d value) => Write(value);
        public void WriteVector3d(Vector3d value) => Write(value);
        /// <summary>
        /// All four pointer and ownership kinds are stored alike in this stub, unlike AutoCAD,
        /// where the kind decides what deep cloning and purging follow.
        /// </summary>
        public void WriteHardPointerId(ObjectId value) => Write(value);
        public void WriteSoftPointerId(ObjectId value) => Write(value);
        public void WriteHardOwnershipId(ObjectId value) => Write(value);
        public void WriteSoftOwnershipId(ObjectId value) => Write(value);

        public short ReadInt16() => Read<short>();
        public int ReadInt32() => Read<int>();
        public long ReadInt64() => Read<long>();
        public ushort ReadUInt16() => Read<ushort>();
        public uint ReadUInt32() => Read<uint>();
        public byte ReadByte() => Read<byte>();
        public double ReadDouble() => Read<double>();
        public bool ReadBoolean() => Read<bool>();
        public string ReadString() => Read<string>();
        public byte[] ReadBytes() => Read<byte[]>();
        public Point3d ReadPoint3d() => Read<Point3d>();
        public Vector3d ReadVector3d() => Read<Vector3d>();
        public ObjectId ReadHardPointerId() => Read<ObjectId>();
        public ObjectId ReadSoftPointerId() => Read<ObjectId>();
        public ObjectId ReadHardOwnershipId() => Read<ObjectId>();
        public ObjectId ReadSoftOwnershipId() => Read<ObjectId>();
    }
}
