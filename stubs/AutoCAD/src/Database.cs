// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices core: an in-memory drawing database, ids, handles and transactions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AcadStandIn;
using Autodesk.AutoCAD.Runtime;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead = 0, ForWrite = 1 }

    public struct Handle
    {
        public Handle(long value) { Value = value; }
        public long Value { get; }
        public override string ToString() => Value.ToString("X");
    }

    /// <summary>Refers to one object of a database; the stand-in keeps the object itself.</summary>
    public struct ObjectId
    {
        internal ObjectId(DBObject obj) { Obj = obj; }
        internal readonly DBObject Obj;
        public static ObjectId Null => default(ObjectId);
        public bool IsNull => Obj == null;
        public bool IsValid => Obj != null && Obj.Database != null;
        public bool IsErased => Obj != null && Obj.IsErased;
        /// <summary>In a database and not erased.</summary>
        internal bool IsLive => IsValid && !Obj.IsErased;
        public Handle Handle => Obj == null ? default(Handle) : Obj.Handle;
        public Database Database => Obj?.Database;
        public DBObject GetObject(OpenMode mode) => GetObject(mode, false);
        public DBObject Open(OpenMode mode, bool openErased, bool forceOpenOnLockedLayer) => GetObject(mode, openErased);
        internal DBObject GetObject(OpenMode mode, bool openErased)
        {
            if (Obj == null) throw new Exception(ErrorStatus.NullObjectId);
            if (Obj.IsErased && !openErased) throw new Exception(ErrorStatus.WasErased);
            return Obj;
        }
        public static bool operator ==(ObjectId a, ObjectId b) => ReferenceEquals(a.Obj, b.Obj);
        public static bool operator !=(ObjectId a, ObjectId b) => !ReferenceEquals(a.Obj, b.Obj);
        public override bool Equals(object obj) => obj is ObjectId o && o == this;
        public override int GetHashCode() => Obj == null ? 0 : Obj.GetHashCode();
        public override string ToString() => "(" + (Obj == null ? "0" : Obj.Handle.ToString()) + ")";
    }

    public class ObjectIdCollection : IEnumerable<ObjectId>
    {
        readonly List<ObjectId> ids = new List<ObjectId>();
        public int Add(ObjectId value) { ids.Add(value); return ids.Count - 1; }
        public void Clear() => ids.Clear();
        public List<ObjectId>.Enumerator GetEnumerator() => ids.GetEnumerator();
        IEnumerator<ObjectId> IEnumerable<ObjectId>.GetEnumerator() => ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => ids.GetEnumerator();
    }

    public class ObjectEventArgs : EventArgs
    {
        internal ObjectEventArgs(DBObject obj) { DBObject = obj; }
        public DBObject DBObject { get; }
    }
    public delegate void ObjectEventHandler(object sender, ObjectEventArgs e);

    /// <summary>An in-memory drawing: every object by handle, the symbol tables and the named objects dictionary.</summary>
    public sealed class Database : IDisposable
    {
        readonly SortedDictionary<long, DBObject> objects = new SortedDictionary<long, DBObject>();
        long nextHandle = 1;

        /// <summary>
        /// The noDocument argument is ignored in this stub. With buildDefaultDrawing false, the
        /// database starts with no objects, and its table ids stay null until ReadDwgFile builds
        /// them.
        /// </summary>
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            TransactionManager = new TransactionManager(this);
            if (buildDefaultDrawing) BuildDefaultDrawing();
        }

        void BuildDefaultDrawing()
        {
            BlockTableId = Add(new BlockTable(), ObjectId.Null);
            LayerTableId = Add(new LayerTable(), ObjectId.Null);
            TextStyleTableId = Add(new TextStyleTable(), ObjectId.Null);
            RegAppTableId = Add(new RegAppTable(), ObjectId.Null);
            ViewportTableId = Add(new ViewportTable(), ObjectId.Null);
            NamedObjectsDictionaryId = Add(new DBDictionary(), ObjectId.Null);
            var bt = (BlockTable)BlockTableId.Obj;
            bt.Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            Clayer = ((LayerTable)LayerTableId.Obj).Add(new LayerTableRecord { Name = "0" });
            Textstyle = ((TextStyleTable)TextStyleTableId.Obj).Add(new TextStyleTableRecord { Name = "Standard" });
            ((RegAppTable)RegAppTableId.Obj).Add(new RegAppTableRecord { Name = "ACAD" });
            ((ViewportTable)ViewportTableId.Obj).Add(new ViewportTableRecord { Name = "*Active", Height = 100, Width = 150, ViewDirection = Geometry.Vector3d.ZAxis });
        }

        public TransactionManager TransactionManager { get; }
        public ObjectId BlockTableId { get; private set; }
        public ObjectId LayerTableId { get; private set; }
        public ObjectId TextStyleTableId { get; private set; }
        public ObjectId RegAppTableId { get; private set; }
        public ObjectId ViewportTableId { get; private set; }
        public ObjectId NamedObjectsDictionaryId { get; private set; }
        public ObjectId Clayer { get; set; }
        public ObjectId Textstyle { get; set; }
        Geometry.Point3d? extmin, extmax;
        /// <summary>The drawing extents: the set value, else the box around model space (inverted when empty).</summary>
        public Geometry.Point3d Extmin { get => extmin ?? ModelExtents()?.MinPoint ?? new Geometry.Point3d(1e20, 1e20, 1e20); set => extmin = value; }
        public Geometry.Point3d Extmax { get => extmax ?? ModelExtents()?.MaxPoint ?? new Geometry.Point3d(-1e20, -1e20, -1e20); set => extmax = value; }

        /// <summary>The box around the bounds of the current space's entities; null when none has bounds.</summary>
        Extents3d? ModelExtents()
        {
            var corners = ((BlockTableRecord)CurrentSpaceId.Obj).Live.Select(id => ((Entity)id.Obj).Bounds).Where(b => b.HasValue)
                .SelectMany(b => new[] { b.Value.MinPoint, b.Value.MaxPoint }).ToList();
            return corners.Count == 0 ? null : Extents3d.Of(corners);
        }

        public ObjectId CurrentSpaceId => ((BlockTable)BlockTableId.Obj)[BlockTableRecord.ModelSpace];

        public event ObjectEventHandler ObjectAppended;

        internal ObjectId Add(DBObject obj, ObjectId owner)
        {
            if (obj.Database != null) throw new Exception(ErrorStatus.InvalidInput, "Object is already in a database");
            obj.Database = this;
            obj.Handle = new Handle(nextHandle++);
            obj.OwnerId = owner;
            objects[obj.Handle.Value] = obj;
            ObjectAppended?.Invoke(this, new ObjectEventArgs(obj));
            return obj.ObjectId;
        }

        internal long NextHandle => nextHandle;

        /// <summary>Drops the objects added since the given handle (a transaction's abort).</summary>
        internal void RemoveFrom(long firstHandle)
        {
            foreach (var obj in objects.Values.Where(o => o.Handle.Value >= firstHandle).ToList())
            {
                obj.IsErased = true;
                objects.Remove(obj.Handle.Value);
            }
        }

        /// <summary>Every object of the drawing, in handle order (the host lists changes from it).</summary>
        internal IEnumerable<DBObject> GetAllObjects() => objects.Values.ToList();

        /// <summary>
        /// In this stub, createIfNotFound and identifier are ignored, and an unknown handle always
        /// throws UnknownHandle.
        /// </summary>
        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier)
        {
            if (objects.TryGetValue(objHandle.Value, out var obj)) return obj.ObjectId;
            throw new Exception(ErrorStatus.UnknownHandle);
        }

        public bool TryGetObjectId(Handle handle, out ObjectId id)
        {
            id = objects.TryGetValue(handle.Value, out var obj) ? obj.ObjectId : ObjectId.Null;
            return !id.IsNull;
        }

        public void ReadDwgFile(string fileName, FileShare mode, bool allowCPConversion, string password)
        {
            if (!File.Exists(fileName)) throw new Exception(ErrorStatus.FileNotFound, "Cannot find " + fileName);
            // The read replaces the contents: an empty default drawing, then the file's dictionaries (see DrawingFile).
            objects.Clear();
            nextHandle = 1;
            BuildDefaultDrawing();
            using (var reader = new StreamReader(new FileStream(fileName, FileMode.Open, FileAccess.Read, mode)))
                DrawingFile.Read(this, reader, fileName);
        }

        /// <summary>
        /// This is empty in this stub because ReadDwgFile reads the whole file at once. AutoCAD's
        /// version loads any objects still left on disk and, with closeFile, releases the file.
        /// </summary>
        public void CloseInput(bool closeFile) { }

        public void DxfIn(string fileName, string logFilename)
        {
            if (!File.Exists(fileName)) throw new Exception(ErrorStatus.FileNotFound, "Cannot find " + fileName);
            throw new Exception(ErrorStatus.NotImplementedYet, "The AutoCAD stand-in reads no DXF files: " + fileName);
        }

        /// <summary>Copies the model space of source into a new block definition named blockName.</summary>
        public ObjectId Insert(string blockName, Database source, bool preserveSourceDatabase)
        {
            // The preserveSourceDatabase argument is ignored. Only the model space entities are
            // cloned into the new block, with no layers, styles or other records from source,
            // unlike AutoCAD, which also brings over the symbols the entities refer to.
            var sourceSpace = (BlockTableRecord)((BlockTable)source.BlockTableId.Obj)[BlockTableRecord.ModelSpace].Obj;
            var bt = (BlockTable)BlockTableId.Obj;
            var btr = new BlockTableRecord { Name = blockName };
            var id = bt.Add(btr);
            foreach (ObjectId e in sourceSpace)
                btr.AppendEntity((Entity)((Entity)e.Obj).Clone());
            return id;
        }

        /// <summary>
        /// This is empty in this stub, whereas AutoCAD's Dispose frees the underlying native
        /// database.
        /// </summary>
        public void Dispose() { }
    }

    public class TransactionManager
    {
        readonly List<Transaction> open = new List<Transaction>();
        internal TransactionManager(Database db) { Database = db; }
        internal Database Database { get; }
        public Transaction StartTransaction() { var t = new Transaction(this, Database.NextHandle); open.Add(t); return t; }
        Transaction TopTransaction => open.Count == 0 ? null : open[open.Count - 1];
        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            if (TopTransaction == null) throw new Exception(ErrorStatus.NoActiveTransactions);
            return TopTransaction.GetObject(id, mode);
        }
        internal void End(Transaction t) => open.Remove(t);
    }

    /// <summary>Abort drops the objects added to the drawing while the transaction was open; changes to existing objects stay.</summary>
    public class Transaction : IDisposable
    {
        readonly TransactionManager manager;
        readonly long firstHandle;
        bool ended;
        internal Transaction(TransactionManager manager, long firstHandle) { this.manager = manager; this.firstHandle = firstHandle; }

        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false, false);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => GetObject(id, mode, openErased, false);
        /// <summary>
        /// The mode and forceOpenOnLockedLayer arguments are ignored, so every object comes back
        /// writable. AutoCAD throws NotOpenForWrite when an object opened ForRead is modified
        /// without UpgradeOpen.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            if (ended) throw new Exception(ErrorStatus.NotTopTransaction);
            return id.GetObject(mode, openErased);
        }

        /// <summary>The object is already in the drawing (appended); an abort drops it with the others added since the start.</summary>
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) { }

        public void Commit() { ended = true; manager.End(this); }

        public void Abort()
        {
            if (ended) return;
            ended = true;
            manager.Database.RemoveFrom(firstHandle);
            manager.End(this);
        }

        public void Dispose() { if (!ended) Abort(); }
    }

    public static class HostApplicationServices
    {
        /// <summary>The database commands work on; the active document's when none was set.</summary>
        static Database working;
        public static Database WorkingDatabase
        {
            get => working ?? ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Database;
            set => working = value;
        }
    }

    public static class SymbolUtilityServices
    {
        static readonly char[] Invalid = { '<', '>', '/', '\\', '"', ':', ';', '?', '*', '|', ',', '=', '`' };

        public static string RepairSymbolName(string symbolName, bool allowVerticalBar)
        {
            var chars = symbolName.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
                if (Array.IndexOf(Invalid, chars[i]) >= 0 && !(allowVerticalBar && chars[i] == '|') || char.IsControl(chars[i]))
                    chars[i] = '_';
            return new string(chars);
        }

        public static string GetSymbolNameFromPathName(string pathName, string extensions)
        {
            var name = Path.GetFileName(pathName);
            foreach (var ext in (extensions ?? "").Split(';'))
                if (ext.Length > 0 && name.EndsWith("." + ext.TrimStart('.'), StringComparison.OrdinalIgnoreCase))
                    name = name.Substring(0, name.Length - ext.TrimStart('.').Length - 1);
            return RepairSymbolName(name, false);
        }
    }
}
