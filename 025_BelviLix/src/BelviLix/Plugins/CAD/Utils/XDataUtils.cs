// Xrecords of drawing objects: a string kept under a key in the object's extension dictionary, tagged with the application name
// and written in numbered parts (key:1="...", key:2="...") so that long strings fit the extended-data limit.
using System;
using System.Text;
using Autodesk.AutoCAD.DatabaseServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace BelviLix.Plugins.CAD.Utils
{
    public static class XDataUtils
    {
        /// <summary>Stores the string under the key on the object with the handle, replacing what was there.</summary>
        public static void SetXrecord(string objectHandle, string appName, string key, string stringValue)
        {
            stringValue = stringValue ?? string.Empty;
            var doc = Application.DocumentManager.MdiActiveDocument;
            using (doc.LockDocument())
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                var obj = tr.GetObject(ObjectIdOf(doc.Database, objectHandle), OpenMode.ForWrite);
                var data = new ResultBuffer(new TypedValue(1000, appName));
                int partSize = 32768 - key.Length - 2 - 4;
                for (int start = 0, part = 1; start < stringValue.Length || part == 1; start += partSize, part++)
                {
                    string chunk = stringValue.Substring(start, Math.Min(partSize, stringValue.Length - start));
                    data.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, key + ":" + part + "=\"" + chunk + "\""));
                }
                if (obj.ExtensionDictionary.IsNull)
                    obj.CreateExtensionDictionary();
                var dictionary = (DBDictionary)tr.GetObject(obj.ExtensionDictionary, OpenMode.ForWrite);
                var record = new Xrecord { Data = data };
                dictionary.SetAt(key, record);
                tr.AddNewlyCreatedDBObject(record, true);
                tr.Commit();
            }
        }

        /// <summary>The string stored under the key on the object, joined from its parts; null when it has none.</summary>
        public static string GetXrecord(string objectHandle, string appName, string key)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                try
                {
                    var obj = tr.GetObject(ObjectIdOf(doc.Database, objectHandle), OpenMode.ForRead);
                    var dictionary = (DBDictionary)tr.GetObject(obj.ExtensionDictionary, OpenMode.ForRead);
                    var record = (Xrecord)tr.GetObject(dictionary.GetAt(key), OpenMode.ForRead);
                    var sb = new StringBuilder();
                    foreach (TypedValue value in record.Data)
                    {
                        string text = value.Value as string;
                        if (value.TypeCode != (int)DxfCode.ExtendedDataAsciiString || text == null || !text.StartsWith(key + ":"))
                            continue;
                        int open = text.IndexOf("=\"", StringComparison.Ordinal);
                        sb.Append(text.Substring(open + 2, text.Length - open - 3));
                    }
                    return sb.ToString();
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        internal static ObjectId ObjectIdOf(Database database, string handle)
        {
            return database.GetObjectId(false, new Handle(Convert.ToInt64(handle, 16)), 0);
        }
    }
}
