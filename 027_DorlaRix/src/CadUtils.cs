/*
 * Reads AutoCAD drawings without a user interface. It can find an open document or load a drawing
 * file into a separate database, look up entries in nested dictionaries, extract tagged UTF-8 text
 * from binary chunks in a result buffer, and prompt or message the user. GetObjectDump passes an
 * object through DumpDwgFiler, which turns each value the object writes into a labelled text line,
 * so callers can search stored data as plain text. Each lookup opens its own read-only transaction
 * and turns AutoCAD runtime exceptions into ObjectId.Null, null or an empty string.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.Text;

namespace DorlaRix
{
    static class CadUtils
    {
        /// <summary>
        /// Compares each open document's Name with the path by exact, case-sensitive string
        /// equality, so a path that differs in case or separators does not match. Returns null when
        /// no document matches.
        /// </summary>
        public static Document FindOpenDoc(string dwgFilePathName)
        {
            foreach (Document doc in Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager)
            {
                if (doc.Name == dwgFilePathName)
                {
                    return doc;
                }
            }

            return null;
        }

        /// <summary>
        /// Prefers the database of an already open document, so an open drawing is read in its
        /// current in-memory state; otherwise loads the file into a new database with no document
        /// attached. Returns null when AutoCAD cannot read the file.
        /// </summary>
        public static Database GetDatabase(string dwgFilePathName)
        {
            // Open or Use Drawing
            Document doc = FindOpenDoc(dwgFilePathName);
            if (doc != null)
            {
                return doc.Database;
            }
            else
            {
                // false skips building a default drawing because the contents come from the file;
                // true creates the database without a document.
                Database db = new Database(false, true);
                try
                {
                    db.ReadDwgFile(dwgFilePathName, System.IO.FileShare.Read, true, "");
                    // Loads the whole drawing into memory and releases the file, so later
                    // transactions on this database do not need the file to stay open.
                    db.CloseInput(true);
                }
                catch (Autodesk.AutoCAD.Runtime.Exception)
                {
                    return null;
                }

                return db;
            }
        }

        /// <summary>
        /// Looks up one key in whatever dictionary the id refers to, which lets
        /// GetNamedObjectDictObjId reuse it for a nested dictionary. Returns ObjectId.Null when the
        /// object is missing, is not a DBDictionary or lacks the key.
        /// </summary>
        public static ObjectId GetNamedObjectDictEntry(ObjectId nodObjId, string entryName)
        {
            using (Transaction tm = nodObjId.Database.TransactionManager.StartTransaction())
            {
                using (DBObject obj = tm.GetObject(nodObjId, OpenMode.ForRead))
                {
                    if (obj == null)
                    {
                        return ObjectId.Null;
                    }

                    DBDictionary dict = (obj as DBDictionary);
                    if (dict == null)
                    {
                        return ObjectId.Null;
                    }

                    try
                    {
                        // GetAt throws an AutoCAD runtime exception for an absent key; that
                        // exception becomes ObjectId.Null here.
                        return dict.GetAt(entryName);
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception)
                    {
                        return ObjectId.Null;
                    }
                }
            }
        }

        /// <summary>
        /// Two-level lookup: dictName under the named objects dictionary, then recName inside it.
        /// Example: (db, "BelviLix-E", "MAGIEX1") yields that record's id, or ObjectId.Null if
        /// either level is absent.
        /// </summary>
        public static ObjectId GetNamedObjectDictObjId(Database db, string dictName, string recName)
        {
            ObjectId dictObjId = GetNamedObjectDictEntry(db.NamedObjectsDictionaryId, dictName);
            if (!dictObjId.IsValid)
            {
                return ObjectId.Null;
            }
            return GetNamedObjectDictEntry(dictObjId, recName);
        }

        /// <summary>
        /// Returns the first binary chunk whose first two bytes equal attId when read as a UInt16
        /// in machine byte order. Example: a chunk starting 0xDD 0x05 reads as 1501 on a
        /// little-endian machine, so attId 1501 selects it. Returns an empty string for a null
        /// buffer or when nothing matches.
        /// </summary>
        public static string GetRBufString(ResultBuffer rBuf, short attId)
        {
            if (rBuf == null)
            {
                return string.Empty;
            }

            ResultBufferEnumerator rBufEnum = rBuf.GetEnumerator();
            while (rBufEnum.MoveNext())
            {
                TypedValue typedValue = rBufEnum.Current;

                // Accepts type codes from DxfCode.BinaryChunk through nine above it, plus the
                // extended-data binary chunk code; all other values are skipped.
                if (typedValue.TypeCode < (short)DxfCode.BinaryChunk ||
                    typedValue.TypeCode > (short)DxfCode.BinaryChunk + 9)
                {
                    if ((DxfCode)typedValue.TypeCode != DxfCode.ExtendedDataBinaryChunk)
                    {
                        continue;
                    }
                }

                byte[] binChunk = typedValue.Value as byte[];
                // The length test comes first, so the two id bytes are read only when they exist.
                if (binChunk == null || binChunk.Length < 2 || BitConverter.ToUInt16(Utils.SubArray(binChunk, 0, 2), 0) != attId)
                {
                    continue;
                }

                // The result is the bytes that Utils.SubArray returns for offset 2 with argument
                // -1, decoded as UTF-8.
                return Encoding.UTF8.GetString(Utils.SubArray(binChunk, 2, -1));
            }

            return string.Empty;
        }

        /// <summary>
        /// Command-line mode writes to the active document's editor without adding a newline; the
        /// other mode shows a modal Windows Forms message box.
        /// </summary>
        public static void ShowMessage(string msg, bool isCommandLineMode)
        {
            if (isCommandLineMode)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(msg);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(msg);
            }
        }

        /// <summary>
        /// Uses default PromptStringOptions, so a space ends the input; callers must check Status
        /// before using StringResult.
        /// </summary>
        public static PromptResult AskString(string prompt)
        {
            return Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.GetString(new PromptStringOptions(prompt));
        }
		
		/// <summary>
		/// Has the object write itself into a DumpDwgFiler and returns the collected text. Returns
		/// an empty string when the object cannot be opened or DwgOut throws, and
		/// GetHpvDictionaryDump then moves on to its next record.
		/// </summary>
		public static string GetObjectDump(ObjectId objId)
        {
            using (Transaction tm = objId.Database.TransactionManager.StartTransaction())
            {
                using (DBObject obj = tm.GetObject(objId, OpenMode.ForRead))
                {
                    if (obj == null)
                    {
                        return string.Empty;
                    }

                    using (DumpDwgFiler f = new DumpDwgFiler())
                    {
                        try
                        {
                            obj.DwgOut(f);
                        }
                        catch (Autodesk.AutoCAD.Runtime.Exception)
                        {
                            return string.Empty;
                        }

                        return f.Data;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Filer used only for output. Every Write method appends a newline, a type label and the value
    /// to Data, and every Read method returns a default. Example: writing Int32 6024 and then the
    /// bytes of abc produces two lines, Int32: 6024 and Bytes: "abc". The text searches in
    /// DwgPrjChecker depend on these exact labels and quotes.
    /// </summary>
    class DumpDwgFiler : DwgFiler
    {
        public string Data;

        public DumpDwgFiler()
        {
            Data = string.Empty;
            // Starts as OK; ResetFilerStatus does nothing, so only a caller that sets FilerStatus
            // can change it.
            FilerStatus = Autodesk.AutoCAD.Runtime.ErrorStatus.OK;
        }

        /// <summary>
        /// Position always reads 0 and Seek does nothing, because the output is appended text
        /// rather than a positioned stream.
        /// </summary>
        public override long Position 
        {
            get { return 0; } 
        }
        public override FilerType FilerType 
        { 
            get { return FilerType.CopyFiler; }
        }
        public override Autodesk.AutoCAD.Runtime.ErrorStatus FilerStatus 
        { 
            get;
            set;
        }

        public override IntPtr ReadAddress()
        {
            return IntPtr.Zero;
        }

        /// <summary>
        /// Read methods return placeholder values (zero, empty, default structs, or a one-byte
        /// array here) and consume nothing.
        /// </summary>
        public override byte[] ReadBinaryChunk()
        {
            return new byte[1];
        }

        public override bool ReadBoolean()
        {
            return false;
        }

        public override byte ReadByte()
        {
            return 0;
        }

        public override void ReadBytes(byte[] value)
        {
        }

        public override double ReadDouble()
        {
            return 0;
        }

        public override Handle ReadHandle()
        {
            return new Handle();
        }

        public override ObjectId ReadHardOwnershipId()
        {
            return new ObjectId();
        }

        public override ObjectId ReadHardPointerId()
        {
            return new ObjectId();
        }

        public override short ReadInt16()
        {
            return 0;
        }

        public override int ReadInt32()
        {
            return 0;
        }

        public override long ReadInt64()
        {
            return 0;
        }

        public override Point2d ReadPoint2d()
        {
            return new Point2d();
        }

        public override Point3d ReadPoint3d()
        {
            return new Point3d();
        }

        public override Scale3d ReadScale3d()
        {
            return new Scale3d();
        }

        public override ObjectId ReadSoftOwnershipId()
        {
            return new ObjectId();
        }

        public override ObjectId ReadSoftPointerId()
        {
            return new ObjectId();
        }

        public override string ReadString()
        {
            return string.Empty;
        }

        public override ushort ReadUInt16()
        {
            return 0;
        }

        public override uint ReadUInt32()
        {
            return 0;
        }

        public override ulong ReadUInt64()
        {
            return 0;
        }

        public override Vector2d ReadVector2d()
        {
            return new Vector2d();
        }

        public override Vector3d ReadVector3d()
        {
            return new Vector3d();
        }

        public override void ResetFilerStatus()
        {
        }

        public override void Seek(long offset, int method)
        {
        }

        public override void WriteAddress(IntPtr value)
        {
            Data += "\nAddress: " + value.ToString();
        }

        public override void WriteBinaryChunk(byte[] chunk)
        {
            Data += "\nBinaryChunk: " + chunk.ToString();
        }

        public override void WriteBoolean(bool value)
        {
            Data += "\nBoolean: " + value.ToString();
        }

        public override void WriteByte(byte value)
        {
            Data += "\nByte: " + value.ToString();
        }

        /// <summary>
        /// Decodes the bytes as UTF-8 inside double quotes and keeps embedded NUL characters;
        /// ExtractPrjName relies on this to find a 256-character, NUL-padded field.
        /// </summary>
        public override void WriteBytes(byte[] value)
        {
            Data += "\nBytes: \"" + Encoding.UTF8.GetString(value) + "\"";
        }

        public override void WriteDouble(double value)
        {
            Data += "\nDouble: " + value.ToString();
        }

        public override void WriteHandle(Handle handle)
        {
            Data += "\nHandle: " + handle.ToString();
        }

        public override void WriteHardOwnershipId(ObjectId value)
        {
            Data += "\nHardOwnershipId: " + value.ToString();
        }

        public override void WriteHardPointerId(ObjectId value)
        {
            Data += "\nHardPointerId: " + value.ToString();
        }

        public override void WriteInt16(short value)
        {
            Data += "\nInt16: " + value.ToString();
        }

        public override void WriteInt32(int value)
        {
            Data += "\nInt32: " + value.ToString();
        }

        public override void WriteInt64(long value)
        {
            Data += "\nInt64: " + value.ToString();
        }

        public override void WritePoint2d(Point2d value)
        {
            Data += "\nPoint2d: " + value.ToString();
        }

        public override void WritePoint3d(Point3d value)
        {
            Data += "\nPoint3d: " + value.ToString();
        }

        public override void WriteScale3d(Scale3d value)
        {
            Data += "\nScale3d: " + value.ToString();
        }

        public override void WriteSoftOwnershipId(ObjectId value)
        {
            Data += "\nSoftOwnershipId: " + value.ToString();
        }

        public override void WriteSoftPointerId(ObjectId value)
        {
            Data += "\nSoftPointerId: " + value.ToString();
        }

        /// <summary>
        /// Quoted like byte arrays but labelled String, so the searches for Bytes: " in
        /// DwgPrjChecker do not pick these up.
        /// </summary>
        public override void WriteString(string value)
        {
            Data += "\nString: \"" + value + "\"";
        }

        public override void WriteUInt16(ushort value)
        {
            Data += "\nUInt16: " + value.ToString();
        }

        public override void WriteUInt32(uint value)
        {
            Data += "\nUInt32: " + value.ToString();
        }

        public override void WriteUInt64(ulong value)
        {
            Data += "\nUInt64: " + value.ToString();
        }

        public override void WriteVector2d(Vector2d value)
        {
            Data += "\nVector2d: " + value.ToString();
        }

        public override void WriteVector3d(Vector3d value)
        {
            Data += "\nVector3d: " + value.ToString();
        }
    }
}
