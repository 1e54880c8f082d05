/*
 * Stores long strings on drawing objects, addressed by hexadecimal handle, either as extended data
 * under a registered application name or as an Xrecord in the object's extension dictionary.
 * Writers split the value into chunks of at most 32768 minus the name length minus 6 characters
 * and store each as a name:n="chunk" string numbered from 1; readers look up part 1, 2 and so on,
 * strip the prefix and closing quote and join the chunks. Writes lock the document and register
 * the application name first, reads never commit, and readers return an empty string or null when
 * nothing is found.
 */
using System;
using System.Text;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using BelviLix.Plugins;
using ApplicationException = System.ApplicationException;
using BelviLix.Plugins.CAD.Utils;

namespace DalneNex.Connect.AutoCAD.Utils
{
    /// <summary>
    /// Extended data and Xrecord strings of drawing objects; the one copy that the Connect code
    /// and the modules call.
    /// </summary>
    public class XDataUtils
    {
        #region Basic functions
        /// <summary>
        /// Sets an extended data
        /// </summary>
        /// <param name="objectHandle">Object handle</param>
        /// <param name="appName">Application name</param>
        /// <param name="stringName">String name</param>
        /// <param name="stringValue">string value</param>

        public static void SetXData(string objectHandle, string appName, string stringName, string stringValue)
        {
            // Replaces this application's extended data on the entity with the chunked value.
            // Example: stringName "Hood" gives a chunk size of 32768 - 4 - 2 - 4 = 32758, and a
            // 70000-character value needs 70000 / 32758 = 2 full chunks plus a remainder, so three
            // entries of 32758, 32758 and 4484 characters. An empty value stores only the
            // application name group.
            try
            {
                var acadDoc = Application.DocumentManager.MdiActiveDocument;
                using (acadDoc.LockDocument())
                {
                    using (var tr = acadDoc.TransactionManager.StartTransaction())
                    {
                        try
                        {
                            // The handle string is parsed as hexadecimal; a malformed handle
                            // throws here and the transaction is aborted in the catch below.
                            var objId = new Handle(Convert.ToInt64(objectHandle, 16));
                            var ent = (Entity)tr.GetObject(acadDoc.Database.GetObjectId(false, objId, 0), OpenMode.ForWrite);

                            // AutoCAD rejects a 1001 group whose application name is not in the
                            // RegAppTable, so registration has to happen before XData is assigned.
                            AddRegAppTableRecord(tr, acadDoc.Database, appName);

                            var rbXdata = new ResultBuffer { new TypedValue(1001, appName) };
                            //double check value size , max size = 32768 - 2 - 4 (\" for syntax , and 4 for x:=); 
                            var stringTempSize = 32768 - stringName.Length - 2 - 4; //2 for "", and 4 for x:=.
                            var partNo = stringValue.Length % stringTempSize == 0 ? stringValue.Length / stringTempSize : stringValue.Length / stringTempSize + 1;
                            // Each chunk takes the next stringTempSize characters, or whatever
                            // remains for the last one.
                            for (int i = 1; i < 1 + partNo; i++)
                            {
                                rbXdata.Add(new TypedValue(
                                    (int)DxfCode.ExtendedDataAsciiString,
                                    stringName + ":" + i + "=\"" + stringValue.Substring((i - 1) * stringTempSize, i * stringTempSize < stringValue.Length ? stringTempSize : stringValue.Length - (i - 1) * stringTempSize) + "\""));
                            }

                            using (rbXdata)
                            {
                                ent.XData = rbXdata;
                            }

                            tr.Commit();
                        }
                        catch (Exception ex)
                        {
                            tr.Abort();
                            new ApplicationException(ex.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                new ApplicationException(ex.ToString());
            }

        }

        /// <summary>
        /// Gets extended data
        /// </summary>
        /// <param name="objectHandle">Object handle</param>
        /// <param name="appName">Application name</param>
        /// <param name="stringName">String name</param>
        /// <returns>Returns a string</returns>

        public static string GetXData(string objectHandle, string appName, string stringName)
        {
            // For part numbers 1, 2, 3 and so on, scans every value of the application's data for
            // a string starting with stringName:n=" and appends its text without the prefix and
            // the closing quote. The first missing number ends the loop, so parts after a gap are
            // ignored, while the order of values in the buffer does not matter.
            var sb = new StringBuilder();
            try
            {
                var acadDoc = Application.DocumentManager.MdiActiveDocument;
                using (var tr = acadDoc.TransactionManager.StartTransaction())
                {
                    try
                    {
                        var objId = new Handle(Convert.ToInt64(objectHandle, 16));
                        var ent = (Entity)tr.GetObject(acadDoc.Database.GetObjectId(false, objId, 0), OpenMode.ForRead);
                        if (ent != null)
                        {
                            using (var rbResult = ent.GetXDataForApplication(appName))
                            {
                                if (rbResult != null)
                                {
                                    var xDataArr = rbResult.AsArray();
                                    var hasMore = true;
                                    for (var i = 0; i < xDataArr.Length && hasMore; i++)
                                    {
                                        var searchString = new StringBuilder();
                                        searchString.AppendFormat("{0}:{1}=\"", stringName, i + 1);
                                        hasMore = false;
                                        for (var j = 0; j < xDataArr.Length; j++)
                                        {
                                            if ((xDataArr[j].TypeCode == (short)DxfCode.ExtendedDataAsciiString) && (((string)xDataArr[j].Value).IndexOf(searchString.ToString(), StringComparison.Ordinal) == 0))
                                            {
                                                sb.Append(((string)xDataArr[j].Value).Substring(searchString.Length, ((string)xDataArr[j].Value).Length - searchString.Length - 1));
                                                hasMore = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        new ApplicationException(ex.ToString());
                    }
                    finally
                    {
                        // The transaction only reads, so it is aborted rather than committed on
                        // every path.
                        tr.Abort();
                    }
                }
            }
            catch (Exception ex)
            {
                new ApplicationException(ex.ToString());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Removes the XData from an object
        /// </summary>
        /// <param name="objectHandle">Object handle</param>
        /// <param name="appName">Application name</param>

        public static void RemoveXData(string objectHandle, string appName)
        {
            // Assigning a buffer that holds only the application name group clears that
            // application's extended data and leaves other applications' data in place. The object
            // is upgraded to write only when data exists; otherwise nothing is committed and the
            // transaction is discarded on dispose.
            try
            {
                var acadDoc = Application.DocumentManager.MdiActiveDocument;
                using (acadDoc.LockDocument())
                {
                    using (var tr = acadDoc.TransactionManager.StartTransaction())
                    {
                        try
                        {
                            var objId = new Handle(Convert.ToInt64(objectHandle, 16));
                            var ent = (Entity)tr.GetObject(acadDoc.Database.GetObjectId(false, objId, 0), OpenMode.ForRead);

                            using (var rbResult = ent.GetXDataForApplication(appName))
                            {
                                if (rbResult != null)
                                {
                                    ent.UpgradeOpen();
                                    ent.XData = new ResultBuffer { new TypedValue(1001, appName) };
                                    rbResult.Dispose();

                                    tr.Commit();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            tr.Abort();
                            new ApplicationException(ex.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                new ApplicationException(ex.ToString());
            }
        }

        /// <summary>
        /// Writes the chunked value into an Xrecord stored under key in the entity's extension
        /// dictionary, creating the dictionary when missing; SetAt replaces any Xrecord already
        /// under that key. The record's first value holds the application name, which readers pass
        /// over because they only take strings that begin with key:n=". Unlike the extended data
        /// methods, nothing here is caught, so failures reach the caller.
        /// </summary>
        public static void SetXrecord(string objectHandle, string appName, string key, string stringValue)
        {
            var acadDoc = Application.DocumentManager.MdiActiveDocument;
            var db = acadDoc.Database;
            using (acadDoc.LockDocument())
            {
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    var objId = new Handle(Convert.ToInt64(objectHandle, 16));
                    var ent = (Entity)tr.GetObject(acadDoc.Database.GetObjectId(false, objId, 0), OpenMode.ForRead);

                    AddRegAppTableRecord(tr, acadDoc.Database, appName);

                    var xrecordData = new ResultBuffer { new TypedValue(1000, appName) };
                    //double check value size , max size = 32768 - 2 - 4 (\" for syntax , and 4 for x:=); 
                    var stringTempSize = 32768 - key.Length - 2 - 4; //2 for "", and 4 for x:=.
                    var partNo = (key.Length % stringTempSize == 0) ? stringValue.Length / stringTempSize : (stringValue.Length / stringTempSize) + 1;
                    for (var i = 1; i < 1 + partNo; i++)
                    {
                        xrecordData.Add(new TypedValue(
                                (int)DxfCode.ExtendedDataAsciiString,
                                key + ":" + i + "=\"" + stringValue.Substring((i - 1) * stringTempSize, (i * stringTempSize) < stringValue.Length ? stringTempSize : stringValue.Length - ((i - 1) * stringTempSize)) + "\""));
                    }

                    if (ent != null)
                    {
                        // The entity was opened for read, so it must be upgraded before an
                        // extension dictionary can be created on it or its dictionary changed.
                        ent.UpgradeOpen();
                        if (ent.ExtensionDictionary.IsNull)
                            ent.CreateExtensionDictionary();
                        var dict = (DBDictionary)tr.GetObject(ent.ExtensionDictionary, OpenMode.ForWrite);
                        var xrec = new Xrecord();
                        xrec.Data = xrecordData;
                        dict.SetAt(key, xrec);
                        // The new Xrecord has to be added to the transaction so it is saved when
                        // the transaction commits.
                        tr.AddNewlyCreatedDBObject(xrec, true);
                    }
                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Returns null when the object is not an entity, has no extension dictionary, or has no
        /// record under key, since each lookup failure throws inside the try and the catch turns it
        /// into null. A malformed handle is parsed before the try and throws to the caller; the
        /// transaction is never committed.
        /// </summary>
        public static string GetXrecord(string objectHandle, string appName, string key)
        {
            var acadDoc = Application.DocumentManager.MdiActiveDocument;
            using (var tr = acadDoc.Database.TransactionManager.StartTransaction())
            {
                var objId = new Handle(Convert.ToInt64(objectHandle, 16));
                var ent = tr.GetObject(acadDoc.Database.GetObjectId(false, objId, 0), OpenMode.ForRead, false) as Entity;
                if (ent != null)
                {
                    try
                    {
                        var dict = (DBDictionary)tr.GetObject(ent.ExtensionDictionary, OpenMode.ForRead, false);
                        var xrecord = (Xrecord)tr.GetObject(dict.GetAt(key), OpenMode.ForRead, false);
                        return ResultBufferToString(xrecord.Data, key);
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
        }


        #endregion

        #region Supporting functions

        /// <summary>
        /// Registers an application
        /// </summary>
        /// <param name="tr">Autocad transaction</param>
        /// <param name="db">Autocad database</param>
        /// <param name="name">Application name</param>

        private static void AddRegAppTableRecord(Transaction tr, Database db, string name)
        {
            // Does nothing when the name is already registered, so repeated calls add no
            // duplicate; otherwise it upgrades the table to write and adds a record through the
            // caller's transaction, which must be committed for the registration to persist.
            var rat = (RegAppTable)tr.GetObject(db.RegAppTableId, OpenMode.ForRead);
            if (rat.Has(name))
                return;
            rat.UpgradeOpen();
            var ratr = new RegAppTableRecord();
            ratr.Name = name;
            rat.Add(ratr);
            tr.AddNewlyCreatedDBObject(ratr, true);
        }

        /// <summary>
        /// First counts every value in the buffer, including the leading application name, as an
        /// upper bound on part numbers. The enumerator is reset only once, so each part search
        /// continues from where the previous one stopped: parts must appear in ascending order, as
        /// the writers store them, and once a part is not found the rest of the buffer is used up
        /// and no more text is added.
        /// </summary>
        private static string ResultBufferToString(ResultBuffer rb, string stringName)
        {
            var sb = new StringBuilder();
            if (rb != null)
            {
                #region Fix deprecated API
                var rbEnum = rb.GetEnumerator();
                var partNoCnt = 0;
                while (rbEnum.MoveNext())
                {
                    ++partNoCnt;
                }
                rbEnum.Reset();
                for (int z = 0; z < partNoCnt; z++)
                {
                    var searchString = new StringBuilder();
                    searchString.AppendFormat("{0}:{1}=\"", stringName, z + 1);
                    while (rbEnum.MoveNext())
                    {
                        if (rbEnum.Current.TypeCode == (short)DxfCode.ExtendedDataAsciiString)
                        {
                            if (((string)rbEnum.Current.Value).IndexOf(searchString.ToString(), StringComparison.Ordinal) == 0)
                            {
                                sb.Append(((string)rbEnum.Current.Value).Substring(searchString.Length, ((string)rbEnum.Current.Value).Length - searchString.Length - 1));
                                break;
                            }
                        }
                    }
                }
                #endregion
            }
            return sb.ToString();
        }
        #endregion
    }
}
