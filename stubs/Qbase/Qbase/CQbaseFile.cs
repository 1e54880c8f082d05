// Stand-in for the Qbase library's CQbaseFile: a database with a record cursor, kept in memory and stored in the text format of QbText.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Qbase
{
    /// <summary>
    /// A product database (.qpd) or Q-model (.qmd). The fetch and create calls move a cursor to a
    /// record; the get/set calls read and change a working copy of that record, which saveRec writes
    /// back. A database opened from a file keeps that file open for writing until closeDatabase, and
    /// every saveRec or deleteRec rewrites it; meanwhile others can open it for reading only. A new
    /// object holds an empty in-memory database; readStreamBuffer and writeStreamBuffer move a whole
    /// database in and out of memory.
    /// </summary>
    public class CQbaseFile : IDisposable
    {
        List<QbRecord> records = new List<QbRecord>();
        readonly List<QbFilter> filters = new List<QbFilter>();
        QbDictionary dictionary;

        QbRecord current;       // working copy of the record under the cursor
        QbRecord currentSource; // the stored record it was taken from
        int cursor = -1;
        uint? memberClass;      // class scanned by fetchFirstMember/fetchNextMember

        FileStream file;
        bool readOnly;
        bool streamLoaded;
        bool closed;
        bool changed;           // records differ from the file
        int lockDepth;

        /// <summary>
        /// Opens the database file with the given dictionary. With protect set, a new empty database
        /// is created at the path at once (an existing file there is replaced); otherwise the file
        /// must exist and be a database. A named dictionary must exist; with none, the one that
        /// QpdSrv.init loaded is used, if any, and else the types of the stored values.
        /// </summary>
        public bool openDatabase(string ddqFile, string fileName, bool protect = false)
        {
            QbDictionary ddq = MagiQpdSrv.QpdSrv.Dictionary;
            if (!string.IsNullOrEmpty(ddqFile) && (ddq = QbDictionary.Load(ddqFile)) == null)
                return false;
            if (string.IsNullOrEmpty(fileName))
                return false;

            ReleaseFile();
            string path = QbText.NormalizePath(fileName);
            try
            {
                List<QbRecord> loaded;
                if (protect)
                {
                    file = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                    loaded = new List<QbRecord>();
                    readOnly = false;
                }
                else
                {
                    if (!File.Exists(path))
                        return false;
                    try
                    {
                        file = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
                        readOnly = false;
                    }
                    catch (Exception ex) when (ex is UnauthorizedAccessException || ex is IOException)
                    {
                        // A read-only file, or one that another holder has open for writing, opens
                        // for reading only: saving to it then fails.
                        file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                        readOnly = true;
                    }

                    var bytes = new byte[file.Length];
                    int read = 0;
                    while (read < bytes.Length)
                        read += file.Read(bytes, read, bytes.Length - read);
                    loaded = QbText.Read(bytes);
                    if (loaded == null)
                    {
                        ReleaseFile();
                        return false;
                    }
                }

                Reset(loaded);
                dictionary = ddq;
                streamLoaded = false;
                return !protect || Flush(force: true);
            }
            catch (IOException)
            {
                ReleaseFile();
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                ReleaseFile();
                return false;
            }
        }

        /// <summary>Writes the open database to its file (used right after creating a new one).</summary>
        public bool createFile()
        {
            return !closed && file != null && Flush(force: true);
        }

        public bool isFileOpen()
        {
            return !closed && (file != null || streamLoaded);
        }

        /// <summary>Writes what changed since the last write, releases the file and empties the object.</summary>
        public bool closeDatabase()
        {
            if (closed)
                return false;
            bool written = Flush();
            ReleaseFile();
            Reset(new List<QbRecord>());
            streamLoaded = false;
            closed = true;
            return written;
        }

        public void Dispose()
        {
            ReleaseFile();
            closed = true;
        }

        /// <summary>Replaces the content with the database held in the stream (its whole buffer).</summary>
        public bool readStreamBuffer(MemoryStream stream)
        {
            if (stream == null)
                return false;
            var loaded = QbText.Read(stream.ToArray());
            if (loaded == null)
                return false;
            ReleaseFile();
            Reset(loaded);
            streamLoaded = true;
            closed = false;
            return true;
        }

        /// <summary>Writes the whole database into the stream (a new one when null), positioned at 0.</summary>
        public bool writeStreamBuffer(ref MemoryStream stream)
        {
            if (closed)
                return false;
            var bytes = QbText.Write(records);
            stream = stream ?? new MemoryStream();
            stream.SetLength(0);
            stream.Write(bytes, 0, bytes.Length);
            stream.Position = 0;
            return true;
        }

        /// <summary>Writes the whole database to a file of its own; the object stays as it is.</summary>
        public bool writeStreamFile(string fileName)
        {
            if (closed || string.IsNullOrEmpty(fileName))
                return false;
            try
            {
                File.WriteAllBytes(QbText.NormalizePath(fileName), QbText.Write(records));
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        public bool lockForRead()
        {
            if (closed)
                return false;
            lockDepth++;
            return true;
        }

        /// <summary>An update lock needs a database that can be written.</summary>
        public bool lockForUpdate()
        {
            if (closed || readOnly)
                return false;
            lockDepth++;
            return true;
        }

        public bool endLock()
        {
            if (lockDepth == 0)
                return false;
            lockDepth--;
            return true;
        }

        #region Cursor

        public bool resetFilters()
        {
            filters.Clear();
            return true;
        }

        public bool setFilter(short attributeId, string compareOperator, short value) => AddFilter(attributeId, compareOperator, value);

        public bool setFilter(short attributeId, string compareOperator, int value) => AddFilter(attributeId, compareOperator, value);

        public bool setFilter(short attributeId, string compareOperator, float value) => AddFilter(attributeId, compareOperator, value);

        public bool setFilter(short attributeId, string compareOperator, double value) => AddFilter(attributeId, compareOperator, value);

        public bool setFilter(short attributeId, string compareOperator, string value) => AddFilter(attributeId, compareOperator, value);

        bool AddFilter(short attributeId, string compareOperator, object value)
        {
            var filter = QbFilter.Create(attributeId, compareOperator, value);
            if (closed || filter == null)
                return false;
            filters.Add(filter);
            return true;
        }

        /// <summary>First record of any class that passes the filters.</summary>
        public bool fetchFirstRec()
        {
            memberClass = null;
            return Scan(0);
        }

        public bool fetchNextRec()
        {
            memberClass = null;
            return Scan(cursor + 1);
        }

        /// <summary>First record of the class that passes the filters.</summary>
        public bool fetchFirstMember(uint classId)
        {
            memberClass = classId;
            return Scan(0);
        }

        public bool fetchNextMember()
        {
            return memberClass != null && Scan(cursor + 1);
        }

        /// <summary>Moves to the record with this key; filters do not apply.</summary>
        public bool fetchEqualRec(uint classId, string objectId) => MoveTo(records.FindIndex(r => r.HasKey(classId, objectId)));

        public bool fetchEqualRec(uint classId, uint objectId) => MoveTo(records.FindIndex(r => r.HasKey(classId, objectId)));

        public bool existRec(uint classId, string objectId) => !closed && records.Any(r => r.HasKey(classId, objectId));

        public bool existRec(uint classId, uint objectId) => !closed && records.Any(r => r.HasKey(classId, objectId));

        bool Scan(int start)
        {
            if (closed)
                return false;
            for (int i = Math.Max(start, 0); i < records.Count; i++)
            {
                var r = records[i];
                if ((memberClass == null || r.ClassId == memberClass) && filters.All(f => f.Matches(r)))
                    return MoveTo(i);
            }

            current = currentSource = null;
            cursor = records.Count;
            return false;
        }

        bool MoveTo(int index)
        {
            if (closed || index < 0)
                return false;
            cursor = index;
            currentSource = records[index];
            current = currentSource.Clone();
            return true;
        }

        #endregion

        #region Records

        /// <summary>Adds an empty record with this key and moves to it; false when the key is taken.</summary>
        public bool createRec(uint classId, string objectId)
        {
            if (closed || string.IsNullOrEmpty(objectId) || existRec(classId, objectId))
                return false;
            records.Add(new QbRecord(classId, objectId));
            changed = true;
            return MoveTo(records.Count - 1);
        }

        /// <summary>A numeric object id is stored zero-padded to eight digits ("00000042").</summary>
        public bool createRec(uint classId, uint objectId)
        {
            return !existRec(classId, objectId) && createRec(classId, objectId.ToString("D8", System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>Removes the record and writes the file.</summary>
        public bool deleteRec(uint classId, string objectId) => Delete(records.FindIndex(r => r.HasKey(classId, objectId)));

        public bool deleteRec(uint classId, uint objectId) => Delete(records.FindIndex(r => r.HasKey(classId, objectId)));

        bool Delete(int index)
        {
            if (closed || index < 0)
                return false;
            if (records[index] == currentSource)
                current = currentSource = null;
            records.RemoveAt(index);
            if (index <= cursor)
                cursor--;
            changed = true;
            return Flush();
        }

        /// <summary>
        /// Writes the working copy back over the record it came from (a new key replaces a record
        /// already stored under it) and writes the file. With no record under the cursor there is
        /// nothing to save.
        /// </summary>
        public bool saveRec()
        {
            if (closed)
                return false;
            if (current == null)
                return true;
            int index = records.IndexOf(currentSource);
            int sameKey = records.FindIndex(r => r != currentSource && r.HasKey(current.ClassId, current.Id));
            var stored = current.Clone();
            if (index >= 0)
            {
                records[index] = stored;
                if (sameKey >= 0)
                {
                    records.RemoveAt(sameKey);
                    if (sameKey < index)
                        index--;
                }
            }
            else if (sameKey >= 0)
                records[index = sameKey] = stored;
            else
            {
                records.Add(stored);
                index = records.Count - 1;
            }

            currentSource = stored;
            cursor = index;
            changed = true;
            return Flush();
        }

        public bool getObjId(ref string objectId)
        {
            if (current == null)
                return false;
            objectId = current.Id;
            return true;
        }

        /// <summary>Renames the current record; false when another record of the class has the id.</summary>
        public bool setObjId(string objectId)
        {
            if (current == null || string.IsNullOrEmpty(objectId)
                || records.Any(r => r != currentSource && r.HasKey(current.ClassId, objectId)))
                return false;
            current.Id = objectId;
            return true;
        }

        public bool getClassId(ref uint classId)
        {
            if (current == null)
                return false;
            classId = current.ClassId;
            return true;
        }

        /// <summary>Copies the current record's attributes (not its attachment) into the record buffer.</summary>
        public bool copyRecTo(ref CQbRecord record)
        {
            if (current == null)
                return false;
            record = record ?? new CQbRecord();
            record.Record = current.Clone(withAttachment: false);
            return true;
        }

        /// <summary>Stores the buffered record here, over one with the same key, and moves to it.</summary>
        public bool copyRecFrom(CQbRecord record)
        {
            if (closed || record?.Record == null)
                return false;
            var copy = record.Record.Clone();
            int index = records.FindIndex(r => r.HasKey(copy.ClassId, copy.Id));
            if (index >= 0)
            {
                copy.Attachment = records[index].Attachment;
                records[index] = copy;
            }
            else
            {
                records.Add(copy);
                index = records.Count - 1;
            }

            changed = true;
            return MoveTo(index);
        }

        /// <summary>Removes the attribute from the current record; an absent one is no error.</summary>
        public bool removeAttribute(short attributeId)
        {
            if (current == null)
                return false;
            current.Attributes.Remove(attributeId);
            return true;
        }

        public bool getAttributeIterator(ref CQbAttributeIterator iterator)
        {
            if (current == null)
                return false;
            iterator = iterator ?? new CQbAttributeIterator();
            iterator.Load(current, dictionary);
            return true;
        }

        /// <summary>The current record's attachment as a new stream at position 0.</summary>
        public bool getAttachment(ref MemoryStream attachment)
        {
            if (current?.Attachment == null)
                return false;
            attachment = new MemoryStream();
            attachment.Write(current.Attachment, 0, current.Attachment.Length);
            attachment.Position = 0;
            return true;
        }

        public bool setAttachment(MemoryStream attachment)
        {
            if (current == null || attachment == null)
                return false;
            current.Attachment = attachment.ToArray();
            return true;
        }

        #endregion

        #region Values

        public bool getStr(short attributeId, ref string value) => Get(attributeId, ref value);
        public bool setStr(short attributeId, string value) => Set(attributeId, "str", value);
        public bool getStrArray(short attributeId, ref string[] value) => Get(attributeId, ref value);
        public bool setStrArray(short attributeId, string[] value) => Set(attributeId, "str[]", value);

        public bool getLong(short attributeId, ref int value) => Get(attributeId, ref value);
        public bool setLong(short attributeId, int value) => Set(attributeId, "int", value);
        public bool getLongArray(short attributeId, ref int[] value) => Get(attributeId, ref value);
        public bool setLongArray(short attributeId, int[] value) => Set(attributeId, "int[]", value);

        public bool getShort(short attributeId, ref short value) => Get(attributeId, ref value);
        public bool setShort(short attributeId, short value) => Set(attributeId, "short", value);
        public bool getShortArray(short attributeId, ref short[] value) => Get(attributeId, ref value);
        public bool setShortArray(short attributeId, short[] value) => Set(attributeId, "short[]", value);

        public bool getByte(short attributeId, ref byte value) => Get(attributeId, ref value);
        public bool setByte(short attributeId, byte value) => Set(attributeId, "byte", value);
        public bool getByteArray(short attributeId, ref byte[] value) => Get(attributeId, ref value);
        public bool setByteArray(short attributeId, byte[] value) => Set(attributeId, "byte[]", value);

        public bool getFloat(short attributeId, ref float value) => Get(attributeId, ref value);
        public bool setFloat(short attributeId, float value) => Set(attributeId, "float", value);
        public bool getFloatArray(short attributeId, ref float[] value) => Get(attributeId, ref value);
        public bool setFloatArray(short attributeId, float[] value) => Set(attributeId, "float[]", value);

        public bool getDouble(short attributeId, ref double value) => Get(attributeId, ref value);
        public bool setDouble(short attributeId, double value) => Set(attributeId, "double", value);
        public bool getDoubleArray(short attributeId, ref double[] value) => Get(attributeId, ref value);
        public bool setDoubleArray(short attributeId, double[] value) => Set(attributeId, "double[]", value);

        /// <summary>The struct as an instance of the given type; the first element of a stored array; null when absent.</summary>
        public object getStruct(short attributeId, Type type)
        {
            if (type == null || current == null || !current.Attributes.TryGetValue(attributeId, out QbValue stored))
                return null;
            var s = stored.Value as QbStruct ?? (stored.Value as QbStruct[])?.FirstOrDefault();
            return s?.ToObject(type);
        }

        public bool setStruct(short attributeId, object value)
        {
            if (value == null)
                return removeAttribute(attributeId);
            return current != null && Store(attributeId, new QbValue("struct", QbStruct.FromObject(value)));
        }

        /// <summary>The structs as an array of the given element type (one element for a single stored struct); null when absent.</summary>
        public Array getStructArray(short attributeId, Type type)
        {
            if (type == null || current == null || !current.Attributes.TryGetValue(attributeId, out QbValue stored))
                return null;
            var structs = stored.Value as QbStruct[] ?? (stored.Value is QbStruct s ? new[] { s } : null);
            if (structs == null)
                return null;
            var result = Array.CreateInstance(type, structs.Length);
            for (int i = 0; i < structs.Length; i++)
                result.SetValue(structs[i].ToObject(type), i);
            return result;
        }

        public bool setStructArray(short attributeId, Array value)
        {
            if (value == null)
                return removeAttribute(attributeId);
            var structs = value.Cast<object>().Where(o => o != null).Select(QbStruct.FromObject).ToArray();
            return current != null && Store(attributeId, new QbValue("struct[]", structs));
        }

        /// <summary>
        /// Reads a value of the wanted type. Integers convert among themselves when the value fits,
        /// as do float and double; a single value reads as a one-element array and an array as its
        /// first element.
        /// </summary>
        bool Get<T>(short attributeId, ref T value)
        {
            if (current == null || !current.Attributes.TryGetValue(attributeId, out QbValue stored) || stored.ElementType == "struct")
                return false;
            var wanted = typeof(T).IsArray ? typeof(T).GetElementType() : typeof(T);
            if (Family(QbStruct.ClrType(stored.ElementType)) != Family(wanted))
                return false;
            if (!typeof(T).IsArray && stored.IsArray && ((Array)stored.Value).Length == 0)
                return false;
            object converted = QbStruct.ConvertTo(stored.Value, typeof(T));
            if (converted == null)
                return false;
            value = (T)converted;
            return true;
        }

        static int Family(Type t) => t == typeof(string) ? 0 : t == typeof(float) || t == typeof(double) ? 1 : 2;

        /// <summary>Sets a value in the working copy; a null string or array removes the attribute.</summary>
        bool Set(short attributeId, string type, object value)
        {
            if (current == null)
                return false;
            if (value == null)
                return removeAttribute(attributeId);
            return Store(attributeId, new QbValue(type, value is Array a ? a.Clone() : value));
        }

        bool Store(short attributeId, QbValue value)
        {
            current.Attributes[attributeId] = value;
            return true;
        }

        #endregion

        void Reset(List<QbRecord> loaded)
        {
            records = loaded;
            filters.Clear();
            current = currentSource = null;
            cursor = -1;
            memberClass = null;
            lockDepth = 0;
            closed = false;
            changed = false;
        }

        /// <summary>Rewrites the file from the stored records when they changed; an in-memory database has nothing to write.</summary>
        bool Flush(bool force = false)
        {
            if (file == null || !(changed || force))
                return true;
            if (readOnly)
                return false;
            try
            {
                var bytes = QbText.Write(records);
                file.SetLength(0);
                file.Position = 0;
                file.Write(bytes, 0, bytes.Length);
                file.Flush(true);
                changed = false;
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        void ReleaseFile()
        {
            file?.Dispose();
            file = null;
            readOnly = false;
        }
    }
}
