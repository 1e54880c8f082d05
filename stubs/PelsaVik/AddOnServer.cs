// Stand-in for the add-on's automation server: parts are texts in the active drawing whose attributes are kept in their XData.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace PelsaVik
{
    public class AddOnServer : IBelviLix201104, IBelviLix202107, PELSAVIKLib.BelviLix, PELSAVIKLib.MagiBRX
    {
        const string AppName = "PELSAVIK";
        const string PositionKey = "part[0]/position[0]/wcs[0]";
        readonly string product;
        readonly AttributeStore application = new AttributeStore();
        readonly Dictionary<int, byte[]> binVariables = new Dictionary<int, byte[]>();
        string lastError = string.Empty;

        /// <summary>Reads the application and project attributes from PelsaVik.xml beside this assembly.</summary>
        public AddOnServer(string product)
        {
            this.product = product;
            string file = Path.Combine(Path.GetDirectoryName(typeof(AddOnServer).Assembly.Location), "PelsaVik.xml");
            if (File.Exists(file)) application.AddElements(XDocument.Load(file).Root, "");
        }

        static Database Drawing => Application.DocumentManager.MdiActiveDocument.Database;
        static string F(double d) => d.ToString(CultureInfo.InvariantCulture);
        internal static string FormatPoint(Point3d p) => F(p.X) + " " + F(p.Y) + " " + F(p.Z);

        int Ok() { lastError = string.Empty; return 0; }

        int Fail(string message)
        {
            lastError = new XElement("Errors", new XElement("ErrorMsg", product + ": " + message)).ToString(SaveOptions.DisableFormatting);
            return -1;
        }

        public string getLastError() => lastError;

        public int getVersion()
        {
            application.TryGet("/app/version", out string v);
            int.TryParse(v, out int version);
            return version;
        }

        DBText FindPart(string handle)
        {
            if (!long.TryParse(handle, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out long h)) return null;
            return Drawing.TryGetObjectId(new Handle(h), out ObjectId id) && !id.IsErased ? id.GetObject(OpenMode.ForRead) as DBText : null;
        }

        static AttributeStore ReadAttributes(DBText part)
        {
            var store = new AttributeStore();
            var rb = part.GetXDataForApplication(AppName);
            if (rb != null)
                foreach (TypedValue v in rb.AsArray().Skip(1))
                {
                    var text = (string)v.Value;
                    int eq = text.IndexOf('=');
                    store.Set(text.Substring(0, eq), text.Substring(eq + 1));
                }
            return store;
        }

        /// <summary>Writes the attributes into the part's XData and places the text at the part's position.</summary>
        static void WriteAttributes(DBText part, AttributeStore store)
        {
            part.UpgradeOpen();
            var rb = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, AppName));
            foreach (var kv in store.Values) rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, kv.Key + "=" + kv.Value));
            part.XData = rb;
            if (store.TryGet(PositionKey, out string position)) part.Position = ParsePoint(position);
        }

        static Point3d ParsePoint(string text)
        {
            var n = text.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return new Point3d(n.Length > 0 ? n[0] : 0, n.Length > 1 ? n[1] : 0, n.Length > 2 ? n[2] : 0);
        }

        /// <summary>Adds a part to model space: a text showing its type, with the command document's values as its attributes.</summary>
        int AddPart(string xmlParams, out string partHandle)
        {
            partHandle = string.Empty;
            XElement command;
            try { command = XElement.Parse(xmlParams); }
            catch (Exception e) { return Fail("invalid command document: " + e.Message); }
            var store = new AttributeStore();
            store.AddElements(new XElement("root", command.Elements().SelectMany(e => e.Name.LocalName == "Part" ? e.Elements() : new[] { e })), "part[0]/");
            store.TryGet("/part/type/define", out string define);
            store.TryGet("/part/function/name", out string function);
            var db = Drawing;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var apps = (RegAppTable)tr.GetObject(db.RegAppTableId, OpenMode.ForWrite);
                if (!apps.Has(AppName))
                {
                    var record = new RegAppTableRecord { Name = AppName };
                    apps.Add(record);
                    tr.AddNewlyCreatedDBObject(record, true);
                }
                var space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                var part = new DBText { TextString = define ?? function ?? command.Name.LocalName };
                space.AppendEntity(part);
                tr.AddNewlyCreatedDBObject(part, true);
                WriteAttributes(part, store);
                tr.Commit();
                partHandle = part.Handle.ToString();
            }
            return Ok();
        }

        public int createPart(string xmlParams, out string partHandle) => AddPart(xmlParams, out partHandle);

        public int createConnectionStub(string xmlParams, out string partHandle) => AddPart(xmlParams, out partHandle);

        /// <summary>An empty handle reads the application and project attributes, any other a part's.</summary>
        public int getPartAtt(string partHandle, string attName, out string attrValue)
        {
            attrValue = string.Empty;
            AttributeStore store = application;
            if (!string.IsNullOrEmpty(partHandle))
            {
                var part = FindPart(partHandle);
                if (part == null) return Fail("no part " + partHandle);
                store = ReadAttributes(part);
            }
            if (!store.TryGet(attName, out attrValue))
            {
                attrValue = string.Empty;
                return Fail("no attribute " + attName);
            }
            return Ok();
        }

        public int setPartAtt(string partHandle, string attName, string attrValue)
        {
            if (string.IsNullOrEmpty(partHandle))
            {
                application.Set(application.Key(attName), attrValue);
                return Ok();
            }
            var part = FindPart(partHandle);
            if (part == null) return Fail("no part " + partHandle);
            var store = ReadAttributes(part);
            store.Set(store.Key(attName), attrValue);
            WriteAttributes(part, store);
            return Ok();
        }

        public int getPartAttDouble(string partHandle, string attName, out double attrValue)
        {
            attrValue = 0;
            int ret = getPartAtt(partHandle, attName, out string text);
            if (ret < 0) return ret;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out attrValue) ? Ok() : Fail(attName + " is not a number");
        }

        public int setPartAttDouble(string partHandle, string attName, double attrValue) => setPartAtt(partHandle, attName, F(attrValue));

        public int getPartAttPoint(string partHandle, string attName, out double x, out double y, out double z)
        {
            x = y = z = 0;
            int ret = getPartAtt(partHandle, attName, out string text);
            if (ret < 0) return ret;
            var p = ParsePoint(text);
            x = p.X; y = p.Y; z = p.Z;
            return Ok();
        }

        public int setPartAttPoint(string partHandle, string attName, double x, double y, double z) => setPartAtt(partHandle, attName, FormatPoint(new Point3d(x, y, z)));

        IEnumerable<DBText> Parts(string handleList) =>
            (handleList ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(FindPart).Where(p => p != null);

        /// <summary>Every part (a text with PELSAVIK XData) in the current space.</summary>
        IEnumerable<DBText> AllParts() =>
            ((BlockTableRecord)Drawing.CurrentSpaceId.GetObject(OpenMode.ForRead)).Cast<ObjectId>()
                .Select(id => id.GetObject(OpenMode.ForRead) as DBText).Where(p => p != null && p.GetXDataForApplication(AppName) != null);

        public int erasePart(string xmlParams)
        {
            foreach (var part in Parts((string)XElement.Parse(xmlParams).Element("PartList")))
            {
                part.UpgradeOpen();
                part.Erase();
            }
            return Ok();
        }

        /// <summary>Moves the listed parts by the step from FromPosition to ToPosition (a translation; their directions stay).</summary>
        public int movePart(string xmlParams)
        {
            var command = XElement.Parse(xmlParams);
            var from = ParsePoint((string)command.Element("FromPosition")?.Element("Position")?.Element("WCS") ?? "");
            var to = ParsePoint((string)command.Element("ToPosition")?.Element("Position")?.Element("WCS") ?? "");
            foreach (var part in Parts((string)command.Element("PartList")))
            {
                var store = ReadAttributes(part);
                store.TryGet(PositionKey, out string position);
                var moved = ParsePoint(position ?? "") + (to - from);
                store.Set(PositionKey, FormatPoint(moved));
                WriteAttributes(part, store);
            }
            return Ok();
        }

        /// <summary>
        /// Lists the parts whose position lies in the box of the first two points of Points (x y [z] each);
        /// with Method ALL, every part whose attributes hold each value of the Filter's Part.
        /// </summary>
        public int selectPart(string xmlParams, out string handleList)
        {
            var command = XElement.Parse(xmlParams);
            if (string.Equals(((string)command.Element("Method") ?? "").Trim(), "ALL", StringComparison.OrdinalIgnoreCase))
            {
                var filter = new AttributeStore();
                filter.AddElements(new XElement("root", command.Element("Filter")?.Elements() ?? Enumerable.Empty<XElement>()), "");
                var all = new List<string>();
                foreach (var part in AllParts())
                {
                    var attributes = ReadAttributes(part);
                    if (filter.Values.All(f => attributes.TryGet(f.Key, out string v) && v == f.Value)) all.Add(part.Handle.ToString());
                }
                handleList = string.Join(" ", all);
                return Ok();
            }
            var n = ((string)command.Element("Points") ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            int dim = n.Length >= 6 ? 3 : 2;
            var found = new List<string>();
            if (n.Length >= 2 * dim)
                foreach (var part in AllParts())
                {
                    var p = part.Position;
                    double[] c = { p.X, p.Y, p.Z };
                    bool inside = true;
                    for (int i = 0; i < dim; i++) inside &= c[i] >= Math.Min(n[i], n[i + dim]) && c[i] <= Math.Max(n[i], n[i + dim]);
                    if (inside) found.Add(part.Handle.ToString());
                }
            handleList = string.Join(" ", found);
            return Ok();
        }

        public int setBinVariableSize(int index, int sizeInBytes)
        {
            binVariables[index] = new byte[sizeInBytes];
            return Ok();
        }

        public int setBinVariableData(int index, int offsetInBytes, string hexData)
        {
            if (!binVariables.TryGetValue(index, out byte[] data)) return Fail("binary variable " + index + " has no size");
            if (offsetInBytes + hexData.Length / 2 > data.Length) return Fail("data beyond the size of binary variable " + index);
            for (int i = 0; i < hexData.Length / 2; i++) data[offsetInBytes + i] = byte.Parse(hexData.Substring(2 * i, 2), NumberStyles.HexNumber);
            return Ok();
        }

        public int freeBinVariable(int index)
        {
            binVariables.Remove(index);
            return Ok();
        }

        /// <summary>Adds the product data document to the project, under /project/productdata[n].</summary>
        public int manageProductData(string xmlParams)
        {
            application.TryGet("count(/project/productdata)", out string count);
            application.AddElements(XElement.Parse(xmlParams), "project[0]/productdata[" + count + "]/");
            return Ok();
        }

        /// <summary>The user code of the product with the key (product key of a variant) in the project's product data; null when the project has none.</summary>
        internal string ProjectUserCode(string productKey)
        {
            application.TryGet("count(/project/productdata)", out string count);
            for (int i = int.Parse(count) - 1; i >= 0; i--)
                if (application.TryGet("/project/productdata[" + i + "]/productkey", out string key) && key == productKey && application.TryGet("/project/productdata[" + i + "]/usercode", out string userCode))
                    return userCode;
            return null;
        }

        public int manageCalculationDatabase(string xmlParams, out string xmlResults)
        {
            xmlResults = string.Empty;
            return Fail("the calculation database is not part of the stand-in");
        }

        public int selectProduct(string xmlParams) => Fail("product selection is not part of the stand-in");

        public int calculate(string xmlParams) => Fail("calculation is not part of the stand-in");

        /// <summary>The project's product dataset file (/project/dataset/file), as Base64.</summary>
        public int getProductQpdStreamAsBase64(out string productQpdStreamAsBase64)
        {
            productQpdStreamAsBase64 = string.Empty;
            if (!application.TryGet("/project/dataset/file", out string file) || !File.Exists(file)) return Fail("the project has no product dataset");
            productQpdStreamAsBase64 = Convert.ToBase64String(File.ReadAllBytes(file));
            return Ok();
        }

        public string getPartAttString(object partHandle, string attName)
        {
            getPartAtt(partHandle as string, attName, out string value);
            return value;
        }
    }
}
