/*
 * Builds and reads product database files through the Qbase file wrapper, using two handles per
 * manager: a source database that is read from and a temporary database that is written to. The
 * creation paths for air devices, climate beams, pumps and shunts open a new temporary .qpd file.
 * They write a family record, one record per variant and a model record that carries the geometry
 * attachment, then return the file content as a memory stream. The copy paths open the source
 * database from the assembly folder or from a stream, find the family by a product code filter and
 * copy its family, variant and model records into the temporary file; the hood path also renames
 * the copies and trims their curve arrays. The read paths fetch a record by id and map its stored
 * structs back into model objects, while static helpers turn class, language, product code and web
 * link names into numeric ids by reflecting over the cid and aid constant classes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Media3D;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Globals;
using BelviLix.Plugins.Models.Hood;
using BelviLix.Plugins.Models.Extensions;
using BelviLix.Plugins.Models.Globals.Extensions;
using BelviLix.Plugins.Models.Pump;
using BelviLix.Plugins.Models.Shunt;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.MagiQpd;
using MagiQpdSrv;
using BelviLix.Plugins.Models.Piping;

namespace BelviLix.Plugins.QPD
{
    public partial class QPDManager
    {
        /// <summary>
        /// CreateOpenDatabase uses this to choose the protect flag: NewDB opens with protect true
        /// and OpenDB opens with protect false. That flag is the only difference between the two
        /// modes.
        /// </summary>
        public enum Mode
        {
            NewDB,
            OpenDB
        }
        /// <summary>
        /// Tells InsertAirDeviceDimData which data to store. Family stores the family dimensions
        /// with D1 and D2 cleared to 0. Variant stores the variant's own data, or a copy of the
        /// family data when the variant has none.
        /// </summary>
        public enum RecordType
        {
            Family,
            Variant
        }

        /// <summary>
        /// Function ids written into the four pipe connections that CreateShuntRecords builds. The
        /// two primary entries are paired with sub item 101 and the two secondary entries with sub
        /// item 201.
        /// </summary>
        public enum PipeConnFunctID
        {
            primSupply = 10,
            primReturn = 11,
            secSupply = 20,
            secReturn = 21
        }

        /// <summary>
        /// Static, so every manager instance shares it. It wraps the copy sequences that run
        /// between lockForRead and endLock on the source handle, so two threads cannot copy from
        /// their source databases at the same time.
        /// </summary>
        private static readonly object ThreadLock = new object();

        /// <summary>
        /// OpenDb searches for files with this extension when no path is given. OpenTempDb and
        /// CopyRecordsToStream put it on the temporary file names they generate.
        /// </summary>
        private const string DatabaseFileExtension = ".qpd";
        private const string ModelFileExtension = ".qmd";
        /// <summary>
        /// The single-argument constructor joins this file name to the assembly folder. The
        /// resulting DdqFileName is passed to every openDatabase call, so every file opened here is
        /// read against that dictionary.
        /// </summary>
        private const string DefaultDictionary = "MagiQpd.ddq";

        private const string Wall = "W";
        private const string Ceiling = "C";
        private const string Floor = "F";
        private const string Sill = "S";

        private const string DuctBack = "B";
        private const string DuctHoriz = "H";
        private const string DuctDown = "D";
        private const string DuctUp = "U";
        private const string DuctLeft = "L";
        private const string DuctRight = "R";

        /// <summary>
        /// CreateTempDatabase sets this to the manager it creates. DeleteTempDatabase goes through
        /// it, so a temporary database can be deleted only after some CreateTempDatabase call has
        /// set this field.
        /// </summary>
        public static QPDManager QpdManager;

        /// <summary>
        /// Handle to the database being written. OpenTempDb creates it, every Insert, Write and
        /// Create helper writes through it, and CloseDB closes it.
        /// </summary>
        private Qbase.CQbaseFile qbaseTempFile;
        /// <summary>
        /// Handle to the database being read. OpenDb and OpenDatabase replace it, and the Fetch,
        /// Read and Copy helpers read through it. Its current record acts as a cursor: each fetch
        /// moves it, and the attribute reads then apply to whatever record the last fetch found.
        /// </summary>
        private Qbase.CQbaseFile qbaseSourceFile;

        /// <summary>
        /// Works from the folder of the executing assembly. It builds the dictionary path and the
        /// models folder path from that folder and starts the MagiQpdSrv service with the same
        /// folder and two empty strings.
        /// </summary>
        public QPDManager(string platform)
        {
            Platform = platform;
            string codeBase = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (codeBase != null)
            {
                DdqFileName = Path.Combine(codeBase, DefaultDictionary);
            }

            var modelFolderPath = Path.Combine(codeBase, "Models");
            // A separator is appended so file names can be joined by plain string concatenation.
            // For an assembly in folder X, QmdPath becomes X, then Models, then a trailing
            // separator.
            QmdPath = modelFolderPath + Path.DirectorySeparatorChar;

            MagiQpdSrv.QpdSrv.init(codeBase, string.Empty, string.Empty);
        }

        /// <summary>
        /// Stores explicit dictionary and database paths for use by OpenDatabase. Unlike the other
        /// constructor, it does not start the service and does not set QmdPath.
        /// </summary>
        public QPDManager(string ddqFileName, string qpdFileName, string platform)
        {
            DdqFileName = ddqFileName;
            QpdFileName = qpdFileName;
            Platform = platform;
        }

        public string Platform { get; set; }
        public string DdqFileName { get; private set; }
        public string TempQpdFileName { get; set; }
        public string SourceQpdFileName { get; set; }
        public string QpdFileName { get; set; }
        public string QmdPath { get; set; }

        /// <summary>
        /// Static entry point for air devices. It creates a new manager, opens a new temporary
        /// database and fills it, either by generating records from the device's own data or by
        /// copying them from a source database. It then closes the temporary file; the resulting
        /// stream and the temporary file name end up on the device.
        /// </summary>
        public static void CreateTempDatabase(ref AirDevice airDevice, string platform = "")
        {
            var manager = new QPDManager(platform);
            QpdManager = manager;

            manager.OpenTempDb(ref airDevice);
            // DatabaseExistent being null or false means the product is not in a source database,
            // so its records are generated from the object. A class that matches neither case
            // group leaves the temporary database created but with no records.
            if (airDevice.DatabaseExistent is null or false)
            {
                switch (MagiQpdClassId(airDevice.Class))
                {
                    case cid.dExtractType:
                    case cid.dFlowDamperType:
                    case cid.dOutdoorType:
                    case cid.dSupplyType:
                    case cid.dFireDamperType:
                    case cid.dSilencerType:
                    case cid.dExhaustType:
                        manager.CreateAirDeviceRecords(airDevice);
                        break;
                    case cid.CoolingBeamType:
                        manager.CreateClimateBeamRecords((ClimateBeam)airDevice);
                        break;
                }
            }
            else
            {
                // Devices that already exist in a source database have their records copied
                // instead. Through the ref parameter this also updates the device's ID, selected
                // variant, sizing mode and installation definition from the source.
                manager.CopyAirDeviceRecords(ref airDevice);
            }

            // CloseDB closes only the temporary handle. The source handle opened by the copy path
            // is left as it is.
            manager.CloseDB();
        }

        /// <summary>
        /// Relies on the static QpdManager field, so it must run after CreateTempDatabase.
        /// File.Delete itself is done by DeleteDB.
        /// </summary>
        public static void DeleteTempDatabase(string fileName)
        {
            QpdManager.DeleteDB(fileName);
        }

        /// <summary>
        /// Reserves a unique temporary name, changes its extension to .qpd and creates a new
        /// protected database under that name. The new name is stored on the object when it is a
        /// Shunt, AirDevice, Hood or Pump; for any other type only the manager's TempQpdFileName
        /// records it.
        /// </summary>
        public void OpenTempDb<T>(ref T obj)
        {
            try
            {
                var tmp = Path.GetTempFileName();
                TempQpdFileName = Path.ChangeExtension(tmp, DatabaseFileExtension);
                CreateOpenDatabase(Mode.NewDB, ref qbaseTempFile, TempQpdFileName);
                // The zero-byte .tmp file that Path.GetTempFileName made is deleted only after the
                // .qpd is created, so the name stays reserved while the database is being created.
                // For example, tmpAB12.tmp gives tmpAB12.qpd, and then the .tmp file is removed.
                File.Delete(tmp);
                switch (obj)
                {
                    case Shunt shunt:
                        shunt.QpdTempFileName = TempQpdFileName;
                        break;
                    case AirDevice airDevice:
                        airDevice.QpdTempFileName = TempQpdFileName;
                        break;
                    case Hood hood:
                        hood.QpdTempFileName = TempQpdFileName;
                        break;
                    case Models.Pump.Pump pump:
                        pump.QpdTempFileName = TempQpdFileName;
                        break;
                }
            }
            catch
            {
                // Any failure, including one inside CreateOpenDatabase, is replaced by this
                // numbered message, so the inner exception text is not passed on.
                throw new Exception("Database handling error (3).");
            }
        }

        /// <summary>
        /// Opens the named file unprotected with a fresh Qbase object, writes its whole content
        /// into a new memory stream and closes it. The non-short-circuit &amp; makes all three
        /// calls run even when an earlier one returns false, so the file is closed before the
        /// exception is thrown.
        /// </summary>
        public System.IO.MemoryStream GetDatabaseStream(string fileName)
        {
            var ms = new MemoryStream();
            Qbase.CQbaseFile file = new Qbase.CQbaseFile();
            if (!(file.openDatabase(DdqFileName, fileName, protect: false) &
                  file.writeStreamBuffer(ref ms) &
                  file.closeDatabase()))
            {
                throw new Exception();
            }

            return ms;
        }

        /// <summary>
        /// With no argument, it searches the assembly folder and all of its subfolders for .qpd
        /// files and requires exactly one match. With a path, it opens that file. In both cases the
        /// source handle is replaced by a file opened unprotected, and any error is rethrown with
        /// its message after a fixed prefix.
        /// </summary>
        public void OpenDb(string databaseFilePath = "")
        {
            try
            {
                if (databaseFilePath == string.Empty)
                {
                    string codeBase = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    if (codeBase == null)
                    {
                        throw new Exception("Invalid path.");
                    }

                    // The search is recursive, so any .qpd file under the assembly folder counts,
                    // including ones in nested folders such as the models folder.
                    string[] dbPath = Directory.GetFiles(codeBase, "*" + DatabaseFileExtension,
                        SearchOption.AllDirectories);
                    // No match and more than one match are both errors. Adding a second .qpd file
                    // anywhere under the folder therefore makes the default open fail with "Too
                    // many files.".
                    if (dbPath.Length != 1)
                    {
                        throw new Exception(dbPath.Length == 0 ? "No files." : "Too many files.");
                    }

                    // A search pattern with a three-letter extension in Directory.GetFiles can
                    // also match longer extensions that start with those letters, so the exact
                    // extension is checked again here before the file is opened.
                    if (!string.IsNullOrEmpty(dbPath[0]) && Path.GetExtension(dbPath[0]) == DatabaseFileExtension)
                    {
                        SourceQpdFileName = dbPath[0];
                        CreateOpenDatabase(Mode.OpenDB, ref qbaseSourceFile, SourceQpdFileName);
                    }
                    else
                    {
                        throw new Exception("No files.");
                    }
                }
                else
                {
                    SourceQpdFileName = databaseFilePath;
                    CreateOpenDatabase(Mode.OpenDB, ref qbaseSourceFile, SourceQpdFileName);
                }
            }
            catch (Exception exc)
            {
                throw new Exception("Error in source database handling. " + exc.Message);
            }
        }

        /// <summary>
        /// Loads the source database from a memory stream into a new Qbase object. Unlike the path
        /// overload, no dictionary file name is passed, and the result of readStreamBuffer is not
        /// turned into an exception.
        /// </summary>
        public void OpenDb(System.IO.MemoryStream databaseStream)
        {
            try
            {
                qbaseSourceFile = new Qbase.CQbaseFile();
                qbaseSourceFile.readStreamBuffer(databaseStream);
            }
            catch
            {
                throw new Exception("Error in source database handling.");
            }
        }

        /// <summary>
        /// Closes only the temporary database. A false result or any exception, including the null
        /// handle left when OpenTempDb never ran, ends as error (4).
        /// </summary>
        public void CloseDB()
        {
            try
            {
                if (!qbaseTempFile.closeDatabase())
                {
                    throw new Exception(string.Empty);
                }
            }
            catch (Exception)
            {
                throw new Exception("Database handling error (4).");
            }
        }

        /// <summary>
        /// A null name is skipped. File.Delete does not throw for a missing file in an existing
        /// folder, so error (5) comes from problems such as access or IO failures, or a missing
        /// folder.
        /// </summary>
        public void DeleteDB(string qpdFileName)
        {
            try
            {
                if (qpdFileName != null)
                {
                    File.Delete(qpdFileName);
                }
            }
            catch
            {
                throw new Exception("Database handling error (5).");
            }
        }

        /// <summary>
        /// Opens the QpdFileName given to the three-argument constructor as the source,
        /// unprotected, and returns the library's success flag instead of throwing.
        /// </summary>
        public bool OpenDatabase()
        {
            qbaseSourceFile = new Qbase.CQbaseFile();
            return qbaseSourceFile.openDatabase(DdqFileName, QpdFileName, false);
        }

        /// <summary>
        /// Puts the source cursor on the record, then maps it by class. The seven air device
        /// classes go to ReadAirDeviceProduct and cooling beams go to ReadClimateBeamProduct. Any
        /// other known class, or an unknown class name, gives an empty DBCommon, while a known
        /// class with a missing id throws.
        /// </summary>
        public DBCommon ReadProduct(string recordId, string className)
        {
            uint classId = MagiQpdClassId(className);
            if (classId != 0)
            {
                if (qbaseSourceFile.fetchEqualRec(classId, recordId))
                {
                    return classId switch
                    {
                        cid.dExtractType or
                        cid.dFlowDamperType or
                        cid.dOutdoorType or
                        cid.dSupplyType or
                        cid.dFireDamperType or
                        cid.dSilencerType or
                        cid.dExhaustType =>
                            ReadAirDeviceProduct(recordId, className),
                        cid.CoolingBeamType =>
                            ReadClimateBeamProduct(recordId, className),
                        _ => new DBCommon(),
                    };
                }

                throw new Exception("Failed find the given database record. Please check record id and class name.");
            }

            return new DBCommon();
        }

        /// <summary>
        /// Builds an equality filter on the ALL product code, adds an equality filter on attribute
        /// 1550 when an exclude value is given, and returns the id of the first match. When nothing
        /// is found, it returns an empty string.
        /// </summary>
        public string FindRecordIDWithProductCode(string productCode, string className, bool isVariant = false,
            string qpdExcludeApplication = "")
        {
            var filters = new Dictionary<short, string> { { aid.ProductCodeALL, productCode } };
            if (qpdExcludeApplication != string.Empty)
            {
                filters.Add(1550, qpdExcludeApplication);
            }

            return FindRecord(filters, className);
        }

        /// <summary>
        /// Sets every criterion as an equality filter, fetches the first member of the class and
        /// reads the id of the current record. An unknown class, a filter that cannot be set or a
        /// missing id is caught and turned into an empty string, so callers check for an empty
        /// result instead of catching exceptions.
        /// </summary>
        public string FindRecord(Dictionary<short, string> searchCriteria, string className)
        {
            try
            {
                uint classId = MagiQpdClassId(className);
                if (classId != 0)
                {
                    FetchDatabaseRecord(ref qbaseSourceFile, searchCriteria, classId);

                    string resId = string.Empty;
                    if (!qbaseSourceFile.getObjId(ref resId))
                    {
                        throw new Exception("Product not found.");
                    }

                    return resId;
                }
            }
            catch (Exception)
            {
                /*OK*/
            }

            return string.Empty;
        }

        /// <summary>
        /// Thin pass-throughs to the source handle. They return the library's success flags
        /// unchanged and do not throw on failure.
        /// </summary>
        public bool FetchEqualRec(uint partClassId, string id)
        {
            return qbaseSourceFile.fetchEqualRec(partClassId, id);
        }

        public bool GetClassId(ref uint classId)
        {
            return qbaseSourceFile.getClassId(ref classId);
        }

        public bool CloseDatabase()
        {
            return qbaseSourceFile.closeDatabase();
        }

        /// <summary>
        /// Reads from the current source record and returns an empty string, instead of throwing,
        /// when the record lacks the attribute.
        /// </summary>
        public string GetStringAttribute(short attributeId)
        {
            return GetDbStringAttributeSilent(qbaseSourceFile, attributeId);
        }

        /// <summary>
        /// Reads the record's model id from attribute 1549, falling back to 1525, then fetches that
        /// model record of class 4476241 and reads its attachment. When the attachment is found,
        /// the cursor is moved back to the original record. On any miss an empty stream is
        /// returned, and the cursor may be left on the model record.
        /// </summary>
        public System.IO.MemoryStream GetQmodelStreamForRecord(uint classId, string recordID)
        {
            var memoryStream = new MemoryStream();
            if (FetchEqualRec(classId, recordID))
            {
                string qmodelID;
                qmodelID = GetDbStringAttributeSilent(qbaseSourceFile, 1549);
                if (qmodelID == string.Empty)
                {
                    qmodelID = GetDbStringAttributeSilent(qbaseSourceFile, 1525);
                }

                if (qmodelID != string.Empty && FetchEqualRec(4476241u, qmodelID))
                {
                    if (qbaseSourceFile.getAttachment(ref memoryStream))
                    {
                        // Restoring the cursor matters because ReadGeometryModelInfo reads
                        // attribute 1549 from the original record right after this call.
                        FetchEqualRec(classId, recordID);
                        return memoryStream;
                    }
                }
            }

            return memoryStream;
        }

        /// <summary>
        /// Copies from the stream's current position to its end and Base64-encodes the bytes. An
        /// empty stream, or one already positioned at its end, gives an empty string.
        /// </summary>
        public string ConvertToBase64(System.IO.MemoryStream stream)
        {
            byte[] bytes;
            using (var memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                bytes = memoryStream.ToArray();
            }

            return Convert.ToBase64String(bytes);
        }

        /**
        * Important: This function depends on the connection info of that actual device,
        * so the returned values cannot be used with any other device!
        */
        public bool GetConnectionInfoFromAirDeviceDimData(out int shapeId, out double dim1, out double dim2)
        {
            // A d2 of 0 means a circular connection with d1 as its size; any other d2 means a
            // rectangular connection with d1 and d2. If attribute 1650 is missing, shapeId stays
            // -1 and both dims stay 0, yet true is still returned, so callers must look at
            // shapeId.
            shapeId = -1;
            dim1 = dim2 = 0;
            var airDeviceDimData =
                (CAirDeviceDimData)qbaseSourceFile.getStruct(1650,
                    typeof(CAirDeviceDimData));
            if (airDeviceDimData != null)
            {
                if (airDeviceDimData.d2 == 0)
                {
                    shapeId = (int)ConnectionPointShape.Circular;
                    dim1 = airDeviceDimData.d1;
                }
                else
                {
                    shapeId = (int)ConnectionPointShape.Rectangular;
                    dim1 = airDeviceDimData.d1;
                    dim2 = airDeviceDimData.d2;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns a DpCurve even when attribute 1651 is missing, with its default values, while
        /// ReadDpCurve returns null in that case.
        /// </summary>
        public DpCurve GetDpCurveAttribute()
        {
            var result = new DpCurve();
            var dpCurve = (CDpCurve)qbaseSourceFile.getStruct(1651, typeof(CDpCurve));
            if (dpCurve != null)
            {
                result.FlowRef = dpCurve.Qv;
                result.DpRef = dpCurve.Dp;
            }

            return result;
        }

        /// <summary>
        /// Returns eight values in the order dLw63 through dLw8000, or null when the current record
        /// has no attribute 1654.
        /// </summary>
        public List<double> GetAttenuationAttribute()
        {
            var list = new List<double>();
            var dLw = (CdLw)qbaseSourceFile.getStruct(1654, typeof(CdLw));
            if (dLw != null)
            {
                list.Add(dLw.dLw63);
                list.Add(dLw.dLw125);
                list.Add(dLw.dLw250);
                list.Add(dLw.dLw500);
                list.Add(dLw.dLw1000);
                list.Add(dLw.dLw2000);
                list.Add(dLw.dLw4000);
                list.Add(dLw.dLw8000);

                return list;
            }

            return null;
        }

        /// <summary>
        /// Loops over the result without a null check, so it expects attribute 1653 to be present
        /// on the current source record. The points keep their stored order.
        /// </summary>
        public List<QvDpLwPoint> GetSoundGenerationAttribute()
        {
            var qvDpLwPointsArray =
                qbaseSourceFile.getStructArray(1653, typeof(CQvDpLwPoints));
            var soundGenPointsList = new List<QvDpLwPoint>();
            foreach (CQvDpLwPoints soundGenPoint in qvDpLwPointsArray)
            {
                var point = new QvDpLwPoint
                {
                    Flow = soundGenPoint.Qv,
                    Dp = soundGenPoint.Dp,
                    Lw63 = soundGenPoint.Lw63,
                    Lw125 = soundGenPoint.Lw125,
                    Lw250 = soundGenPoint.Lw250,
                    Lw500 = soundGenPoint.Lw500,
                    Lw1000 = soundGenPoint.Lw1000,
                    Lw2000 = soundGenPoint.Lw2000,
                    Lw4000 = soundGenPoint.Lw4000,
                    Lw8000 = soundGenPoint.Lw8000,
                };
                soundGenPointsList.Add(point);
            }

            return soundGenPointsList;
        }

        /// <summary>
        /// Loads a stream into a new Qbase object and writes it out to the given file. Every
        /// exception is caught and dropped, so a failed write gives the caller no signal.
        /// </summary>
        public void CreateLocalDatabaseFileFromStream(System.IO.MemoryStream stream, string fileName)
        {
            try
            {
                var tmpFile = new Qbase.CQbaseFile();
                tmpFile.readStreamBuffer(stream);
                tmpFile.writeStreamFile(fileName);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Creates a new protected temporary database, copies each record listed in the map from id
        /// to class id out of the source, and returns the whole file as a stream. Records not found
        /// in the source are skipped. If the target cannot be opened, it returns null.
        /// </summary>
        public MemoryStream CopyRecordsToStream(Dictionary<string, uint> recordsInfo)
        {
            var targetFile = new Qbase.CQbaseFile();
            var tempFileName = Path.ChangeExtension(Path.GetTempFileName(), DatabaseFileExtension);
            if (targetFile.openDatabase(DdqFileName, tempFileName, true))
            {
                foreach (KeyValuePair<string, uint> id in recordsInfo)
                {
                    if (!FetchEqualRec(id.Value, id.Key)) continue;
                    CopyRecord(ref qbaseSourceFile, ref targetFile);
                    // Only records of class 4476241 go on to have an attachment read and set.
                    // Records of any other class stop after the record copy.
                    if (id.Value != 4476241u) continue;

                    var ms = new MemoryStream();
                    qbaseSourceFile.getAttachment(ref ms);
                    // The copied record is fetched again in the target by the same class and id,
                    // so the attachment is set on the copy and then saved.
                    if (targetFile.fetchEqualRec(id.Value, id.Key))
                    {
                        targetFile.setAttachment(ms);
                        targetFile.saveRec();
                    }
                }

                var result = new MemoryStream();
                targetFile.writeStreamBuffer(ref result);
                targetFile.closeDatabase();
                // The temporary file is deleted after its content is written to the stream, so the
                // result exists only in memory.
                File.Delete(tempFileName);
                return result;
            }

            return null;
        }


        /// <summary>
        /// Assigns a new Qbase object to the ref handle before opening, so the caller's previous
        /// handle is replaced even if the open then fails. NewDB opens with protect true and OpenDB
        /// with protect false, and every failure becomes error (6).
        /// </summary>
        private void CreateOpenDatabase(Mode mode, ref Qbase.CQbaseFile qbaseFile, string qbaseFileName)
        {
            try
            {
                qbaseFile = new Qbase.CQbaseFile();
                if (mode == Mode.NewDB)
                {
                    if (!qbaseFile.openDatabase(DdqFileName, qbaseFileName, protect: true))
                    {
                        throw new Exception();
                    }
                }
                else
                {
                    if (!qbaseFile.openDatabase(DdqFileName, qbaseFileName, protect: false))
                    {
                        throw new Exception();
                    }
                }
            }
            catch
            {
                throw new Exception("Database handling error (6).");
            }
        }

        /// <summary>
        /// Follows the same order as CreateAirDeviceRecords: family record, variant records, model
        /// record, then the family stream. It does not check the legacy flag or whether a model
        /// stream exists. The stream is read from beam.QpdTempFileName, so OpenTempDb must already
        /// have set that name.
        /// </summary>
        public void CreateClimateBeamRecords(ClimateBeam beam)
        {
            CreateAirDeviceFamilyRecord(beam);
            CreateAirDeviceVariantRecords(beam);
            CreateQModelRecord(beam.GeometryModelID, beam.GetModelStream());
            beam.QpdMemoryStream = CreateFamilyStreamFromDatabase(beam.QpdTempFileName, beam.Class, beam.ID);
        }

        /// <summary>
        /// Reads the common attributes and the heating and cooling diagram data while the cursor is
        /// still on the family record that ReadProduct fetched, before the variant loop moves it.
        /// ReadGeometryModelInfo fetches the family again by id at the end.
        /// </summary>
        public ClimateBeam ReadClimateBeamProduct(string id, string className)
        {
            var productToAdd = new ClimateBeam();
            var classId = MagiQpdClassId(className);

            productToAdd = (ClimateBeam)ReadCommonAttributes(productToAdd, id, className);
            productToAdd.CoolingDeviceDimData = ReadCoolingDiagramData();
            productToAdd.HeatingDeviceDimData = ReadHeatingDiagramData();
            // The size list is read before the loop because each variant read moves the cursor
            // away from the family record.
            var variantIDs = GetSizeListVariantIDs();
            productToAdd.Variants = new List<AirDeviceVariant>();
            foreach (var variantId in variantIDs)
            {
                var variantToAdd = ReadClimateBeamVariant(variantId, classId, className);
                productToAdd.Variants.Add(variantToAdd);
            }

            productToAdd = (ClimateBeam)ReadGeometryModelInfo(id, classId, productToAdd);
            return productToAdd;
        }

        /// <summary>
        /// ReadAirDeviceVariant fetches the variant first. The diagram and curve reads after it use
        /// whatever record is current, which is the variant only when that fetch succeeded.
        /// </summary>
        private ClimateBeamVariant ReadClimateBeamVariant(string variantId, uint classId, string className)
        {
            ClimateBeamVariant variant = new ClimateBeamVariant();
            variant = (ClimateBeamVariant)ReadAirDeviceVariant(variant, variantId, classId, className);
            variant.CoolingDeviceDimData = ReadCoolingDiagramData();
            variant.HeatingDeviceDimData = ReadHeatingDiagramData();
            variant.CoolingCurve = ReadCoolingCurve();
            variant.HeatingCurve = ReadHeatingCurve();

            return variant;
        }

        /// <summary>
        /// For each hood module, it reads the module record and derives the extract id, plus a
        /// supply id if the module has one, from the module's device string. It copies those device
        /// and model records into the temporary database under new ids, then trims and rewrites the
        /// copies. The loop runs under ThreadLock with the source locked for read, and at the end
        /// the temporary file is read into hood.QpdMemoryStream.
        /// </summary>
        public void CopyHoodRecords(ref Models.Hood.Hood hood)
        {
            try
            {
                // OpenDb with no path searches the assembly folder for a single .qpd file, so hood
                // copies read from that default source.
                OpenDb();
                // A local alias of the source handle. The helpers called below use the
                // qbaseSourceFile field, which refers to the same object.
                Qbase.CQbaseFile source = qbaseSourceFile;
                lock (ThreadLock)
                {
                    LockDatabaseForRead(ref source);
                    foreach (var hoodModule in hood.HoodModules)
                    {
                        // Module records of class 5264463 are found by product code. The empty
                        // second entry becomes a filter on attribute 1150 with an empty operator,
                        // as set up in FetchDatabaseRecord.
                        FetchDatabaseRecord(ref source, new List<string> { hoodModule.ProductId, string.Empty }, 5264463u);
                        // Attribute 1531 holds the device string parsed below: the extract part
                        // before the first ';' and the supply part after it. It is read strictly,
                        // so a module without it aborts the whole hood copy.
                        var strExtractDevices = GetDbStringAttribute(source, 1531);
                        // The extract model id comes from attribute 1549 when it has a value,
                        // otherwise from 1525. The attribute id that was used is kept so the
                        // renamed extract copy gets its model id written back under the same id.
                        short modelAttributeId = 1549;
                        var filename = GetDbStringAttributeSilent(source, modelAttributeId);
                        if (string.IsNullOrEmpty(filename))
                        {
                            modelAttributeId = 1525;
                            filename = GetDbStringAttribute(source, modelAttributeId);
                        }

                        // The first separator whose type is not FS provides both the type put into
                        // the extract id and the number that selects the extract curve. First
                        // throws if every separator is FS or the list is empty.
                        var hoodSeparator = hoodModule.HoodSeparators.First(separator => separator.SeparatorType != "FS");
                        var extractDevicesWithoutExtension = ParseExtractDeviceId(hoodSeparator.SeparatorType, strExtractDevices);
                        // For example, the device string A-<erotin type>;B with separator type X
                        // gives the base id A-X. The module's DbIdExtract and DbIdExtension
                        // suffixes are then appended to form the new id.
                        hoodModule.ExtractDeviceId = extractDevicesWithoutExtension + hoodModule.DbIdExtract + hoodModule.DbIdExtension;
                        string supplyFamilyId = string.Empty;
                        string supplyModelId = string.Empty;
                        string supplyDevicesWithoutExtension = string.Empty;
                        // The supply model id follows the same fallback, from 1534 to 1533. Later,
                        // 1534 maps to 1549 and 1533 maps to 1525 when the model id is written
                        // onto the renamed supply copy.
                        short supplyModelAttributeId = 1534;
                        if (hoodModule.HasSupplyDevice)
                        {
                            supplyModelId = GetDbStringAttributeSilent(source, supplyModelAttributeId);
                            if (string.IsNullOrEmpty(supplyModelId))
                            {
                                supplyModelAttributeId = 1533;
                                supplyModelId = GetDbStringAttribute(source, supplyModelAttributeId);
                            }

                            // With the device string A;S-<height> and a height of 300, the return
                            // value is S-300 and the out value is S. The new supply id is S-300
                            // followed by the module's DbIdSupply and DbIdExtension.
                            supplyFamilyId = ParseSupplyDeviceId(hoodModule.Height.ToString(), strExtractDevices,
                                out supplyDevicesWithoutExtension);
                            hoodModule.SupplyDeviceId = supplyFamilyId + hoodModule.DbIdSupply + hoodModule.DbIdExtension;
                        }

                        // The extract device is copied from its base id and then renamed to the
                        // full new id. The sizing mode read from the source record is stored on
                        // the module.
                        CopyExtractDeviceRecord(extractDevicesWithoutExtension, out short extractDeviceSizingMode,
                            hoodModule.ExtractDeviceId);
                        hoodModule.ExtractDeviceSizingMode = extractDeviceSizingMode;
                        // The model stream is assigned inside the loop, so with several modules
                        // the hood keeps the stream from the last module handled.
                        hood.ExtractModelStream = CreateModelRecord(filename);
                        if (hoodModule.HasSupplyDevice)
                        {
                            // The first argument is the height-specific id and the second is the
                            // base id. Both records are copied, the height-specific copy is
                            // renamed, and the base copy stays in the temporary database until
                            // ModifySupplyDeviceRecord deletes it.
                            CopySupplyDeviceRecords(supplyFamilyId, supplyDevicesWithoutExtension,
                                out short supplyDeviceSizingMode,
                                hoodModule.SupplyDeviceId);
                            hoodModule.SupplyDeviceSizingMode = supplyDeviceSizingMode;
                            hood.SupplyModelStream = CreateModelRecord(supplyModelId);
                        }

                        // Modifications run after all copies for this module, so the renamed
                        // records already exist in the temporary database when they are fetched
                        // for update.
                        ModifyExtractDeviceRecord(hoodModule.ExtractDeviceId, hoodSeparator.Number, modelAttributeId,
                            filename,
                            hoodModule.QModelParameters, hoodModule.ExtractConnSize);
                        if (hoodModule.HasSupplyDevice)
                        {
                            // The module width selects the supply curve in the same way the
                            // separator number selects the extract curve.
                            ModifySupplyDeviceRecord(supplyDevicesWithoutExtension,
                                hoodModule.SupplyDeviceId, hoodModule.Width,
                                supplyModelAttributeId == 1534 ? (short)1549 : (short)1525, supplyModelId,
                                hoodModule.QModelParameters, hoodModule.SupplyConnSize);
                        }
                    }

                    // The source lock is released before the temporary file is read into a stream
                    // by name. The temporary handle itself stays open here.
                    UnlockDatabase(ref source);
                    hood.QpdMemoryStream = GetDatabaseStream(TempQpdFileName);
                }
            }
            catch (Exception exc)
            {
                throw new Exception("Database handling error. " + exc.Message);
            }
        }

        /// <summary>
        /// Locks the temporary database for update and fetches the renamed extract record. It trims
        /// its curve and sound arrays to the first entry plus the one matching the separator
        /// number, sets the duct size, and rewrites the product code, model id and parameters. It
        /// then sets sizing mode 0, removes the size list attribute 1604, saves and unlocks.
        /// </summary>
        private void ModifyExtractDeviceRecord(string extractDeviceId, int separatorNumber, short modelAttributeId,
            string modelId, string modelParams, int ductSize)
        {
            var source = qbaseTempFile;
            LockDatabaseForUpdate(ref source);
            FetchDatabaseRecord(ref source, new List<string> { extractDeviceId, string.Empty }, cid.dExtractType);
            int index = ModifyRecordAdpCurvesData(source, separatorNumber);
            ModifyRecordQvDpLwPointsData(source, index);
            ModifyAirDeviceDimData(source, ductSize);

            SetDbStringAttribute(source, aid.ProductCodeALL, extractDeviceId);
            SetDbStringAttribute(source, modelAttributeId, modelId);
            // Attribute 1507 holds the geometry model parameters string, the same attribute that
            // InsertGeometryModelParameters writes and ReadAirDeviceVariant reads.
            SetDbStringAttribute(source, 1507, modelParams);
            SetDbShortAttribute(source, 1150, 0);
            // Removing attribute 1604 drops the list of variant ids that the copied source record
            // carried.
            source.removeAttribute(1604);
            SaveRecord(ref source);
            UnlockDatabase(ref source);
        }

        /// <summary>
        /// Changes only d1 of the first stored entry and writes the whole array back. ductSize is
        /// cast to short in an unchecked context, so values above 32767 wrap around.
        /// </summary>
        private void ModifyAirDeviceDimData(Qbase.CQbaseFile file, int ductSize)
        {
            var airDeviceDimData =
                (CAirDeviceDimData[])file.getStructArray(1650,
                    typeof(CAirDeviceDimData));
            airDeviceDimData[0].d1 = (short)ductSize;
            file.setStructArray(1650, airDeviceDimData);
        }

        /// <summary>
        /// Saves six descriptive attributes from the base supply record, deletes that record, then
        /// writes those values onto the renamed supply record together with the trimmed curves,
        /// duct size, product code, model id and parameters. Attributes that were missing come back
        /// from the silent reads as empty strings and are then written as empty strings.
        /// </summary>
        private void ModifySupplyDeviceRecord(string supplyFamilyId, string supplyDeviceId, int width,
            short modelAttributeId,
            string modelId, string modelParams, int ductSize)
        {
            var source = qbaseTempFile;
            LockDatabaseForUpdate(ref source);
            FetchDatabaseRecord(ref source, new List<string> { supplyFamilyId, string.Empty }, cid.dSupplyType);
            var bstrArr = GetDbStringAttributeSilent(source, 1503);
            var codeStr = GetDbStringAttributeSilent(source, 1555);
            var extractFamilyID = GetDbStringAttributeSilent(source, 1512);
            var dLogoStr = GetDbStringAttributeSilent(source, 1550);
            var eWebLink = GetDbStringAttributeSilent(source, 1200);
            var qualification = GetDbStringAttributeSilent(source, 1504);
            // The base copy is deleted before the renamed record is fetched, so only the renamed
            // record is left for this module's supply device.
            source.deleteRec(cid.dSupplyType, supplyFamilyId);
            FetchDatabaseRecord(ref source, new List<string> { supplyDeviceId, string.Empty }, cid.dSupplyType);
            // The width passed as value must equal the truncated adjustment of one stored curve
            // entry, otherwise "Product not found." is thrown.
            int index = ModifyRecordAdpCurvesData(source, width);
            ModifyRecordQvDpLwPointsData(source, index);
            ModifyAirDeviceDimData(source, ductSize);

            SetDbStringAttribute(source, 1503, bstrArr);
            SetDbStringAttribute(source, 1555, codeStr);
            SetDbStringAttribute(source, 1512, extractFamilyID);
            SetDbStringAttribute(source, aid.ProductCodeALL, supplyDeviceId);
            SetDbStringAttribute(source, 1550, dLogoStr);
            SetDbStringAttribute(source, 1200, eWebLink);
            SetDbShortAttribute(source, 1150, 0);
            SetDbStringAttribute(source, 1504, qualification);
            SetDbStringAttribute(source, modelAttributeId, modelId);
            SetDbStringAttribute(source, 1507, modelParams);
            SaveRecord(ref source);
            UnlockDatabase(ref source);
        }

        /// <summary>
        /// Finds the first entry whose adjustment a, truncated to int, equals value. It then
        /// replaces attribute 1652 with two entries: the first stored entry and the match. For
        /// example, a values 0, 1, 2, 3 with value 2 give pos 2 and the array [entry 0, entry 2];
        /// the returned position is used to index the sound point pairs.
        /// </summary>
        private int ModifyRecordAdpCurvesData(Qbase.CQbaseFile file, int value)
        {
            CaDpCurves[] chart =
                (CaDpCurves[])file.getStructArray(1652,
                    typeof(CaDpCurves));
            // TakeWhile counts the entries before the first match, so pos equals chart.Length when
            // nothing matches.
            var pos = chart.TakeWhile(curve => (int)curve.a != value).Count();
            if (pos >= chart.Length)
            {
                throw new Exception("Product not found.");
            }

            var modifiedChart = new CaDpCurves[2];
            modifiedChart[0] = chart[0];
            modifiedChart[1] = chart[pos];
            // The old attribute is removed before the shorter array is stored in its place.
            file.removeAttribute(1652);
            if (!file.setStructArray(1652, modifiedChart))
            {
                throw new Exception(string.Empty);
            }

            return pos;
        }

        /// <summary>
        /// Treats the sound points as two per curve entry. It keeps points 0 and 1 and the pair at
        /// index*2 and index*2+1; for index 2 those are points 4 and 5. The four points kept line
        /// up with the two curve entries left by ModifyRecordAdpCurvesData.
        /// </summary>
        private void ModifyRecordQvDpLwPointsData(Qbase.CQbaseFile file, int index)
        {
            CQvDpLwPoints[] qvDpLwPointsArray =
                (CQvDpLwPoints[])file.getStructArray(1653,
                    typeof(CQvDpLwPoints));
            var modifiedQvDpLwPoints = new CQvDpLwPoints[4];
            modifiedQvDpLwPoints[0] = qvDpLwPointsArray[0];
            modifiedQvDpLwPoints[1] = qvDpLwPointsArray[1];
            modifiedQvDpLwPoints[2] = qvDpLwPointsArray[index * 2];
            modifiedQvDpLwPoints[3] = qvDpLwPointsArray[index * 2 + 1];
            file.removeAttribute(1653);
            if (!file.setStructArray(1653, modifiedQvDpLwPoints))
            {
                throw new Exception(string.Empty);
            }
        }

        /// <summary>
        /// Reads the sizing mode from the source, copies the extract record under its original id,
        /// fetches that copy in the temporary database, sets the new id and saves. It then deletes
        /// the record still under the original id, and that delete throws if no such record is
        /// there.
        /// </summary>
        private void CopyExtractDeviceRecord(string extractDeviceId, out short sizingMode,
            string extractDeviceIdNew)
        {
            FetchDatabaseRecord(ref qbaseSourceFile, new List<string> { extractDeviceId, string.Empty }, cid.dExtractType);
            sizingMode = GetDbShortAttribute(qbaseSourceFile, 1150);
            CopyRecord(ref qbaseSourceFile, ref qbaseTempFile);
            FetchDatabaseRecord(ref qbaseTempFile, new List<string> { extractDeviceId, string.Empty },
                cid.dExtractType);
            ChangeRecordId(ref qbaseTempFile, extractDeviceIdNew);
            DeleteRecord(ref qbaseTempFile, cid.dExtractType, extractDeviceId);
        }

        /// <summary>
        /// Reads the sizing mode from the record under the second parameter, then copies the
        /// records under both ids into the temporary database. Only the record under the first
        /// parameter is renamed to the new id, and its original-id record is deleted.
        /// </summary>
        private void CopySupplyDeviceRecords(string supplyDeviceId, string supplyFamilyId, out short sizingMode,
            string supplyDeviceIdNew)
        {
            FetchDatabaseRecord(ref qbaseSourceFile, new List<string> { supplyFamilyId, string.Empty }, cid.dSupplyType);
            sizingMode = GetDbShortAttribute(qbaseSourceFile, 1150);
            CopyRecord(ref qbaseSourceFile, ref qbaseTempFile);
            FetchDatabaseRecord(ref qbaseSourceFile, new List<string> { supplyDeviceId, string.Empty }, cid.dSupplyType);
            CopyRecord(ref qbaseSourceFile, ref qbaseTempFile);
            FetchDatabaseRecord(ref qbaseTempFile, new List<string> { supplyDeviceId, string.Empty },
                cid.dSupplyType);
            ChangeRecordId(ref qbaseTempFile, supplyDeviceIdNew);
            DeleteRecord(ref qbaseTempFile, cid.dSupplyType, supplyDeviceId);
        }

        /// <summary>
        /// Copies a model record of class 4476241 and its attachment from the source to the
        /// temporary database and returns the attachment stream. It throws "Model not found." when
        /// the id is not present.
        /// </summary>
        private MemoryStream CreateModelRecord(string qmodelId)
        {
            FetchQmodelRecord(ref qbaseSourceFile, qmodelId);
            CopyRecord(ref qbaseSourceFile, ref qbaseTempFile);
            return CopyAttachment(ref qbaseSourceFile, ref qbaseTempFile);
        }

        /// <summary>
        /// Takes the part after the first ';'. If the string contains &lt;height&gt;, the return
        /// value has the height filled in and the out value has -&lt;height&gt; removed. Otherwise
        /// both get that part, or an empty string when no ';' is found after index 0. For example,
        /// A;S-&lt;height&gt; with a height of 300 returns S-300 and outputs S.
        /// </summary>
        private string ParseSupplyDeviceId(string height, string hoodDevices, out string supplyFamilyId)
        {
            string devicesWithoutExtension;
            if (hoodDevices.Contains("<height>"))
            {
                //both id and familyId
                int currIndex = hoodDevices.IndexOf(';');
                devicesWithoutExtension =
                    hoodDevices.Substring(currIndex + 1, hoodDevices.Length - (currIndex + 1));
                supplyFamilyId = devicesWithoutExtension;
                devicesWithoutExtension = devicesWithoutExtension.Replace("<height>", height);

                supplyFamilyId = supplyFamilyId.Replace("-<height>", string.Empty);
            }
            else
            {
                int currIndex = hoodDevices.IndexOf(';');
                devicesWithoutExtension = currIndex > 0
                    ? hoodDevices.Substring(currIndex + 1, hoodDevices.Length - (currIndex + 1))
                    : string.Empty;
                supplyFamilyId = devicesWithoutExtension;
            }

            return devicesWithoutExtension;
        }

        /// <summary>
        /// Takes the part before the first ';', or the whole string when there is none, and
        /// replaces &lt;erotin type&gt; with the separator type. For example, A-&lt;erotin
        /// type&gt;;S with type X gives A-X; the two branches differ only in that replacement.
        /// </summary>
        private string ParseExtractDeviceId(string separatorType, string hoodDevices)
        {
            string result;
            if (hoodDevices.Contains("<erotin type>"))
            {
                result = hoodDevices.Contains(";")
                    ? hoodDevices.Substring(0, hoodDevices.IndexOf(';'))
                    : hoodDevices;
                result = result.Replace("<erotin type>", separatorType);
            }
            else
            {
                result = hoodDevices.Contains(";")
                    ? hoodDevices.Substring(0, hoodDevices.IndexOf(';'))
                    : hoodDevices;
            }

            return result;
        }

        /// <summary>
        /// Requires a device and a model stream. It records the model's legacy flag on the device,
        /// then writes the family, variant and model records into the temporary database and reads
        /// the family back as a stream. Any error is rethrown with the inner message on a new line.
        /// </summary>
        public void CreateAirDeviceRecords(AirDevice airDevice)
        {
            try
            {
                if (airDevice == null)
                {
                    throw new Exception("Source object is null.");
                }

                // This call only checks that a model is available and provides the stream for the
                // legacy test and the model record. The family and fan coil code call
                // GetModelStream again on their own.
                var stream = airDevice.GetModelStream();
                if (stream == null)
                {
                    throw new Exception("Model not available.");
                }

                QmodelService.IsLegacyModel(stream, out bool isLegacyModel);
                airDevice.IsLegacyModel = isLegacyModel;
                CreateAirDeviceFamilyRecord(airDevice);
                CreateAirDeviceVariantRecords(airDevice);
                // CreateQModelRecord disposes the stream it is given, so this stream must not be
                // used after this call.
                CreateQModelRecord(airDevice.GeometryModelID, stream);
                airDevice.QpdMemoryStream = CreateFamilyStreamFromDatabase(airDevice.QpdTempFileName, airDevice.Class,
                    airDevice.ID);
            }
            catch (Exception exc)
            {
                throw new Exception("Database handling error." + Environment.NewLine + exc.Message);
            }
        }

        /// <summary>
        /// Chooses the source by the device's database source: the default file, or its own stream;
        /// any other value keeps the current source handle. Under ThreadLock it then copies the
        /// family found by ALL product code, each variant in the family size list and up to two
        /// model records with their attachments. Along the way it writes the ID, sizing mode,
        /// installation definition, selected variant id and index, parameters and device type back
        /// onto the device.
        /// </summary>
        public void CopyAirDeviceRecords(ref AirDevice airDevice)
        {
            try
            {
                var dbSource = airDevice.GetDatabaseSource();
                switch (dbSource)
                {
                    case DatabaseSource.DefaultQpdDatabase:
                        OpenDb();
                        break;
                    case DatabaseSource.SourceDatabaseStream:
                        OpenDb(airDevice.SourceDatabaseStream);
                        break;
                }

                lock (ThreadLock)
                {
                    LockDatabaseForRead(ref qbaseSourceFile);
                    string qmodelId = string.Empty;
                    string qmodelId13 = string.Empty;
                    string[] variantIdList = null;

                    // A class id of 0 means the class name matched no field of cid.
                    var classId = MagiQpdClassId(airDevice.Class);
                    if (classId == 0)
                    {
                        throw new Exception(string.Empty);
                    }

                    GetAtdFamilyRecordInfoWithProductCode(ref qbaseSourceFile, classId, ref airDevice, ref qmodelId,
                        ref qmodelId13,
                        ref variantIdList);
                    // CopyRecord copies the record under the cursor, which at this point is the
                    // family found just above.
                    CopyRecord(ref qbaseSourceFile, ref qbaseTempFile);
                    CopyVariantRecords(ref qbaseSourceFile, ref qbaseTempFile, classId, variantIdList);
                    // Variant details are read after the copies because CopyVariantRecords moves
                    // the cursor. This lookup puts it back on the selected variant through that
                    // variant's product code.
                    GetVariantRecordInfoWithProductCode(ref qbaseSourceFile, ref airDevice, classId, variantIdList);
                    // Both model ids are copied when present, so a family that holds ids in both
                    // 1525 and 1549 gets two model records in the temporary database.
                    if (!string.IsNullOrEmpty(qmodelId))
                    {
                        FetchQmodelRecord(ref qbaseSourceFile, qmodelId);
                        CopyRecord(ref qbaseSourceFile, ref qbaseTempFile);
                        CopyAttachment(ref qbaseSourceFile, ref qbaseTempFile);
                    }

                    if (!string.IsNullOrEmpty(qmodelId13))
                    {
                        FetchQmodelRecord(ref qbaseSourceFile, qmodelId13);
                        CopyRecord(ref qbaseSourceFile, ref qbaseTempFile);
                        CopyAttachment(ref qbaseSourceFile, ref qbaseTempFile);
                    }

                    UnlockDatabase(ref qbaseSourceFile);
                }

                airDevice.QpdMemoryStream = CreateFamilyStreamFromDatabase(airDevice.QpdTempFileName, airDevice.Class,
                    airDevice.ID);
            }
            catch (Exception exc)
            {
                throw new Exception("Database handling error. " + exc.Message);
            }
        }

        /// <summary>
        /// Fills the device's stream only while it is still null, reading the file named by this
        /// manager's TempQpdFileName.
        /// </summary>
        public void GetDatabaseStream(ref AirDevice airDevice)
        {
            if (airDevice.QpdMemoryStream == null)
            {
                airDevice.QpdMemoryStream = GetDatabaseStream(TempQpdFileName);
            }
        }

        /// <summary>
        /// Creates the family record and writes its attributes one after another. The helpers that
        /// throw abort before SaveRecord, while the bool-returning ones (manufacturer, installation
        /// definition, behavior and diagram data) fail without an exception. Sizing mode is fixed
        /// to ProductSelection.
        /// </summary>
        private void CreateAirDeviceFamilyRecord(AirDevice airDevice)
        {
            CreateRecord(ref qbaseTempFile, airDevice.Class, airDevice.ID);
            // The model id goes to attribute 1525 for legacy models and to 1549 for other models,
            // using the same legacy test as CreateAirDeviceRecords.
            InsertGeometryModelId(airDevice.GeometryModelID, airDevice.GetModelStream());
            InsertProductCodes(airDevice.ProductCodes);
            InsertAirDeviceDimData(RecordType.Family, airDevice.AirDeviceDimData, null);
            InsertWebLinks(airDevice.WebLinks);
            InsertDescriptions(airDevice.Descriptions);
            // A null or empty variant id list throws, so a family needs at least one variant
            // before it can be written.
            InsertVariantIDsToSizeList(airDevice.GetDatabaseVariantIdList());
            InsertInstallationDefinition(airDevice.InstallationDefinition);
            InsertManufacturer(airDevice.Manufacturer);
            InsertSizingMode((short)SizingModes.ProductSelection);
            InsertMarketAreas(airDevice.MarketAreas);
            InsertBehavior(airDevice.Behavior);
            
            // Climate beams also get heating and cooling diagram data, and fans get a device type;
            // other air devices get neither.
            if (airDevice is ClimateBeam climateBeamDevice)
            {
                WriteHeatingDiagramData(climateBeamDevice.HeatingDeviceDimData);
                WriteCoolingDiagramData(climateBeamDevice.CoolingDeviceDimData);
            }
            else if (airDevice is Fan fanDevice)
            {
                InsertDeviceType(fanDevice.DeviceType);
            }
            
            SaveRecord(ref qbaseTempFile);
        }

        /// <summary>
        /// Writes one record per variant, linked back to its family by the family id in attribute
        /// 1509. The type-specific data is chosen in an else-if chain: fan variant, then fan coil
        /// variant, then flow damper or other component, then silencer, flow damper or fire damper.
        /// Each record is saved at the end of its own iteration.
        /// </summary>
        private void CreateAirDeviceVariantRecords(AirDevice airDevice)
        {
            foreach (var variant in airDevice.Variants)
            {
                CreateRecord(ref qbaseTempFile, airDevice.Class, variant.ID);
                InsertAirDeviceQpdFamilyId(airDevice.ID);
                InsertDescriptions(variant.Descriptions);
                InsertProductCodes(variant.ProductCodes);
                InsertAirDeviceDimData(RecordType.Variant, airDevice.AirDeviceDimData, variant.AirDeviceDimData);
                InsertAirDeviceDpCurve(variant.DpCurve);
                InsertAirDeviceADpCurves(variant.ADpCurves);
                // The exponent check uses the variant's dim data when it has any, otherwise the
                // family's dim data.
                InsertAirDpExponent(variant.AirDpExponent, variant.AirDeviceDimData ?? airDevice.AirDeviceDimData, airDevice.IsAirTerminalDevice());
                InsertAirDeviceQvDpLwPoints(variant.SoundGeneration);
                InsertAirDeviceQvDpPoints(variant.QvDpPoints);
                InsertSoundAttenuation(variant.Dlw);
                InsertAdjustableSoundAttenuation(variant.Adlw);
                InsertElectConnDimData(variant.ElectConnData);
                InsertGeometryModelParameters(variant.GeometryModelParams);
                
                // Variants that implement the heating and cooling interface get their diagram and
                // curve data before the type branches below, whatever their type.
                if (variant is IHeatingCoolingDeviceVariant hnCnVariant)
                {
                    WriteHeatingAndCoolingDiagramAndCurveData(
                        hnCnVariant.HeatingDeviceDimData,
                        hnCnVariant.CoolingDeviceDimData,
                        hnCnVariant.HeatingCurve,
                        hnCnVariant.CoolingCurve
                    );
                }

                if (variant is FanVariant fanVariant)
                {
                    // Fan variants get supply pressure points, supply sound points and weight, and
                    // no shape.
                    InsertSupplyPressureDataPoints(fanVariant.SupplyPressureData);
                    InsertSoundGenerationDataPoints(fanVariant.SupplySoundGeneration);
                    InsertWeight(fanVariant.Weight);
                }
                else if (variant is FanCoilVariant fanCoilVariant)
                {
                    // Fan coil port sizes come from the model's HVAC connection ports, evaluated
                    // with the variant's parameters, instead of from the variant's own list. They
                    // are written through the bool-returning overload, which catches its own
                    // errors.
                    var qModelService = new QmodelService(airDevice.GetModelStream(), fanCoilVariant.GeometryModelParams);
                    InsertConnectionPortSizes(qModelService.GetHvacConnectionPorts());
                }
                else if (airDevice.IsFlowDamperType() || airDevice.IsOtherComponentType())
                {
                    // Flow damper and other component variants get both a shape and the variant's
                    // own port sizes.
                    InsertShape(airDevice, variant);
                    InsertConnectionPortSizes(variant.ConnectionPortSizes);
                }
                else if (airDevice.IsSilencerType() || airDevice.IsFlowDamperType() || airDevice.IsFireDamperType())
                {
                    // Silencer and fire damper variants get a shape only.
                    InsertShape(airDevice, variant);
                }
                
                SaveRecord(ref qbaseTempFile);
            }
        }

        /// <summary>
        /// Writes a short array to attribute 1110 whose first element is a shape code chosen from
        /// the device type, dimensions, geometry parameters and port positions. The silencer check
        /// is tested first, then flow damper or other component, then fire damper. A case that
        /// meets none of the inner conditions writes nothing.
        /// </summary>
        private void InsertShape(AirDevice device, AirDeviceVariant variant)
        {
            if (device.IsSilencerType() || variant.IsSilencerType() )
            {
                variant.GetGeometryModelParameterValue("L", out short length);
                var qModelService = new QmodelService(device.GetModelStream(), variant.GeometryModelParams);
                var hvacPorts = qModelService.GetConnectionPorts();

                // A D2 above 0 on the variant or the device, or dim data together with no S
                // parameter, selects the branch for codes 131 and 133.
                if ((variant.AirDeviceDimData != null && variant.AirDeviceDimData.D2 > 0) ||
                    (device.AirDeviceDimData != null && device.AirDeviceDimData.D2 > 0) ||
                    (variant.AirDeviceDimData != null && !variant.GetGeometryModelParameterValue("S", out _)) ||
                    (device.AirDeviceDimData != null && !variant.GetGeometryModelParameterValue("S", out _)))
                {
                    // With a number of ports other than two, this branch writes nothing.
                    if (hvacPorts.Count == 2)
                    {
                        ConnectionPort fromPort = hvacPorts[0];
                        ConnectionPort toPort = hvacPorts[1];
                        // Equal Y and Z on both ports means the ports are aligned along X. The
                        // array is then the code, L, B (or CB) and H (or CH); for example, L 1000,
                        // B 400 and H 300 give {131, 1000, 400, 300}.
                        if (Math.Abs(fromPort.Position.Y - toPort.Position.Y) == 0 &&
                            Math.Abs(fromPort.Position.Z - toPort.Position.Z) == 0)
                        {
                            if (!variant.GetGeometryModelParameterValue("B", out short b))
                            {
                                variant.GetGeometryModelParameterValue("CB", out b);
                            }

                            if (!variant.GetGeometryModelParameterValue("H", out short h))
                            {
                                variant.GetGeometryModelParameterValue("CH", out h);
                            }

                            var shape121 = new short[] { 131, length, b, h };
                            qbaseTempFile.setShortArray(1110, shape121);
                            return;
                        }

                        // When the ports are not aligned, code 133 is written with H (or H1), B1,
                        // B2, L1 and L2. Any parameter that is not found stays 0.
                        var shape123 = new short[] { 133, 0, 0, 0, 0, 0 };
                        if (variant.GetGeometryModelParameterValue("H", out short h1))
                        {
                            shape123[1] = h1;
                        }
                        else if (variant.GetGeometryModelParameterValue("H1", out short h2))
                        {
                            shape123[1] = h2;
                        }

                        if (variant.GetGeometryModelParameterValue("B1", out short b1))
                        {
                            shape123[2] = b1;
                        }

                        if (variant.GetGeometryModelParameterValue("B2", out short b2))
                        {
                            shape123[3] = b2;
                        }

                        if (variant.GetGeometryModelParameterValue("L1", out short l1))
                        {
                            shape123[4] = l1;
                        }

                        if (variant.GetGeometryModelParameterValue("L2", out short l2))
                        {
                            shape123[5] = l2;
                        }

                        qbaseTempFile.setShortArray(1110, shape123);
                        return;
                    }
                }
                else if (variant.AirDeviceDimData != null && variant.AirDeviceDimData.D1 > 0 &&
                         variant.AirDeviceDimData.D2 == 0 &&
                         variant.GetGeometryModelParameterValue("S", out short s))
                {
                    // The round case needs D1 above 0, D2 equal to 0 and an S parameter. The array
                    // is the code, S and L, and nothing is written unless there are exactly two
                    // ports.
                    var shape130 = new short[] { 0, 0, 0 };
                    if (hvacPorts.Count == 2)
                    {
                        var fromPort = hvacPorts[0];
                        var toPort = hvacPorts[1];
                        // Code 130 is used for ports aligned along X and 132 otherwise.
                        shape130[0] = Math.Abs(fromPort.Position.Y - toPort.Position.Y) == 0 &&
                                      Math.Abs(fromPort.Position.Z - toPort.Position.Z) == 0
                            ? (short)130
                            : (short)132;
                    }
                    else
                    {
                        return;
                    }

                    shape130[1] = s;
                    shape130[2] = length;
                    qbaseTempFile.setShortArray(1110, shape130);
                    return;
                }
            }
            else if (device.IsFlowDamperType() || variant.IsFlowDamperType() ||
                     device.IsOtherComponentType() || variant.IsOtherComponentType())
            {
                // The three ifs below are not exclusive, so a later write replaces an earlier one
                // in attribute 1110. For example, D 0, B 0, H 200, W 500 and L 300 skip the first
                // two and give {141, 300, 500, 200}.
                variant.GetGeometryModelParameterValue("L", out short length);
                variant.GetGeometryModelParameterValue("D", out short d);
                variant.GetGeometryModelParameterValue("B", out short b);
                variant.GetGeometryModelParameterValue("H", out short h);
                variant.GetGeometryModelParameterValue("W", out short w);
                // The round form {140, L, D} is used only when D is set and neither B nor H is
                // positive.
                if (d > 0 && b <= 0 && h <= 0)
                {
                    var shape140 = new short[] { 140, length, d };
                    qbaseTempFile.setShortArray(1110, shape140);
                }

                if (b > 0 && h > 0)
                {
                    var shape141 = new short[] { 141, length, b, h };
                    qbaseTempFile.setShortArray(1110, shape141);
                }

                if (w > 0)
                {
                    var shape141Width = new short[] { 141, length, w, h };
                    qbaseTempFile.setShortArray(1110, shape141Width);
                    return;
                }
            }
            else if (device.IsFireDamperType() || variant.IsFireDamperType())
            {
                variant.GetGeometryModelParameterValue("L", out short length);
                variant.GetGeometryModelParameterValue("D", out short d);
                variant.GetGeometryModelParameterValue("B", out short b);
                variant.GetGeometryModelParameterValue("H", out short h);

                // Fire dampers get {151, L, B, H} only when both B and H are positive; otherwise
                // no shape is written.
                if (b > 0 && h > 0)
                {
                    var shape151 = new short[] { 151, length, b, h };
                    qbaseTempFile.setShortArray(1110, shape151);
                }
            }
        }

        /// <summary>
        /// Skips exponents of 0 or below and missing dim data. For air terminal devices, a dim data
        /// Function below 100 throws. For example, Function 50 with exponent 1.5 throws, while
        /// Function 120 stores 1.5 as a float in attribute 1365.
        /// </summary>
        private void InsertAirDpExponent(float airDpExponent, AirDeviceDimData dimData, bool isAirTerminalDevice)
        {
            if (airDpExponent <= 0 || dimData == null)
            {
                return;
            }

            if (isAirTerminalDevice && (dimData.Function < 100))
            {
                throw new Exception(
                    $"air dp exponent can't be given when dp curved modeled with static pressure drop.'");
            }

            if (!qbaseTempFile.setFloat(1365, airDpExponent))
            {
                throw new Exception(string.Empty);
            }
        }

        /// <summary>
        /// Stored as a one-element struct array in attribute 1651, while ReadDpCurve and
        /// GetDpCurveAttribute read it back with getStruct.
        /// </summary>
        private void InsertAirDeviceDpCurve(DpCurve pressureCurveIn)
        {
            if (pressureCurveIn == null)
            {
                return;
            }

            var pressureCurve = new CDpCurve[1];
            pressureCurve[0] = new CDpCurve { Qv = pressureCurveIn.FlowRef, Dp = pressureCurveIn.DpRef };
            if (!qbaseTempFile.setStructArray(1651, pressureCurve))
            {
                throw new Exception(string.Empty);
            }
        }

        /// <summary>
        /// Each curve keeps its adjustment as field a. The hood trimming in
        /// ModifyRecordAdpCurvesData later matches entries by truncating that value to int.
        /// </summary>
        private void InsertAirDeviceADpCurves(List<ADpCurve> aDpCurves)
        {
            if (aDpCurves == null || aDpCurves.Count == 0)
            {
                return;
            }

            var presCurves = new CaDpCurves[aDpCurves.Count];
            for (var i = 0; i < aDpCurves.Count; i++)
            {
                presCurves[i] = new CaDpCurves
                {
                    a = aDpCurves[i].Adjustment,
                    Dp = aDpCurves[i].DpRef,
                    Qv = aDpCurves[i].FlowRef
                };
            }

            if (!qbaseTempFile.setStructArray(1652, presCurves))
            {
                throw new Exception(string.Empty);
            }
        }

        /// <summary>
        /// Copies the sizes as given, reserve fields included. A null or empty list stores nothing.
        /// </summary>
        private void InsertConnectionPortSizes(List<ConnectionPortSize> connectionPortSizes)
        {
            if (connectionPortSizes == null || connectionPortSizes.Count == 0)
            {
                return;
            }

            var presCurves = new CConnectionPortSizes[connectionPortSizes.Count];
            var i = 0;
            foreach (var pointSize in connectionPortSizes)
            {
                presCurves[i] = new CConnectionPortSizes
                {
                    connectionpointID = pointSize.Id,
                    shape = pointSize.Shape,
                    b = pointSize.B,
                    h = pointSize.H,
                    reserve1 = pointSize.Reserve1,
                    reserve2 = pointSize.Reserve2,
                    reserve3 = pointSize.Reserve3
                };
                i++;
            }

            if (!qbaseTempFile.setStructArray(1647, presCurves))
            {
                throw new Exception(string.Empty);
            }
        }

        /// <summary>
        /// Writes the points in list order. The hood trimming later reads them as two points per
        /// curve entry.
        /// </summary>
        private void InsertAirDeviceQvDpLwPoints(List<QvDpLwPoint> soundGenPointsList)
        {
            if (soundGenPointsList == null || soundGenPointsList.Count == 0)
            {
                return;
            }

            var soundGenPoints = new CQvDpLwPoints[soundGenPointsList.Count];
            var i = 0;
            foreach (var soundGenPoint in soundGenPointsList)
            {
                soundGenPoints[i] = new CQvDpLwPoints
                {
                    Qv = soundGenPoint.Flow,
                    Dp = soundGenPoint.Dp,
                    Lw63 = soundGenPoint.Lw63,
                    Lw125 = soundGenPoint.Lw125,
                    Lw250 = soundGenPoint.Lw250,
                    Lw500 = soundGenPoint.Lw500,
                    Lw1000 = soundGenPoint.Lw1000,
                    Lw2000 = soundGenPoint.Lw2000,
                    Lw4000 = soundGenPoint.Lw4000,
                    Lw8000 = soundGenPoint.Lw8000
                };
                i++;
            }

            if (!qbaseTempFile.setStructArray(1653, soundGenPoints))
            {
                throw new Exception(string.Empty);
            }
        }

        /// <summary>
        /// Attribute 1657 holds flow and pressure drop pairs only, without sound levels.
        /// </summary>
        private void InsertAirDeviceQvDpPoints(List<QvDpPoint> qvDpPointsList)
        {
            if (qvDpPointsList == null || qvDpPointsList.Count == 0)
            {
                return;
            }

            var qvDpPoints = new CQvDpPoints[qvDpPointsList.Count];
            var i = 0;
            foreach (var qvDpPoint in qvDpPointsList)
            {
                qvDpPoints[i] = new CQvDpPoints
                {
                    Qv = qvDpPoint.Flow,
                    Dp = qvDpPoint.PressureDrop,
                };
                i++;
            }

            if (!qbaseTempFile.setStructArray(1657, qvDpPoints))
            {
                throw new Exception(string.Empty);
            }
        }

        /// <summary>
        /// A single set of eight band values, stored with setStruct instead of as an array.
        /// </summary>
        private void InsertSoundAttenuation(QvDpLwPoint dlw)
        {
            if (dlw == null)
            {
                return;
            }

            var soundAttenuation = new CdLw()
            {
                dLw63 = dlw.Lw63,
                dLw125 = dlw.Lw125,
                dLw250 = dlw.Lw250,
                dLw500 = dlw.Lw500,
                dLw1000 = dlw.Lw1000,
                dLw2000 = dlw.Lw2000,
                dLw4000 = dlw.Lw4000,
                dLw8000 = dlw.Lw8000
            };
            if (!qbaseTempFile.setStruct(1654, soundAttenuation))
            {
                throw new Exception(string.Empty);
            }
        }

        /// <summary>
        /// Each set keeps its adjustment as field a next to the eight band values, in attribute
        /// 1655.
        /// </summary>
        private void InsertAdjustableSoundAttenuation(List<ADlw> soundAttenuationList)
        {
            if (soundAttenuationList == null || soundAttenuationList.Count == 0)
            {
                return;
            }

            var adLwArr = new CadLw[soundAttenuationList.Count];
            var i = 0;
            foreach (var adLw in soundAttenuationList)
            {
                adLwArr[i] = new CadLw
                {
                    a = adLw.Adjustment,
                    dLw63 = adLw.Lw63,
                    dLw125 = adLw.Lw125,
                    dLw250 = adLw.Lw250,
                    dLw500 = adLw.Lw500,
                    dLw1000 = adLw.Lw1000,
                    dLw2000 = adLw.Lw2000,
                    dLw4000 = adLw.Lw4000,
                    dLw8000 = adLw.Lw8000
                };
                i++;
            }

            if (!qbaseTempFile.setStructArray(1655, adLwArr))
            {
                throw new Exception(string.Empty);
            }
        }

        /// <summary>
        /// Family records store the family data with D1 and D2 forced to 0, while variant records
        /// store their own data or a copy of the family data. For example, family D1 250 and D2 0
        /// give 0 and 0 on the family record, and 250 and 0 on a variant without its own data.
        /// </summary>
        private void InsertAirDeviceDimData(RecordType recordType, AirDeviceDimData familyDimData,
            AirDeviceDimData variantDimData)
        {
            if (familyDimData == null && variantDimData == null)
            {
                return;
            }

            AirDeviceDimData dimData = null;
            if (recordType == RecordType.Family)
            {
                // The copy constructor is used so the caller's object is not changed when the
                // diameters are cleared.
                dimData = new AirDeviceDimData(familyDimData) { D1 = 0, D2 = 0 };
            }
            else if (recordType == RecordType.Variant)
            {
                dimData = variantDimData == null ? new AirDeviceDimData(familyDimData) : new AirDeviceDimData(variantDimData);
            }

            var qvDpDimData = new CAirDeviceDimData[1];
            qvDpDimData[0] = new CAirDeviceDimData
            {
                Fnc = dimData.Function,
                d1 = dimData.D1,
                d2 = dimData.D2,
                qvmin = dimData.FlowMin,
                qvmax = dimData.FlowMax,
                dpmin = dimData.DpMin,
                dpmax = dimData.DpMax
            };

            if (!qbaseTempFile.setStructArray(1650, qvDpDimData))
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Attribute 1509 links each variant record to its family record id.
        /// </summary>
        private void InsertAirDeviceQpdFamilyId(string qpdId)
        {
            if (!qbaseTempFile.setStr(1509, qpdId))
            {
                throw new Exception(string.Empty);
            }
        }

        private void InsertWeight(float weight)
        {
            if (!qbaseTempFile.setFloat(1336, weight))
            {
                throw new Exception();
            }
        }

        private void InsertDeviceType(string deviceType)
        {
            if (!qbaseTempFile.setStr(1517, deviceType))
            {
                throw new Exception("Cannot add device type.");
            }
        }

        /// <summary>
        /// Finds the family by the ALL product code with an empty second criterion and sets the
        /// device ID from the record id. It then reads the size list, the installation definition,
        /// both model ids and the sizing mode. The size list is required, at least one model id
        /// must be present, and the sizing mode is required.
        /// </summary>
        private void GetAtdFamilyRecordInfoWithProductCode(ref Qbase.CQbaseFile source, uint qpdClass,
            ref AirDevice airDevice, ref string qmodelId, ref string qmodelId13, ref string[] familySizeList)
        {
            List<string> searchCriterias = new List<string>() { airDevice.GetProductCodeAll(), string.Empty };
            FetchDatabaseRecord(ref source, searchCriterias, qpdClass);
            var qpdId = string.Empty;
            if (!source.getObjId(ref qpdId))
            {
                throw new Exception("Product not found.");
            }

            airDevice.ID = qpdId;

            if (!source.getStrArray(1604, ref familySizeList))
            {
                throw new Exception("Family variant list not found.");
            }

            var instDef = string.Empty;
            if (!source.getStr(1513, ref instDef))
            {
                // CH is used as the installation definition when the record has no attribute 1513.
                airDevice.InstallationDefinition = "CH";
            }
            else
            {
                airDevice.InstallationDefinition = instDef;
            }

            source.getStr(1549, ref qmodelId13);
            source.getStr(1525, ref qmodelId);
            if (string.IsNullOrEmpty(qmodelId13) && string.IsNullOrEmpty(qmodelId))
            {
                throw new Exception("Model not found.");
            }

            short sizingMode = 0;
            if (!source.getShort(1150, ref sizingMode))
            {
                throw new Exception("Sizing mode not found.");
            }

            airDevice.SizingMode = sizingMode;
        }

        /// <summary>
        /// Finds the selected variant by its ALL product code, with ! as the second criterion, and
        /// stores its id, model parameters and device type if present. It then records the
        /// variant's position in the family size list. For example, a size list [v1, v2, v3] with
        /// v2 found gives VariantSizeIndex 1, and an id not in the list throws.
        /// </summary>
        private void GetVariantRecordInfoWithProductCode(ref Qbase.CQbaseFile source, ref AirDevice airDevice,
            uint qpdClass, string[] sizeList)
        {
            List<string> searchCriterias = new List<string>() { airDevice.GetSelectedVariantProductCodeAll(), "!" };
            FetchDatabaseRecord(ref source, searchCriterias, qpdClass);
            var qpdId = string.Empty;
            if (!source.getObjId(ref qpdId))
            {
                throw new Exception("Product not found.");
            }

            airDevice.SetSelectedVariantId(qpdId);
            var geometryModelParams = string.Empty;
            if (!source.getStr(1507, ref geometryModelParams))
            {
                throw new Exception("Model parameters not found.");
            }

            airDevice.Variants[airDevice.GetSelectedVariantIndex()].GeometryModelParams = geometryModelParams;

            var deviceType = string.Empty;
            if (source.getStr(1517, ref deviceType))
            {
                airDevice.DeviceType = deviceType;
            }

            var found = false;
            uint pos = 0;
            foreach (var str in sizeList)
            {
                if (qpdId == str)
                {
                    found = true;
                    airDevice.VariantSizeIndex = pos;
                    break;
                }

                pos++;
            }

            if (!found)
            {
                throw new Exception("Product not found.");
            }
        }

        /// <summary>
        /// Chooses the model type by class, then reads the family's common attributes and dim data
        /// while the cursor is still on the family. Next it reads each variant in size list order,
        /// marking only the first one as selected, and finally loads the geometry model.
        /// </summary>
        private AirDevice ReadAirDeviceProduct(string id, string className)
        {
            AirDevice productToAdd = null;
            var classId = MagiQpdClassId(className);
            switch (classId)
            {
                case cid.dExtractType:
                case cid.dOutdoorType:
                case cid.dSupplyType:
                case cid.dExhaustType:
                    productToAdd = new AirDevice();
                    break;
                case cid.dFlowDamperType:
                    productToAdd = new FlowDamper();
                    break;
                case cid.dFireDamperType:
                    productToAdd = new FireDamper();
                    break;
                case cid.dSilencerType:
                    productToAdd = new Silencer();
                    break;
                default:
                    productToAdd = new AirDevice();
                    break;
            }

            productToAdd = (AirDevice)ReadCommonAttributes(productToAdd, id, className);
            productToAdd.AirDeviceDimData = ReadAirDeviceDimData();
            // The size list must be read before the loop because each variant read moves the
            // cursor off the family.
            var variantIDs = GetSizeListVariantIDs();
            productToAdd.Variants = new List<AirDeviceVariant>();
            bool firstVariant = true;
            foreach (var variantId in variantIDs)
            {
                AirDeviceVariant variant = new AirDeviceVariant();
                variant = ReadAirDeviceVariant(variant, variantId, classId, className);
                if (firstVariant)
                {
                    variant.Selected = "1";
                    firstVariant = false;
                }

                productToAdd.Variants.Add(variant);
            }

            productToAdd = ReadGeometryModelInfo(id, classId, productToAdd);
            return productToAdd;
        }

        /// <summary>
        /// The model id is read after GetQmodelStreamForRecord has put the cursor back on the
        /// record. Only attribute 1549 is read here, so a family with only a 1525 id gets an empty
        /// GeometryModelID even though its model stream is still found.
        /// </summary>
        private AirDevice ReadGeometryModelInfo(string id, uint classId, AirDevice device)
        {
            var memoryStream = GetQmodelStreamForRecord(classId, id);
            device.GeometryModelBase64Encoded = ConvertToBase64(memoryStream);
            string modelId = GetDbStringAttributeSilent(qbaseSourceFile, 1549);
            device.GeometryModelID = modelId;
            return device;
        }

        /// <summary>
        /// When the variant id is not found, the given variant is returned without any fields
        /// filled. The default of 2 stays in the local variable only; when attribute 1365 is
        /// missing, the variant keeps its own value.
        /// </summary>
        private AirDeviceVariant ReadAirDeviceVariant(AirDeviceVariant variant, string variantId, uint classId,
            string className)
        {
            if (FetchEqualRec(classId, variantId))
            {
                variant = (AirDeviceVariant)ReadCommonAttributes(variant, variantId, className, true);
                variant.GeometryModelParams = GetDbStringAttributeSilent(qbaseSourceFile, 1507);
                variant.AirDeviceDimData = ReadAirDeviceDimData();
                variant.DpCurve = ReadDpCurve();
                var airDpExponent = 2f;
                if (qbaseSourceFile.getFloat(1365, ref airDpExponent))
                {
                    variant.AirDpExponent = airDpExponent;
                }

                variant.ADpCurves = ReadADpCurves();
                variant.SoundGeneration = ReadSoundGeneration();
                variant.Dlw = ReadAttenuation();
                variant.Adlw = ReadAdjustableDeviceAttenuation();
            }

            return variant;
        }

        /// <summary>
        /// Entries that read back as null are skipped, so the list can be shorter than the stored
        /// array. Adjustment is copied back with the levels.
        /// </summary>
        private List<ADlw> ReadAdjustableDeviceAttenuation()
        {
            // Returns null when attribute 1655 is absent, and an empty list when it is present but
            // every entry reads back as null.
            var adlw = qbaseSourceFile.getStructArray(1655, typeof(CadLw));
            if (adlw != null)
            {
                var attenuation = new List<ADlw>();
                for (var i = 0; i < adlw.Length; i++)
                {
                    var sound = (CadLw)adlw.GetValue(i);
                    var attenuationLoopIn = new ADlw();
                    if (sound != null)
                    {
                        attenuationLoopIn.Adjustment = sound.a;
                        attenuationLoopIn.Lw63 = sound.dLw63;
                        attenuationLoopIn.Lw125 = sound.dLw125;
                        attenuationLoopIn.Lw250 = sound.dLw250;
                        attenuationLoopIn.Lw500 = sound.dLw500;
                        attenuationLoopIn.Lw1000 = sound.dLw1000;
                        attenuationLoopIn.Lw2000 = sound.dLw2000;
                        attenuationLoopIn.Lw4000 = sound.dLw4000;
                        attenuationLoopIn.Lw8000 = sound.dLw8000;

                        attenuation.Add(attenuationLoopIn);
                    }
                }

                return attenuation;
            }

            return null;
        }

        /// <summary>
        /// Only the eight band levels are filled; Flow and Dp keep their default values.
        /// </summary>
        private QvDpLwPoint ReadAttenuation()
        {
            var attenuation = (CdLw)qbaseSourceFile.getStruct(1654, typeof(CdLw));
            if (attenuation != null)
            {
                var soundAttenuation = new QvDpLwPoint()
                {
                    Lw63 = attenuation.dLw63,
                    Lw125 = attenuation.dLw125,
                    Lw250 = attenuation.dLw250,
                    Lw500 = attenuation.dLw500,
                    Lw1000 = attenuation.dLw1000,
                    Lw2000 = attenuation.dLw2000,
                    Lw4000 = attenuation.dLw4000,
                    Lw8000 = attenuation.dLw8000
                };

                return soundAttenuation;
            }

            return null;
        }

        private DpCurve ReadDpCurve()
        {
            var curve = (CDpCurve)qbaseSourceFile.getStruct(1651, typeof(CDpCurve));
            if (curve != null)
            {
                var airDevicePressureCurve = new DpCurve()
                {
                    DpRef = curve.Dp,
                    FlowRef = curve.Qv
                };
                return airDevicePressureCurve;
            }

            return null;
        }

        /// <summary>
        /// Null entries are skipped, so the list can be shorter than the stored array; null is
        /// returned when attribute 1652 is absent.
        /// </summary>
        private List<ADpCurve> ReadADpCurves()
        {
            var adpChart = qbaseSourceFile.getStructArray(1652, typeof(CaDpCurves));
            if (adpChart != null)
            {
                var presChart = new List<ADpCurve>();
                for (var i = 0; i < adpChart.Length; i++)
                {
                    var aDpCurve = (CaDpCurves)adpChart.GetValue(i);
                    var aDpCurveLoopIn = new ADpCurve();
                    if (aDpCurve != null)
                    {
                        aDpCurveLoopIn.DpRef = aDpCurve.Dp;
                        aDpCurveLoopIn.FlowRef = aDpCurve.Qv;
                        aDpCurveLoopIn.Adjustment = aDpCurve.a;
                        presChart.Add(aDpCurveLoopIn);
                    }
                }

                return presChart;
            }

            return null;
        }

        private AirDeviceDimData ReadAirDeviceDimData()
        {
            var airDeviceDimData =
                (CAirDeviceDimData)qbaseSourceFile.getStruct(1650,
                    typeof(CAirDeviceDimData));
            if (airDeviceDimData != null)
            {
                var dimData = new AirDeviceDimData()
                {
                    Function = airDeviceDimData.Fnc,
                    D1 = airDeviceDimData.d1,
                    D2 = airDeviceDimData.d2,
                    FlowMin = airDeviceDimData.qvmin,
                    FlowMax = airDeviceDimData.qvmax,
                    DpMin = airDeviceDimData.dpmin,
                    DpMax = airDeviceDimData.dpmax
                };
                return dimData;
            }

            return null;
        }

        /// <summary>
        /// Returns null when attribute 1653 is absent; otherwise the points follow the stored
        /// order.
        /// </summary>
        private List<QvDpLwPoint> ReadSoundGeneration()
        {
            var qvDpLwPointsArray =
                qbaseSourceFile.getStructArray(1653, typeof(CQvDpLwPoints));
            if (qvDpLwPointsArray != null)
            {
                var soundGenPointsList = new List<QvDpLwPoint>();
                for (var i = 0; i < qvDpLwPointsArray.Length; i++)
                {
                    var soundGenPoint = (CQvDpLwPoints)qvDpLwPointsArray.GetValue(i);
                    var point = new QvDpLwPoint();
                    point.Dp = soundGenPoint.Dp;
                    point.Flow = soundGenPoint.Qv;
                    point.Lw63 = soundGenPoint.Lw63;
                    point.Lw125 = soundGenPoint.Lw125;
                    point.Lw250 = soundGenPoint.Lw250;
                    point.Lw500 = soundGenPoint.Lw500;
                    point.Lw1000 = soundGenPoint.Lw1000;
                    point.Lw2000 = soundGenPoint.Lw2000;
                    point.Lw4000 = soundGenPoint.Lw4000;
                    point.Lw8000 = soundGenPoint.Lw8000;
                    soundGenPointsList.Add(point);
                }

                return soundGenPointsList;
            }

            return null;
        }

        private void InsertGeometryModelParameters(string modelParams)
        {
            if (!qbaseTempFile.setStr(1507, modelParams))
            {
                throw new Exception(string.Empty);
            }
        }

        /// <summary>
        /// A family needs at least one variant id; the ids are stored in list order as the string
        /// array in attribute 1604.
        /// </summary>
        private void InsertVariantIDsToSizeList(List<string> variantIdList)
        {
            if (variantIdList == null || variantIdList.Count == 0)
            {
                throw new Exception(string.Empty);
            }

            if (!qbaseTempFile.setStrArray(1604, variantIdList.ToArray()))
            {
                throw new Exception(string.Empty);
            }
        }

        /// <summary>
        /// Fan supply pressure points in attribute 1679 carry fan speed and voltage in addition to
        /// flow and pressure drop.
        /// </summary>
        private void InsertSupplyPressureDataPoints(List<SupplyPressureDataPoint> supplyPressureDataPoints)
        {
            if (supplyPressureDataPoints == null || supplyPressureDataPoints.Count == 0)
            {
                return;
            }

            var soundGenPoints = new CQvDpPointsSupply[supplyPressureDataPoints.Count];
            var i = 0;
            foreach (var soundGenPoint in supplyPressureDataPoints)
            {
                soundGenPoints[i] = new CQvDpPointsSupply()
                {
                    Qv = soundGenPoint.Flow,
                    Dp = soundGenPoint.PressureDrop,
                    FanSpeed = soundGenPoint.FanSpeed,
                    Voltage = soundGenPoint.Voltage
                };
                i++;
            }

            if (!qbaseTempFile.setStructArray(1679, soundGenPoints))
            {
                throw new Exception(string.Empty);
            }
        }

        /// <summary>
        /// Supply sound points in attribute 1683 carry the eight band levels and fan speed along
        /// with flow and pressure drop.
        /// </summary>
        private void InsertSoundGenerationDataPoints(List<SupplySoundGenerationDataPoint> soundGenerationDataPoints)
        {
            if (soundGenerationDataPoints == null || soundGenerationDataPoints.Count == 0)
            {
                return;
            }

            var soundGenPoints = new CQvDpLwPointsSupply[soundGenerationDataPoints.Count];
            var i = 0;
            foreach (var soundGenPoint in soundGenerationDataPoints)
            {
                soundGenPoints[i] = new CQvDpLwPointsSupply()
                {
                    Qv = soundGenPoint.Flow,
                    Dp = soundGenPoint.PressureDrop,
                    Lw63 = soundGenPoint.Lw63,
                    Lw125 = soundGenPoint.Lw125,
                    Lw250 = soundGenPoint.Lw250,
                    Lw500 = soundGenPoint.Lw500,
                    Lw1000 = soundGenPoint.Lw1000,
                    Lw2000 = soundGenPoint.Lw2000,
                    Lw4000 = soundGenPoint.Lw4000,
                    Lw8000 = soundGenPoint.Lw8000,
                    FanSpeed = soundGenPoint.FanSpeed
                };
                i++;
            }

            if (!qbaseTempFile.setStructArray(1683, soundGenPoints))
            {
                throw new Exception(string.Empty);
            }
        }


        /// <summary>
        /// Writes the sizing mode to attribute 1150, the same attribute that FetchDatabaseRecord
        /// uses in its second filter.
        /// </summary>
        private void InsertSizingMode(short sizingMode)
        {
            if (!qbaseTempFile.setShort(1150, sizingMode))
            {
                throw new Exception(string.Empty);
            }
        }

        /// <summary>
        /// Market areas that match no aid field are skipped. A failed write throws only for the ALL
        /// area, while failed writes for other areas are ignored.
        /// </summary>
        private void InsertWebLinks(List<MarketAreaWebLink> webLinkList)
        {
            if (webLinkList == null || (webLinkList.Count == 0))
            {
                return;
            }

            foreach (var webLink in webLinkList)
            {
                var aid = MagiQpdWebLinkId(webLink.MarketArea);
                if (aid != 0)
                {
                    var result = qbaseTempFile.setStr(aid, webLink.WebLink);
                    if ((webLink.MarketArea == "ALL") && !result)
                    {
                        throw new Exception(string.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Languages that match no aid field and failed writes are both ignored, so descriptions
        /// never stop record creation.
        /// </summary>
        private void InsertDescriptions(List<ProductDescription> descriptionList)
        {
            if (descriptionList == null || (descriptionList.Count == 0))
            {
                return;
            }

            foreach (var description in descriptionList)
            {
                var id = MagiQpdLanguageDescriptionId(description.Language);
                if (id != 0)
                {
                    qbaseTempFile.setStr(id, description.Description);
                }
            }
        }

        /// <summary>
        /// Spaces are removed before storing, so FIN, SWE becomes FIN,SWE.
        /// </summary>
        private void InsertMarketAreas(string marketAreas)
        {
            if (string.IsNullOrEmpty(marketAreas))
            {
                return;
            }

            var strippedMarketAreas = marketAreas.Replace(" ", string.Empty);
            if (!qbaseTempFile.setStr(1512, strippedMarketAreas))
            {
                throw new Exception(string.Empty);
            }
        }

        /// <summary>
        /// Writes nothing and returns false for a null or empty name, and any exception also gives
        /// false; the callers shown do not use the result.
        /// </summary>
        private bool InsertManufacturer(string manufacturer)
        {
            try
            {
                if (!string.IsNullOrEmpty(manufacturer))
                {
                    return qbaseTempFile.setStr(1503, manufacturer);
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        private void InsertGeometryModelId(string modelId, System.IO.MemoryStream modelStream)
        {
            QmodelService.IsLegacyModel(modelStream, out bool isLegacyModel);
            if (isLegacyModel)
            {
                if (!qbaseTempFile.setStr(1525, modelId))
                {
                    throw new Exception(string.Empty);
                }
            }
            else
            {
                if (!qbaseTempFile.setStr(1549, modelId))
                {
                    throw new Exception(string.Empty);
                }
            }
        }

        /// <summary>
        /// Requires an entry for the ALL area, and throws when it is missing or the list is null or
        /// empty. Each area with a known aid field is written, and a failed write throws.
        /// </summary>
        private void InsertProductCodes(List<ProductCode> productCodeList)
        {
            if (productCodeList == null || !productCodeList.Any() ||
                !productCodeList.Exists(pCode => pCode.Area == "ALL"))
            {
                throw new Exception(string.Empty);
            }

            foreach (var productCode in productCodeList)
            {
                var id = MagiQpdProductCodeId(productCode.Area);
                if (id != 0)
                {
                    if (!qbaseTempFile.setStr(id, productCode.Value))
                    {
                        throw new Exception();
                    }
                }
            }
        }

        /// <summary>
        /// Leading and trailing whitespace is trimmed and inner spaces are removed, so " C H "
        /// becomes CH.
        /// </summary>
        private bool InsertInstallationDefinition(string installationDefinition)
        {
            try
            {
                return !string.IsNullOrEmpty(installationDefinition) &&
                       qbaseTempFile.setStr(1513,
                           installationDefinition.Trim().Replace(" ", ""));
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The flags are stored as a long array in attribute 1221. A null or empty list returns
        /// false and writes nothing.
        /// </summary>
        private bool InsertBehavior(List<int> flags)
        {
            try
            {
                if (flags == null || !flags.Any())
                {
                    return false;
                }

                return qbaseTempFile.setLongArray(1221, flags.ToArray());
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Areas whose code is missing or empty are left out. The result can be empty but is not
        /// null, unlike the web link and description readers.
        /// </summary>
        private List<ProductCode> ReadProductCodes(List<string> productCodeAreaList)
        {
            var productCodes = new List<ProductCode>();
            foreach (var productCodeArea in productCodeAreaList)
            {
                var productCodeId = MagiQpdProductCodeId(productCodeArea);
                var productCodeValue = GetDbStringAttributeSilent(qbaseSourceFile, productCodeId);
                if (productCodeValue != string.Empty)
                {
                    productCodes.Add(new ProductCode() { Area = productCodeArea, Value = productCodeValue });
                }
            }

            return productCodes;
        }

        /// <summary>
        /// Returns null instead of an empty list when no web link is found for any of the given
        /// areas.
        /// </summary>
        private List<MarketAreaWebLink> ReadWebLinks(List<string> webLinkAreaList)
        {
            var webLinks = new List<MarketAreaWebLink>();
            foreach (var webLinkArea in webLinkAreaList)
            {
                var webLinkId = MagiQpdWebLinkId(webLinkArea);
                var webLinkValue = GetDbStringAttributeSilent(qbaseSourceFile, webLinkId);
                if (webLinkValue != string.Empty)
                {
                    webLinks.Add(new MarketAreaWebLink() { MarketArea = webLinkArea, WebLink = webLinkValue });
                }
            }

            return webLinks.Count == 0 ? null : webLinks;
        }

        /// <summary>
        /// Returns null instead of an empty list when no language has a description.
        /// </summary>
        private List<ProductDescription> ReadDescriptions(List<string> languageList)
        {
            var descriptions = new List<ProductDescription>();
            foreach (var language in languageList)
            {
                var descriptionId = MagiQpdLanguageDescriptionId(language);
                var descriptionValue = GetDbStringAttributeSilent(qbaseSourceFile, descriptionId);
                if (descriptionValue != string.Empty)
                {
                    descriptions.Add(new ProductDescription()
                    {
                        Description = descriptionValue,
                        Language = language
                    });
                }
            }

            return descriptions.Count == 0 ? null : descriptions;
        }

        /// <summary>
        /// Skips the record when the id or the stream is missing. The using block disposes the
        /// stream after saving, so callers must not use it afterwards.
        /// </summary>
        private void CreateQModelRecord(string modelId, MemoryStream modelStream)
        {
            if (string.IsNullOrEmpty(modelId) || modelStream == null)
            {
                return;
            }

            using (modelStream)
            {
                // The model record uses the model id as its record id, which is the key that
                // FetchQmodelRecord and GetQmodelStreamForRecord look up.
                CreateRecord(ref qbaseTempFile, 4476241u, modelId);
                SetAttachment(modelStream);
                SaveRecord(ref qbaseTempFile);
            }
        }

        /// <summary>
        /// An unknown class name throws the same empty-message exception as a failed create.
        /// </summary>
        private void CreateRecord(ref Qbase.CQbaseFile targetFile, string className, string recId)
        {
            var classId = MagiQpdClassId(className);
            if (classId != 0)
            {
                if (!targetFile.createRec(classId, recId))
                {
                    throw new Exception(string.Empty);
                }
            }
            else
            {
                throw new Exception(string.Empty);
            }
        }

        private void CreateRecord(ref Qbase.CQbaseFile targetFile, uint classId, string recId)
        {
            if (!targetFile.createRec(classId, recId))
            {
                throw new Exception(string.Empty);
            }
        }

        private void SetAttachment(MemoryStream ms)
        {
            if (!qbaseTempFile.setAttachment(ms))
            {
                throw new Exception();
            }
        }

        private void SaveRecord(ref Qbase.CQbaseFile qbaseFile)
        {
            if (!qbaseFile.saveRec())
            {
                throw new Exception(string.Empty);
            }
        }

        private void LockDatabaseForRead(ref Qbase.CQbaseFile qbaseFile)
        {
            if (!qbaseFile.lockForRead())
            {
                throw new Exception();
            }
        }

        private void LockDatabaseForUpdate(ref Qbase.CQbaseFile qbaseFile)
        {
            if (!qbaseFile.lockForUpdate())
            {
                throw new Exception();
            }
        }

        private void UnlockDatabase(ref Qbase.CQbaseFile qbaseFile)
        {
            if (!qbaseFile.endLock())
            {
                throw new Exception(string.Empty);
            }
        }

        /// <summary>
        /// Copies the source's current record into a record object, loads it into the target and
        /// saves it there. The target's current record is then the copy.
        /// </summary>
        private void CopyRecord(ref Qbase.CQbaseFile source, ref Qbase.CQbaseFile target)
        {
            Qbase.CQbRecord record = null;
            if (!source.copyRecTo(ref record))
            {
                throw new Exception(string.Empty);
            }

            if (!target.copyRecFrom(record))
            {
                throw new Exception(string.Empty);
            }

            record.reset();
            SaveRecord(ref target);
        }

        /// <summary>
        /// Sets the new id on the current record and saves it; CopyExtractDeviceRecord then deletes
        /// the record left under the old id.
        /// </summary>
        private void ChangeRecordId(ref Qbase.CQbaseFile file, string newId)
        {
            if (!file.setObjId(newId))
            {
                throw new Exception("Database record ID change failed");
            }

            SaveRecord(ref file);
        }

        private void DeleteRecord(ref Qbase.CQbaseFile file, uint classId, string id)
        {
            if (!file.deleteRec(classId, id))
            {
                throw new Exception("Database record delete failed");
            }

            SaveRecord(ref file);
        }

        private void FetchQmodelRecord(ref Qbase.CQbaseFile source, string qmodelId)
        {
            if (!source.fetchEqualRec(4476241u, qmodelId))
            {
                throw new Exception("Model not found.");
            }
        }

        /// <summary>
        /// A missing or empty attachment is skipped, but the target record is still saved. The
        /// returned stream may be null in that case.
        /// </summary>
        private MemoryStream CopyAttachment(ref Qbase.CQbaseFile source, ref Qbase.CQbaseFile target)
        {
            MemoryStream ms = null;
            if (source.getAttachment(ref ms) && ms.Length > 0)
            {
                if (!target.setAttachment(ms))
                {
                    throw new Exception(string.Empty);
                }
            }

            SaveRecord(ref target);
            return ms;
        }

        /// <summary>
        /// Fetches each variant by record id, so every id in the size list must exist in the
        /// source, otherwise "Product not found." is thrown.
        /// </summary>
        private void CopyVariantRecords(ref Qbase.CQbaseFile source, ref Qbase.CQbaseFile target, uint qpdClass,
            string[] sizeList)
        {
            foreach (var variant in sizeList)
            {
                FetchDatabaseRecordWithID(ref source, variant, qpdClass);
                CopyRecord(ref source, ref target);
            }
        }

        /// <summary>
        /// First filters on the ALL product code equal to the first entry. When a second entry
        /// exists, it also filters attribute 1150 using that entry as the operator and an empty
        /// value, for example ! or an empty string. If no member matches, it retries with attribute
        /// 1505, then with the value as a record id.
        /// </summary>
        private void FetchDatabaseRecord(ref Qbase.CQbaseFile source, List<string> searchCriteria, uint magiqpdClass)
        {
            var notFoundMessage = "Product not found.";
            source.resetFilters();
            if (!source.setFilter(aid.ProductCodeALL, "=", searchCriteria[0]))
            {
                throw new Exception(notFoundMessage);
            }

            if (searchCriteria.Count > 1 && !source.setFilter(1150, searchCriteria[1], string.Empty))
            {
                throw new Exception(notFoundMessage);
            }

            if (!source.fetchFirstMember(magiqpdClass))
            {
                // The filters are reset before the retry, so the attribute 1150 condition does not
                // apply to it.
                source.resetFilters();

                if (!source.setFilter(1505, "=", searchCriteria[0]))
                {
                    throw new Exception(notFoundMessage);
                }

                if (!source.fetchFirstMember(magiqpdClass) && !source.fetchEqualRec(magiqpdClass, searchCriteria[0]))
                {
                    throw new Exception(notFoundMessage);
                }
            }
        }

        /// <summary>
        /// Returns the fetch result instead of throwing when nothing matches. A filter that cannot
        /// be set still throws.
        /// </summary>
        private bool FetchDatabaseRecord(ref Qbase.CQbaseFile source, Dictionary<short, string> searchCriterias,
            uint magiqpdClass)
        {
            var notFoundMessage = "Product not found.";
            source.resetFilters();
            foreach (var criteria in searchCriterias)
            {
                if (!source.setFilter(criteria.Key, "=", criteria.Value))
                {
                    throw new Exception(notFoundMessage);
                }
            }

            return source.fetchFirstMember(magiqpdClass);
        }

        private void FetchDatabaseRecordWithID(ref Qbase.CQbaseFile source, string searchCriteria, uint magiqpdClass)
        {
            if (!source.fetchEqualRec(magiqpdClass, searchCriteria))
            {
                throw new Exception("Product not found.");
            }
        }

        /// <summary>
        /// The strict variant throws with an empty message when the attribute is missing; the
        /// silent variant below returns an empty string.
        /// </summary>
        private string GetDbStringAttribute(Qbase.CQbaseFile database, short attributeId)
        {
            string attr = string.Empty;
            if (!database.getStr(attributeId, ref attr))
            {
                throw new Exception(string.Empty);
            }

            return attr;
        }

        private string GetDbStringAttributeSilent(Qbase.CQbaseFile database, short attributeId)
        {
            string attr = string.Empty;
            if (!database.getStr(attributeId, ref attr))
            {
                return string.Empty;
            }

            return attr;
        }

        private void SetDbStringAttribute(Qbase.CQbaseFile database, short attributeId, string attributeValue)
        {
            if (!database.setStr(attributeId, attributeValue))
            {
                throw new Exception(string.Empty);
            }
        }

        private void SetDbStringArrayAttribute(Qbase.CQbaseFile database, short attributeId, string[] array)
        {
            if (!database.setStrArray(attributeId, array))
            {
                throw new Exception(string.Empty);
            }
        }

        private void SetDbShortAttribute(Qbase.CQbaseFile database, short attributeId, short attributeValue)
        {
            if (!database.setShort(attributeId, attributeValue))
            {
                throw new Exception(string.Empty);
            }
        }

        private short GetDbShortAttribute(Qbase.CQbaseFile database, short attributeId)
        {
            short attributeValue = 0;
            if (!database.getShort(attributeId, ref attributeValue))
            {
                throw new Exception(string.Empty);
            }

            return attributeValue;
        }

        /// <summary>
        /// Returns -1 for a missing attribute so that case can be told apart from a stored 0.
        /// </summary>
        private short GetDbShortAttributeSilent(Qbase.CQbaseFile database, short attributeId)
        {
            short attributeValue = 0;
            if (!database.getShort(attributeId, ref attributeValue))
            {
                return -1;
            }

            return attributeValue;
        }

        /// <summary>
        /// Stores one electrical connection as a single struct in attribute 1694; null data stores
        /// nothing.
        /// </summary>
        private void InsertElectConnDimData(ElectConnDimData electData)
        {
            if (electData == null)
            {
                return;
            }

            var data = new CqpdElectConnDimData()
            {
                connId = electData.ConnId,
                cosPhi = electData.CosPhi,
                current = electData.Current,
                phases = electData.Phases,
                power = electData.Power,
                voltage = electData.Voltage
            };
            if (!qbaseTempFile.setStruct(1694, data))
            {
                throw new Exception(string.Empty);
            }
        }

        /// <summary>
        /// Copies the size list, attribute 1604, of the current source record; a missing list
        /// throws.
        /// </summary>
        private List<string> GetSizeListVariantIDs()
        {
            string[] sizeList = null;
            var variantIds = new List<string>();
            if (!qbaseSourceFile.getStrArray(1604, ref sizeList))
            {
                throw new Exception("Family variant list not found.");
            }

            foreach (var variantId in sizeList)
            {
                variantIds.Add(variantId);
            }

            return variantIds;
        }

        /// <summary>
        /// Reads from the current source record and sets Class only for families. Product codes and
        /// web links are tried for six areas and descriptions for twelve languages.
        /// </summary>
        private DBCommon ReadCommonAttributes(DBCommon product, string id, string className, bool isVariant = false)
        {
            product.ID = id;
            if (!isVariant)
            {
                product.Class = className;
            }

            product.ProductCodes =
                ReadProductCodes(new List<string>() { "ALL", "FIN", "SWE", "NOR", "DNK", "GBR" });
            product.Descriptions = ReadDescriptions(new List<string>()
            {
                "FIN", "SWE", "NOR", "DNK", "GBR", "DEU",
                "POL", "CZE", "ITA", "RUS", "ESP", "FRA"
            });
            product.Manufacturer = GetDbStringAttributeSilent(qbaseSourceFile, 1503);
            product.MarketAreas = GetDbStringAttributeSilent(qbaseSourceFile, 1512);
            product.WebLinks = ReadWebLinks(new List<string>()
                { "ALL", "FIN", "SWE", "NOR", "DNK", "GBR" });
            return product;
        }


        /// <summary>
        /// For shape 0, the diameter goes into b and 0 into h; any other shape stores width and
        /// height. For example, shape 0 with diameter 125 gives b 125 and h 0. The reserve fields
        /// are set to 0, and any exception, including a null list, returns false.
        /// </summary>
        private bool InsertConnectionPortSizes(List<ConnectionPort> ports)
        {
            try
            {
                var conPortArr = new CConnectionPortSizes[ports.Count];
                for (var i = 0; i < ports.Count; i++)
                {
                    float b, h;
                    if (ports[i].Shape == 0)
                    {
                        b = (float)ports[i].Diameter;
                        h = 0.0f;
                    }
                    else
                    {
                        b = (float)ports[i].Width;
                        h = (float)ports[i].Height;
                    }

                    conPortArr[i] = new CConnectionPortSizes
                    {
                        connectionpointID = ports[i].ID,
                        shape = ports[i].Shape,
                        b = b,
                        h = h,
                        reserve1 = 0,
                        reserve2 = 0,
                        reserve3 = 0.0f
                    };
                }

                return qbaseTempFile.setStructArray(1647, conPortArr);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Writes all four parts. Each writer returns false instead of throwing for null data, so
        /// missing parts are skipped.
        /// </summary>
        private void WriteHeatingAndCoolingDiagramAndCurveData(HeatingCoolingDimData hnDiagramData,
            HeatingCoolingDimData cnDiagramData, DpCurve hnDpCurve, DpCurve cnDpCurve)
        {
            WriteHeatingDiagramData(hnDiagramData);
            WriteCoolingDiagramData(cnDiagramData);
            WriteHeatingDpCurve(hnDpCurve);
            WriteCoolingDpCurve(cnDpCurve);
        }

        /// <summary>
        /// Heating data goes to attribute 1649, and the cooling writer below uses 1648 with the
        /// same layout. Pumps use this writer for their pump diagram.
        /// </summary>
        private bool WriteHeatingDiagramData(HeatingCoolingDimData diagramData)
        {
            try
            {
                if (diagramData == null)
                {
                    return false;
                }

                var hnDevDimDdata = new CHnDeviceDimData
                {
                    DN = diagramData.Dn,
                    Func = diagramData.Function,
                    DpMin = diagramData.DpMinKpa,
                    DpMax = diagramData.DpMaxKpa,
                    QvMin = diagramData.FlowMinLs,
                    QvMax = diagramData.FlowMaxLs
                };
                return qbaseTempFile.setStruct(1649, hnDevDimDdata);
            }
            catch
            {
                return false;
            }
        }

        private bool WriteCoolingDiagramData(HeatingCoolingDimData diagramData)
        {
            try
            {
                if (diagramData == null)
                {
                    return false;
                }

                var cnDevDimDdata = new CCnDeviceDimData
                {
                    DN = diagramData.Dn,
                    Func = diagramData.Function,
                    DpMin = diagramData.DpMinKpa,
                    DpMax = diagramData.DpMaxKpa,
                    QvMin = diagramData.FlowMinLs,
                    QvMax = diagramData.FlowMaxLs
                };
                return qbaseTempFile.setStruct(1648, cnDevDimDdata);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The pressure is taken from DpRefKpa, unlike the air dp curve, which uses DpRef.
        /// </summary>
        private bool WriteCoolingDpCurve(DpCurve curve)
        {
            try
            {
                return curve != null && qbaseTempFile.setStruct(1632,
                    new CCnDpCurve { Dp = curve.DpRefKpa, Qv = curve.FlowRef });
            }
            catch
            {
                return false;
            }
        }

        private bool WriteHeatingDpCurve(DpCurve curve)
        {
            try
            {
                return curve != null && qbaseTempFile.setStruct(1631,
                    new CHnDpCurve { Dp = curve.DpRefKpa, Qv = curve.FlowRef });
            }
            catch
            {
                return false;
            }
        }

        private HeatingCoolingDimData ReadHeatingDiagramData()
        {
            var hnDevDimDdata =
                (CHnDeviceDimData)qbaseSourceFile.getStruct(1649,
                    typeof(CHnDeviceDimData));
            if (hnDevDimDdata == null)
            {
                return null;
            }

            var diagramData = new HeatingCoolingDimData
            {
                Function = hnDevDimDdata.Func,
                FlowMinLs = hnDevDimDdata.QvMin,
                FlowMaxLs = hnDevDimDdata.QvMax,
                DpMinKpa = hnDevDimDdata.DpMin,
                DpMaxKpa = hnDevDimDdata.DpMax,
                Dn = hnDevDimDdata.DN
            };

            return diagramData;
        }

        private HeatingCoolingDimData ReadCoolingDiagramData()
        {
            var cnDevDimDdata =
                (CCnDeviceDimData)qbaseSourceFile.getStruct(1648,
                    typeof(CCnDeviceDimData));
            if (cnDevDimDdata == null)
            {
                return null;
            }

            var diagramData = new HeatingCoolingDimData
            {
                Function = cnDevDimDdata.Func,
                FlowMinLs = cnDevDimDdata.QvMin,
                FlowMaxLs = cnDevDimDdata.QvMax,
                DpMinKpa = cnDevDimDdata.DpMin,
                DpMaxKpa = cnDevDimDdata.DpMax,
                Dn = cnDevDimDdata.DN
            };

            return diagramData;
        }

        private DpCurve ReadHeatingCurve()
        {
            var hnCurve =
                (CHnDpCurve)qbaseSourceFile.getStruct(1631, typeof(CHnDpCurve));
            if (hnCurve != null)
            {
                var diagramData = new DpCurve
                {
                    DpRefKpa = hnCurve.Dp,
                    FlowRef = hnCurve.Qv
                };

                return diagramData;
            }

            return null;
        }

        private DpCurve ReadCoolingCurve()
        {
            var cnCurve =
                (CCnDpCurve)qbaseSourceFile.getStruct(1632, typeof(CCnDpCurve));
            if (cnCurve != null)
            {
                var diagramData = new DpCurve
                {
                    DpRefKpa = cnCurve.Dp,
                    FlowRef = cnCurve.Qv
                };
                return diagramData;
            }

            return null;
        }

        /// <summary>
        /// Follows the same sequence as air devices: family record, variant records, model record,
        /// then the stream. Any failure is replaced by a message without the inner text.
        /// </summary>
        public void CreatePumpRecords(Models.Pump.Pump pump)
        {
            try
            {
                if (pump == null)
                {
                    throw new Exception();
                }

                CreatePumpFamilyRecord(pump);
                CreatePumpVariantRecords(pump);
                CreateQModelRecord(pump.GeometryModelID, pump.GetModelStream());
                pump.QpdMemoryStream = CreateFamilyStreamFromDatabase(pump.QpdTempFileName, pump.Class, pump.ID);
            }
            catch
            {
                throw new Exception("Database handling error.");
            }
        }

        private void CreatePumpFamilyRecord(Models.Pump.Pump pump)
        {
            CreateRecord(ref qbaseTempFile, pump.Class, pump.ID);
            InsertProductCodes(pump.ProductCodes);
            InsertManufacturer(pump.Manufacturer);
            InsertMarketAreas(pump.MarketAreas);
            InsertWebLinks(pump.WebLinks);
            InsertDescriptions(pump.Descriptions);
            InsertVariantIDsToSizeList(pump.GetDatabaseVariantIdList());
            InsertGeometryModelId(pump.GeometryModelID, pump.GetModelStream());
            InsertSizingMode((short)SizingModes.ProductSelection);
            SaveRecord(ref qbaseTempFile);
        }

        private void CreatePumpVariantRecords(Models.Pump.Pump pump)
        {
            foreach (var variant in pump.Variants)
            {
                CreateRecord(ref qbaseTempFile, pump.Class, variant.ID);
                WriteHeatingDiagramData(variant.PumpDiagram);
                InsertProductCodes(variant.ProductCodes);
                InsertWebLinks(variant.WebLinks);
                InsertGeometryModelParameters(variant.GeometryModelParams);
                WritePumpRpmCurves(variant.PumpRpmCurves);
                WritePumpOperationRangeCurves(variant.PumpRangeCurves);
                SaveRecord(ref qbaseTempFile);
            }
        }

        /// <summary>
        /// Flattens all curves into one array in attribute 1708, where each point repeats its
        /// curve's Rpm. For example, two curves with Rpm 1500 and 3000 and three and four points
        /// give seven entries. A missing list or any curve without points throws.
        /// </summary>
        private void WritePumpRpmCurves(List<RpmCurve> rpmCurves)
        {
            if (rpmCurves == null || rpmCurves.Count == 0 ||
                rpmCurves.Any(rpmCurve => rpmCurve.RpmCurvePoints.Count == 0))
            {
                throw new Exception(string.Empty);
            }

            var rpmCurvePoints = new CQvDpPointsPump[rpmCurves.Sum(rpmCurve => rpmCurve.RpmCurvePoints.Count)];
            var i = 0;
            foreach (var rpmCurve in rpmCurves)
            {
                foreach (var rpmCurvePoint in rpmCurve.RpmCurvePoints)
                {
                    rpmCurvePoints[i++] = new CQvDpPointsPump()
                    {
                        Rpm = (float)rpmCurve.Rpm,
                        Qv = (float)rpmCurvePoint.FlowLs,
                        dP = (float)rpmCurvePoint.DpKpa
                    };
                }
            }

            if (!qbaseTempFile.setStructArray(1708, rpmCurvePoints))
            {
                throw new Exception(string.Empty);
            }
        }

        /// <summary>
        /// Requires exactly two range curves; any other count writes nothing. Side is stored in
        /// field a of the same struct that adjustable curves use, in attribute 1652.
        /// </summary>
        private void WritePumpOperationRangeCurves(List<RangeCurve> rangeCurves)
        {
            if (rangeCurves == null || rangeCurves.Count != 2)
            {
                return;
            }

            var presCurves = new CaDpCurves[2];
            int i = 0;
            foreach (var rangeCurve in rangeCurves)
            {
                presCurves[i++] = new CaDpCurves
                {
                    a = (float)rangeCurve.Side,
                    Dp = (float)rangeCurve.DpKpa,
                    Qv = (float)rangeCurve.FlowLs,
                };
            }

            if (!qbaseTempFile.setStructArray(1652, presCurves))
            {
                throw new Exception(string.Empty);
            }
        }

        /// <summary>
        /// Writes one record of class hShuntStationType and sets its attributes with the
        /// non-short-circuit &amp;, so every write is attempted before the combined result is
        /// checked. Four pipe connections, ids 301 to 304, are built from the model parameters, and
        /// the record is saved only when all four are built and stored. The model record is added
        /// only for new shunt units.
        /// </summary>
        public void CreateShuntRecords(Shunt shunt)
        {
            bool success = true;
            try
            {
                CreateRecord(ref qbaseTempFile, "hShuntStationType", shunt.ProductId);
                success &= qbaseTempFile.setStr(aid.DescriptionGBR, shunt.DescriptionGBR) &
                           qbaseTempFile.setStr(aid.DescriptionSWE, shunt.DescriptionSWE) &
                           qbaseTempFile.setStr(1503, shunt.Manufacturer) &
                           qbaseTempFile.setStr(aid.ProductCodeALL, shunt.ProductCode) &
                           qbaseTempFile.setStr(1549, shunt.GeometryModelID) &
                           qbaseTempFile.setStr(1507, shunt.QModelParams) &
                           qbaseTempFile.setStr(1512, shunt.MarketArea) &
                           qbaseTempFile.setStr(1587, shunt.ProductURL) &
                           qbaseTempFile.setShort(1150, shunt.SizingMode) &
                           qbaseTempFile.setShort(1153, shunt.CValve.Position);

                if (!success)
                {
                    throw new Exception("Shunt database creation failure.");
                }

                var modelParams = shunt.CreateQModelParamsDictionary();
                var pipeArr = new CqpdPipeConnectionInfo[4];
                // A single D gives all four connections the same dn; for example, D=50 gives dn 50
                // on each. Otherwise D1 to D4 are used in the order primary supply, primary
                // return, secondary supply, secondary return. float.TryParse without a culture
                // argument follows the current culture's decimal separator.
                if (modelParams.TryGetValue("D", out var dn))
                {
                    if (float.TryParse(dn, out var d))
                    {
                        pipeArr[0] = new CqpdPipeConnectionInfo
                        {
                            connId = 301, dn = d, functionId = (short)PipeConnFunctID.primSupply, subItemId = 101,
                        };
                        pipeArr[1] = new CqpdPipeConnectionInfo
                        {
                            connId = 302, dn = d, functionId = (short)PipeConnFunctID.primReturn, subItemId = 101
                        };
                        pipeArr[2] = new CqpdPipeConnectionInfo
                        {
                            connId = 303, dn = d, functionId = (short)PipeConnFunctID.secSupply, subItemId = 201
                        };
                        pipeArr[3] = new CqpdPipeConnectionInfo
                        {
                            connId = 304, dn = d, functionId = (short)PipeConnFunctID.secReturn, subItemId = 201
                        };
                    }
                    else
                    {
                        throw new Exception("Get shunt pipe connection info failed.");
                    }
                }
                else if (modelParams.TryGetValue("D1", out var d1Str) &&
                         modelParams.TryGetValue("D2", out var d2Str) &&
                         modelParams.TryGetValue("D3", out var d3Str) &&
                         modelParams.TryGetValue("D4", out var d4Str))
                {
                    if (float.TryParse(d1Str, out var d1) && float.TryParse(d2Str, out var d2) &&
                        float.TryParse(d3Str, out var d3) && float.TryParse(d4Str, out var d4))
                    {
                        pipeArr[0] = new CqpdPipeConnectionInfo
                        {
                            connId = 301, dn = d1, functionId = (short)PipeConnFunctID.primSupply, subItemId = 101,
                        };
                        pipeArr[1] = new CqpdPipeConnectionInfo
                        {
                            connId = 302, dn = d2, functionId = (short)PipeConnFunctID.primReturn, subItemId = 101
                        };
                        pipeArr[2] = new CqpdPipeConnectionInfo
                        {
                            connId = 303, dn = d3, functionId = (short)PipeConnFunctID.secSupply, subItemId = 201
                        };
                        pipeArr[3] = new CqpdPipeConnectionInfo
                        {
                            connId = 304, dn = d4, functionId = (short)PipeConnFunctID.secReturn, subItemId = 201
                        };
                    }
                    else
                    {
                        throw new Exception("Get shunt pipe connection info failed.");
                    }
                }
                else
                {
                    throw new Exception("Unknown shunt pipe connection info.");
                }

                if (!qbaseTempFile.setStructArray(1695, pipeArr))
                {
                    throw new Exception("Shunt pipe connection info set failed.");
                }

                SaveRecord(ref qbaseTempFile);
                if (shunt.IsNewShuntUnit())
                {
                    CreateQModelRecord(shunt.GeometryModelID, shunt.GetModelStream());
                }
            }
            catch (Exception exception)
            {
                throw new Exception("Shunt database generation failed." + Environment.NewLine +
                                    exception.Message);
            }
        }

        /// <summary>
        /// Fills the shunt's stream only while it is null, reading the file named by the shunt's
        /// own temporary file name.
        /// </summary>
        public void SetDatabaseStream(ref Shunt shunt)
        {
            if (shunt.QpdMemoryStream == null)
            {
                shunt.QpdMemoryStream = GetDatabaseStream(shunt.QpdTempFileName);
            }
        }

        /// <summary>
        /// Reads a public static field by name through reflection. For an unknown name GetField
        /// returns null and the GetValue call throws, which the callers catch.
        /// </summary>
        private static object GetId<T>(string name)
        {
            return typeof(T).GetField(name).GetValue(null);
        }

        /// <summary>
        /// For example, dSupplyType returns the value of cid.dSupplyType. An unknown name returns
        /// 0, which the callers treat as an unknown class.
        /// </summary>
        public static uint MagiQpdClassId(string className)
        {
            try
            {
                return (uint)GetId<cid>(className);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Builds field names such as DescriptionFIN from the language in upper case. An unknown or
        /// null language returns 0.
        /// </summary>
        public static short MagiQpdLanguageDescriptionId(string language)
        {
            try
            {
                return (short)GetId<aid>("Description" + language.ToUpper());
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Builds ProductCode plus the area in upper case, so fin maps to ProductCodeFIN; unknown
        /// or null input returns 0.
        /// </summary>
        public static short MagiQpdProductCodeId(string productCode)
        {
            try
            {
                return (short)GetId<aid>("ProductCode" + productCode.ToUpper());
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// ALL maps to the field qpdWeblink with no suffix, while other areas append their
        /// upper-case code.
        /// </summary>
        public static short MagiQpdWebLinkId(string webLink)
        {
            try
            {
                if (webLink.ToUpper() == "ALL")
                {
                    return (short)GetId<aid>("qpdWeblink");
                }

                return (short)GetId<aid>("qpdWeblink" + webLink.ToUpper());
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Maps a cid class to the name of a partClassId member selected by its numeric value.
        /// Classes without a case, and names that are not cid fields, give an empty string.
        /// </summary>
        public static string MagiQpdSrvClassName(string className)
        {
            try
            {
                switch ((uint)GetId<cid>(className))
                {
                    case cid.dOutdoorType:
                        return Enum.GetName(typeof(partClassId), 207);
                    case cid.dExhaustType:
                        return Enum.GetName(typeof(partClassId), 208);
                    case cid.dExtractType:
                        return Enum.GetName(typeof(partClassId), 202);
                    case cid.dSupplyType:
                        return Enum.GetName(typeof(partClassId), 201);
                    case cid.dSilencerType:
                        return Enum.GetName(typeof(partClassId), 205);
                    case cid.dFlowDamperType:
                        return Enum.GetName(typeof(partClassId), 203);
                    case cid.dFireDamperType:
                        return Enum.GetName(typeof(partClassId), 204);
                    case cid.CoolingBeamType:
                        return Enum.GetName(typeof(partClassId), 401);
                    case 5591880:
                        return Enum.GetName(typeof(partClassId), 330);
                    case 5591112:
                        return Enum.GetName(typeof(partClassId), 319);
                    case cid.dFanType:
                        return Enum.GetName(typeof(partClassId), 210);
                    case 4408899:
                        return Enum.GetName(typeof(partClassId), 402);
                    case 5724225:
                        return Enum.GetName(typeof(partClassId), 206);
                    default:
                        return string.Empty;
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// An empty name from the mapping above makes Enum.Parse throw, and this method then
        /// returns 0.
        /// </summary>
        public static int MagiQpdSrvClassId(string className)
        {
            try
            {
                var srvClassName = MagiQpdSrvClassName(className);
                return (int)Enum.Parse(typeof(partClassId), srvClassName);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Reverse of part of the mapping above, covering seven classes; any other id gives an
        /// empty string.
        /// </summary>
        public static string MagiQpdDictionaryClassName(int classId)
        {
            switch (classId)
            {
                case 201: //supply
                    return "dSupplyType";
                case 202: //extract
                    return "dExtractType";
                case 208: //exhaust
                    return "dExhaustType";
                case 207: //outdoor
                    return "dOutdoorType";
                case 401: //cooling beam
                    return "CoolingBeamType";
                case 203: //flow damper
                    return "dFlowDamperType";
                case 204: //fire damper
                    return "dFireDamperType";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Returns -1 when the name is not a partClassId member, while MagiQpdSrvClassId returns 0
        /// in that case.
        /// </summary>
        public static int MagiQpdSrvClassIdWithName(string name)
        {
            try
            {
                return (int)Enum.Parse(typeof(partClassId), name);
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Looks for ;name= first so the name is not matched at the end of another parameter, then
        /// for name= anywhere. The value runs from the = after the match to the next ; or to the
        /// end. For example, L=1000;B=400;H=300 gives 400 for B; for L, ;L= is not found, L= is at
        /// index 0, and the value is 1000.
        /// </summary>
        public static string GetQmodelParameterValue(string paramName, string qmodelParameters)
        {
            var paramId = ";" + paramName + "=";
            var startIndex = qmodelParameters.IndexOf(paramId, StringComparison.Ordinal);
            if (startIndex == -1)
            {
                paramId = paramName + "=";
                startIndex = qmodelParameters.IndexOf(paramId, StringComparison.Ordinal);
            }

            if (startIndex != -1)
            {
                var first = qmodelParameters.IndexOf("=", startIndex + 1, StringComparison.Ordinal);
                var second = qmodelParameters.IndexOf(";", startIndex + 1, StringComparison.Ordinal);
                if (first >= 0 || second >= 0)
                {
                    return qmodelParameters.Substring(first + 1,
                        (second < 0 ? qmodelParameters.Length : second) - (first + 1));
                }
            }

            return string.Empty;
        }
    }
}
