// Stand-in for the host's xrecords: a dictionary entry holding a list of typed values (a result buffer).
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial struct TypedValue
    {
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }
        public TypedValue(int typeCode) : this(typeCode, null) { }
        public short TypeCode { get; }
        public object Value { get; }
    }

    public sealed partial class ResultBuffer : IEnumerable<TypedValue>
    {
        readonly List<TypedValue> m_values = new List<TypedValue>();

        public ResultBuffer(params TypedValue[] values) { m_values.AddRange(values); }

        public void Add(TypedValue value) => m_values.Add(value);

        public TypedValue[] AsArray() => m_values.ToArray();

        public IEnumerator<TypedValue> GetEnumerator() => m_values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class Xrecord : DBObject
    {
        ResultBuffer m_data = new ResultBuffer();

        public ResultBuffer Data
        {
            get { AssertReadEnabled(); return new ResultBuffer(m_data.AsArray()); }
            set { AssertWriteEnabled(); m_data = new ResultBuffer(value?.AsArray() ?? new TypedValue[0]); }
        }

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            var values = m_data.AsArray();
            filer.WriteInt32(values.Length);
            foreach (var v in values)
            {
                filer.WriteInt16(v.TypeCode);
                switch (v.Value)
                {
                    case string s: filer.WriteByte(1); filer.WriteString(s); break;
                    case double d: filer.WriteByte(2); filer.WriteDouble(d); break;
                    case int i: filer.WriteByte(3); filer.WriteInt32(i); break;
                    case short i: filer.WriteByte(4); filer.WriteInt16(i); break;
                    case long i: filer.WriteByte(5); filer.WriteInt64(i); break;
                    case bool b: filer.WriteByte(6); filer.WriteBoolean(b); break;
                    // Each ObjectId is filed as a soft pointer whatever its type code, whereas
                    // AutoCAD files an id as the kind of pointer its code names (soft or hard,
                    // pointer or ownership).
                    case ObjectId id: filer.WriteByte(7); filer.WriteSoftPointerId(id); break;
                    case Point3d p: filer.WriteByte(8); filer.WritePoint3d(p); break;
                    // A value of any other type, such as a Point2d or a byte array, is filed as
                    // tag 0 alone and read back as a TypedValue with no value, while AutoCAD's
                    // xrecords keep such values.
                    default: filer.WriteByte(0); break;
                }
            }
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            m_data = new ResultBuffer();
            for (int n = filer.ReadInt32(); n > 0; n--)
            {
                var code = filer.ReadInt16();
                switch (filer.ReadByte())
                {
                    case 1: m_data.Add(new TypedValue(code, filer.ReadString())); break;
                    case 2: m_data.Add(new TypedValue(code, filer.ReadDouble())); break;
                    case 3: m_data.Add(new TypedValue(code, filer.ReadInt32())); break;
                    case 4: m_data.Add(new TypedValue(code, filer.ReadInt16())); break;
                    case 5: m_data.Add(new TypedValue(code, filer.ReadInt64())); break;
                    case 6: m_data.Add(new TypedValue(code, filer.ReadBoolean())); break;
                    case 7: m_data.Add(new TypedValue(code, filer.ReadSoftPointerId())); break;
                    case 8: m_data.Add(new TypedValue(code, filer.ReadPoint3d())); break;
                    default: m_data.Add(new TypedValue(code)); break;
                }
            }
        }
    }
}
