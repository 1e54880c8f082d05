// Stand-in for AutoCAD's drawing files: the stand-in reads a plain text drawing format of its own, not DWG or DXF.
// The format: the first line is "AcadStandIn drawing"; then one item a line, blank lines skipped.
//   DICTIONARY <name>          opens a dictionary under that name
//   XRECORD <name>             opens an xrecord under that name
//   <code> <type> <value>      one value of the open xrecord; type is string, short, int, long, double or bytes (hex)
//   END                        closes the innermost open dictionary or xrecord
// Items outside every DICTIONARY go into the named objects dictionary. Other objects (entities, tables) are not kept.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace AcadStandIn
{
    static class DrawingFile
    {
        public const string Header = "AcadStandIn drawing";

        /// <summary>Adds the file's dictionaries and xrecords to the database's named objects dictionary.</summary>
        public static void Read(Database db, TextReader reader, string fileName)
        {
            if (reader.ReadLine() != Header)
                throw new Exception(ErrorStatus.InvalidInput, "Not a drawing of the AutoCAD stand-in (it reads no DWG files): " + fileName);
            var open = new Stack<DBObject>();
            open.Push(db.NamedObjectsDictionaryId.GetObject(OpenMode.ForWrite));
            var values = new List<TypedValue>();
            string line;
            int n = 1;
            while ((line = reader.ReadLine()) != null)
            {
                n++;
                if (line.Trim().Length == 0) continue;
                var parts = line.Split(new[] { ' ' }, 3);
                var top = open.Peek();
                if (line == "END" && open.Count > 1)
                {
                    if (top is Xrecord xrec) { xrec.Data = new ResultBuffer(values.ToArray()); values.Clear(); }
                    open.Pop();
                }
                else if (top is DBDictionary dict && parts.Length == 2 && (parts[0] == "DICTIONARY" || parts[0] == "XRECORD"))
                {
                    DBObject entry = parts[0] == "DICTIONARY" ? new DBDictionary() : new Xrecord();
                    dict.SetAt(parts[1], entry);
                    open.Push(entry);
                }
                else if (top is Xrecord && parts.Length == 3 && short.TryParse(parts[0], out var code))
                    values.Add(new TypedValue(code, Value(parts[1], parts[2], fileName, n)));
                else
                    throw new Exception(ErrorStatus.BadDxfSequence, fileName + " line " + n + ": " + line);
            }
            if (open.Count > 1) throw new Exception(ErrorStatus.BadDxfSequence, fileName + ": missing END");
        }

        static object Value(string type, string text, string fileName, int n)
        {
            var inv = CultureInfo.InvariantCulture;
            switch (type)
            {
                case "string": return text;
                case "short": return short.Parse(text, inv);
                case "int": return int.Parse(text, inv);
                case "long": return long.Parse(text, inv);
                case "double": return double.Parse(text, inv);
                case "bytes":
                    var bytes = new byte[text.Length / 2];
                    for (int i = 0; i < bytes.Length; i++) bytes[i] = byte.Parse(text.Substring(2 * i, 2), NumberStyles.HexNumber, inv);
                    return bytes;
                default: throw new Exception(ErrorStatus.BadDxfSequence, fileName + " line " + n + ": unknown value type " + type);
            }
        }
    }
}
