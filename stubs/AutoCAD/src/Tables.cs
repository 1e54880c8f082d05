// Stand-in for AutoCAD's symbol tables: blocks (model space), layers, text styles, registered applications, viewports.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AcadStandIn;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Unlike AutoCAD's SymbolTable, which can be enumerated for the ids of its records, this stub
    /// offers no enumeration, so records are reached only by name through the indexer or Has.
    /// </summary>
    public abstract class SymbolTable : DBObject
    {
        readonly List<ObjectId> records = new List<ObjectId>();

        IEnumerable<ObjectId> Live => records.Where(r => r.IsLive);

        ObjectId Find(string name) =>
            Live.FirstOrDefault(r => string.Equals(((SymbolTableRecord)r.Obj).Name, name, StringComparison.OrdinalIgnoreCase));

        public ObjectId this[string key]
        {
            get
            {
                var id = Find(key);
                if (id.IsNull) throw new Exception(ErrorStatus.KeyNotFound, "No record " + key);
                return id;
            }
        }

        public bool Has(string key) => !Find(key).IsNull;

        /// <summary>
        /// No open mode is checked here, whereas AutoCAD throws NotOpenForWrite when a record is
        /// added to a table that was not opened for write.
        /// </summary>
        public ObjectId Add(SymbolTableRecord value)
        {
            if (Database == null) throw new Exception(ErrorStatus.NoDatabase);
            if (string.IsNullOrEmpty(value.Name) || Has(value.Name)) throw new Exception(ErrorStatus.DuplicateKey, "Duplicate or empty record name " + value.Name);
            var id = Database.Add(value, ObjectId);
            records.Add(id);
            return id;
        }

        internal override void Describe(List<string> parts) => parts.Add(Live.Count() + " records");
    }

    public abstract class SymbolTableRecord : DBObject
    {
        public string Name { get; set; } = "";
        internal override void Describe(List<string> parts) => parts.Add("name " + Name);
    }

    public sealed class BlockTable : SymbolTable { }
    public sealed class LayerTable : SymbolTable { }
    public sealed class TextStyleTable : SymbolTable { }
    public sealed class RegAppTable : SymbolTable { }
    public sealed class ViewportTable : SymbolTable { }

    public class BlockTableRecord : SymbolTableRecord, IEnumerable
    {
        public static readonly string ModelSpace = "*Model_Space";

        /// <summary>An xref's block: the drawing file it shows.</summary>
        public string PathName { get; set; } = "";
        public bool IsFromExternalReference => PathName.Length > 0;

        readonly List<ObjectId> entities = new List<ObjectId>();

        internal IEnumerable<ObjectId> Live => entities.Where(e => e.IsLive);

        /// <summary>
        /// No open mode is checked here either, whereas AutoCAD requires the block to be opened for
        /// write before an entity is appended.
        /// </summary>
        public ObjectId AppendEntity(Entity entity)
        {
            if (Database == null) throw new Exception(ErrorStatus.NoDatabase, "The block is in no database");
            var id = Database.Add(entity, ObjectId);
            entities.Add(id);
            return id;
        }

        public BlockTableRecordEnumerator GetEnumerator() => new BlockTableRecordEnumerator(Live.ToList());
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal override void Describe(List<string> parts) { base.Describe(parts); parts.Add(Live.Count() + " entities"); }
    }

    public sealed class BlockTableRecordEnumerator : IEnumerator
    {
        readonly List<ObjectId> ids;
        int index = -1;
        internal BlockTableRecordEnumerator(List<ObjectId> ids) { this.ids = ids; }
        public ObjectId Current => ids[index];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++index < ids.Count;
        public void Reset() => index = -1;
    }

    public class LayerTableRecord : SymbolTableRecord
    {
        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByAci, 7);
        internal override void Describe(List<string> parts) { base.Describe(parts); parts.Add("color " + Color); }
    }

    public class TextStyleTableRecord : SymbolTableRecord
    {
        public FontDescriptor Font { get; set; }
        public double PriorSize { get; set; } = 2.5;
        internal override void Describe(List<string> parts) { base.Describe(parts); parts.Add("font " + Font + " size " + Fmt.F(PriorSize)); }
    }

    public class RegAppTableRecord : SymbolTableRecord { }

    public abstract class AbstractViewTableRecord : SymbolTableRecord
    {
        public double Height { get; set; }
        public double Width { get; set; }
        public Point3d Target { get; set; }
        public Vector3d ViewDirection { get; set; } = Vector3d.ZAxis;
        public double ViewTwist { get; set; }
        internal override void Describe(List<string> parts)
        {
            base.Describe(parts);
            parts.Add("size " + Fmt.F(Width) + "x" + Fmt.F(Height) + " target " + Target + " direction " + ViewDirection + " twist " + Fmt.F(ViewTwist));
        }
    }

    public class ViewportTableRecord : AbstractViewTableRecord { }
    public class ViewTableRecord : AbstractViewTableRecord { }
}
