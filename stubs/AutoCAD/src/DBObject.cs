// Stand-in for AutoCAD's DBObject, XData (ResultBuffer/TypedValue), dictionaries, Xrecord and the DWG filer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AcadStandIn;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class DBObject : GraphicsInterface.Drawable, IDisposable
    {
        List<KeyValuePair<string, List<TypedValue>>> xdata = new List<KeyValuePair<string, List<TypedValue>>>();

        public Database Database { get; internal set; }
        public Handle Handle { get; internal set; }
        public ObjectId OwnerId { get; internal set; }
        public ObjectId ObjectId => Database == null ? ObjectId.Null : new ObjectId(this);
        public ObjectId Id => ObjectId;
        public bool IsErased { get; internal set; }
        public ObjectId ExtensionDictionary { get; private set; }

        // The stand-in lets every opened object be changed, so the open mode is not kept.
        public void UpgradeOpen() { }
        public void DowngradeOpen() { }
        public void Erase() { IsErased = true; }
        public void Dispose() { }

        /// <summary>All XData of the object: for each application a 1001 name, then its values.</summary>
        public ResultBuffer XData
        {
            get
            {
                if (xdata.Count == 0) return null;
                var rb = new ResultBuffer();
                foreach (var app in xdata)
                {
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, app.Key));
                    foreach (var v in app.Value) rb.Add(v);
                }
                return rb;
            }
            set
            {
                if (value == null) return;
                string app = null;
                var groups = new List<KeyValuePair<string, List<TypedValue>>>();
                foreach (TypedValue v in value)
                {
                    if (v.TypeCode == (short)DxfCode.ExtendedDataRegAppName)
                    {
                        app = (string)v.Value;
                        var table = Database == null ? null : (RegAppTable)Database.RegAppTableId.Obj;
                        if (table != null && !table.Has(app)) throw new Exception(ErrorStatus.RegappIdNotFound, "Application not registered: " + app);
                        groups.Add(new KeyValuePair<string, List<TypedValue>>(app, new List<TypedValue>()));
                    }
                    else if (app == null) throw new Exception(ErrorStatus.BadDxfSequence, "XData must start with a 1001 application name");
                    else groups[groups.Count - 1].Value.Add(v);
                }
                foreach (var g in groups)
                {
                    int i = xdata.FindIndex(x => string.Equals(x.Key, g.Key, StringComparison.OrdinalIgnoreCase));
                    if (g.Value.Count == 0) { if (i >= 0) xdata.RemoveAt(i); }
                    else if (i >= 0) xdata[i] = g;
                    else xdata.Add(g);
                }
            }
        }

        public ResultBuffer GetXDataForApplication(string applicationName)
        {
            foreach (var app in xdata)
                if (string.Equals(app.Key, applicationName, StringComparison.OrdinalIgnoreCase))
                {
                    var rb = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, app.Key));
                    foreach (var v in app.Value) rb.Add(v);
                    return rb;
                }
            return null;
        }

        public void CreateExtensionDictionary()
        {
            if (!ExtensionDictionary.IsNull) return;
            if (Database == null) throw new Exception(ErrorStatus.NoDatabase);
            ExtensionDictionary = Database.Add(new DBDictionary(), ObjectId);
        }

        /// <summary>Writes the object's fields to a filer, in the order of the stand-in's own fields.</summary>
        public void DwgOut(DwgFiler filer)
        {
            filer.WriteHandle(Handle);
            filer.WriteSoftPointerId(OwnerId);
            filer.WriteHardOwnershipId(ExtensionDictionary);
            foreach (var app in xdata)
            {
                filer.WriteString(app.Key);
                foreach (var v in app.Value) filer.WriteString(v.ToString());
            }
            WriteFields(filer);
        }

        internal virtual void WriteFields(DwgFiler filer) { }

        /// <summary>A one-line account of the object (type, handle, fields, XData) used by the host to show changes.</summary>
        internal string Describe()
        {
            var parts = new List<string>();
            Describe(parts);
            if (!ExtensionDictionary.IsNull) parts.Add("extdict " + ExtensionDictionary.Handle);
            foreach (var app in xdata) parts.Add("xdata " + app.Key + "=[" + string.Join(" ", app.Value.Select(v => v.ToString())) + "]");
            return GetType().Name + " " + Handle + (parts.Count == 0 ? "" : ": " + string.Join(", ", parts));
        }

        internal virtual void Describe(List<string> parts) { }

        /// <summary>A copy that is in no database (used by explode and insert).</summary>
        internal virtual DBObject Clone()
        {
            var copy = (DBObject)MemberwiseClone();
            copy.Database = null; copy.Handle = default(Handle); copy.OwnerId = ObjectId.Null; copy.ExtensionDictionary = ObjectId.Null;
            copy.IsErased = false;
            copy.xdata = xdata.Select(x => new KeyValuePair<string, List<TypedValue>>(x.Key, new List<TypedValue>(x.Value))).ToList();
            return copy;
        }
    }

    /// <summary>
    /// Only four group codes are named here, while AutoCAD's DxfCode names many more, so any other
    /// code has to be written as a plain number cast to int.
    /// </summary>
    public enum DxfCode
    {
        BinaryChunk = 310,
        ExtendedDataAsciiString = 1000,
        ExtendedDataRegAppName = 1001,
        ExtendedDataBinaryChunk = 1004,
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }
        public short TypeCode { get; }
        public object Value { get; }
        public override bool Equals(object obj) => obj is TypedValue t && t.TypeCode == TypeCode && Equals(t.Value, Value);
        public override int GetHashCode() => TypeCode ^ (Value?.GetHashCode() ?? 0);
        public override string ToString()
        {
            var v = Value is byte[] b ? BitConverter.ToString(b).Replace("-", "") : Value is double d ? Fmt.F(d) : Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture);
            return "(" + TypeCode + "," + v + ")";
        }
    }

    public sealed class ResultBuffer : IEnumerable, IDisposable
    {
        readonly List<TypedValue> values = new List<TypedValue>();
        public ResultBuffer() { }
        public ResultBuffer(params TypedValue[] values) { this.values.AddRange(values); }
        public void Add(TypedValue value) => values.Add(value);
        public TypedValue[] AsArray() => values.ToArray();
        public ResultBufferEnumerator GetEnumerator() => new ResultBufferEnumerator(values);
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public void Dispose() { }
        public override string ToString() => "(" + string.Join("", values.Select(v => v.ToString())) + ")";
    }

    public sealed class ResultBufferEnumerator : IEnumerator
    {
        readonly List<TypedValue> values;
        int index = -1;
        internal ResultBufferEnumerator(List<TypedValue> values) { this.values = values; }
        public TypedValue Current => values[index];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++index < values.Count;
        public void Reset() => index = -1;
    }

    public class Xrecord : DBObject
    {
        ResultBuffer data;
        /// <summary>The stored values; set and get both copy.</summary>
        public ResultBuffer Data
        {
            get => data == null ? null : new ResultBuffer(data.AsArray());
            set => data = value == null ? null : new ResultBuffer(value.AsArray());
        }
        internal override void Describe(List<string> parts) { if (data != null) parts.Add("data " + data); }

        /// <summary>Each value by its own type, without its type code; byte arrays as bytes.</summary>
        internal override void WriteFields(DwgFiler filer)
        {
            if (data == null) return;
            foreach (var v in data.AsArray())
            {
                if (v.Value is byte[] b) filer.WriteBytes(b);
                else if (v.Value is short s) filer.WriteInt16(s);
                else if (v.Value is int i) filer.WriteInt32(i);
                else if (v.Value is long l) filer.WriteInt64(l);
                else if (v.Value is double d) filer.WriteDouble(d);
                else filer.WriteString(Convert.ToString(v.Value, System.Globalization.CultureInfo.InvariantCulture));
            }
        }
    }

    /// <summary>
    /// This dictionary offers only SetAt and GetAt. AutoCAD's DBDictionary can also test for a key,
    /// remove entries and be enumerated, so code that needs those cannot run against it.
    /// </summary>
    public class DBDictionary : DBObject
    {
        readonly SortedDictionary<string, ObjectId> entries = new SortedDictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Puts the object under the key (adding it to the drawing when it is in none); an object held there before is erased.</summary>
        public ObjectId SetAt(string searchKey, DBObject newValue)
        {
            if (Database == null) throw new Exception(ErrorStatus.NoDatabase);
            if (newValue.Database == null) Database.Add(newValue, ObjectId);
            else newValue.OwnerId = ObjectId;
            if (entries.TryGetValue(searchKey, out var old) && old != newValue.ObjectId && !old.IsNull) old.Obj.Erase();
            entries[searchKey] = newValue.ObjectId;
            return newValue.ObjectId;
        }

        public ObjectId GetAt(string entryName)
        {
            if (entries.TryGetValue(entryName, out var id) && id.IsLive) return id;
            throw new Exception(ErrorStatus.KeyNotFound, "No entry " + entryName);
        }

        internal override void Describe(List<string> parts)
        {
            foreach (var e in entries.Where(e => e.Value.IsLive)) parts.Add(e.Key + "=" + e.Value.Handle);
        }
    }

    public enum FilerType { FileFiler = 0, CopyFiler = 1 }

    /// <summary>A sink or source of object fields; DBObject.DwgOut writes to it.</summary>
    public abstract class DwgFiler : IDisposable
    {
        public void Dispose() { }
        public abstract long Position { get; }
        public abstract FilerType FilerType { get; }
        public abstract ErrorStatus FilerStatus { get; set; }
        public abstract IntPtr ReadAddress();
        public abstract byte[] ReadBinaryChunk();
        public abstract bool ReadBoolean();
        public abstract byte ReadByte();
        public abstract void ReadBytes(byte[] value);
        public abstract double ReadDouble();
        public abstract Handle ReadHandle();
        public abstract ObjectId ReadHardOwnershipId();
        public abstract ObjectId ReadHardPointerId();
        public abstract short ReadInt16();
        public abstract int ReadInt32();
        public abstract long ReadInt64();
        public abstract Point2d ReadPoint2d();
        public abstract Point3d ReadPoint3d();
        public abstract Scale3d ReadScale3d();
        public abstract ObjectId ReadSoftOwnershipId();
        public abstract ObjectId ReadSoftPointerId();
        public abstract string ReadString();
        public abstract ushort ReadUInt16();
        public abstract uint ReadUInt32();
        public abstract ulong ReadUInt64();
        public abstract Vector2d ReadVector2d();
        public abstract Vector3d ReadVector3d();
        public abstract void ResetFilerStatus();
        public abstract void Seek(long offset, int method);
        public abstract void WriteAddress(IntPtr value);
        public abstract void WriteBinaryChunk(byte[] chunk);
        public abstract void WriteBoolean(bool value);
        public abstract void WriteByte(byte value);
        public abstract void WriteBytes(byte[] value);
        public abstract void WriteDouble(double value);
        public abstract void WriteHandle(Handle handle);
        public abstract void WriteHardOwnershipId(ObjectId value);
        public abstract void WriteHardPointerId(ObjectId value);
        public abstract void WriteInt16(short value);
        public abstract void WriteInt32(int value);
        public abstract void WriteInt64(long value);
        public abstract void WritePoint2d(Point2d value);
        public abstract void WritePoint3d(Point3d value);
        public abstract void WriteScale3d(Scale3d value);
        public abstract void WriteSoftOwnershipId(ObjectId value);
        public abstract void WriteSoftPointerId(ObjectId value);
        public abstract void WriteString(string value);
        public abstract void WriteUInt16(ushort value);
        public abstract void WriteUInt32(uint value);
        public abstract void WriteUInt64(ulong value);
        public abstract void WriteVector2d(Vector2d value);
        public abstract void WriteVector3d(Vector3d value);
    }
}
