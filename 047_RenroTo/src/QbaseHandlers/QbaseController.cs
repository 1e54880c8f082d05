/*
 * Wraps one Qbase database file (CQbaseFile) and maps products, variants, groups and Qmodel
 * attachment records to and from its records. Most operations first make one record current, with
 * fetchEqualRec, a fetchFirstRec/fetchNextRec walk or a fetchFirstMember/fetchNextMember walk.
 * They then read or write attributes on that record and finish with SaveRecord, so the current
 * record is state that every method shares. A static lock keeps these sequences from interleaving
 * between threads and instances. Attribute values pass through two tables of read and write
 * actions keyed by type, which ReadBaseElement and SaveBaseElementDetails apply to each attribute
 * of an element. On top of this sit header handling, purge and consistency scans for groups,
 * variants and Qmodels, group tree building and XML import and export, with most failures reported
 * to the error handler rather than thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using RenroTo.Models;
using Group = RenroTo.Models.Group;
using RenroTo.Models.OverridedMagiQpd;
using RenroTo.Models.Products;
using RenroTo.Utils;
using Qbase;

namespace RenroTo.QbaseHandlers
{
    /// <summary>
    /// Every instance shares one static lock, and Current exposes the last instance registered by
    /// the database-opening constructor.
    /// </summary>
    public class QbaseController
    {
        /// <summary>
        /// Static, so two controllers over different files still run their record sequences one at
        /// a time. A C# lock can be re-entered by the thread that holds it, and the nested locks in
        /// this class rely on that: for example, SaveProduct holds it while FetchEqualRec and
        /// SaveRecord take it again.
        /// </summary>
        private static object threadLock = new object();

        /// <summary>
        /// Per-position offsets for the eight characters of the header password. HeadSzToPw adds
        /// offset i to character i and HeadPwToSz subtracts it again, so both must read this same
        /// table.
        /// </summary>
        static short[] headPwOffset     = { 0, 0, 0, 0, 0, 0, 0, 0 };
        static short[] headPwOffsetNew  = { 0, 0, 0, 0, 0, 0, 0, 0 };
        /// <summary>
        /// Set by the database-opening constructor and set back to null when that constructor fails
        /// to open the file.
        /// </summary>
        private static QbaseController current;

        /// <summary>
        /// Path of the database file. Only the opening constructor sets it, and OpenDb and
        /// CloseQbaseFile read it.
        /// </summary>
        private string currentDatabase;
        /// <summary>
        /// The file whose current record every operation reads and writes; OpenDb, OpenQbaseFile
        /// and the file-taking constructor assign it.
        /// </summary>
        private CQbaseFile currentQbf;
        private IErrorHandler errorHandler;

        /// <summary>
        /// Opens the database at the given path, or creates it when createNew is true, using the
        /// ddq file resolved by OpenDb.
        /// </summary>
        public QbaseController(string database, bool createNew, string ddqFile = null, IErrorHandler errorHandler = null)
        {
            // The instance is registered before the open attempt, so Current already points here
            // while OpenDb runs.
            lock (threadLock)
            {
                current = this;
            }
            this.errorHandler = errorHandler ?? new ErrorHandler();
            // Set before opening and turned back to false below if opening fails.
            IsInitialized = true;
            currentDatabase = database;
            // On failure the file object is disposed and the instance is unregistered, but the
            // constructor still returns normally, so callers must check IsInitialized.
            if (!OpenDb(createNew, ddqFile))
            {
                this.errorHandler.AddWarning("The database cannot be opened");
                currentQbf.Dispose();
                IsInitialized = false;
                current = null;
            }
        }

        /// <summary>
        /// Wraps a file that the caller has already opened; nothing is opened here. currentDatabase
        /// stays null, and File.Exists returns false for null, so CloseQbaseFile does not close
        /// such a file.
        /// </summary>
        public QbaseController(CQbaseFile qbaseFile, IErrorHandler errorHandler = null)
            : this(errorHandler)
        {
            currentQbf = qbaseFile;
        }

        /// <summary>
        /// Leaves currentQbf unset, so a file must be supplied through OpenQbaseFile before any
        /// record operation.
        /// </summary>
        public QbaseController(IErrorHandler errorHandler = null)
        {
            this.errorHandler = errorHandler ?? new ErrorHandler();
            IsInitialized = true;
        }

        /// <summary>
        /// Null until an opening constructor has run, and null again after one fails to open.
        /// </summary>
        public static QbaseController Current
        {
            get { return current; }
        }

        /// <summary>
        /// When this is non-null, SaveRecord writes it into each record it saves that carries
        /// attribute 1150. ManufacturerABBR below is stamped the same way.
        /// </summary>
        public string Manufacturer      { get; set; }

        public string ManufacturerABBR  { get; set; }

        /// <summary>
        /// True after construction unless the opening constructor could not open the database.
        /// </summary>
        public bool   IsInitialized     { get; set; }

        // All supported data types MUST be included in this dictionary
        // All valid type names are found from the documentation of c# type keyword
        public Dictionary<Type, Action<ProductAttribute>> BaseElementReadDictionary => new Dictionary<Type, Action<ProductAttribute>>
        {
            { typeof(string[]),     (ProductAttribute attribute) => 
            {
                // A null result leaves the attribute's previous value in place instead of clearing
                // it.
                string[] returnValue = null;

                currentQbf.getStrArray(attribute.AttributeID, ref returnValue);

                if (returnValue != null)
                {
                    attribute.SetValue(returnValue);
                }
            }},
            { typeof(List<string>), (ProductAttribute attribute) =>
            {
                // Same null handling as the string[] entry; the array is copied into a new
                // List<string>.
                string[] returnValue = null;

                currentQbf.getStrArray(attribute.AttributeID, ref returnValue);

                if (returnValue != null)
                {
                    attribute.SetValue(returnValue.ToList());
                }
            }},
            { typeof(string),       (ProductAttribute attribute) =>
            {
                // Unlike the array entries, the string is stored even when the read yields null.
                string returnValue = null;

                currentQbf.getStr(attribute.AttributeID, ref returnValue);

                attribute.SetValue(returnValue);
            }},
            { typeof(byte),         (ProductAttribute attribute) =>
            {
                // Scalar entries store the value only when the getter reports success and clear
                // the attribute otherwise, so a missing value is not reported as 0.
                byte returnValue = 0;

                if (currentQbf.getByte(attribute.AttributeID, ref returnValue)) attribute.SetValue(returnValue);
                else attribute.Clear();
            }},
            { typeof(List<byte>),   (ProductAttribute attribute) =>
            {
                // A missing byte array becomes an empty list, not an unset value. The save table
                // removes the attribute again for an empty list, so a read followed by a save
                // keeps the record unchanged.
                byte[] returnValue = null;

                currentQbf.getByteArray(attribute.AttributeID, ref returnValue);

                if (returnValue != null)
                {
                    var returnList = new List<byte>();
                    foreach (var byt in returnValue) returnList.Add(byt);
                    attribute.SetValue(returnList);
                }
                else
                {
                    var returnList = new List<byte>();
                    attribute.SetValue(returnList);
                }
            }},
            { typeof(short),        (ProductAttribute attribute) =>
            {
                // Same success-or-clear rule as the byte entry.
                short returnValue = 0;

                if (currentQbf.getShort(attribute.AttributeID, ref returnValue)) attribute.SetValue(returnValue);
                else attribute.Clear();
            }},
            { typeof(List<short>),  (ProductAttribute attribute) =>
            {
                // Same empty-list rule for a missing array as the byte list entry.
                short[] returnValue = null;

                currentQbf.getShortArray(attribute.AttributeID, ref returnValue);

                if (returnValue != null)
                {
                    var returnList = new List<short>();
                    foreach (var i in returnValue) returnList.Add(i);
                    attribute.SetValue(returnList);
                }
                else
                {
                    var returnList = new List<short>();
                    attribute.SetValue(returnList);
                }
            }},
            { typeof(long),         (ProductAttribute attribute) =>
            {
                // The file stores this type as a 32-bit int (getLong takes an int), so the value
                // is widened to long here. A value outside the int range cannot come back from the
                // file.
                int returnValue = 0;

                if (currentQbf.getLong(attribute.AttributeID, ref returnValue)) attribute.SetValue((long)returnValue);
                else attribute.Clear();
            }},
            { typeof(List<long>),   (ProductAttribute attribute) =>
            {
                // Each 32-bit value is widened to long; a missing array becomes an empty list, as
                // in the other list entries.
                int[] returnValue = null;

                currentQbf.getLongArray(attribute.AttributeID, ref returnValue);

                if (returnValue != null)
                {
                    var returnList = new List<long>();
                    foreach (var i in returnValue) returnList.Add(i);
                    attribute.SetValue(returnList);
                }
                else
                {
                    var returnList = new List<long>();
                    attribute.SetValue(returnList);
                }
            }},
            { typeof(List<float>),  (ProductAttribute attribute) =>
            {
                // Unlike the other list entries, a null float array leaves the attribute untouched
                // instead of setting an empty list.
                float[] returnValue = null;

                currentQbf.getFloatArray(attribute.AttributeID, ref returnValue);

                if (returnValue != null)
                {
                    var returnList = new List<float>();
                    foreach (var i in returnValue) returnList.Add(i);
                    attribute.SetValue(returnList);
                }
            }},
            { typeof(float),        (ProductAttribute attribute) =>
            {
                float returnValue = 0;

                if (currentQbf.getFloat(attribute.AttributeID, ref returnValue)) attribute.SetValue(returnValue);
                else attribute.Clear();
            }},
            { typeof(List<double>), (ProductAttribute attribute) =>
            {
                double[] returnValue = null;

                currentQbf.getDoubleArray(attribute.AttributeID, ref returnValue);

                if (returnValue != null)
                {
                    var returnList = new List<double>();
                    foreach (var i in returnValue) returnList.Add(i);
                    attribute.SetValue(returnList);
                }
                else
                {
                    var returnList = new List<double>();
                    attribute.SetValue(returnList);
                }
            }},
            { typeof(double),       (ProductAttribute attribute) =>
            {
                double returnValue = 0;

                if (currentQbf.getDouble(attribute.AttributeID, ref returnValue)) attribute.SetValue(returnValue);
                else attribute.Clear();
            }},
            { typeof(object),       (ProductAttribute attribute) =>
            {
                // StructureType names a type in the RenroTo.Models.OverridedMagiQpd namespace.
                // Type.GetType with a name that has no assembly part searches only the calling
                // assembly and the core library, and it returns null when nothing matches.
                var returnType = attribute.StructureType;
                var type = Type.GetType("RenroTo.Models.OverridedMagiQpd." + returnType);
                var returnValue = currentQbf.getStruct(attribute.AttributeID, type);
                attribute.SetValue(returnValue);
            }},
            { typeof(object[]),     (ProductAttribute attribute) =>
            {
                // Same type lookup as the object entry. The cast to object[] succeeds only when
                // getStructArray returns an array whose element type is a reference type.
                var returnType = attribute.StructureType;
                var type = Type.GetType("RenroTo.Models.OverridedMagiQpd." + returnType);
                var returnValue = currentQbf.getStructArray(attribute.AttributeID, type);
                attribute.SetValue((object[]) returnValue);
            }}
        };

        // All supported data types MUST be included in this dictionary
        public Dictionary<Type, Action<ProductAttribute>> BaseElementSaveDictionary => new Dictionary<Type, Action<ProductAttribute>>
        {
            { typeof(string[]),     (ProductAttribute attribute) =>
            {
                // String arrays are written even when empty. A failed write is reported as fatal,
                // but the caller's loop carries on with the next attribute.
                if (!currentQbf.setStrArray(attribute.AttributeID, attribute.GetValue<string[]>().ToArray()))
                        errorHandler.AddFatalError(new PException("Setting string list did not succeed"));
            }},
            { typeof(List<string>), (ProductAttribute attribute) =>
            {
                // Same as the string[] entry; the list is copied to an array for setStrArray.
                if (!currentQbf.setStrArray(attribute.AttributeID, attribute.GetValue<List<string>>().ToArray()))
                    errorHandler.AddFatalError(new PException("Setting string list did not succeed"));
            }},
            { typeof(string),       (ProductAttribute attribute) =>
            {
                if (!currentQbf.setStr(attribute.AttributeID, attribute.GetValue<string>()))
                    errorHandler.AddFatalError(new PException("Setting string did not succeed"));
            }},
            { typeof(byte),         (ProductAttribute attribute) =>
            {
                if (!currentQbf.setByte(attribute.AttributeID, attribute.GetValue<byte>()))
                    errorHandler.AddFatalError(new PException("Setting byte value did not succeed"));
            }},
            { typeof(List<byte>),   (ProductAttribute attribute) =>
            {
                // An empty list removes the attribute from the record instead of writing a
                // zero-length array, which mirrors the read table turning a missing array into an
                // empty list.
                if (attribute.GetValue<List<byte>>().Count > 0)
                {
                    if (!currentQbf.setByteArray(attribute.AttributeID, attribute.GetValue<List<byte>>().ToArray()))
                        errorHandler.AddFatalError(new PException("Setting byte list did not succeed"));
                }
                else RemoveAttribute(attribute);
            }},
            { typeof(short),        (ProductAttribute attribute) =>
            {
                if (!currentQbf.setShort(attribute.AttributeID, attribute.GetValue<short>()))
                    errorHandler.AddFatalError(new PException("Setting short value did not succeed"));
            }},
            { typeof(List<short>),  (ProductAttribute attribute) =>
            {
                // Same empty-list removal as the byte list entry.
                if (attribute.GetValue<List<short>>().Count > 0)
                {
                    if (!currentQbf.setShortArray(attribute.AttributeID, attribute.GetValue<List<short>>().ToArray()))
                        errorHandler.AddFatalError(new PException("Setting short list did not succeed"));
                }
                else RemoveAttribute(attribute);
            }},
            { typeof(long),         (ProductAttribute attribute) =>
            {
                // Convert.ToInt32 narrows the value to the file's 32-bit storage and throws
                // OverflowException outside the int range, for example for 3000000000.
                if (!currentQbf.setLong(attribute.AttributeID, Convert.ToInt32(attribute.GetValue<long>())))
                    errorHandler.AddFatalError(new PException("Setting long value did not succeed"));
            }},
            { typeof(List<long>),   (ProductAttribute attribute) =>
            {
                if (attribute.GetValue<List<long>>().Count > 0)
                {
                    // Each element is narrowed with Convert.ToInt32, so one out-of-range element
                    // throws OverflowException before anything is written.
                    int[] longsAsInts = Array.ConvertAll(attribute.GetValue<List<long>>().ToArray(), Convert.ToInt32);
                    if (!currentQbf.setLongArray(attribute.AttributeID, longsAsInts))
                        errorHandler.AddFatalError(new PException("Setting long list did not succeed"));
                }
                else RemoveAttribute(attribute);
            }},
            { typeof(float),        (ProductAttribute attribute) =>
            {
                if (!currentQbf.setFloat(attribute.AttributeID, Convert.ToSingle(attribute.GetValue<float>())))
                    errorHandler.AddFatalError(new PException("Setting float value did not succeed"));
            }},
            { typeof(List<float>),  (ProductAttribute attribute) =>
            {
                // Same empty-list removal as the other list entries.
                if (attribute.GetValue<List<float>>().Count > 0)
                {
                    float[] floatArrayNormal = Array.ConvertAll(attribute.GetValue<List<float>>().ToArray(), Convert.ToSingle);
                    if (!currentQbf.setFloatArray(attribute.AttributeID, floatArrayNormal))
                        errorHandler.AddFatalError(new PException("Setting float list did not succeed"));
                }
                else RemoveAttribute(attribute);
            }},
            { typeof(double),       (ProductAttribute attribute) =>
            {
                if (!currentQbf.setDouble(attribute.AttributeID, attribute.GetValue<double>()))
                    errorHandler.AddFatalError(new PException("Setting double value did not succeed"));
            }},
            { typeof(List<double>), (ProductAttribute attribute) =>
            {
                // Same empty-list removal as the other list entries.
                if (attribute.GetValue<List<double>>().Count > 0)
                {
                    double[] doubleArray = Array.ConvertAll(attribute.GetValue<List<double>>().ToArray(), Convert.ToDouble);
                    if (!currentQbf.setDoubleArray(attribute.AttributeID, doubleArray))
                        errorHandler.AddFatalError(new PException("Setting double list did not succeed"));
                }
                else RemoveAttribute(attribute);
            }},
            { typeof(object),       (ProductAttribute attribute) =>
            {
                // The value is handed over as an object; the file decides how to store it.
                if (!currentQbf.setStruct(attribute.AttributeID, attribute.GetValue<object>()))
                    errorHandler.AddFatalError(new PException("Setting struct value did not succeed"));
            }},
            { typeof(object[]),     (ProductAttribute attribute) =>
            {
                // An empty struct array removes the attribute, as the list entries do.
                if (attribute.GetValue<object[]>().Length > 0)
                {
                    if (!currentQbf.setStructArray(attribute.AttributeID, attribute.GetValue<object[]>()))
                        errorHandler.AddFatalError(new PException("Setting struct array value did not succeed"));
                }
                else RemoveAttribute(attribute);
            }}
        };

        public CQbaseFile GetCurrentDatabase()
        {
            return currentQbf;
        }

        /// <summary>
        /// Open the existing qbase file to be used.
        /// </summary>
        /// <param name="qbaseFile"></param>
        public void OpenQbaseFile(CQbaseFile qbaseFile)
        {
            // A null or unopened file is ignored, and the previous file stays in use.
            if (qbaseFile != null && qbaseFile.isFileOpen())
            {
                currentQbf = qbaseFile;
            }
        }

        public void CloseQbaseFile()
        {
            // Closing is attempted only when the path given to the opening constructor exists on
            // disk, so instances built around an existing CQbaseFile are not closed here.
            if (File.Exists(currentDatabase))
            {
                lock (threadLock)
                {
                    if (currentQbf != null)
                    {
                        if (!currentQbf.closeDatabase())
                            errorHandler.AddFatalError(new PException("It's not possible to close the current database"));
                    }
                }
            }
        }

        /// <summary>
        /// Reads light products for every class that has at least one record. The classes are
        /// appended one after another, and each class's part is sorted by name.
        /// </summary>
        public IEnumerable<Product> ReadLightProducts()
        {
            List<Product> returnList = new List<Product>();
            // Every record is scanned once to learn which class ids occur; Distinct leaves one
            // entry per class, so each class is read once.
            IEnumerable<uint> classList = ReadAllIDsIgnoreDuplicates().ConvertAll<uint>(kvp => kvp.Value)
                .Distinct();

            foreach (uint classId in classList)
            {
                IEnumerable<Product> productList = ReadLightProducts(classId);
                if (productList != null)
                    returnList.AddRange(productList);
            }

            return returnList;
        }

        /// <summary>
        /// Works in two phases: record ids are collected under a file read lock, and then each id
        /// is read into a light template. The file lock is released before the per-product reads,
        /// which make their record current again themselves.
        /// </summary>
        public IEnumerable<Product> ReadLightProducts(uint classId)
        {
            IList<string> returnIdList = new List<string>();
            ProductFactory factory;
            List<Product> products;

            lock (threadLock)
            {
                // A failed file lock is reported, but the scan still runs.
                if (!currentQbf.lockForRead())
                    errorHandler.AddFatalError(new PException("Locking of the qbase file did not succeed"));

                // Earlier filters are cleared first so that this filter does not combine with one
                // left by a previous call.
                currentQbf.resetFilters();

                // Filters on attribute 1150 with an empty operator and value; the Qbase library
                // decides which records pass.
                if (!currentQbf.setFilter(1150, string.Empty, string.Empty))
                {
                    errorHandler.AddFatalError(new PException("The given filter was not acceptable"));
                }

                // fetchFirstMember and fetchNextMember walk the records of classId that pass the
                // filter, and getObjId reads the id of the record just fetched.
                bool recordFound = currentQbf.fetchFirstMember(classId);

                while (recordFound)
                {
                    string productId = string.Empty;
                    currentQbf.getObjId(ref productId);

                    returnIdList.Add(productId);

                    recordFound = currentQbf.fetchNextMember();
                }

                if (!currentQbf.endLock())
                    errorHandler.AddFatalError(new PException("Unlocking of the qbase file did not succeed"));
            }

            var records = returnIdList.Select(node => new Product() { ID = node, ClassID = classId });

            factory = new ProductFactory();
            products = new List<Product>();
            foreach (Product productRecord in records)
            {
                // A fresh template is taken for each product, so no attribute value carries over
                // from the previous product.
                Product full = factory.GetProductLightTemplate(classId);
                lock (threadLock)
                {
                    ReadBaseElement(classId, productRecord.ID, full);
                }

                // Editing is disabled only when QModelObjID exists but is empty and the product is
                // not Qmodel-less, not third-party, and not a radiator valve with an integrated
                // valve. Every other path enables it.
                full.TryGetAttribute(nameof(e.ProductAttributeName.QModelObjID), out ProductAttribute productAttribute);
                if (productAttribute != null)
                {
                    if (productAttribute.GetValue<string>() == null || productAttribute.GetValue<string>() == string.Empty)
                    {
                        if (!full.IsQModellessProduct)
                        {
                            if (full.IsThirdPartyProduct())
                            {
                                full.IsEditEnabled = true;
                            }
                            else if (full.ClassID == cid.CRADIATOR_VALVE && full.IsIntegratedValveProduct())
                            {
                                full.IsEditEnabled = true;
                            }
                            else
                            {
                                full.TryGetAttribute(nameof(e.ProductAttributeName.x_LiftingAccessoryObjID), out productAttribute);
                                full.IsEditEnabled = false;
                            }
                        }
                        else
                        {
                            full.IsEditEnabled = true;
                        }
                    }
                    else
                    {
                        full.IsEditEnabled = true;
                    }
                }
                else
                {
                    full.IsEditEnabled = true;
                }

                // A set shapeNumber disables editing, whatever was decided above.
                if (full.Attributes.ContainsKey("shapeNumber") && full.Attributes["shapeNumber"].IsValueSet)
                    full.IsEditEnabled = false;

                // For the manifold class, products whose IsNotSModeTwo is false are dropped.
                // Products whose IsSModeOne is true are dropped for every class.
                if (full.IsNotSModeTwo() || classId != cid.CMANIFOLD)
                {
                    if (!full.IsSModeOne())
                        products.Add(full);
                }
            }
            // Sorted by Name into a new list.
            return products.OrderBy(p => p.Name).ToList();
        }

        /// <summary>
        /// Same two-phase read as ReadLightProducts(classId), but it filters on attribute 1200
        /// being equal to the group id and applies none of the edit or mode rules.
        /// </summary>
        public IEnumerable<Product> ReadClassDatabaseGroupProducts(UInt32 classId, long qpdOwnerGroupId)
        {
            IList<string> returnIdList = new List<string>();
            ProductFactory factory;
            List<Product> products;

            lock (threadLock)
            {
                if (!currentQbf.lockForRead())
                    errorHandler.AddFatalError(new PException("Locking of the qbase file did not succeed"));

                currentQbf.resetFilters();

                // The group id is cast to int to match the filter overload used for this
                // attribute.
                if (!currentQbf.setFilter(1200, "=", (int)qpdOwnerGroupId))
                {
                    errorHandler.AddFatalError(new PException("The given filter was not acceptable"));
                }

                bool recordFound = currentQbf.fetchFirstMember(classId);

                while (recordFound)
                {
                    string productId = string.Empty;
                    currentQbf.getObjId(ref productId);

                    returnIdList.Add(productId);

                    recordFound = currentQbf.fetchNextMember();
                }

                if (!currentQbf.endLock())
                    errorHandler.AddFatalError(new PException("Unlocking of the qbase file did not succeed"));
            }

            var records = returnIdList.Select(node => new Product() { ID = node, ClassID = classId });

            factory = new ProductFactory();
            products = new List<Product>();
            foreach (Product productRecord in records)
            {
                Product full = factory.GetProductLightTemplate(classId);
                lock (threadLock)
                {
                    ReadBaseElement(classId, productRecord.ID, full);
                }

                products.Add(full);
            }
            return products.OrderBy(p => p.Name).ToList();
        }

        /// <summary>
        /// Convenience overload. With attrID set, the filter compares against an empty string with
        /// an empty operator.
        /// </summary>
        public Dictionary<string, uint> ReadAllIDs(uint? classID = null, short? attrID = null)
        {
            return ReadAllIDs(classID, attrID, string.Empty, string.Empty);
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException when two records share an id, for example the
        /// same id under two classes; ReadAllIDsIgnoreDuplicates keeps such pairs instead.
        /// </summary>
        public Dictionary<string, uint> ReadAllIDs<T>(uint? classId = null, short? attrId = null, string compareOperator = null, T value = default(T))
        {
            Dictionary<string, uint> returnValue = new Dictionary<string, uint>();

            List<KeyValuePair<string, uint>> list = ReadAllIDsIgnoreDuplicates(classId, attrId, compareOperator, value);
            foreach (var item in list)
            {
                returnValue.Add(item.Key, item.Value);
            }

            return returnValue;
        }

        public List<KeyValuePair<string, uint>> ReadAllIDsIgnoreDuplicates(uint? classID = null, short? attrID = null)
        {
            return ReadAllIDsIgnoreDuplicates(classID, attrID, string.Empty, string.Empty);
        }

        /// <summary>
        /// Returns (id, class id) pairs for the filtered records: those of one class when classId
        /// is given, otherwise every record.
        /// </summary>
        public List<KeyValuePair<string, uint>> ReadAllIDsIgnoreDuplicates<T>(uint? classId = null, short? attrId = null, string compareOperator = null, T value = default(T))
        {
            var list = new List<KeyValuePair<string, uint>>();

            lock (threadLock)
            {
                if (!currentQbf.lockForRead())
                    errorHandler.AddFatalError(new PException("Locking of the qbase file did not succeed"));

                currentQbf.resetFilters();

                // Without attrId no filter is set, so after resetFilters every record in the walk
                // is returned.
                if (attrId != null)
                {
                    if (compareOperator == null)
                    {
                        compareOperator = string.Empty;
                    }

                    // The value is passed as dynamic so that the setFilter overload is chosen at
                    // run time from its actual type. Only T of Int16, Int32, Single, Double or
                    // String reaches setFilter; any other T, such as long, throws
                    // NotSupportedException.
                    Type type = typeof (T);
                    dynamic dynValue = value;

                    switch (type.Name)
                    {
                        case "short":
                        case "Int16":
                        case "int":
                        case "Int32":
                        case "float":
                        case "Single":
                        case "double":
                        case "Double":
                        case "string":
                        case "String":
                            currentQbf.setFilter(attrId.Value, compareOperator, dynValue);
                            break;

                        default:
                            throw new NotSupportedException("The type " + type + " is not supported.");
                    }
                }

                // For one class, the member walk is used and the class id comes from the argument.
                // Otherwise every record is walked and its class is read from the record.
                if (classId != null)
                {
                    uint myClass = classId.Value;

                    bool isRecordFound = currentQbf.fetchFirstMember(myClass);

                    while (isRecordFound)
                    {
                        string id = string.Empty;
                        currentQbf.getObjId(ref id);

                        list.Add(new KeyValuePair<string, uint>(id, myClass));

                        isRecordFound = currentQbf.fetchNextMember();
                    }
                }
                else
                {
                    bool isRecordFound = currentQbf.fetchFirstRec();

                    while (isRecordFound)
                    {
                        string id = string.Empty;
                        uint myClass = 0;
                        currentQbf.getObjId(ref id);
                        currentQbf.getClassId(ref myClass);

                        list.Add(new KeyValuePair<string, uint>(id, myClass));

                        isRecordFound = currentQbf.fetchNextRec();
                    }
                }

                if (!currentQbf.endLock())
                    errorHandler.AddFatalError(new PException("Unlocking of the qbase file did not succeed"));
            }

            return list;
        }

        /// <summary>
        /// Returns WARNING when the file cannot be opened, FATAL when it opens but createFile
        /// fails, and OK otherwise.
        /// </summary>
        public ResultCode CreateNewDabase()
        {
            ResultCode code = ResultCode.OK;

            // OpenDb assigns a new file object to currentQbf, so a file this instance held before
            // is no longer referenced by it.
            if (!OpenDb(true))
            {
                errorHandler.AddWarning("The database cannot be opened");
                currentQbf.Dispose();
                code = ResultCode.WARNING;
            }
            else if (!currentQbf.createFile())
            {
                errorHandler.AddFatalError(new PException("The database file cannot be created"));
                code = ResultCode.FATAL;
            }

            return code;
        }

        /// <summary>
        /// Reads the FILEHEADER record into the ref arguments under the lock. password changes only
        /// when the FunctionID short array can be read; otherwise it keeps its incoming value.
        /// </summary>
        public void ReadFileHeader(ref string manufacturer, ref string manufacturerABBR, ref string weblink, ref string password, ref string language, ref bool localdatabase, ref string versionIDFromDatabase)
        {
            lock (threadLock)
            {
                // find FILEHEADER object
                if (FetchEqualRec(ecid.FileHeader, "FILEHEADER") == ResultCode.OK)
                {
                    // read rest of the base data
                    currentQbf.getStr((short)e.ProductAttributeName.Manufacturer, ref manufacturer);
                    currentQbf.getStr((short)e.ProductAttributeName.ManufacturerABBR, ref manufacturerABBR);
                    currentQbf.getStr((short)e.ProductAttributeName.Weblink, ref weblink);
                    currentQbf.getStr((short)e.ProductAttributeName.ProductVersion, ref versionIDFromDatabase);
                    short[] passwordBuffer = new short[10];
                    if (currentQbf.getShortArray((short)e.UtilityAttributes.FunctionID, ref passwordBuffer))
                    {
                        // Decodes the first eight shorts and then trims the NUL padding that
                        // HeadSzToPw adds, so a stored three-character password comes back as
                        // those three characters.
                        HeadPwToSz(passwordBuffer, ref password);
                        password = password.Trim('\0');
                    }
                }
                else
                {
                    errorHandler.AddWarning("The database file header cannot be found");
                }
            }
        }

        /// <summary>
        /// Same as the overload above, without the manufacturer abbreviation and the version.
        /// </summary>
        public void ReadFileHeader(ref string manufacturer, ref string weblink, ref string password, ref string language, ref bool localdatabase)
        {
            lock (threadLock)
            {
                // find FILEHEADER object
                if (FetchEqualRec(ecid.FileHeader, "FILEHEADER") == ResultCode.OK)
                {
                    // read rest of the base data
                    currentQbf.getStr((short)e.ProductAttributeName.Manufacturer, ref manufacturer);
                    currentQbf.getStr((short)e.ProductAttributeName.Weblink, ref weblink);
                    short[] passwordBuffer = new short[10];
                    if (currentQbf.getShortArray((short)e.UtilityAttributes.FunctionID, ref passwordBuffer))
                    {
                        HeadPwToSz(passwordBuffer, ref password);
                        password = password.Trim('\0');
                    }
                }
                else
                {
                    errorHandler.AddWarning("The database file header cannot be found");
                }
            }
        }

        /// <summary>
        /// Creates the FILEHEADER record when it is missing, writes the header fields, and saves.
        /// </summary>
        public void UpdateFileHeader(MCDatabaseHeader mcdatabaseHeader)
        {
            string manufacturer = mcdatabaseHeader.Manufacturer;
            string manufacturerABBR = mcdatabaseHeader.ManufacturerABBR;
            // The abbreviation is cut to three characters; for example, "ABCDE" becomes "ABC".
            if (manufacturerABBR.Length > 3)
            {
                manufacturerABBR = manufacturerABBR.Substring(0, 3);
            }
            string weblink = mcdatabaseHeader.Weblink;
            string password = mcdatabaseHeader.DatabasePassword;
            string productInfo = mcdatabaseHeader.ProductInfo;
            string versionID = mcdatabaseHeader.VersionID;

            lock (threadLock)
            {
                // find FILEHEADER object, if it does not exist create it
                if (FetchEqualRec(ecid.FileHeader, "FILEHEADER") != ResultCode.OK)
                {
                    if (!currentQbf.createRec(ecid.FileHeader, "FILEHEADER"))
                        errorHandler.AddFatalError(new PException("The header record cannot be created"));
                }

                if (!currentQbf.setStr((short)e.ProductAttributeName.ProductInformation, productInfo))
                    errorHandler.AddFatalError(new PException("Setting productInfo attribute in the FILEHEADER did not succeed: '" + productInfo + "'"));

                if (!currentQbf.setStr((short)e.ProductAttributeName.Manufacturer, manufacturer))
                    errorHandler.AddFatalError(new PException("Setting Manufacturer attribute did not succeed"));

                if (!currentQbf.setStr((short)e.ProductAttributeName.ManufacturerABBR, manufacturerABBR))
                    errorHandler.AddFatalError(new PException("Setting ManufacturerABBR attribute did not succeed"));

                if (!currentQbf.setStr((short)e.ProductAttributeName.Weblink, weblink))
                    errorHandler.AddFatalError(new PException("Setting Weblink attribute did not succeed"));

                if (!currentQbf.setStr((short)e.ProductAttributeName.ProductVersion, versionID))
                    errorHandler.AddFatalError(new PException("Setting versionId attribute in the FILEHEADER did not succeed: '" + versionID + "'"));

                // A non-empty password is encoded into a ten-short buffer; HeadSzToPw fills the
                // first eight entries, and the last two keep their default. An empty password
                // removes the FunctionID attribute instead.
                if (password != string.Empty)
                {
                    short[] passwordBuffer = new short[10];
                    HeadSzToPw(password, passwordBuffer);
                    if (!currentQbf.setShortArray((short)e.UtilityAttributes.FunctionID, passwordBuffer))
                        errorHandler.AddFatalError(new PException("Setting FunctionID attribute did not succeed"));
                }
                else
                {
                    if (!currentQbf.removeAttribute((short)e.UtilityAttributes.FunctionID))
                        errorHandler.AddFatalError(new PException("Removing FunctionID attribute did not succeed"));
                }
            }

            // SaveRecord takes the lock itself and saves the header record, which is still the
            // current record.
            SaveRecord();
        }

        /// <summary>
        /// Loads the attachment of Qmodel record recordId into model and then makes the record that
        /// was current on entry current again.
        /// </summary>
        public void Get3DGeometry(string recordId, ref MemoryStream model)
        {
            uint classId = ecid.Qmodel;
            string productId = string.Empty;
            uint cId = 0;

            lock (threadLock)
            {
                // this method is always called within some delegated method so we can get the original product from here
                currentQbf.getObjId(ref productId);
                // The caller's current record is noted before moving so that it can be fetched
                // again below.
                currentQbf.getClassId(ref cId);
                if (!currentQbf.lockForRead())
                    errorHandler.AddFatalError(new PException("Locking of the qbase file did not succeed"));

                // When the Qmodel record is missing, model keeps the value passed in and nothing
                // is reported; only a found record without an attachment is reported.
                if (FetchEqualRec(classId, recordId) == ResultCode.OK)
                {
                    if (!currentQbf.getAttachment(ref model))
                        errorHandler.AddFatalError(new PException("The attachment for given Qmodel id was not found"));
                }

                // this is for make sure that locking can be ended for the same object that was origin of this method
                if (cId != 0 && productId != string.Empty)
                    FetchEqualRec(cId, productId);

                if (!currentQbf.endLock())
                    errorHandler.AddFatalError(new PException("Unlocking of the qbase file did not succeed"));
            }
        }

        /// <summary>
        /// Requires a non-null id and a positive IDNumber; otherwise it returns without doing
        /// anything.
        /// </summary>
        public void SaveGroup(Group group)
        {
            if (group != null && group.ID != null && group.IDNumber > 0)
            {
                lock (threadLock)
                {
                    if (FetchEqualRec(group.ClassID, group.ID) == ResultCode.OK)
                    {
                        SaveGroupDetails(group);
                    }
                    else
                        errorHandler.AddError(new PException("The product to be saved was not found."));
                }
            }
        }

        /// <summary>
        /// Lets the product update itself through ProductUpdateBeforeSave before writing.
        /// SaveProductWithoutUpdate skips that step, and SaveProductWithoutUpdatingSizeList also
        /// skips variant sorting and exclude handling.
        /// </summary>
        public void SaveProduct(Product product, bool updateVersion = true, bool isHandleExcludeApplication = true)
        {
            if (product != null && product.ID != null)
            {
                lock (threadLock)
                {
                    if (FetchEqualRec(product.ClassID, product.ID) == ResultCode.OK)
                    {
                        product.ProductUpdateBeforeSave(updateVersion);
                        SaveProductDetails(product, isHandleExcludeApplication);
                    }
                    else
                        errorHandler.AddError(new PException("The product to be saved was not found."));
                }
            }
        }

        public void SaveProductWithoutUpdate(Product product, bool isHandleExcludeApplication = true)
        {
            if (product != null && product.ID != null)
            {
                lock (threadLock)
                {
                    if (FetchEqualRec(product.ClassID, product.ID) == ResultCode.OK)
                    {
                        SaveProductDetails(product, isHandleExcludeApplication);
                    }
                    else
                        errorHandler.AddError(new PException("The product to be saved was not found."));
                }
            }
        }

        public void SaveProductWithoutUpdatingSizeList(Product product)
        {
            if (product != null && product.ID != null)
            {
                lock (threadLock)
                {
                    if (FetchEqualRec(product.ClassID, product.ID) == ResultCode.OK)
                    {
                        SaveBaseElementDetails(product);
                        SaveRecord();
                    }
                    else
                        errorHandler.AddError(new PException("The product to be saved was not found."));
                }
            }
        }

        /// <summary>
        /// Updates the variant record when it exists and creates it otherwise, whereas SaveProduct
        /// reports a missing record as an error.
        /// </summary>
        public void SaveVariant(Variant variant, bool withUpdateBeforeSave)
        {
            if (variant != null && currentQbf != null && variant.ID != null)
            {
                lock (threadLock)
                {
                    if (FetchEqualRec(variant.ClassID, variant.ID) == ResultCode.OK)
                    {
                        SaveVariantDetails(variant, withUpdateBeforeSave);
                    }
                    else
                    {
                        CreateProductVariant(variant, withUpdateBeforeSave);
                    }
                }
            }
        }

        /// <summary>
        /// An existing record is reported as fatal. Otherwise the new record is first saved empty,
        /// and SaveGroupDetails then fills it and saves it again.
        /// </summary>
        public void CreateGroup(Group group)
        {
            lock (threadLock)
            {
                if (FetchEqualRec(group.ClassID, group.ID) == ResultCode.OK)
                {
                    errorHandler.AddFatalError(new PException("The group to be created already exists"));
                }
                else
                {
                    if (!currentQbf.createRec(group.ClassID, group.ID))
                        errorHandler.AddFatalError(new PException("The group cannot be created"));

                    SaveRecord();
                    SaveGroupDetails(group);
                }
            }
        }

        /// <summary>
        /// Returns the smallest group number from 2 upward that is not yet used; for example, ids
        /// 2, 3 and 5 give 4. Each group id must parse as a long, or long.Parse throws
        /// FormatException.
        /// </summary>
        public long FindFirstFreeGroupNumber()
        {
            Dictionary<string, uint> allGroupIds = ReadAllIDs(ecid.Group);
            List<long> numbers = new List<long>();

            foreach (string id in allGroupIds.Keys)
            {
                numbers.Add(long.Parse(id));
            }

            // The search starts at 2, so 0 and 1 are not returned.
            long candidate = 2;
            bool result = false;
            while (!result)
            {
                if (!numbers.Contains(candidate))
                    result = true;
                else
                    candidate += 1;
            }

            return candidate;
        }

        /// <summary>
        /// Same order as CreateGroup: create the record, save it empty, then write all details.
        /// </summary>
        public void CreateProduct(Product product, bool isHandleExcludeApplication = true)
        {
            lock (threadLock)
            {
                if (FetchEqualRec(product.ClassID, product.ID) == ResultCode.OK)
                {
                    errorHandler.AddFatalError(new PException("The product to be created already exists"));
                }
                else
                {
                    if (!currentQbf.createRec(product.ClassID, product.ID))
                        errorHandler.AddFatalError(new PException("The product cannot be created"));

                    SaveRecord();
                    SaveProductDetails(product, isHandleExcludeApplication);
                }
            }
        }

        /// <summary>
        /// Returns OK when the record is deleted, FATAL when deletion fails, and WARNING when the
        /// element is null, has no id, or is not found.
        /// </summary>
        public ResultCode RemoveProduct(BaseElement groupOrProductOrVariant)
        {
            if (groupOrProductOrVariant != null && groupOrProductOrVariant.ID != null)
            {
                lock (threadLock)
                {
                    if (FetchEqualRec(groupOrProductOrVariant.ClassID, groupOrProductOrVariant.ID) == ResultCode.OK)
                    {
                        if (currentQbf.deleteRec(groupOrProductOrVariant.ClassID, groupOrProductOrVariant.ID))
                            return ResultCode.OK;

                        errorHandler.AddFatalError(new PException("Something went wrong when removing product."));
                        return ResultCode.FATAL;
                    }

                    errorHandler.AddWarning("The product to be removed was not found.");
                    return ResultCode.WARNING;
                }
            }
            else
                return ResultCode.WARNING;
        }

        /// <summary>
        /// Removes an entry (determined by the given ids) from database.
        /// </summary>
        /// <param name="classID">A class id of the entry to remove.</param>
        /// <param name="id">A string id of the entry to remove.</param>
        /// <returns>True if the entry was successfully removed, otherwise false.</returns>
        public bool RemoveEntry(uint classID, string id)
        {
            // A class id of 0 or an empty id is rejected without touching the file.
            if (classID > 0 && !string.IsNullOrEmpty(id))
            {
                lock (threadLock)
                {
                    return currentQbf.deleteRec(classID, id);
                }
            }

            return false;
        }

        public bool RemoveEntry(uint classID, long id)
        {
            lock (threadLock)
            {
                // The long id is cast to uint and passed to the deleteRec overload that takes a
                // numeric id. Unlike the string overload, this one does not check its arguments.
                return currentQbf.deleteRec(classID, (uint)id);
            }
        }

        public bool RemoveEntries(Dictionary<string, uint> entries)
        {
            // The &= keeps trying every entry after a failure; the result is true only when all
            // deletions succeed, so results true, false, true give false.
            bool returnValue = true;

            foreach (var entry in entries)
            {
                returnValue &= RemoveEntry(entry.Value, entry.Key);
            }

            return returnValue;
        }

        public bool RemoveEntries(IEnumerable<KeyValuePair<string, uint>> entries)
        {
            bool returnValue = true;

            foreach (var entry in entries)
            {
                returnValue &= RemoveEntry(entry.Value, entry.Key);
            }

            return returnValue;
        }

        public bool RemoveEntries(IEnumerable<KeyValuePair<long, uint>> entries)
        {
            bool returnValue = true;

            foreach (var entry in entries)
            {
                // Numeric group ids are converted to their stored string form by
                // Group.GetIdNumberAsString before deleting.
                returnValue &= RemoveEntry(entry.Value, Group.GetIdNumberAsString(entry.Key));
            }

            return returnValue;
        }

        /// <summary>
        /// Copies every record of databaseFrom into the current file, with its attachment when that
        /// is non-empty, and saves each one. Any failed copy, attachment write or save yields
        /// FATAL, but the loop goes on.
        /// </summary>
        public ResultCode CopyAllDataFrom(CQbaseFile databaseFrom)
        {
            ResultCode rVal = ResultCode.OK;

            lock (threadLock)
            {
                // The walk uses databaseFrom's own record cursor; currentQbf only receives
                // records.
                for (bool isAny = databaseFrom.fetchFirstRec(); isAny; isAny = databaseFrom.fetchNextRec())
                {
                    CQbRecord cqRecord = null;
                    MemoryStream attachment = null;

                    if (!databaseFrom.copyRecTo(ref cqRecord))
                    {
                        errorHandler.AddFatalError(new PException("Record copy failed."));
                    }

                    if (!currentQbf.copyRecFrom(cqRecord))
                    {
                        errorHandler.AddFatalError(new PException("Record copy failed."));
                        rVal = ResultCode.FATAL;
                    }

                    cqRecord.reset();

                    if (databaseFrom.getAttachment(ref attachment) && attachment.Length > 0)
                    {
                        if (!currentQbf.setAttachment(attachment))
                        {
                            errorHandler.AddFatalError(new PException("Setting attachment did not succeed."));
                            rVal = ResultCode.FATAL;
                        }
                    }

                    // SaveRecord reports a failed save as WARNING; here it is raised to FATAL.
                    if (SaveRecord() == ResultCode.WARNING)
                    {
                        rVal = ResultCode.FATAL;
                    }
                }
            }

            return rVal;
        }

        /// <summary>
        /// Copies only records that have a non-empty attachment. Before copying, each record is
        /// stamped with this class's Qmodel group number and today's date.
        /// </summary>
        public ResultCode CopyAttachmentsFrom(CQbaseFile databaseFrom, UInt32 qbaseClass, FanProduct.UserDeviceType userDeviceType, bool isBendSilencer)
        {
            ResultCode rVal = ResultCode.OK;
            bool isAttachmentWasCreated = false;

            lock (threadLock)
            {
                for (bool isAny = databaseFrom.fetchFirstRec(); isAny; isAny = databaseFrom.fetchNextRec())
                {
                    MemoryStream attachment = null;
                    CQbRecord cqRecord = null;

                    if (databaseFrom.getAttachment(ref attachment) && attachment.Length > 0)
                    {
                        // The group number and version are set on the source record before
                        // copyRecTo, so the copy carries them. For a bend silencer the second
                        // number is used when there is more than one; for example, a CFAN of
                        // unspecified device type gives 1171, 1172 and 1173, and a bend silencer
                        // takes 1172.
                        var groupNumbers = GetQModelGroup(qbaseClass, userDeviceType);
                        // NOTE: If its bend silencer, then should only take in the additional
                        // Qmodel with one added group number from GetQModelGroup() method.
                        if (isBendSilencer && groupNumbers.Count > 1)
                            databaseFrom.setShort((short) e.ProductAttributeName.QModelGroupNumber, groupNumbers[1]);
                        else
                            databaseFrom.setShort((short) e.ProductAttributeName.QModelGroupNumber, groupNumbers[0]);

                        // The version is today's date in yyyy-MM-dd form.
                        databaseFrom.setStr((short) e.ProductAttributeName.ProductVersion, DateTime.Today.ToString("yyyy-MM-dd"));

                        if (!databaseFrom.copyRecTo(ref cqRecord))
                        {
                            errorHandler.AddFatalError(new PException("Record copy failed."));
                            rVal = ResultCode.FATAL;
                        }

                        if (!currentQbf.copyRecFrom(cqRecord))
                        {
                            errorHandler.AddFatalError(new PException("Record copy failed."));
                            rVal = ResultCode.FATAL;
                        }

                        cqRecord.reset();

                        if (!currentQbf.setAttachment(attachment))
                        {
                            errorHandler.AddFatalError(new PException("Setting attachment did not succeed."));
                            rVal = ResultCode.FATAL;
                        }

                        if (SaveRecord() == ResultCode.WARNING)
                        {
                            rVal = ResultCode.FATAL;
                        }

                        isAttachmentWasCreated = true;
                    }
                }
            }

            // One extra save after the loop when at least one attachment was copied; it saves
            // whichever record is current at that point.
            if(isAttachmentWasCreated)
                SaveRecord();

            return rVal;
        }

        /// <summary>
        /// Adds to qmodelAttachments the ids of Qmodel records whose group number is one that
        /// GetQModelGroup gives for the class and device type. Old-format Qmodels, judged by the
        /// SMode stored inside their attachment, are skipped.
        /// </summary>
        public void ReadQmodelAttachments(List<string> qmodelAttachments, uint qbaseClass, FanProduct.UserDeviceType userDeviceType)
        {
            lock (threadLock)
            {
                currentQbf.resetFilters();

                bool recordIsFound = currentQbf.fetchFirstMember(ecid.Qmodel);
                uint type = ecid.Qmodel;

                List<short> number = GetQModelGroup(qbaseClass, userDeviceType);

                while (recordIsFound)
                {
                    // The class is read back from each record, and only Qmodel records are
                    // processed.
                    currentQbf.getClassId(ref type);

                    if (type == ecid.Qmodel)
                    {
                        string productId = null;
                        short groupNumber = 0;

                        currentQbf.getObjId(ref productId);

                        MemoryStream ms = null;
                        // Get3DGeometry moves to this Qmodel record and back to the record that
                        // was current, which here is the same Qmodel. The group number below is
                        // therefore read from it.
                        Get3DGeometry(productId, ref ms);

                        // The attachment is itself a Qbase stream; it is parsed into a temporary
                        // file object only to read the SMode of its Stream member.
                        var tempQbf = new CQbaseFile();
                        tempQbf.readStreamBuffer(ms);
                        tempQbf.fetchFirstMember(ecid.Stream);
                        int smode = 0;
                        tempQbf.getLong((short) e.ProductAttributeName.SMode, ref smode);
                        bool isOldQmodel = CommonUtils.IsOldQmodel(smode);

                        if (!isOldQmodel)
                        {
                            currentQbf.getShort((short)e.ProductAttributeName.QModelGroupNumber, ref groupNumber);
                            // Compares against up to three group numbers, the most GetQModelGroup
                            // returns. For example, a humidifier gives 1118 and 1119, so a record
                            // with 1119 matches the second check.
                            if (groupNumber == number[0])
                            {
                                qmodelAttachments.Add(productId);
                            }
                            else
                            {
                                if (number.Count > 1 && groupNumber == number[1])
                                {
                                    qmodelAttachments.Add(productId);
                                }
                                if (number.Count > 2 && groupNumber == number[2])
                                {
                                    qmodelAttachments.Add(productId);
                                }
                            }
                        }
                    }

                    recordIsFound = currentQbf.fetchNextMember();
                }
            }
        }

        /// <summary>
        /// Walks the records from the first one until an id contains "-PRODUCTINDEX-" or
        /// "-MAGIMRV-". Because the counter is tested after each advance, at most 1001 records are
        /// examined.
        /// </summary>
        public bool IsProjectQPD()
        {
            var isProject = false;
            int counter = 0;
            lock (threadLock)
            {
                currentQbf.resetFilters();
                bool isFound = currentQbf.fetchFirstRec();
                while (isFound)
                {
                    string productId = null;
                    currentQbf.getObjId(ref productId);

                    if (productId.Contains("-PRODUCTINDEX-") || productId.Contains("-MAGIMRV-"))
                    {
                        isProject = true;
                        break;
                    }

                    isFound = currentQbf.fetchNextRec();
                    counter++;

                    if (counter > 1000)
                        break;
                }
            }

            return isProject;
        }

        /// <summary>
        /// Rewrites the Qmodel group number of new-format Qmodels by range: 110–190 to 115, 305–390
        /// to 310, 1150–1151 to 1171, 1152–1153 to 1172 and 1155–1158 to 1173, which are values
        /// GetQModelGroup returns. The ranges do not overlap, so at most one rule applies per
        /// record, and a record already at 115 or 310 is rewritten with the same value.
        /// </summary>
        public void ReorderQmodelAttachmenGroups()
        {
            lock (threadLock)
            {
                currentQbf.resetFilters();

                bool recordIsFound = currentQbf.fetchFirstMember(ecid.Qmodel);
                uint type = ecid.Qmodel;

                while (recordIsFound)
                {
                    currentQbf.getClassId(ref type);

                    if (type == ecid.Qmodel)
                    {
                        string productId = null;
                        short number = 0;

                        currentQbf.getObjId(ref productId);

                        MemoryStream ms = null;
                        Get3DGeometry(productId, ref ms);

                        var tempQbf = new CQbaseFile();
                        tempQbf.readStreamBuffer(ms);
                        tempQbf.fetchFirstMember(ecid.Stream);
                        int smode = 0;
                        tempQbf.getLong((short)e.ProductAttributeName.SMode, ref smode);
                        bool isOldQmodel = CommonUtils.IsOldQmodel(smode);

                        if (!isOldQmodel)
                        {
                            currentQbf.getShort((short)e.ProductAttributeName.QModelGroupNumber, ref number);

                            if (number >= 110 && number <= 190)
                            {
                                var isNumber = (short)115;
                                currentQbf.setShort((short)e.ProductAttributeName.QModelGroupNumber, isNumber);
                                // saveRec is called directly, so the Manufacturer stamping done by
                                // SaveRecord does not happen here.
                                currentQbf.saveRec();
                            }
                            if (number >= 305 && number <= 390)
                            {
                                var isNumber = (short)310;
                                currentQbf.setShort((short)e.ProductAttributeName.QModelGroupNumber, isNumber);
                                currentQbf.saveRec();
                            }

                            if (number == 1150 || number == 1151)
                            {
                                var isNumber = (short)1171;
                                currentQbf.setShort((short)e.ProductAttributeName.QModelGroupNumber, isNumber);
                                currentQbf.saveRec();
                            }
                            if (number == 1152 || number == 1153)
                            {
                                var isNumber = (short)1172;
                                currentQbf.setShort((short)e.ProductAttributeName.QModelGroupNumber, isNumber);
                                currentQbf.saveRec();
                            }
                            if (number >= 1155 && number <= 1158)
                            {
                                var isNumber = (short)1173;
                                currentQbf.setShort((short)e.ProductAttributeName.QModelGroupNumber, isNumber);
                                currentQbf.saveRec();
                            }
                        }
                    }

                    recordIsFound = currentQbf.fetchNextMember();
                }
            }
        }

        /// <summary>
        /// Sets the group number of the Qmodel record whose id is modelId to the class's first
        /// group number, or to the second one for humidifiers at 90 degrees. Other Qmodel records
        /// are left alone.
        /// </summary>
        public void SetQmodelAttachmentGroupNumber(string modelId, uint qbaseClass, FanProduct.UserDeviceType userDeviceType, bool isAngle90Degrees)
        {
            uint classId = ecid.Qmodel;
            short newAttachmentGroupNumber;

            lock (threadLock)
            {
                currentQbf.resetFilters();

                bool recordIsFound = currentQbf.fetchFirstMember(ecid.Qmodel);

                // Index 1 exists for CHUMIDIFIERS, which GetQModelGroup maps to two numbers.
                if (qbaseClass == cid.CHUMIDIFIERS && isAngle90Degrees)
                    newAttachmentGroupNumber = GetQModelGroup(qbaseClass, userDeviceType)[1];
                else
                    newAttachmentGroupNumber = GetQModelGroup(qbaseClass, userDeviceType)[0];

                while (recordIsFound)
                {
                    currentQbf.getClassId(ref classId);

                    if (classId == ecid.Qmodel)
                    {
                        string productId = null;

                        currentQbf.getObjId(ref productId);

                        // The whole member list is walked, even after the match.
                        if (productId.Equals(modelId))
                        {
                            currentQbf.setShort((short)e.ProductAttributeName.QModelGroupNumber, newAttachmentGroupNumber);
                            currentQbf.saveRec();
                        }
                    }

                    recordIsFound = currentQbf.fetchNextMember();
                }
            }
        }

        /// <summary>
        /// Writes manufacturer into every record that passes the 1150 filter. rVal stays OK because
        /// failures go only to the error handler.
        /// </summary>
        public ResultCode UpdateManufacturer(string manufacturer)
        {
            ResultCode rVal = ResultCode.OK;
            lock (threadLock)
            {
                // Filters set earlier are reset first, so they do not combine with this one.
                currentQbf.resetFilters();

                if (!currentQbf.setFilter(1150, string.Empty, string.Empty))
                {
                    errorHandler.AddFatalError(new PException("The given filter was not acceptable"));
                }

                bool isAny = currentQbf.fetchFirstRec();

                while (isAny)
                {
                    if (!currentQbf.setStr((short)e.ProductAttributeName.Manufacturer, manufacturer))
                    {
                        errorHandler.AddFatalError(new PException("Setting Manufacturer attribute did not succeed"));
                    }
                    // SaveRecord writes the Manufacturer property over this value when that
                    // property is non-null and the record has attribute 1150.
                    SaveRecord();
                    isAny = currentQbf.fetchNextRec();
                }
            }
            return rVal;
        }

        /// <summary>
        /// Same as UpdateManufacturer, for the abbreviation.
        /// </summary>
        public ResultCode UpdateManufacturerABBR(string manufacturerABBR)
        {
            ResultCode rVal = ResultCode.OK;
            lock (threadLock)
            {
                currentQbf.resetFilters();

                if (!currentQbf.setFilter(1150, string.Empty, string.Empty))
                {
                    errorHandler.AddFatalError(new PException("The given filter was not acceptable"));
                }

                bool isAny = currentQbf.fetchFirstRec();

                while (isAny)
                {
                    if (!currentQbf.setStr((short)e.ProductAttributeName.ManufacturerABBR, manufacturerABBR))
                    {
                        errorHandler.AddFatalError(new PException("Setting ManufacturerABBR attribute did not succeed"));
                    }
                    // SaveRecord likewise writes the ManufacturerABBR property over this value
                    // when that property is non-null and the record has attribute 1150.
                    SaveRecord();
                    isAny = currentQbf.fetchNextRec();
                }
            }
            return rVal;
        }

        /// <summary>
        /// Sorts Qmodel ids into three sets: referenced and present (used), present but not
        /// referenced (unused), and referenced but absent (missing). References come from
        /// QModelObjID, x_LiftingAccessoryObjID and QModelFlow on every record. missingAttachments
        /// may be null, but the other two sets must not be.
        /// </summary>
        public void CheckQmodleAttachments(SortedSet<string> usedAttachments, SortedSet<string> unusedAttachments, SortedSet<string> missingAttachments)
        {
            List<string> allAttachments = new List<string>();

            lock (threadLock)
            {
                currentQbf.resetFilters();

                bool recordFound = currentQbf.fetchFirstMember(ecid.Qmodel);
                uint myClass = ecid.Qmodel;

                while (recordFound)
                {
                    currentQbf.getClassId(ref myClass);

                    if (myClass == ecid.Qmodel)
                    {
                        string id = null;
                        currentQbf.getObjId(ref id);
                        allAttachments.Add(id);
                    }

                    recordFound = currentQbf.fetchNextMember();
                }

                // This second pass walks every record, not only Qmodels, with no filter set.
                bool isFound = currentQbf.fetchFirstRec();
                string qmodelId = string.Empty;

                while (isFound)
                {
                    currentQbf.getStr((short)e.ProductAttributeName.QModelObjID, ref qmodelId);
                    if (qmodelId != null && !qmodelId.Equals(string.Empty))
                    {
                        if (allAttachments.FirstOrDefault(q => q.Equals(qmodelId)) != null)
                        {
                            usedAttachments.Add(qmodelId);
                        }
                        else
                        {
                            missingAttachments?.Add(qmodelId);
                        }
                    }

                    currentQbf.getStr((short)e.ProductAttributeName.x_LiftingAccessoryObjID, ref qmodelId);
                    if (qmodelId != null && !qmodelId.Equals(string.Empty))
                    {
                        if (allAttachments.FirstOrDefault(q => q.Equals(qmodelId)) != null)
                        {
                            usedAttachments.Add(qmodelId);
                        }
                        else
                        {
                            missingAttachments?.Add(qmodelId);
                        }
                    }

                    currentQbf.getStr((short)e.ProductAttributeName.QModelFlow, ref qmodelId);
                    if (qmodelId != null && !qmodelId.Equals(string.Empty))
                    {
                        if (allAttachments.FirstOrDefault(q => q.Equals(qmodelId)) != null)
                        {
                            usedAttachments.Add(qmodelId);
                        }
                        else
                        {
                            missingAttachments?.Add(qmodelId);
                        }
                    }

                    isFound = currentQbf.fetchNextRec();
                }

                // Unused ids are computed only after all references have been collected, so a
                // Qmodel counts as unused only when no record refers to it.
                foreach (var attachment in allAttachments)
                {
                    if (!usedAttachments.Contains(attachment))
                    {
                        unusedAttachments.Add(attachment);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes each Qmodel record whose id is in unusedAttachments, such as the set filled by
        /// CheckQmodleAttachments.
        /// </summary>
        public void RemoveUnusedAttachments(SortedSet<string> unusedAttachments)
        {
            lock (threadLock)
            {
                currentQbf.resetFilters();

                bool recordFound = currentQbf.fetchFirstMember(ecid.Qmodel);
                uint myClass = ecid.Qmodel;

                while (recordFound)
                {
                    currentQbf.getClassId(ref myClass);

                    if (myClass == ecid.Qmodel)
                    {
                        string id = null;
                        currentQbf.getObjId(ref id);
                        if (unusedAttachments.Contains(id))
                        {
                            currentQbf.deleteRec(myClass, id);
                        }
                    }

                    recordFound = currentQbf.fetchNextMember();
                }
            }
        }

        /// <summary>
        /// Returns false instead of throwing when any step of the purge raises an exception.
        /// </summary>
        public bool TryPurgeGroupsWithoutChildren()
        {
            try
            {
                return PurgeGroupsWithoutChildren();
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes the groups that FindGroupsWithoutChildren reports; the result is true only if
        /// every deletion succeeds.
        /// </summary>
        public bool PurgeGroupsWithoutChildren()
        {
            Dictionary<long, uint> emptyGroups = FindGroupsWithoutChildren();
            return RemoveEntries(emptyGroups);
        }

        public Dictionary<long, uint> FindGroupsWithoutChildren()
        {
            HashSet<long> _;
            HashSet<long> __;
            return FindGroupsWithoutChildren(out _, out __);
        }

        /// <summary>
        /// Finds groups that have neither subgroups nor products once empty subgroups are removed
        /// repeatedly. groupStates maps each group id to (owner group, subgroup count, product
        /// count). Owners that are not existing groups go to referencedUnexistingGroups, and groups
        /// that have both subgroups and products go to groupsWithSubGroupsAndProducts, measured
        /// before any pruning.
        /// </summary>
        public Dictionary<long, uint> FindGroupsWithoutChildren(
            out HashSet<long> referencedUnexistingGroups,
            out HashSet<long> groupsWithSubGroupsAndProducts)
        {
            currentQbf.resetFilters();

            // Group ids must parse as long, and ReadAllIDs throws on duplicate ids.
            var groupIds = ReadAllIDs(ecid.Group).ToList().ConvertAll(kvp => long.Parse(kvp.Key));
            var groupStates = new Dictionary<long, Tuple<long, int, int>>();

            foreach (long id in groupIds)
            {
                int owner = 0;
                // The owner is 0 when the group record or its QPDOwnerGroupID is missing, which
                // makes the group a top-level one for the pruning below.
                long ownerGroupId = (currentQbf.fetchEqualRec(ecid.Group, Group.GetIdNumberAsString(id))
                                && currentQbf.getLong((short)e.ProductAttributeName.QPDOwnerGroupID, ref owner)
                                    ? owner : 0);

                groupStates.Add(id, new Tuple<long, int, int>(ownerGroupId, 0, 0));
            }

            referencedUnexistingGroups = new HashSet<long>();

            // Every record of every known class that has an owner counts towards that owner: group
            // records as subgroups, all others as products.
            foreach (var classID in ecid.GetClassIDs())
            {
                bool isRecordFound = currentQbf.fetchFirstMember(classID);
                while (isRecordFound)
                {
                    int owner = 0;

                    if (currentQbf.getLong((short) e.ProductAttributeName.QPDOwnerGroupID, ref owner))
                    {
                        long _owner = owner;

                        if (groupStates.ContainsKey(_owner))
                        {
                            var currentState = groupStates[_owner];
                            if (classID == ecid.Group)
                                groupStates[_owner] = new Tuple<long, int, int>(currentState.Item1, currentState.Item2 + 1,
                                    currentState.Item3);
                            else
                                groupStates[_owner] = new Tuple<long, int, int>(currentState.Item1, currentState.Item2,
                                    currentState.Item3 + 1);
                        }
                        else
                        {
                            referencedUnexistingGroups.Add(_owner);
                        }
                    }

                    isRecordFound = currentQbf.fetchNextMember();
                }
            }
            
            groupsWithSubGroupsAndProducts = new HashSet<long>(groupStates.ToList()
                .Where(kvp => kvp.Value.Item2 > 0 && kvp.Value.Item3 > 0)
                .ToList().ConvertAll(kvp => kvp.Key));

            Dictionary<long, uint> emptyGroups = new Dictionary<long, uint>();

            bool newChanges = false;

            // Pruning repeats until a pass finds nothing new. Each pass works on a snapshot, so a
            // parent emptied by its child is found in the next pass. Example: A owns only B, and B
            // owns nothing. Pass 1 adds B and lowers A's subgroup count from 1 to 0, pass 2 adds
            // A, and pass 3 finds nothing and stops.
            do
            {
                newChanges = false;
                
                List<KeyValuePair<long, Tuple<long, int, int>>> groups = groupStates.ToList().Where(kvp => !emptyGroups.Keys.Contains(kvp.Key)).ToList();

                
                for (int i = 0; i < groups.Count; i++)
                {
                    var kvp = groups[i];

                    if (kvp.Value.Item2 <= 0 && kvp.Value.Item3 <= 0)
                    {
                        // An owner of 0, or one that is not a known group, has no count to lower.
                        if (kvp.Value.Item1 > 0 && groupStates.ContainsKey(kvp.Value.Item1))
                        {
                            var parentGroupState = groupStates[kvp.Value.Item1];
                            groupStates[kvp.Value.Item1] = new Tuple<long, int, int>(parentGroupState.Item1, parentGroupState.Item2 - 1, parentGroupState.Item3);
                        }

                        // The guard keeps Dictionary.Add from throwing, although the snapshot
                        // already leaves out groups that were found earlier.
                        if (!emptyGroups.ContainsKey(kvp.Key))
                            emptyGroups.Add(kvp.Key, ecid.Group);

                        newChanges = true;
                    }
                }
            } while (newChanges);

            return emptyGroups;
        }

        /// <summary>
        /// Returns false instead of throwing when the search or a deletion raises an exception.
        /// </summary>
        public bool TryPurgeVariantsWithoutParent()
        {
            try
            {
                return PurgeVariantsWithoutParent();
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool PurgeVariantsWithoutParent()
        {
            var variantIdsWithoutParent = FindVariantsWithoutParent();
            return variantIdsWithoutParent != null && RemoveEntries(variantIdsWithoutParent);
        }

        /// <summary>
        /// Returns ids of records in classes that have variants (CommonUtils.ClassesWithVariants)
        /// that are not a product, not listed as a child of a mode 2 product, and not matched by a
        /// wildcard id of a mode 1, 10 or 11 product.
        /// </summary>
        public List<KeyValuePair<string, uint>> FindVariantsWithoutParent()
        {
            int emptyCounter = 0;
            var allIds = ReadAllIDsIgnoreDuplicates();
            List<KeyValuePair<string, uint>> referencedVariantIds = new List<KeyValuePair<string, uint>>();
            List<KeyValuePair<string, uint>> productIds = new List<KeyValuePair<string, uint>>();
            List<KeyValuePair<string, uint>> productIdsTemplates = new List<KeyValuePair<string, uint>>();

            // ReadLightProducts() leaves out some products (see its SModeOne and manifold rules),
            // so the records of those products are not counted as products here.
            foreach (Product product in ReadLightProducts())
            {
                productIds.Add(new KeyValuePair<string, uint>(product.ID, product.ClassID));

                if (product.TryGetAttribute(eaid.eaidSizingMode_LOV_, out var modeAttribute)
                    && modeAttribute.IsValueSet)
                {
                    var mode = modeAttribute.GetValue<short>();

                    // Mode 0 adds nothing, and any mode not listed here is ignored as well.
                    switch (mode)
                    {
                        case 0:
                            { 
                                break;
                            }
                        case 1:
                        case 10:
                        case 11:
                            {
                                // Single mode

                                // Check if id contains wild card
                                if (product.ID.Contains('*'))
                                {
                                    // Escape codewords for using as a regex
                                    // https://stackoverflow.com/questions/1463714/how-to-escape-text-for-regular-expression-in-c-sharp
                                    // and replace as in (https://regex101.com/r/U5j3x2/2)
                                    var regex = Regex.Escape(product.ID).Replace("\\*", ".*");
                                    // For example, the id "AB*1" becomes the pattern "AB.*1".
                                    // Regex.IsMatch is not anchored, so an id containing a match
                                    // anywhere also counts; "XAB21" matches that pattern.
                                    productIdsTemplates.Add(new KeyValuePair<string, uint>(regex, product.ClassID));
                                }

                                break;
                            }
                        case 2:
                            {
                                // Multi version
                                // Check that child products exists

                                if (product.TryGetAttribute(1604,
                                        out var childIdsAttribute)
                                    && childIdsAttribute.IsValueSet)
                                {
                                    // Attribute 1604 holds the child ids. Null or empty entries
                                    // are not recorded.
                                    foreach (var childId in childIdsAttribute.GetValue<IEnumerable<string>>())
                                    {
                                        if(!string.IsNullOrEmpty(childId))
                                            referencedVariantIds.Add(new KeyValuePair<string, uint>(childId, product.ClassID));
                                        else
                                        {
                                            ++emptyCounter;
                                        }
                                    }
                                }

                                break;
                            }
                    }
                }
            }

            referencedVariantIds.RemoveAll(kvp => string.IsNullOrEmpty(kvp.Key));

            return allIds.Where(kvp => {
                // An id is reported only if its class has variants and none of the three checks
                // finds it; each check needs both the id and the class id to match.
                if (!CommonUtils.ClassesWithVariants.Contains(kvp.Value) ||
                    // Check if product with existing id was found
                    productIds.Exists(prodKvp => prodKvp.Key == kvp.Key && prodKvp.Value == kvp.Value) ||
                    // Check if variant with existing id was found
                    referencedVariantIds.Exists(varKvp => varKvp.Key == kvp.Key && varKvp.Value == kvp.Value) ||
                    // If ids include wild headers and this id matches referenced template
                    productIdsTemplates.Exists(template => kvp.Value == template.Value && 
                        Regex.IsMatch(kvp.Key, template.Key))
                )
                {
                    return false;
                }

                return true;

            }).ToList();
        }

        /// <summary>
        /// Returns true whenever PurgeUnusedQmodels completes, whatever it returns, and false when
        /// it throws.
        /// </summary>
        public bool TryPurgeUnusedQmodels()
        {
            try
            {
                PurgeUnusedQmodels();
                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }

        public bool PurgeUnusedQmodels()
        {
            Dictionary<string, uint> unusedQmodels = FindUnusedQmodels();
            return unusedQmodels != null && RemoveEntries(unusedQmodels);
        }

        public Dictionary<string, uint> FindUnusedQmodels()
        {
            Dictionary<string, uint> _;
            return FindUnusedQmodels(out _);
        }

        /// <summary>
        /// Unused ids are Qmodel ids that no record references through QModelObjID,
        /// x_LiftingAccessoryObjID or QModelFlow. missingAttachments receives referenced ids that
        /// have no Qmodel record, each with ecid.Qmodel as its value.
        /// </summary>
        public Dictionary<string, uint> FindUnusedQmodels(out Dictionary<string, uint> missingAttachments)
        {
            lock (threadLock)
            {
                // ReadAllIDs takes the lock again, which the same thread is allowed to do.
                Dictionary<string, uint> allIds = ReadAllIDs(ecid.Qmodel);
                missingAttachments = new Dictionary<string, uint>();

                Dictionary<string, uint> allReferencedQmodels = new Dictionary<string, uint>();
                Dictionary<string, uint> unusedIds = new Dictionary<string, uint>();
                
                currentQbf.resetFilters();

                bool isFound = currentQbf.fetchFirstRec();
                string qmodelId = string.Empty;

                while (isFound)
                {
                    currentQbf.getStr((short)e.ProductAttributeName.QModelObjID, ref qmodelId);
                    if (qmodelId != null && !qmodelId.Equals(string.Empty))
                    {
                        // Assigning through the indexer keeps an id that is referenced many times
                        // only once.
                        allReferencedQmodels[qmodelId] = ecid.Qmodel;
                    }

                    currentQbf.getStr((short)e.ProductAttributeName.x_LiftingAccessoryObjID, ref qmodelId);
                    if (qmodelId != null && !qmodelId.Equals(string.Empty))
                    {
                        allReferencedQmodels[qmodelId] = ecid.Qmodel;
                    }

                    currentQbf.getStr((short)e.ProductAttributeName.QModelFlow, ref qmodelId);
                    if (qmodelId != null && !qmodelId.Equals(string.Empty))
                    {
                        allReferencedQmodels[qmodelId] = ecid.Qmodel;
                    }

                    isFound = currentQbf.fetchNextRec();
                }

                foreach (var ids in allIds)
                {
                    if (!allReferencedQmodels.ContainsKey(ids.Key))
                    {
                        unusedIds[ids.Key] = ids.Value;
                    }
                }

                foreach (var referencedIds in allReferencedQmodels)
                {
                    if (!allIds.ContainsKey(referencedIds.Key))
                    {
                        missingAttachments[referencedIds.Key] = referencedIds.Value;
                    }
                }

                return unusedIds;
            }
        }

        /// <summary>
        /// Reads one attribute of record (classId, id) as the requested .NET type and returns null
        /// when the record, the type or the value is missing. Primitives, strings and enums are
        /// matched by CLR type name, arrays and IEnumerables by element type, and other classes are
        /// read as one struct. Anything else, such as DateTime or another non-primitive value type,
        /// throws NotSupportedException.
        /// </summary>
        public ProductAttribute GetProperty(uint classId, string id, short attrId, Type type)
        {
            lock (threadLock)
            {
                if (!currentQbf.fetchEqualRec(classId, id))
                    return null;

                if (type == null)
                    return null;
                
                bool isFound;
                ProductAttribute returnValue = new ProductAttribute()
                {
                    AttributeID = attrId,
                    AttributeName = eaid.GetMCName(attrId)
                };

                // Nested lock on the same object; the holding thread re-enters it rather than
                // waiting.
                lock (threadLock)
                {
                    if (type.IsPrimitive || type == typeof(string) || type.IsEnum)
                    {
                        // type is a primitive .Net type or string,
                        // or type is an enumeration
                        switch (type.Name)
                        {
                            // Enums reach this switch under their own type name, so they fall to
                            // the default case and the method returns null.
                            case "byte":
                            case "Byte":
                                byte bt = 0;
                                isFound = currentQbf.getByte(attrId, ref bt);
                                returnValue.SetValue(bt);
                                break;
                            case "short":
                            case "Int16":
                                short s = 0;
                                isFound = currentQbf.getShort(attrId, ref s);
                                returnValue.SetValue(s);
                                break;
                            case "int":
                            case "Int32":
                                int t1 = 0;
                                isFound = currentQbf.getLong(attrId, ref t1);
                                returnValue.SetValue(t1);
                                break;
                            case "long":
                            case "Int64":
                                int t2 = 0;
                                isFound = currentQbf.getLong(attrId, ref t2);
                                returnValue.SetValue((long)t2);
                                break;
                            // The short is reinterpreted by the cast; in an unchecked context, a
                            // stored -1 becomes 65535.
                            case "ushort":
                            case "UInt16":
                                short us = 0;
                                isFound = currentQbf.getShort(attrId, ref us);
                                returnValue.SetValue((ushort)us);
                                break;
                            // In an unchecked context, a stored -1 becomes 4294967295.
                            case "uint":
                            case "UInt32":
                                int t3 = 0;
                                isFound = currentQbf.getLong(attrId, ref t3);
                                returnValue.SetValue((uint)t3);
                                break;
                            case "ulong":
                            case "UInt64":
                                int t4 = 0;
                                isFound = currentQbf.getLong(attrId, ref t4);
                                returnValue.SetValue((ulong)t4);
                                break;
                            case "float":
                            case "Single":
                                float f = 0f;
                                isFound = currentQbf.getFloat(attrId, ref f);
                                returnValue.SetValue(f);
                                break;
                            case "double":
                            case "Double":
                                double d = 0;
                                isFound = currentQbf.getDouble(attrId, ref d);
                                returnValue.SetValue(d);
                                break;
                            case "decimal":
                            case "Decimal":
                                // Decimals are read as double and converted; the double-to-decimal
                                // conversion throws OverflowException for values outside decimal's
                                // range.
                                double dec = 0;
                                isFound = currentQbf.getDouble(attrId, ref dec);
                                returnValue.SetValue((decimal)dec);
                                break;
                            case "string":
                            case "String":
                                string str = null;
                                isFound = currentQbf.getStr(attrId, ref str) && str != null;
                                returnValue.SetValue(str);
                                break;
                            default:
                                isFound = false;
                                break;
                        }
                    }
                    else if (type.IsArray && type.HasElementType ||
                        !type.IsPrimitive && type != typeof(string) && !type.IsEnum &&
                        typeof(IEnumerable).IsAssignableFrom(type))
                    {
                        // type is an array type or IEnumerable
                        // type is not a primitive .Net type, or is not a string,
                        // and is not an enumeration, and IEnumerable is 
                        // assignable from type
                        Type elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments().FirstOrDefault();
                        // The element type comes from the array or from the first generic
                        // argument, so List<int> gives Int32. A non-generic IEnumerable gives null
                        // and falls to the default struct case.
                        switch (elementType?.Name)
                        {
                            // Character sequences are stored as one string and split into
                            // characters.
                            case "char":
                            case "Char":
                                string str = null;
                                isFound = currentQbf.getStr(attrId, ref str) && str != null;
                                if (str != null) returnValue.SetValue(str.ToCharArray());
                                else returnValue.SetValue<char[]>(null);
                                break;
                            case "byte":
                            case "Byte":
                                byte[] btList = null;
                                isFound = currentQbf.getByteArray(attrId, ref btList) && btList != null;
                                returnValue.SetValue(btList);
                                break;
                            case "short":
                            case "Int16":
                                short[] sL = null;
                                isFound = currentQbf.getShortArray(attrId, ref sL) && sL != null;
                                returnValue.SetValue(sL);
                                break;
                            case "int":
                            case "Int32":
                                int[] tL1 = null;
                                isFound = currentQbf.getLongArray(attrId, ref tL1) && tL1 != null;
                                returnValue.SetValue(tL1);
                                break;
                            case "long":
                            case "Int64":
                                int[] tL2 = null;
                                isFound = currentQbf.getLongArray(attrId, ref tL2) && tL2 != null;
                                // A null array is passed on as null, and isFound reports it as
                                // missing.
                                returnValue.SetValue(tL2 != null ? Array.ConvertAll(tL2, iv => (long)iv) : null);
                                break;
                            case "ushort":
                            case "UInt16":
                                // ushort elements are read through the 32-bit array getter and
                                // cast one by one.
                                int[] usL = null;
                                isFound = currentQbf.getLongArray(attrId, ref usL) && usL != null;
                                returnValue.SetValue(usL != null ? Array.ConvertAll(usL, iv => (ushort)iv) : null);
                                break;
                            case "uint":
                            case "UInt32":
                                int[] uiL = null;
                                isFound = currentQbf.getLongArray(attrId, ref uiL) && uiL != null;
                                returnValue.SetValue(uiL != null ? Array.ConvertAll(uiL, iv => (uint)iv) : null);
                                break;
                            case "ulong":
                            case "UInt64":
                                int[] ulL = null;
                                isFound = currentQbf.getLongArray(attrId, ref ulL) && ulL != null;
                                returnValue.SetValue(ulL != null ? Array.ConvertAll(ulL, ulv => (ulong)ulv) : null);
                                break;
                            case "float":
                            case "Single":
                                float[] fL = null;
                                isFound = currentQbf.getFloatArray(attrId, ref fL) && fL != null;
                                returnValue.SetValue(fL);
                                break;
                            case "double":
                            case "Double":
                                double[] dL = null;
                                isFound = currentQbf.getDoubleArray(attrId, ref dL) && dL != null;
                                returnValue.SetValue(dL);
                                break;
                            case "decimal":
                            case "Decimal":
                                double[] decL = null;
                                isFound = currentQbf.getDoubleArray(attrId, ref decL) && decL != null;
                                returnValue.SetValue(decL != null ? Array.ConvertAll(decL, dv => (decimal)dv) : null);
                                break;
                            case "string":
                            case "String":
                                string[] strL = null;
                                isFound = currentQbf.getStrArray(attrId, ref strL) && strL != null;
                                returnValue.SetValue(strL);
                                break;
                            case "object":
                            case "Object":
                            default:
                                // The struct type comes from eaid for this attribute id; the
                                // requested type is only passed on to SetValue.
                                Type structType = eaid.TryGetComplexTypeForAttribute(attrId, false);
                                Array structArray = currentQbf.getStructArray(attrId, structType);
                                isFound = structArray != null;
                                returnValue.SetValue(structArray, type);
                                break;
                        }
                    }
                    else if (type.IsClass && !(type.IsPrimitive || type == typeof(string) || type.IsEnum) &&
                             !typeof(IEnumerable).IsAssignableFrom(type))
                    {
                        // Classes that are not IEnumerable are read as a single struct of the
                        // requested type.
                        object structValue = currentQbf.getStruct(attrId, type);
                        isFound = structValue != null;
                        returnValue.SetValue(structValue, type);
                    }
                    else
                        throw new NotSupportedException(string.Format("Type {0} is not supported.", type.Name));
                }

                // Every branch that reaches this line has set isFound; the unsupported case throws
                // before getting here.
                if (!isFound) returnValue = null;

                return returnValue;
            }
        }

        public void CompressDatabase()
        {
        }

        /// <summary>
        /// Groups by class id the products whose QModelObjID equals qmodelName, reading each as a
        /// light product. A product whose record cannot be read is left out.
        /// </summary>
        public Dictionary<uint, List<Product>> GetAllProductsWithGivenQmodel(string qmodelName)
        {
            Dictionary<uint, List<Product>> returnValue = new Dictionary<uint, List<Product>>();

            lock (threadLock)
            {
                currentQbf.resetFilters();

                if (!currentQbf.setFilter(1150, string.Empty, string.Empty))
                {
                    errorHandler.AddFatalError(new PException("The given filter was not acceptable"));
                }

                bool isAny = currentQbf.fetchFirstRec();
                string qmodelId = string.Empty;

                while (isAny)
                {
                    currentQbf.getStr((short)e.ProductAttributeName.QModelObjID, ref qmodelId);
                    if (qmodelId != null && qmodelId.Equals(qmodelName))
                    {
                        uint classId = 0;
                        if (currentQbf.getClassId(ref classId))
                        {
                            string productId = string.Empty;
                            if (currentQbf.getObjId(ref productId))
                            {
                                ProductFactory factory = new ProductFactory();
                                Product product = factory.GetProductLightTemplate(classId);
                                ResultCode rCode;
                                lock(threadLock)
                                {
                                    // ReadBaseElement fetches the same record again by class and
                                    // id before reading it.
                                    rCode = ReadBaseElement(classId, productId, product);
                                }
                                if (rCode == ResultCode.OK)
                                {
                                    List<Product> value;
                                    if (returnValue.TryGetValue(classId, out value))
                                    {
                                        value.Add(product);
                                    }
                                    else
                                    {
                                        returnValue.Add(classId, new List<Product>() { product });
                                    }
                                }
                            }
                        }
                    }
                    isAny = currentQbf.fetchNextRec();
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Creates the record when it is missing, stores the stream as its attachment, stamps
        /// today's date as ProductVersion, and saves. Only a failed create returns early, with
        /// WARNING; a failed attachment write is reported and the save still runs.
        /// </summary>
        public ResultCode SetAttachment(uint attachmentRecClass, string attachmentRecId, MemoryStream ms)
        {
            ResultCode rVal;
            lock (threadLock)
            {
                if (FetchEqualRec(attachmentRecClass, attachmentRecId) != ResultCode.OK)
                {
                    if (!currentQbf.createRec(attachmentRecClass, attachmentRecId))
                    {
                        errorHandler.AddError(new PException("Cannot add attachment to the database."));
                        return ResultCode.WARNING;
                    }
                }

                if (!currentQbf.setAttachment(ms))
                {
                    errorHandler.AddError(new PException("Cannot set attachment to the database."));
                }

                currentQbf.setStr((short)e.ProductAttributeName.ProductVersion, DateTime.Today.ToString("yyyy-MM-dd"));

                rVal = SaveRecord();
            }

            return rVal;
        }

        /// <summary>
        /// Saves the current record. Before that, the Manufacturer and ManufacturerABBR properties,
        /// when non-null, are written into a record that has attribute 1150. A failed save returns
        /// WARNING, which callers such as CopyAllDataFrom raise to FATAL.
        /// </summary>
        public ResultCode SaveRecord()
        {
            short[] tmpManufacturer = null;
            ResultCode rVal = ResultCode.OK;

            lock (threadLock)
            {
                // Reading the short array only tests whether attribute 1150 exists; its content is
                // not used.
                bool productWasFound = currentQbf.getShortArray(1150, ref tmpManufacturer);
                if (productWasFound && Manufacturer != null && !currentQbf.setStr((short)e.ProductAttributeName.Manufacturer, Manufacturer))
                {
                    errorHandler.AddFatalError(new PException("Setting Manufacturer attribute did not succeed"));
                }
                if (productWasFound && ManufacturerABBR != null && !currentQbf.setStr((short)e.ProductAttributeName.ManufacturerABBR, ManufacturerABBR))
                {
                    errorHandler.AddFatalError(new PException("Setting ManufacturerABBR attribute did not succeed"));
                }

                if (!currentQbf.saveRec())
                {
                    errorHandler.AddFatalError(new PException("Cannot save current product to the database"));
                    rVal = ResultCode.WARNING;
                }
            }

            return rVal;
        }

        /// <summary>
        /// Reads the group whose id is groupId.ToString() into group; returns true when the record
        /// was found.
        /// </summary>
        public bool ReadGroup(long groupId, Group group)
        {
            lock (threadLock)
            {
                return ReadGroup(ecid.Group, groupId.ToString(), group);
            }
        }

        public bool ReadGroup(string groupId, Group group)
        {
            lock (threadLock)
            {
                return ReadGroup(ecid.Group, groupId, group);
            }
        }

        /// <summary>
        /// All ReadGroup overloads end here; the result is true only when ReadBaseElement returns
        /// OK.
        /// </summary>
        public bool ReadGroup(uint classId, string groupId, Group group)
        {
            lock (threadLock)
            {
                return ReadBaseElement(classId, groupId, group) == ResultCode.OK;
            }
        }

        public bool ReadQmodel(uint classId, string qmodelId, Qmodel qmodel)
        {
            lock (threadLock)
            {
                return ReadBaseElement(classId, qmodelId, qmodel) == ResultCode.OK;
            }
        }


        /// <summary>
        /// Collects each distinct QPDOwnerGroupID value over all records of the known classes,
        /// groups included.
        /// </summary>
        public ISet<long> ReadAllQpdOwnerGroupIDAttributes()
        {
            currentQbf.resetFilters();

            var classIDs = ecid.GetClassIDs();

            ISet<long> _set = new HashSet<long>();

            foreach (var classId in classIDs)
            {
                bool isRecordFound = currentQbf.fetchFirstMember(classId);
                while (isRecordFound)
                {
                    int owner = 0;

                    if (currentQbf.getLong((short)e.ProductAttributeName.QPDOwnerGroupID, ref owner))
                    {
                        _set.Add(owner);
                    }

                    isRecordFound = currentQbf.fetchNextMember();
                }
            }

            return _set;
        }

        /// <summary>
        /// Returns the product's group followed by its ancestors, up to the first group whose
        /// ParentGroupIDNumber is 0 or less. A GroupId of 0 or 99999998 gives an empty list.
        /// </summary>
        public List<Group> ReadGroupChainOfProduct(Product product)
        {
            GroupFactory groupFactory = new GroupFactory();
            List<Group> returnGroups = new List<Group>();
            var sourceGroup = groupFactory.GetGroupTemplate();
            sourceGroup.ClassID = ecid.Group;
            if (product.GroupId != 0 && product.GroupId != 99999998)
            {
                sourceGroup.IDNumber = product.GroupId;
                ReadGroup(ecid.Group, sourceGroup.ID, sourceGroup);
                long parentGroupId = sourceGroup.ParentGroupIDNumber;
                returnGroups.Add(sourceGroup);

                while (parentGroupId > 0)
                {
                    var group = groupFactory.GetGroupTemplate();
                    group.ClassID = ecid.Group;
                    group.IDNumber = parentGroupId;
                    ReadGroup(ecid.Group, group.ID, group);
                    parentGroupId = group.ParentGroupIDNumber;
                    returnGroups.Add(group);
                }
            }
            return returnGroups;
        }

        /// <summary>
        /// Builds a tree under a new root group numbered 99999999. Its children are the top-level
        /// groups (parent 0) sorted by description in the chosen language, with group 99999998
        /// moved to the end, and products of the given classes are attached to groups that have no
        /// subgroups. With a search filter, only matching groups, their ancestors and their
        /// descendants are kept.
        /// </summary>
        public Group ReadGroupTree(List<uint> classList, string descriptionLanguage, string searchFilter)
        {
            List<Product> allProducts = new List<Product>();
            foreach (var classId in classList)
            {
                var products = ReadLightProducts(classId);
                var productList = products as Product[] ?? products.ToArray();
                if (productList.Any())
                {
                    foreach (var product in productList)
                    {
                        allProducts.Add(product);
                    }
                }
            }

            List<Group> allGroups = new List<Group>();
            GroupFactory groupFactory = new GroupFactory();

            // Groups are read in id string order; that order matters only for taking the language
            // index from the first group.
            foreach (var keyValuePair in ReadAllIDs(ecid.Group).OrderBy(kvp => kvp.Key))
            {
                var group = groupFactory.GetGroupTemplate();
                group.ClassID = ecid.Group;
                ReadGroup(ecid.Group, keyValuePair.Key, group);
                allGroups.Add(group);
            }

            List<Group> topGroups = allGroups.FindAll(g => g.ParentGroupIDNumber == 0);

            // Get Not Assigned group from the collected list and remove that from topGroups
            Group notAssignedGroup = topGroups.Find(g => g.IDNumber == 99999998);
            topGroups.Remove(notAssignedGroup);

            // The language index found in the first group is used for every group, so all groups
            // must list their descriptions in the same language order.
            int descriptionLanguageIndex = 0;
            if (allGroups.Count > 0)
            {
                Group group = allGroups[0];
                descriptionLanguageIndex =
                    group.LocalizedDescriptions.FindIndex(l => l.Language.Equals(descriptionLanguage));
            }

            if (!string.IsNullOrEmpty(searchFilter))
            {
                var groupFilteredList = allGroups.FindAll(g =>
                    CommonUtils.Contains(g.LocalizedDescriptions[descriptionLanguageIndex].Description, searchFilter,
                        StringComparison.OrdinalIgnoreCase));
                List<Group> connectedGroups = new List<Group>();
                foreach (var group in groupFilteredList)
                {
                    // IsMarked stops a match that was already reached as another match's ancestor
                    // or descendant from being expanded again.
                    if (!group.IsMarked)
                    {
                        group.IsMarked = true;
                        connectedGroups.Add(group);
                        GetParentGroupChain(group, allGroups, connectedGroups);
                        connectedGroups.AddRange(CollectConnectedSubGroups(group, allGroups));
                    }
                }

                allGroups = connectedGroups;
                // Top groups are recomputed from the kept groups only.
                topGroups = allGroups.FindAll(g => g.ParentGroupIDNumber == 0);
            }

            List<Group> listSortOrderByDescription = topGroups.OrderBy(g => g.LocalizedDescriptions[descriptionLanguageIndex].Description).ToList();
            if (notAssignedGroup != null)
            {
                listSortOrderByDescription.Add(notAssignedGroup);
            }

            Group parentGroup = groupFactory.GetGroupTemplate();
            parentGroup.IDNumber = 99999999;
            parentGroup.SubGroups = listSortOrderByDescription;

            foreach (Group group in listSortOrderByDescription)
            {
                AddSubGroups(group, allGroups, allProducts, descriptionLanguageIndex);
            }

            return parentGroup;
        }

        /// <summary>
        /// Returns every descendant of startingGroup, depth first. As a side effect, it sets
        /// SubGroups and IsMarked on them (see CollectSubGroups).
        /// </summary>
        public List<Group> CollectConnectedSubGroups(Group startingGroup, List<Group> ownerGroups)
        {
            List<Group> connectedGroups = new List<Group>();
            CollectSubGroups(startingGroup, ownerGroups, connectedGroups);
            return connectedGroups;
        }

        /// <summary>
        /// Reads a product with its variants in light form and then re-reads the first variant in
        /// full. ReadProduct does the same but reads every variant as fullRead asks and has a
        /// shorter class list for the fallback.
        /// </summary>
        public bool ReadProductWithLightVariants(uint classId, string productId, Product product, bool fullRead)
        {
            // The full template's missing attributes are added first so that ReadBaseElement fills
            // those too.
            ConvertLightProductToFullProduct(product);
            VariantFactory variantFactory = new VariantFactory();
            ResultCode result;
            List<string> idList = new List<string>();

            lock (threadLock)
            {
                result = ReadBaseElement(classId, productId, product);

                if (result != ResultCode.OK)
                    return false;
            }

            if (fullRead)
            {
                product.ProductUpdateAfterRead(classId, this, true);
            }

            // idList stays the empty list when the attribute is absent, so the class fallback
            // below runs only when the attribute exists but holds null.
            if (product.TryGetAttribute(nameof(e.ProductAttributeName.VariantProductIds), out var productAttribute))
                idList = productAttribute.GetValue<List<string>>();

            product.Variants.Clear();
            if (idList != null)
            {
                List<string> updatedVariantCodeList = new List<string>();

                // Ids whose record cannot be read are dropped, and the attribute is rewritten with
                // the rest; [A, B, C] with B missing becomes [A, C].
                idList.ForEach(delegate(string ID)
                {
                    Variant variant = variantFactory.GetVariantLightTemplate(classId, product);
                    if (ReadLightVariant(classId, ID, variant))
                    {
                        product.Variants.Add(variant);
                        updatedVariantCodeList.Add(variant.ID);
                    }
                });

                if (productAttribute != null)
                    productAttribute.SetValue<List<string>>(updatedVariantCodeList);
            }
            else if (classId == cid.CHUMIDIFIERS || classId == cid.CHEATINGCOILS || classId == cid.CHEAT_PUMPS || classId == cid.CCOOLINGCOILS ||
                     classId == cid.CSLOT_DIFFUSERS || classId == cid.CDIFFUSERS || classId == cid.CGRILLES || classId == cid.COUTLETS ||
                     classId == cid.CPIPESERIESANDFITTINGS_6243408 || classId == cid.CPIPESERIESANDFITTINGS_6242896 || classId == cid.CPIPESERIESANDFITTINGS || classId == cid.CPIPESERIESANDFITTINGS_6244944 ||
                     classId == cid.CPIPESERIESANDFITTINGS_6246224 || classId == cid.CPIPESERIESANDFITTINGS_6246480 || classId == cid.CPIPESERIESANDFITTINGS_6246992 || classId == cid.CPIPESERIESANDFITTINGS_6247504 ||
                     classId == cid.CPIPESERIESANDFITTINGS_6248528 || classId == cid.CPIPESERIESANDFITTINGS_6243411 || classId == cid.CPIPESERIESANDFITTINGS_6242899 || classId == cid.CPIPESERIESANDFITTINGS_6244947 ||
                     classId == cid.CPIPESERIESANDFITTINGS_6246483 || classId == cid.CPIPESERIESANDFITTINGS_6246995 || classId == cid.CPIPESERIESANDFITTINGS_6247507 || classId == cid.CPIPESERIESANDFITTINGS_6248531 ||
                     classId == cid.CPIPESERIESANDFITTINGS_6246227 || classId == cid.CPIPESERIESANDFITTINGS_6245971 || classId == cid.CPIPESERIESANDFITTINGS_6248787 || classId == cid.CPIPESERIESANDFITTINGS_6245968 ||
                     classId == cid.CPIPESERIESANDFITTINGS_6248784 || classId == cid.CCIRCULAR_DUCT_ELBOWS || classId == cid.CCIRCULAR_DUCT_TEES_TAPS_JOINTS || classId == cid.CDUCT_BRANCHES ||
                     classId == cid.CDUCT_TRANSITIONS || classId == cid.CDUCT_BENDS_NON_CIRCULAR || classId == cid.CDUCT_NECK_RINGS || classId == cid.CDUCTS ||
                     classId == cid.CSLOTTED_DUCTS || classId == cid.CTAKEOFF_FITTINGS || classId == cid.CDUCT_DAMPERS || classId == cid.CCABLE_ELBOW ||
                     classId == cid.CD_WAY_JUNCTION || classId == cid.CX_WAY_JUNCTION || classId == cid.CEXTERNAL_CONNECTOR || classId == cid.CCABLE_GULLY ||
                     classId == cid.CREDUCING_CONNECTOR || classId == cid.CRIGHT_HAND_CONNECTOR || classId == cid.CD_WAY_JUNCTION_5521987 || classId == cid.CEXTERNAL_WIDTH_CONNECTOR ||
                     classId == cid.CCONDUIT_FITTING_90_BEND || classId == cid.CVERTICAL_BEND_CONNECTOR || classId == cid.CINTERNAL_WIDTH_CONNECTOR || classId == cid.CX_WAY_JUNCTION_5526339)
            {
                // For these classes, the product's own record is read as its single variant.
                Variant variant = variantFactory.GetVariantTemplate(classId, product);
                ReadVariant(classId, product.ID, variant, fullRead);
                product.Variants.Add(variant);
            }

            if (fullRead)
            {
                product.IsQmodelChanged = product.IsQmodelParamsChanged();
            }

            // The first variant is re-read with fullRead true, so VariantUpdateAfterRead runs for
            // it even when fullRead is false.
            if (idList != null && product.Variants.Count > 0)
            {
                Variant v = variantFactory.GetVariantTemplate(classId, product);
                ReadVariant(classId, product.Variants[0].ID, v, true);
                product.Variants[0] = v;
            }
            return (result == ResultCode.OK);
        }

        /// <summary>
        /// Same flow as ReadProductWithLightVariants, except that each variant is read with the
        /// caller's fullRead and the first one is not re-read.
        /// </summary>
        public bool ReadProduct(uint classId, string productId, Product product, bool fullRead)
        {
            ConvertLightProductToFullProduct(product);
            VariantFactory variantFactory = new VariantFactory();
            ResultCode result;
            List<string> idList = new List<string>();

            lock (threadLock)
            {
                result = ReadBaseElement(classId, productId, product);

                if (result != ResultCode.OK)
                    return false;
            }

            if (fullRead)
            {
                product.ProductUpdateAfterRead(classId, this, true);
            }

            if (product.TryGetAttribute(nameof(e.ProductAttributeName.VariantProductIds), out var productAttribute))
                idList = productAttribute.GetValue<List<string>>();

            product.Variants.Clear();
            // As in ReadProductWithLightVariants, the class fallback below runs only when the
            // attribute exists but holds null.
            if (idList != null)
            {
                List<string> updatedVariantCodeList = new List<string>();

                idList.ForEach(delegate(string ID)
                {
                    Variant variant = variantFactory.GetVariantTemplate(classId, product);
                    if (ReadVariant(classId, ID, variant, fullRead))
                    {
                        product.Variants.Add(variant);
                        updatedVariantCodeList.Add(variant.ID);
                    }
                });

                if (productAttribute != null)  
                    productAttribute.SetValue<List<string>>(updatedVariantCodeList);
            }
            else if (classId == cid.CFAN ||
                     classId == cid.CHUMIDIFIERS ||
                     classId == cid.CHEATINGCOILS ||
                     classId == cid.CHEAT_PUMPS ||
                     classId == cid.CCOOLINGCOILS ||
                     classId == cid.CSLOT_DIFFUSERS ||
                     classId == cid.CDIFFUSERS ||
                     classId == cid.CGRILLES ||
                     classId == cid.COUTLETS
            )
            {
                Variant variant = variantFactory.GetVariantTemplate(classId, product);
                ReadVariant(classId, product.ID, variant, fullRead);
                product.Variants.Add(variant);
            }

            if (fullRead)
            {
                product.IsQmodelChanged = product.IsQmodelParamsChanged();
            }
            return (result == ResultCode.OK);
        }

        /// <summary>
        /// Import data from XML file to an existing database
        /// </summary>
        /// <returns>
        /// Returns -1 if filename was empty and the file didn't exists
        /// Returns 1 if the list of products is empty
        /// Otherwise returns 0.
        /// </returns>
        public int ImportXml(out List<Product> products, string fileName)
        {
            int returnValue = 0;
            products = new List<Product>();

            if (fileName == string.Empty || !File.Exists(fileName))
                return -1;

            // A null or empty result from DeserializeFromXML returns 1.
            CXmlSerializer.DeserializeFromXML(out products, fileName);
            if (products == null || products.Count == 0)
                returnValue = 1;

            return returnValue;
        }

        /// <summary>
        /// Returns -1 for an empty name. Otherwise it deletes any existing file and serializes,
        /// returning 1 after writing when the list is null or empty.
        /// </summary>
        public int ExportXml(List<Product> products, string fileName)
        {
            int returnValue = 0;

            if (fileName == string.Empty)
                return -1;

            if (File.Exists(fileName))
                File.Delete(fileName);

            if (products == null || products.Count == 0)
                returnValue = 1;

            CXmlSerializer.SerializeToXML(products, fileName);
            return returnValue;
        }

        /// <summary>
        /// Replaces the character at charindex, or appends changechar when charindex equals the
        /// length. For example, ("abcd", 1, 'X') gives "aXcd" and ("abc", 3, '\0') gives "abc\0".
        /// charindex must lie between 0 and the length, or Substring throws.
        /// </summary>
        internal static string ChangeCharacter(string sourcestring, int charindex, char changechar)
        {
            return (((charindex > 0) ? sourcestring.Substring(0, charindex) : String.Empty) + changechar + ((charindex < sourcestring.Length - 1) ? sourcestring.Substring(charindex + 1) : String.Empty));
        }

        /// <summary>
        /// Inverse of HeadSzToPw: subtracts the offset from each of the first eight shorts. The
        /// char buffer has ten slots, but only the first eight are kept, so pw must hold at least
        /// eight values.
        /// </summary>
        static private void HeadPwToSz(short[] pw, ref string sz)
        {
            int i;
            Char[] szOut = new Char[10];

            for (i = 0; i < 8; i++)
            {
                szOut[i] = (char)(pw[i] - headPwOffset[i]);
            }
            string temp = new string(szOut);
            sz = temp.Substring(0, 8);
        }

        /// <summary>
        /// Pads sz with NULs to nine characters through ChangeCharacter, then stores the first
        /// eight, each plus its offset. For example, "abc" is padded with six NULs, and characters
        /// after the eighth of a longer password are dropped.
        /// </summary>
        static private void HeadSzToPw(string sz, short[] pw)
        {
            if (sz == null) return;
            int i;
            string temp = new string(new char[100]);
            temp = sz;
            i = temp.Length;
            for (; i <= 8; i++)
            {
                temp = ChangeCharacter(temp, i, '\0');
            }

            for (i = 0; i < 8; i++)
            {
                pw[i] = (short)(temp[i] + headPwOffset[i]);
            }
        }

        /// <summary>
        /// Turns fetchEqualRec into OK or WARNING; on success the record becomes current.
        /// </summary>
        private ResultCode FetchEqualRec(uint classId, string recordId)
        {
            ResultCode result = ResultCode.OK;

            lock (threadLock)
            {
                if (!currentQbf.fetchEqualRec(classId, recordId))
                {
                    result = ResultCode.WARNING;
                }
            }

            return result;
        }

        /// <summary>
        /// Writes only the named attributes of element, removing those without a value, and then
        /// saves once. Each name must be a key of element.Attributes.
        /// </summary>
        public void SaveAttribute(BaseElement element, List<string> attributes)
        {
            if (FetchEqualRec(element.ClassID, element.ID) == ResultCode.OK)
            {
                foreach (var attributeName in attributes)
                {
                    var attribute = element.Attributes[attributeName];
                    if (attribute.IsValueSet)
                    {
                        BaseElementSaveDictionary[attribute.Type](attribute);
                    }
                    else
                    {
                        RemoveAttribute(attribute);
                    }
                }
                SaveRecord();
            }
        }

        /// <summary>
        /// For each variant whose record is found, copies every set attribute value into the
        /// in-memory variant and writes it to the variant's record; unset attributes are removed
        /// from the record. Variants without a record are skipped.
        /// </summary>
        public void SetAllVariantsToSameAttributeValue(Product product, List<ProductAttribute> attributes)
        {
            foreach (var observedVariant in product.Variants)
            {
                if (FetchEqualRec(observedVariant.ClassID, observedVariant.ID) == ResultCode.OK)
                {
                    foreach (var attribute in attributes)
                    {
                        if (attribute.IsValueSet)
                        {
                            observedVariant.Attributes[attribute.AttributeName].SetValue(attribute.Value, attribute.Type);
                            BaseElementSaveDictionary[attribute.Type](attribute);
                        }
                        else
                        {
                            RemoveAttribute(attribute);
                        }
                    }
                    SaveRecord();
                }
            }
        }

        /// <summary>
        /// Stamps today's date (yyyy-MM-dd) into ProductVersion when the product has that
        /// attribute, then writes just that attribute.
        /// </summary>
        public void UpdateVersionId(Product product)
        {
            if (product.TryGetAttribute(nameof(e.ProductAttributeName.ProductVersion), out var versionAttribute))
                versionAttribute.SetValue<string>(DateTime.Today.ToString("yyyy-MM-dd"));
            
            SaveAttribute(product, new List<string>() {nameof(e.ProductAttributeName.ProductVersion)});
        }

        /// <summary>
        /// Adds the attributes that the full template has and the product lacks, and existing
        /// attributes keep their values. Descriptions and web links are replaced by the template's,
        /// which the next ReadBaseElement fills.
        /// </summary>
        private void ConvertLightProductToFullProduct(Product product)
        {
            var factory = new ProductFactory();
            var fullProduct = factory.GetProductTemplate(product.ClassID);

            fullProduct.Attributes.Keys.Except(product.Attributes.Keys).ToList().ForEach(delegate (string key)
            {
                product.Attributes.Add(key, fullProduct.Attributes[key]);
            });

            product.MarketAreaWebLinks = fullProduct.MarketAreaWebLinks;
            product.LocalizedDescriptions = fullProduct.LocalizedDescriptions;
        }

        /// <summary>
        /// With fullRead, VariantUpdateAfterRead runs after the record is read.
        /// </summary>
        public bool ReadVariant(uint classId, string productId, Variant variant, bool fullRead)
        {
            lock (threadLock)
            {
                if (ReadBaseElement(classId, productId, variant) != ResultCode.OK)
                    return false;

                if (fullRead)
                {
                    variant.VariantUpdateAfterRead();
                }

                return true;
            }
        }

        public bool ReadLightVariant(uint classId, string productId, Variant variant)
        {
            lock (threadLock)
            {
                if (ReadBaseElement(classId, productId, variant) != ResultCode.OK)
                {
                    return false;
                }
            }
            return true;
        }

        
        /// <summary>
        /// Depth-first removal of a group subtree. Products of every group in the tree are moved to
        /// group 99999998 first, so no product is left pointing at a deleted group.
        /// </summary>
        public void RemoveGroupTree(Group parentGroup, List<uint> classList)
        {
            {
                // Products of this group in every listed class are moved first, so none is left
                // pointing at a removed group.
                List<Product> products = new List<Product>();
                foreach (var classId in classList)
                {
                    var classDatabaseGroupProducts = ReadClassDatabaseGroupProducts(classId, parentGroup.IDNumber);
                    var productList = classDatabaseGroupProducts as Product[] ?? classDatabaseGroupProducts.ToArray();
                    if (productList.Any())
                    {
                        foreach (var product in productList)
                        {
                            products.Add(product);
                        }
                    }
                }

                MoveProductsToGroup(products, 99999998);
            }

            // Subgroups are handled recursively before this group's own record is removed.
            foreach (var group in parentGroup.SubGroups)
            {
                RemoveGroupTree(group, classList);
                RemoveEntry(group.ClassID, group.ID);
            }

            RemoveEntry(parentGroup.ClassID, parentGroup.ID);
        }

        /// <summary>
        /// A groupId of 0 clears the owner attribute, and products without QPDOwnerGroupID are
        /// skipped. Each product is saved without variant sorting or exclude handling.
        /// </summary>
        public void MoveProductsToGroup(IEnumerable<Product> products, long groupId)
        {
            foreach (var product in products)
            {
                if (product.TryGetAttribute(nameof(e.ProductAttributeName.QPDOwnerGroupID), out var groupIdAttribute))
                {
                    if (groupId == 0)
                        groupIdAttribute.Clear();
                    else
                        groupIdAttribute.SetValue(groupId);

                    SaveProductWithoutUpdatingSizeList(product);
                }
            }
        }

        /// <summary>
        /// Mirrors CreateProduct for a variant: the record is created, saved empty, then filled.
        /// </summary>
        private void CreateProductVariant(Variant variant, bool withUpdateBeforeSave)
        {
            lock (threadLock)
            {
                if (FetchEqualRec(variant.ClassID, variant.ID) == ResultCode.OK)
                {
                    errorHandler.AddFatalError(new PException("The variant to be created already exists"));
                }
                else
                {
                    if (!currentQbf.createRec(variant.ClassID, variant.ID))
                        errorHandler.AddFatalError(new PException("The variant cannot be created"));

                    SaveRecord();
                    SaveVariantDetails(variant, withUpdateBeforeSave);
                }
            }
        }

        // Never called from public method of this class without lock(threadLock)
        // qbase-controller is always initialized in base-controller if needed.
        private ResultCode ReadBaseElement(uint classId, string productId, BaseElement baseElement)
        {
            // A missing record is reported as a warning but returned as FATAL; callers either
            // compare the result with OK or ignore it.
            if (FetchEqualRec(classId, productId) != ResultCode.OK)
            {
                errorHandler.AddWarning("Product not found");
                return ResultCode.FATAL;
            }

            baseElement.ID = productId;

            // Every attribute type must have an entry in BaseElementReadDictionary, or the indexer
            // throws KeyNotFoundException. The property builds a new dictionary on each access,
            // which here is once per attribute.
            foreach (var attribute in baseElement.Attributes.Values)
            {
                BaseElementReadDictionary[attribute.Type](attribute);
            }

            if (baseElement.LocalizedDescriptions != null)
            {
                foreach (var localizedDescription in baseElement.LocalizedDescriptions)
                {
                    string returnValue = null;

                    // Each description is stored in the attribute whose id is the language's
                    // LanguageCodeShort.
                    currentQbf.getStr(localizedDescription.LanguageCodeShort, ref returnValue);

                    localizedDescription.Description = returnValue;
                }
            }

            string inUse = null;
            // MarketAreasInUse is the comma-separated code list written by SaveBaseElementDetails.
            // Membership is a substring test, so "FI,SE" contains "SE".
            currentQbf.getStr((short)e.ProductAttributeName.MarketAreasInUse, ref inUse);
            if (baseElement.MarketAreaWebLinks != null)
            {
                foreach (var webLink in baseElement.MarketAreaWebLinks)
                {
                    string returnValue = null;
                    // An id of 0 means the web link or the code is not stored.
                    if (webLink.MarketAreaWeblinkShort != 0)
                    {
                        currentQbf.getStr(webLink.MarketAreaWeblinkShort, ref returnValue);
                        webLink.WebLink = returnValue;
                    }

                    returnValue = null;
                    if (webLink.MarketAreaCodeShort != 0)
                    {
                        currentQbf.getStr(webLink.MarketAreaCodeShort, ref returnValue);
                        webLink.Code = returnValue;
                    }

                    var code = webLink.MarketAreaCodeString;
                    if (inUse != null && inUse.Contains(code))
                    {
                        webLink.MarketAreaInUse = true;
                    }
                }
            }
            // For products and variants, an empty ProductHierarchy is filled in memory with the
            // Qmodel id (CTL_OBJECT_ID) when that is set, such as "QM1", and otherwise with the
            // element's own id. Both attributes must exist on the element.
            if (baseElement.ClassID != ecid.Group && baseElement.ClassID != ecid.Qmodel)
            {
                baseElement.TryGetAttribute(nameof(e.ProductAttributeName.ProductHierarchy), out var productHierarchy);
                baseElement.TryGetAttribute(eaid.GetMCName(eaid.CTL_OBJECT_ID), out var qmodelAttribute);

                if (productHierarchy.GetValue<string>() == null || productHierarchy.GetValue<string>().Equals(string.Empty))
                {
                    // Set qmodel id as product hierarchy if it is given.
                    if (qmodelAttribute.GetValue<string>() == null || qmodelAttribute.GetValue<string>().Equals(string.Empty))
                        productHierarchy.SetValue(baseElement.ID);
                    else
                        productHierarchy.SetValue(qmodelAttribute.GetValue<string>());
                }
            }

            return ResultCode.OK;
        }

        /// <summary>
        /// Writes a group's descriptions, links and attributes to the current record and saves it.
        /// </summary>
        private void SaveGroupDetails(Group group)
        {
            SaveBaseElementDetails(group);
            SaveRecord();
        }

        /// <summary>
        /// Sorting happens before writing so that VariantProductIds is stored in size order, and
        /// HandleExcludeApplication also runs before the attributes are written.
        /// </summary>
        private void SaveProductDetails(Product product, bool isHandleExcludeApplication = true)
        {
            if (product.Variants != null && product.IsSModeTwo())
            {
                SortVariants(product);
            }
            if (isHandleExcludeApplication)
            {
                product.HandleExcludeApplication("");
            }
            SaveBaseElementDetails(product);
            SaveRecord();
        }

        /// <summary>
        /// Only SModeTwo products are sorted. A variant's DuctOrPipeSize comes from the cartridge
        /// d1, else the flap valve DN, else the silencer DN; when none of these is present, its
        /// current value is kept.
        /// </summary>
        public void SortVariants(Product product)
        {
            if (product == null || !product.IsSModeTwo())
                return;

            var variants = product.Variants;
            var updatedVariants = new List<Variant>();

            foreach (var variant in variants)
            {
                // Try to get the cartridge value
                variant.TryGetAttribute(nameof(e.ProductAttributeName.x_VariantCartridgeValue), out var cartridgeAttribute);
                var cartdrigeValue = cartridgeAttribute?.GetValue<object>() as AirDeviceDimData;

                if (cartdrigeValue != null)
                    variant.DuctOrPipeSize = cartdrigeValue.d1;
                else
                {
                    // Does not have cartridge rotation so try flow for rotation
                    variant.TryGetAttribute(nameof(e.ProductAttributeName.x_VariantFlapValve), out var flowAttribute);
                    var flowValue = flowAttribute?.GetValue<object>() as HnDeviceDimData;

                    if (flowValue != null)
                        variant.DuctOrPipeSize = flowValue.DN;
                    else
                    {
                        // Does not have cartrdige or flow rotation so try silencer rotation
                        variant.TryGetAttribute(nameof(e.ProductAttributeName.x_VariantSilencers), out var silencerAttribute);
                        var silencerValue = silencerAttribute?.GetValue<object>() as CnDeviceDimData;

                        if (silencerValue != null)
                            variant.DuctOrPipeSize = silencerValue.DN;
                    }
                }
                
                updatedVariants.Add(variant);
            }

            // Sorted by size, then by name for equal sizes. For example, B at 125, C at 100 and A
            // at 100 give A, C, B.
            var sortedVariants = updatedVariants.OrderBy(p => p.DuctOrPipeSize)
                .ThenBy(p => p.Name)
                .ToList();

            var sortedVariantCodeList = new List<string>();
            foreach (Variant variant in sortedVariants)
            {
                sortedVariantCodeList.Add(variant.ID);
            }

            // Only the id list is reordered; product.Variants keeps its order.
            if (product.TryGetAttribute(nameof(e.ProductAttributeName.VariantProductIds), out var productAttribute))
                productAttribute.SetValue<List<string>>(sortedVariantCodeList);
        }

        private void SaveVariantDetails(Variant variant, bool withUpdateBeforeSave)
        {
            if (withUpdateBeforeSave)
            {
                variant.VariantUpdateBeforeSave();
            }
            SaveBaseElementDetails(variant);
            SaveRecord();
        }

        /// <summary>
        /// Writes descriptions, market links, the in-use code list and every attribute to the
        /// current record, which the caller must have made current.
        /// </summary>
        private void SaveBaseElementDetails(BaseElement baseElement)
        {
            if (baseElement.LocalizedDescriptions != null)
            {
                foreach (var localizedDescription in baseElement.LocalizedDescriptions)
                {
                    if (!currentQbf.setStr(localizedDescription.LanguageCodeShort, localizedDescription.Description))
                    {
                        errorHandler.AddFatalError(new PException("Setting localized description did not succeed"));
                    }
                }
            }

            if (baseElement.MarketAreaWebLinks != null)
            {
                foreach (var webLink in baseElement.MarketAreaWebLinks)
                {
                    if (webLink.MarketAreaWeblinkShort != 0 &&
                        !currentQbf.setStr(webLink.MarketAreaWeblinkShort, webLink.WebLink))
                        errorHandler.AddFatalError(new PException("Setting market area weblink did not succeed"));

                    if (webLink.MarketAreaCodeShort != 0 &&
                         !currentQbf.setStr(webLink.MarketAreaCodeShort, webLink.Code))
                        errorHandler.AddFatalError(new PException("Setting market area code did not succeed"));
                }

                // In-use codes are joined with commas, so FI and SE in use give "FI,SE". The
                // attribute is written even when the joined text is empty.
                if (baseElement.MarketAreaWebLinks.Count > 0)
                {
                    string inUse = string.Empty;
                    foreach (var webLink in baseElement.MarketAreaWebLinks)
                    {
                        if (webLink.MarketAreaInUse)
                        {
                            if (inUse != string.Empty)
                            {
                                inUse += ",";
                            }
                            inUse += webLink.MarketAreaCodeString;
                        }
                    }
                    if (!currentQbf.setStr((short)e.ProductAttributeName.MarketAreasInUse, inUse))
                    {
                        errorHandler.AddFatalError(new PException("Setting market areas in use did not succeed"));
                    }
                }
            }

            foreach (var attribute in baseElement.Attributes.Values)
            {
                // MarketArea is skipped, so it is neither written nor removed.
                if (attribute.AttributeName == nameof(e.ProductAttributeName.MarketArea))
                    continue;

                var currentAttribute = attribute;

                // An attribute whose value is null is removed from the record. Others go through
                // BaseElementSaveDictionary, which must hold their type, and the record is saved
                // after each one.
                if (currentAttribute.GetValue<object>() != null)
                {
                    BaseElementSaveDictionary[currentAttribute.Type](currentAttribute);
                    SaveRecord();
                }
                else RemoveAttribute(currentAttribute);
            }
            SaveRecord();
        }

        /// <summary>
        /// A failed removal is reported only as a warning.
        /// </summary>
        private void RemoveAttribute(ProductAttribute attribute)
        {
            if (!currentQbf.removeAttribute(attribute.AttributeID))
            {
                errorHandler.AddWarning("Cannot remove attribute " + attribute.AttributeID + " from object ");
            }
        }

        /// <summary>
        /// Without a ddq file, MagiQpd.ddq in the application base directory is used. A new
        /// CQbaseFile replaces currentQbf whether or not opening succeeds.
        /// </summary>
        private bool OpenDb(bool createNew, string ddqFile = null)
        {
            if (ddqFile == null)
                ddqFile = AppDomain.CurrentDomain.BaseDirectory + "\\MagiQpd.ddq";

            currentQbf = new CQbaseFile();

            return currentQbf.openDatabase(ddqFile, currentDatabase, createNew);
        }

        /// <summary>
        /// Maps a class id to its Qmodel group numbers. Most classes give one number, humidifiers
        /// give two, CFAN with an unspecified device type gives three, and unlisted classes give 0.
        /// The list is never empty, so callers can index 0.
        /// </summary>
        public List<short> GetQModelGroup(uint qbaseClass, FanProduct.UserDeviceType userDeviceType = FanProduct.UserDeviceType.UNKNOWN_DEVICE_TYPE)
        {
            List<short> returnNumber = new List<short>();

            switch (qbaseClass)
            {
                case cid.CPUMP:
                    returnNumber.Add(1251);
                    break;
                case cid.CFANCOIL:
                    returnNumber.Add(1270);
                    break;
                case cid.CFAN:
                    // AHU, ROOFFAN and DUCTFAN each get one number; any other device type gets all
                    // three.
                    if (userDeviceType == FanProduct.UserDeviceType.AHU)
                    {
                        returnNumber.Add(1173);
                    }
                    else if (userDeviceType == FanProduct.UserDeviceType.ROOFFAN)
                    {
                        returnNumber.Add(1171);
                    }
                    else if (userDeviceType == FanProduct.UserDeviceType.DUCTFAN)
                    {
                        returnNumber.Add(1172);
                    }
                    else
                    {
                        returnNumber.Add(1171);
                        returnNumber.Add(1172);
                        returnNumber.Add(1173);
                    }
                    break;
                case cid.CCLIMATEBEAMS:
                    returnNumber.Add(1170);
                    break;
                case cid.CDIFFUSERS:
                case cid.CGRILLES:
                case cid.COUTLETS:
                case cid.CSLOT_DIFFUSERS:
                    returnNumber.Add(1101);
                    break;
                case cid.CACCESSPANEL:
                    returnNumber.Add(1167);
                    break;
                case cid.CDISTRIBUTIONBOX:
                    returnNumber.Add(1180);
                    break;
                case cid.CCOOLINGCOILS:
                case cid.CHEATINGCOILS:
                case cid.CHEAT_PUMPS:
                    returnNumber.Add(1118);
                    break;
                case cid.CHUMIDIFIERS:
                    returnNumber.Add(1118);
                    returnNumber.Add(1119);
                    break;
                case cid.CMANIFOLD:
                    returnNumber.Add(1281);
                    break;
                case cid.CGAS_BOILER:
                    returnNumber.Add(1290);
                    break;
                case cid.CGAS_WATER_HEATER:
                    returnNumber.Add(1291);
                    break;
                case cid.CGAS_VALVE:
                    returnNumber.Add(1292);
                    break;
                case cid.CEXTERNAL_WELL:
                    returnNumber.Add(1420);
                    break;
                case cid.CSEWERDEVICE:
                    returnNumber.Add(1401);
                    break;
                case cid.CSEWERCOMPONENT:
                    returnNumber.Add(1411);
                    break;
                case cid.CWATERDEVICE:
                    returnNumber.Add(1301);
                    break;
                case cid.COTHERDEVICE:
                    returnNumber.Add(1211);
                    break;
                case cid.CSUBSTATION:
                    returnNumber.Add(1266);
                    break;
                case cid.CSHUNT:
                    returnNumber.Add(1215);
                    break;
                case cid.CSPRINKLER:
                    returnNumber.Add(1351);
                    break;
                case cid.CHANDLING_RADIATOR:
                case cid.CHEATING_RADIATOR:
                    returnNumber.Add(1201);
                    break;
                case cid.COTHER_PIPE_COMPONENT:
                    returnNumber.Add(1252);
                    break;
                case cid.COTHERVALVE:
                    returnNumber.Add(1241);
                    break;
                case cid.CSTOPVALVE:
                    returnNumber.Add(1231);
                    break;
                case cid.CVENTURIVALVE:
                    returnNumber.Add(1235);
                    break;
                case cid.CRADIATOR_VALVE:
                    returnNumber.Add(1221);
                    break;
                case cid.CHANDLING_VALVE:
                    returnNumber.Add(1222);
                    break;
                case cid.CBALANCE_VALVE:
                    returnNumber.Add(1231);
                    break;
                case cid.CTHREEPORTVALVE:
                    returnNumber.Add(1245);
                    break;
                case cid.CMIXINGVALVE:
                    returnNumber.Add(1310);
                    break;
                case cid.CCABLE_FACILITY:
                case cid.CELECTRICAL:
                case cid.CISOLATING_SWITCH:
                case cid.CELECTRICAL_3159089:
                case cid.CSTAND_ALONE:
                case cid.CTHREE_PHASE_SWITCH_MANUAL_MOTORS_4_20_KW:
                case cid.CVARIABLE_SPEED_DRIVE:
                    returnNumber.Add(115);
                    break;
                case cid.CTHREE_PHASE_SWITCH_SOFT_MOTORS_UNDER_160_KW:
                    returnNumber.Add(111);
                    break;
                case cid.CFILTER_CONNECTION_CONTROL:
                    returnNumber.Add(112);
                    break;
                case cid.CELECTRIC_HEATER:
                case cid.CELECTRICAL_3158835:
                case cid.CPOWER_FACTOR_CORRECTION:
                case cid.CSTAND_ALONE_CONNECTION_MANUAL_COUNTER:
                case cid.CTHREE_PHASE_SWITCH_MANUAL_MOTORS_UNDER_4_KW:
                case cid.CTHREE_PHASE_SWITCH_STAR_DELTA_MOTORS_UNDER_160_KW:
                case cid.CVARIABLE_SPEED_DRIVE_DISCONNECTOR_SWITCH:
                case cid.CSTAND_ALONE_SIMPLE:
                case cid.CTHERMAL_FUSE:
                case cid.CTHREE_PHASE_SWITCH_MANUAL_MOTORS_20_45_KW:
                case cid.CTHREE_PHASE_SWITCH_MANUAL_MOTORS_45_75_KW:
                case cid.CCOOLING_CEILING:
                case cid.CSERIES_CONNECTION_INDUCTORS:
                case cid.CRIGID_CAPACITORS:
                    returnNumber.Add(310);
                    break;
                default:
                    returnNumber.Add(0);
                    break;
            }

            return returnNumber;
        }

        /// <summary>
        /// Sets parentGroup's SubGroups, ordered by description, and recurses into them; products
        /// are attached only to groups that have no subgroups.
        /// </summary>
        private void AddSubGroups(Group parentGroup, List<Group> allGroups, List<Product> allProducts, int index)
        {
            List<Group> subGroups = allGroups.FindAll(g => g.ParentGroupIDNumber == parentGroup.IDNumber);
            parentGroup.SubGroups = subGroups.OrderBy(g => g.LocalizedDescriptions[index].Description).ToList();

            if (parentGroup.SubGroups.Count == 0)
            {
                parentGroup.Products = allProducts.FindAll(p => p.GroupId == parentGroup.IDNumber);
            }

            foreach (Group group in subGroups)
            {
                AddSubGroups(group, allGroups, allProducts, index);
            }
        }

        /// <summary>
        /// Depth first: marks every descendant and sets its SubGroups, unsorted.
        /// </summary>
        private void CollectSubGroups(Group parentGroup, List<Group> allGroups, List<Group> connectedGroups)
        {
            List<Group> subGroups = allGroups.FindAll(g =>
                g.ParentGroupIDNumber == parentGroup.IDNumber);
            parentGroup.SubGroups = subGroups;
            connectedGroups.AddRange(subGroups);

            foreach (Group group in subGroups)
            {
                group.IsMarked = true;
                CollectSubGroups(group, allGroups, connectedGroups);
            }
        }

        /// <summary>
        /// Walks up through ParentGroupIDNumber, adding each unmarked ancestor. The walk stops at a
        /// top group, a missing parent or an already marked one.
        /// </summary>
        private void GetParentGroupChain(Group sourceGroup, List<Group> allGroups, List<Group> parentGroupChain)
        {
            Group parent = allGroups.Find(g => g.IDNumber == sourceGroup.ParentGroupIDNumber);
            // Stop search from here
            if (parent != null && !parent.IsMarked)
            {
                parent.IsMarked = true;
                parentGroupChain.Add(parent);
                GetParentGroupChain(parent, allGroups, parentGroupChain);
            }
        }
    }
}
