/*
 * Wraps a single MagiCOM object and turns typed .NET calls into the path-addressed attribute reads
 * and writes and the XML command strings that object accepts. GetPartAttribute and
 * SetPartAttribute read and write one attribute per call, converting text through TypeDescriptor
 * converters. The connection walkers, type checks, project readers and unit readers are all built
 * on those two methods. The create, move, erase, select and product-data methods each build one
 * XML document with XmlWriter or XDocument, pass its text to the matching MagiCOM call and return
 * the handle text it reports. Binary payloads travel through numbered binary variables: the slot
 * is filled, an attribute or XML element names the slot number, and the slot is freed afterwards.
 * Callers reach the shared instance through GetMagiComUtilsInstance, which rebuilds it when its
 * MagiCOM object is missing or reports that no instance was created.
 */
using System;
using System.Text;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using System.IO;

using BelviLix.Plugins;
using BelviLix.Plugins.CAD.Utils;
using BelviLix.Plugins.Common;
using BelviLix.Plugins.Utils;

using System.Collections.Generic;
using System.Xml;

using System.ComponentModel;
using System.Windows;
using System.Globalization;
using System.Linq;

namespace BelviLix.Plugins.MagiCOM
{
    /// <summary>
    /// Every public operation funnels into the one MagiCOM object held in magiCom, either as a
    /// single attribute get or set addressed by a path string, or as one XML command string built
    /// here and handed over whole. Instances can be obtained only through GetMagiComUtilsInstance
    /// because the constructor is private.
    /// </summary>
    public class MagiComUtils
    {
        /// <summary>
        /// Shared instance returned by GetMagiComUtilsInstance. It is replaced, not repaired,
        /// whenever it is null, has no MagiCOM object, or its MagiCOM object reports
        /// McComInstanceCreated as false, so a caller holding an older reference keeps talking to
        /// the old MagiCOM object.
        /// </summary>
        private static MagiComUtils magiComUtils;

        /// <summary>
        /// Assigned only in the private constructor. All attribute reads and writes,
        /// binary-variable calls and XML commands in this class go through this object, and the
        /// logging switches below are stored on it rather than here.
        /// </summary>
        private MagiCOM magiCom;

        /// <summary>
        /// Function names accepted by CreateConnectionStub, which compares its functionName
        /// argument against these values with ==. The fields are static readonly strings rather
        /// than const, so they cannot appear as switch case labels; CreateConnectionStub also tests
        /// a literal "HeatingDevice" that has no field here.
        /// </summary>
        public class ConnectionStub_FunctionalType
        {
            public ConnectionStub_FunctionalType() { }
            public static readonly string Fan = "Fan";
            public static readonly string DuctworkRoot = "DuctworkRoot";
            public static readonly string Pump = "Pump";
            public static readonly string PipeworkRoot = "PipeworkRoot";
            public static readonly string Plug = "Plug";
            public static readonly string TerminalDevice = "TerminalDevice";
            public static readonly string WaterDevice = "WaterDevice";
            public static readonly string Radiator = "Radiator";
            public static readonly string HotColdWaterJoint = "HotColdWaterJoint";
            public static readonly string HotCircWaterJoint = "HotCircWaterJoint";
            public static readonly string NBranch = "NBranch";
            public static readonly string Component = "Component";
            public static readonly string GasDevice = "GasDevice";
        }

        public const string PartNamePipe = "Pipe";
        /// <summary>
        /// Lowercased, this text equals the "open end" substring that GetPipeDuctOpenEndHandle
        /// searches for in part type names.
        /// </summary>
        public const string PartNameOpenEnd = "Open end";


        /// <summary>
        /// Overload without a fallback: a failed read returns default(T), which is null for string,
        /// 0 for int and double, and the origin for Point3D, so callers comparing against those
        /// values cannot tell a failed read from a stored one.
        /// </summary>
        public T GetPartAttribute<T>(string handle, string name)
        {
            return GetPartAttribute(handle, name, default(T));
        }

        public T GetPartAttribute<T>(string handle, string name, T defaultValue)
        {
            string attributeText;
            // GetPartAtt signals success with 0; any other return code skips conversion and yields
            // defaultValue. The text is converted by the TypeDescriptor converter for T with
            // invariant culture, so "1.5" parses as 1.5 on every machine; text the converter
            // cannot parse raises its exception out of this method instead of falling back.
            // Example: GetPartAttribute<int>(h, "count(/part/connection)", 0) returns 3 for the
            // text "3" and 0 on a nonzero code.
            if (magiCom.GetPartAtt(handle, name, out attributeText) == 0)
            {
                TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
                if (converter != null)
                {
                    // The cast unboxes the converter result; for a string T the string converter
                    // hands back the attribute text unchanged.
                    return (T)converter.ConvertFromInvariantString(attributeText);
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Point3D and Vector3D values are sent as three separate doubles through SetPartAttPoint,
        /// so no text formatting is involved for them. Any other value is sent as value.ToString(),
        /// which formats doubles with the current culture; callers such as SetAirFlowLimits
        /// therefore pass pre-formatted invariant strings. The value must not be null on that path.
        /// Returns the MagiCOM result code, and the initial -1 is overwritten in every branch.
        /// </summary>
        public int SetPartAttribute<T>(string handle, string name, T value)
        {
            int ret = -1;
            // T is unconstrained, so the value is type-tested and then cast through object; a
            // direct cast from T to Point3D does not compile.
            if (value is Point3D)
            {
                Point3D pt = (Point3D) (object)value;
                ret = magiCom.SetPartAttPoint(handle, name, pt.X, pt.Y, pt.Z);
            }
            else if (value is Vector3D)
            {
                Vector3D v = (Vector3D) (object)value;
                // Vectors use the same point setter as points; only their three components are
                // passed.
                ret = magiCom.SetPartAttPoint(handle, name, v.X, v.Y, v.Z);
            }
            else
            {
                ret = magiCom.SetPartAtt(handle, name, value.ToString());
            }
            return ret;
        }

        /// <summary>
        /// Copies the whole stream into numbered binary variable ivar. The slot size is set from
        /// Length first, the bytes are read into one array, and the array is sent as a hex string
        /// at offset 0. The stream needs a usable Length and is disposed by the using block, so
        /// callers must not touch it afterwards. Only the SetBinVariableData code is returned; the
        /// result of the size call is not checked.
        /// </summary>
        public int BinVariableSetData(int ivar, Stream dataStream)
        {
            int ret = -1;
            // Size is taken from Length before the rewind below, so it counts the whole stream,
            // not only what remains after the current position.
            magiCom.SetBinVariableSize(ivar, (int) dataStream.Length);
            using (dataStream)
            {
                if (dataStream.CanSeek)
                {
                    // Rewinds a seekable stream that has already been read or written, so the full
                    // content is sent; a non-seekable stream is read from wherever it stands.
                    dataStream.Position = 0;
                }
                var numBytesToRead = dataStream.Length;
                var fileContent = new byte[dataStream.Length];
                int numBytesRead = 0;
                // Read may return fewer bytes than requested, hence the loop. Example with a
                // 10-byte stream delivered as 6 and then 4 bytes: after the first pass
                // numBytesRead is 6 and numBytesToRead 4, after the second 10 and 0, and the loop
                // ends.
                do
                {
                    int bytesRead = dataStream.Read(fileContent, numBytesRead, (int)numBytesToRead);

                    // A zero-byte read means end of stream. The loop stops and any unread tail of
                    // fileContent stays zero-filled, so the data sent still has the length set
                    // above.
                    if (bytesRead == 0)
                    {
                        numBytesRead = (int) numBytesToRead;
                        numBytesToRead = 0;
                        break;
                    }

                    numBytesRead += bytesRead;
                    numBytesToRead -= bytesRead;
                } while (numBytesToRead > 0);

                // Data is written starting at offset 0 of the slot, matching the size set at the
                // top.
                ret = magiCom.SetBinVariableData(ivar, 0 , TypeConversion.ByteArrayToHexString(fileContent));
            }

            return ret;
        }

        // Alternative version
        public int BinVariableSetData(int index, byte[] data)
        {
            // Array form of the stream overload: size from the array length, data from the whole
            // array at offset 0, with no stream to rewind or dispose. data must not be null.
            magiCom.SetBinVariableSize(index, data.Length);
            return magiCom.SetBinVariableData(index, 0, TypeConversion.ByteArrayToHexString(data));
        }

        public int BinVariableSetData(int ivar, string filename)
        {
            // Opens the file read-only and delegates. The stream overload disposes the FileStream,
            // and the Close and the using block here then act on an already disposed stream, which
            // FileStream allows.
            using (FileStream qBaseStream = File.OpenRead(filename))
            {
                int retCode = BinVariableSetData(ivar, qBaseStream);
                qBaseStream.Close();
                return retCode;
            }
        }

        /// <summary>
        /// Releases a slot filled by BinVariableSetData. Callers in this class free a slot only
        /// after the attribute or command that refers to it by number has been sent.
        /// </summary>
        public int BinVariableFree(int ivar)
        {
            return magiCom.FreeBinVariable(ivar);
        }

        /// <summary>
        /// Reads one connection's position, direction, normal, shape and size through separate
        /// attribute paths indexed by connInd, the zero-based index also used by
        /// GetPartConnectionsData. Each read that returns a nonzero code leaves that member at its
        /// PartConnectionData default. The reads run in a fixed order inside one try block. An
        /// exception in any of them, for example a dimension text that the int converter rejects,
        /// ends the reading, and the partly filled object is still returned.
        /// </summary>
        public PartConnectionData GetPartConnectionData(string handle, int connInd)
        {
            PartConnectionData connData = new PartConnectionData();

            try
            {
                // The Point3D converter parses the returned text with invariant culture; direction
                // and normal below are parsed the same way with the Vector3D converter.
                string connPositionAttId = string.Format("/part/connection[{0}]/position/wcs", connInd);
                string result;
                if (magiCom.GetPartAtt(handle, connPositionAttId, out result) == 0)
                {
                    TypeConverter converter = TypeDescriptor.GetConverter(typeof(Point3D));
                    if (converter != null)
                    {
                        connData.Position = (Point3D)converter.ConvertFromInvariantString(result);
                    }
                }

                string connDirectionAttId = string.Format("/part/connection[{0}]/direction/wcs", connInd);
                if (magiCom.GetPartAtt(handle, connDirectionAttId, out result) == 0)
                {
                    TypeConverter converter = TypeDescriptor.GetConverter(typeof(Vector3D));
                    if (converter != null)
                    {
                        connData.Direction = (Vector3D)converter.ConvertFromInvariantString(result);
                    }
                }

                string connNormalAttId = string.Format("/part/connection[{0}]/normal/wcs", connInd);
                if (magiCom.GetPartAtt(handle, connNormalAttId, out result) == 0)
                {
                    TypeConverter converter = TypeDescriptor.GetConverter(typeof(Vector3D));
                    if (converter != null)
                    {
                        connData.Normal = (Vector3D)converter.ConvertFromInvariantString(result);
                    }
                }

                // The shape ID decides which size attributes are read next, so it has to be read
                // before them.
                string connShapeIdAttId = string.Format("/part/connection[{0}]/ductsize/shape/id", connInd);
                if (magiCom.GetPartAtt(handle, connShapeIdAttId, out result) == 0)
                {
                    TypeConverter converter = TypeDescriptor.GetConverter(typeof(int));
                    if (converter != null)
                    {
                        connData.ShapeId = (int)converter.ConvertFromInvariantString(result);
                    }
                }

                // Shape 0 reads only a diameter; every other ID, not only 1, is read as width and
                // height. If the shape read fails, ShapeId keeps whatever value PartConnectionData
                // starts with, and the branch follows that value.
                if (connData.ShapeId == 0) // Circle
                {
                    string connRadiusAttId = string.Format("/part/connection[{0}]/ductsize/diameter", connInd);
                    if (magiCom.GetPartAtt(handle, connRadiusAttId, out result) == 0)
                    {
                        TypeConverter converter = TypeDescriptor.GetConverter(typeof(int));
                        if (converter != null)
                        {
                            // Sizes are read as int, so a text with a decimal part such as "125.5"
                            // makes Int32Converter throw, and the catch ends the method with this
                            // size unset.
                            connData.Diameter = (int)converter.ConvertFromInvariantString(result);
                        }
                    }
                }
                else // Other -> treated as rectangle
                {
                    string connHeightAttId = string.Format("/part/connection[{0}]/ductsize/height", connInd);
                    if (magiCom.GetPartAtt(handle, connHeightAttId, out result) == 0)
                    {
                        TypeConverter converter = TypeDescriptor.GetConverter(typeof(int));
                        if (converter != null)
                        {
                            connData.Height = (int)converter.ConvertFromInvariantString(result);
                        }
                    }

                    string connWidthAttId = string.Format("/part/connection[{0}]/ductsize/width", connInd);
                    if (magiCom.GetPartAtt(handle, connWidthAttId, out result) == 0)
                    {
                        TypeConverter converter = TypeDescriptor.GetConverter(typeof(int));
                        if (converter != null)
                        {
                            connData.Width = (int)converter.ConvertFromInvariantString(result);
                        }
                    }
                }
            }

            catch (Exception)
            {
                
            }
            // Returned even after a caught exception, so callers get an object in every case and
            // must rely on default member values to spot missing data.
            return connData;
        }

        /// <summary>
        /// Returns one PartConnectionData per connection index from 0 to count-1. A failed count
        /// read is turned into an exception and caught, which gives an empty list.
        /// GetPartConnectionData catches its own errors, so only count problems reach the catch
        /// here. Example: a count text of "2" yields entries for connection[0] and connection[1].
        /// </summary>
        public List<PartConnectionData> GetPartConnectionsData(string handle)
        {
            List<PartConnectionData> data = new List<PartConnectionData>();

            try
            {
                string result;
                if (magiCom.GetPartAtt(handle, "count(/part/connection)", out result) != 0)
                {
                    throw new Exception();
                }

                // The count text is parsed again on every loop test. A non-numeric text makes
                // int.Parse throw on the first test, and the catch then returns the list, which is
                // still empty.
                for (int i = 0; i < int.Parse(result); i++)
                {
                    data.Add(GetPartConnectionData(handle, i));
                }
            }

            catch (Exception)
            {
                
            }
            return data;
        }

        /// <summary>
        /// Only GetMagiComUtilsInstance calls this. Each call creates a new MagiCOM object, so
        /// logging settings made on a previous instance do not carry over.
        /// </summary>
        private MagiComUtils()
        {
            this.magiCom = new MagiCOM();
        }

        public bool TrackCalls
        {
            // Forwarded to the current MagiCOM object, so the setting lives there and is lost when
            // the singleton is rebuilt.
            get { return this.magiCom.TrackCalls; }
            set { this.magiCom.TrackCalls = value; }
        }

        /// <summary>
        /// The project probes below read this value, set it to false for one read and restore it
        /// afterwards.
        /// </summary>
        public bool LogErrors
        {
            get { return this.magiCom.LogErrors; }
            set { this.magiCom.LogErrors = value; }
        }

        public bool LogEverything
        {
            get { return this.magiCom.LogEverything; }
            set { this.magiCom.LogEverything = value; }
        }

        public static MagiComUtils GetMagiComUtilsInstance()
        {
            // Lazily creates the shared instance and recreates it when the stored one has no
            // MagiCOM object or that object reports McComInstanceCreated as false. A recreated
            // instance replaces the stored one, so fetching through this method each time picks up
            // the replacement.
            if (magiComUtils == null || magiComUtils.magiCom == null || !magiComUtils.magiCom.McComInstanceCreated)
            {
                magiComUtils = new MagiComUtils();
            }

            return magiComUtils;
        }

        public int GetVersion()
        {
            // Integer version reported by MagiCOM; methods in this class compare it numerically
            // against fixed thresholds.
            return magiCom.GetVersion();
        }

        // Sound attenuation can be read from BelviLix  acoustic library only from version 2020.0.8.0
        public bool BelviLixSupportsSoundAttenuationCalc()
        {
            // Queries the version on every call; nothing is cached.
            return magiCom.GetVersion() >= 20200800;
        }

        public string GetLastCallString()
        {
            return this.magiCom.GetLastCallString();
        }

        public string GetLastError()
        {
            return this.magiCom.GetLastError();
        }

        public string POrVTostring<T>(T pointOrVector) where T : IFormattable
        {
            // Formats a Point3D or Vector3D as three invariant-culture numbers separated by single
            // spaces, the form written into the WCS elements of the shunt XDocuments. Example:
            // Point3D(1.5, 2, 0) gives "1.5 2 0". Any other IFormattable type matches neither
            // branch and yields an empty string.
            StringBuilder sbPOrV = new StringBuilder();
            if (pointOrVector is Point3D)
            {
                Point3D p = (Point3D)(object)pointOrVector;
                sbPOrV.AppendFormat("{0} {1} {2}", p.X.ToString(CultureInfo.InvariantCulture), p.Y.ToString(CultureInfo.InvariantCulture), p.Z.ToString(CultureInfo.InvariantCulture));
            }
            else if (pointOrVector is Vector3D)
            {
                Vector3D v = (Vector3D)(object)pointOrVector;
                sbPOrV.AppendFormat("{0} {1} {2}", v.X.ToString(CultureInfo.InvariantCulture), v.Y.ToString(CultureInfo.InvariantCulture), v.Z.ToString(CultureInfo.InvariantCulture));
            }
            return sbPOrV.ToString();
        }

        public AcadHandlesList GetAllParts(string handle)
        {
            // Collects every part reachable from handle through connections, including handle
            // itself. GetParts is called repeatedly, and the loop stops on the first pass that
            // adds nothing.
            AcadHandlesList handles = new AcadHandlesList { handle };

            bool getmore = true;
            while (getmore)
            {
                // Example chain A–B–C starting at A: the first pass adds B, the second adds C, and
                // the third finds no new handle and returns false.
                getmore = GetParts(ref handles);
            }

            return handles;
        }

        public MemoryStream GetDatasetStream()
        {
            string datasetBase64;
            // A negative code returns null. Convert.FromBase64String throws on malformed text,
            // which is not caught here.
            if (magiCom.GetDatasetStreamAsBase64(out datasetBase64) < 0)
            {
                return null;
            }

            return new MemoryStream(Convert.FromBase64String(datasetBase64));
        }

        private bool GetParts(ref AcadHandlesList handles)
        {
            // One expansion pass. Every handle already in the list is queried again, and real
            // connected handles not yet in the list are gathered in newhandles. They are appended
            // only after the foreach, so the list being enumerated is not changed during
            // enumeration.
            AcadHandlesList newhandles = new AcadHandlesList();

            foreach (string handle in handles)
            {
                // GetAllConnectedParts is called with its default filter, so only handles accepted
                // by IsRealAcadHandle are considered.
                var connectedList = GetAllConnectedParts(handle);

                foreach (var connHandle in connectedList)
                {
                    if (!handles.Contains(connHandle))
                    {
                        newhandles.Add(connHandle);
                    }
                }
            }
            // false tells GetAllParts to stop looping.
            if (newhandles.Count == 0)
            {
                return false;
            }

            handles.Add(newhandles);
            return true;
        }

        public string CreateConnectionStub(
            string functionName,
            string parentHandle,
            IEnumerable<IBelviLixConnectionStub> connections,
            int systemId,
            int systemTypeId = -1,
            string customPartType = "",
            double qvSetLs = 0.0d,
            double dpSetPa = 0.0d,
            double dpCurveQvLs = 0.0d,
            double dpCurveDpPa = 0.0d,
            double pHeatingW = 0.0d,
            IEnumerable<double> soundGenerationDb = null,
            IEnumerable<double> soundAttenuationDb = null)
        {
            // Convenience overload that takes connections third and every numeric value as
            // optional, then forwards to the full overload in that overload's parameter order. Its
            // systemTypeId default of -1 leaves out the System/Type element.
            return CreateConnectionStub(
                functionName,
                parentHandle,
                systemId,
                systemTypeId,
                customPartType, 
                qvSetLs, dpSetPa, dpCurveQvLs, dpCurveDpPa, 
                pHeatingW, soundGenerationDb, soundAttenuationDb, 
                connections);
        }

        /// <summary>
        /// Builds one CreateConnectionStub XML command and returns the handle text that MagiCOM
        /// reports. Elements are written in a fixed order: Function/Name, optional ParentPart,
        /// System, optional CustomPartType, the function-specific values, then Connections. Which
        /// numeric values appear depends on functionName. For example, Qv_Set is considered only
        /// for TerminalDevice, Radiator, HeatingDevice and WaterDevice, and attenuation only for
        /// NBranch and Component. Values given for other functions are left out without notice.
        /// </summary>
        public string CreateConnectionStub(
            string functionName,
            string parentHandle,
            int systemId, 
            int systemTypeId,
            string customPartType,
            double qvSetLs,
            double dpSetPa,
            double dpCurveQvLs,
            double dpCurveDpPa,
            double pHeatingW,
            IEnumerable<double> soundGenerationDb,
            IEnumerable<double> soundAttenuationDb,
            IEnumerable<IBelviLixConnectionStub> connections)
        {
            StringBuilder connectionStubXmlSb = new StringBuilder();
            // The writer appends into connectionStubXmlSb, and the text is complete only after the
            // Flush and Close at the end, which is why ToString is called after them.
            XmlWriter xmlw = XmlWriter.Create(connectionStubXmlSb);
            xmlw.WriteStartElement("CreateConnectionStub");
            {
                xmlw.WriteStartElement("Function");
                xmlw.WriteElementString("Name", functionName);
                xmlw.WriteEndElement();

                // A parent is written only for a handle that IsRealAcadHandle accepts; anything
                // else produces a stub with no ParentPart element.
                if (AcadHandlesList.IsRealAcadHandle(parentHandle))
                {
                    xmlw.WriteElementString("ParentPart", parentHandle);
                }

                xmlw.WriteStartElement("System");
                {
                    xmlw.WriteElementString("ID", systemId.ToString());
                    // Negative type IDs, including the -1 default of the convenience overload,
                    // omit System/Type so that only the system ID is sent.
                    if (systemTypeId >= 0)
                    {
                        xmlw.WriteStartElement("Type");
                        xmlw.WriteElementString("ID", systemTypeId.ToString());
                        xmlw.WriteEndElement();
                    }
                }
                xmlw.WriteEndElement();

                // Null and empty both leave CustomPartType out.
                if (!string.IsNullOrEmpty(customPartType))
                {
                    xmlw.WriteElementString("CustomPartType", customPartType);
                }

                // specific variables
                // Radiator
                // TerminalDevice
                // HeatingDevice
                // WaterDevice
                if (functionName == ConnectionStub_FunctionalType.TerminalDevice ||
                    functionName == ConnectionStub_FunctionalType.Radiator ||
                    functionName == "HeatingDevice" ||
                    functionName == ConnectionStub_FunctionalType.WaterDevice)
                {
                    // For these three functions the flow is first passed through Clamp with bounds
                    // 1e-05 and 99999. The lower bound equals the threshold tested next, so a
                    // value raised to that bound passes the test and Qv_Set is written.
                    // WaterDevice is not clamped, so its default of 0 leaves Qv_Set out.
                    if (functionName == ConnectionStub_FunctionalType.TerminalDevice ||
                        functionName == ConnectionStub_FunctionalType.Radiator ||
                        functionName == "HeatingDevice" )
                    {
                        qvSetLs = TypeConversion.Clamp(qvSetLs, 1e-05, 99999d);
                    }

                    // Inclusive test, so exactly 1e-05 is written.
                    if (qvSetLs >= 1e-05)
                    {
                        xmlw.WriteStartElement("Qv_Set");
                        xmlw.WriteElementString("ls", TypeConversion.NPVtoString(qvSetLs));
                        xmlw.WriteEndElement();
                    }
                }

                // DuctworkRoot
                // Fan
                // PipeworkRoot
                // Pump
                // TerminalDevice
                // Radiator
                // HotColdWaterJoint
                // HotCircWaterJoint
                // HeatingDevice
                // WaterDevice
                // NBranch
                // Component
                if (functionName == ConnectionStub_FunctionalType.DuctworkRoot ||
                    functionName == ConnectionStub_FunctionalType.Fan ||
                    functionName == ConnectionStub_FunctionalType.PipeworkRoot ||
                    functionName == ConnectionStub_FunctionalType.Pump ||
                    functionName == ConnectionStub_FunctionalType.TerminalDevice ||
                    functionName == ConnectionStub_FunctionalType.Radiator ||
                    functionName == ConnectionStub_FunctionalType.HotColdWaterJoint ||
                    functionName == ConnectionStub_FunctionalType.HotCircWaterJoint ||
                    functionName == "HeatingDevice" ||
                    functionName == ConnectionStub_FunctionalType.WaterDevice ||
                    functionName == ConnectionStub_FunctionalType.NBranch ||
                    functionName == ConnectionStub_FunctionalType.Component)
                {
                    // Same clamp pattern for the pressure, with bounds 1e-06 and 99999, applied to
                    // the three device functions only.
                    if (functionName == ConnectionStub_FunctionalType.TerminalDevice ||
                        functionName == ConnectionStub_FunctionalType.Radiator ||
                        functionName == "HeatingDevice")
                    {
                        dpSetPa = TypeConversion.Clamp(dpSetPa, 1e-06, 99999d);
                    }

                    // This test is strict, unlike the flow test above, so a value equal to 1e-06
                    // is not written. Example: Radiator with dpSetPa 0 is raised by Clamp to
                    // 1e-06, fails this test, and dp_Set is left out; with 50 it passes and 50 is
                    // written.
                    if (dpSetPa > 1e-06)
                    {
                        xmlw.WriteStartElement("dp_Set");
                        xmlw.WriteElementString("Pa", TypeConversion.NPVtoString(dpSetPa));
                        xmlw.WriteEndElement();
                    }
                }

                // DuctworkRoot
                // Fan
                // PipeworkRoot
                // Pump
                // HotColdWaterJoint
                // HotCircWaterJoint
                // NBranch
                // Component
                // TerminalDevice
                if (functionName == ConnectionStub_FunctionalType.DuctworkRoot ||
                    functionName == ConnectionStub_FunctionalType.Fan ||
                    functionName == ConnectionStub_FunctionalType.PipeworkRoot ||
                    functionName == ConnectionStub_FunctionalType.Pump ||
                    functionName == ConnectionStub_FunctionalType.HotColdWaterJoint ||
                    functionName == ConnectionStub_FunctionalType.HotCircWaterJoint ||
                    functionName == ConnectionStub_FunctionalType.NBranch ||
                    functionName == ConnectionStub_FunctionalType.Component ||
                    functionName == ConnectionStub_FunctionalType.TerminalDevice)
                {
                    // A DpCurve point is written only when both the flow and the pressure exceed
                    // their thresholds. Each value is then passed through Clamp with upper bound
                    // 99999, and the thresholds equal the lower bounds. Radiator, HeatingDevice
                    // and WaterDevice are not in this list, so curve values given for them are
                    // ignored.
                    if (dpCurveQvLs > 1e-05 &&
                        dpCurveDpPa > 1e-06)
                    {
                        xmlw.WriteStartElement("DpCurve");

                        xmlw.WriteStartElement("Qv");
                        xmlw.WriteElementString("ls", TypeConversion.NPVtoString(TypeConversion.Clamp(dpCurveQvLs, 1e-05, 99999d)));
                        xmlw.WriteEndElement();

                        xmlw.WriteStartElement("dp");
                        xmlw.WriteElementString("Pa", TypeConversion.NPVtoString(TypeConversion.Clamp(dpCurveDpPa, 1e-06, 99999d)));
                        xmlw.WriteEndElement();

                        xmlw.WriteEndElement();
                    }
                }

                // Radiator
                if (functionName == ConnectionStub_FunctionalType.Radiator &&
                    pHeatingW > 1e-05)
                {
                    // Heating power applies only to Radiator. Its upper bound is 999999, ten times
                    // the bound used for flows and pressures.
                    xmlw.WriteStartElement("P_Heating");
                    xmlw.WriteElementString("W", TypeConversion.NPVtoString(TypeConversion.Clamp(pHeatingW, 1e-05, 999999d)));
                    xmlw.WriteEndElement();
                }

                // DuctworkRoot
                // Fan
                // NBranch
                // Component
                if (soundGenerationDb != null)
                {
                    // Sound generation is written only for these four functions; the spectrum is
                    // joined into one space-delimited text by GetSpaceDelimeteredString.
                    if (functionName == ConnectionStub_FunctionalType.DuctworkRoot ||
                        functionName == ConnectionStub_FunctionalType.Fan ||
                        functionName == ConnectionStub_FunctionalType.NBranch ||
                        functionName == ConnectionStub_FunctionalType.Component)
                    {
                        string dB = TypeConversion.GetSpaceDelimeteredString(soundGenerationDb);
                        // When the joined text is null or empty, no Sound element is written.
                        if (!string.IsNullOrEmpty(dB))
                        {
                            xmlw.WriteStartElement("Sound");
                            xmlw.WriteStartElement("Generation");
                            xmlw.WriteElementString("dB", dB);
                            xmlw.WriteEndElement();
                            xmlw.WriteEndElement();
                        }
                    }
                }

                // NBranch
                // Component
                if (soundAttenuationDb != null)
                {
                    // Attenuation is limited to NBranch and Component. Callers can check
                    // BelviLixSupportsSoundAttenuationCalc before relying on it.
                    if (functionName == ConnectionStub_FunctionalType.NBranch ||
                        functionName == ConnectionStub_FunctionalType.Component)
                    {
                        // Attenuation is written as its own Sound element. An NBranch or Component
                        // given both spectra therefore produces two sibling Sound elements, one
                        // holding Generation and one holding Attenuation.
                        string dB = TypeConversion.GetSpaceDelimeteredString(soundAttenuationDb);
                        if (!string.IsNullOrEmpty(dB))
                        {
                            xmlw.WriteStartElement("Sound");
                            xmlw.WriteStartElement("Attenuation");
                            xmlw.WriteElementString("dB", dB);
                            xmlw.WriteEndElement();
                            xmlw.WriteEndElement();
                        }
                    }
                }

                // The || short-circuit skips WriteConnectionStubConnections when connections is
                // null. Otherwise that call writes the Connections element here, as the last child
                // of the root.
                if (connections == null || WriteConnectionStubConnections(ref xmlw, ref connections) == 0)
                {
                    new ApplicationException("CreateConnectionStub: There are no connections.");
                }
            }
            xmlw.WriteEndElement();
            // Flush pushes buffered output into connectionStubXmlSb before its text is read below.
            xmlw.Flush();
            xmlw.Close();

            string newHandlesStr;
            // Only the out string is used as the result; the return value of the MagiCOM call is
            // not read.
            magiCom.CreateConnectionStub(connectionStubXmlSb.ToString(), out newHandlesStr);

            return newHandlesStr;
        }

        /// <summary>
        /// Sets the lower and upper sizing-flow limits and the message for a connection. The
        /// doubles are formatted with the invariant culture before they are set.
        /// </summary>
        public void SetAirFlowLimits(string connAcadHandle, double qvMinLimitLs, double qvMaxLimitLs, string qvLimitErrorMsg)
        {
            // The limits are passed as strings, so SetPartAttribute takes its ToString branch,
            // where a string returns itself and the invariant formatting survives. Example: 12.5
            // is sent as "12.5" even under a culture that writes "12,5".
            SetPartAttribute(connAcadHandle, "/Part/Qv_SizingFlow/Limit/Lower/ls", qvMinLimitLs.ToString(CultureInfo.InvariantCulture));
            SetPartAttribute(connAcadHandle, "/Part/Qv_SizingFlow/Limit/Upper/ls", qvMaxLimitLs.ToString(CultureInfo.InvariantCulture));
            SetPartAttribute(connAcadHandle, "/Part/Qv_SizingFlow/Limit/Message", qvLimitErrorMsg);
        }

        private int WriteConnectionStubConnections(ref XmlWriter xmlw, ref IEnumerable<IBelviLixConnectionStub> connections)
        {
            // Writes a Connections element with one Connection child per item and returns how many
            // were written. Null returns 0 with nothing written, and an empty sequence writes an
            // empty Connections element and also returns 0. The ref parameters are not reassigned.
            if (connections == null)
            {
                return 0; // No connections
            }

            int addedConnections = 0;
            xmlw.WriteStartElement("Connections");
            foreach (IBelviLixConnectionStub conn in connections)
            {
                xmlw.WriteStartElement("Connection");
                {
                    xmlw.WriteStartElement("Position");
                    xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(conn.Position));

                    xmlw.WriteEndElement();

                    xmlw.WriteStartElement("Direction");
                    xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(conn.Direction));

                    xmlw.WriteEndElement();

                    xmlw.WriteStartElement("Normal");
                    xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(conn.Normal));

                    xmlw.WriteEndElement();

                    xmlw.WriteStartElement("Shape");
                    {
                        xmlw.WriteElementString("ID", conn.ShapeID.ToString());
                    }
                    xmlw.WriteEndElement();

                    // Shape 0 gets a Diameter element and shape 1 gets Width and Height. For any
                    // other ID only Shape/ID is written, and the connection is still counted
                    // below.
                    if (conn.ShapeID == 0) // Circle
                    {
                        xmlw.WriteElementString("Diameter", TypeConversion.NPVtoString(conn.Diameter));
                    }
                    else if (conn.ShapeID == 1) // Rectangle
                    {
                        xmlw.WriteElementString("Width", TypeConversion.NPVtoString(conn.Width));
                        xmlw.WriteElementString("Height", TypeConversion.NPVtoString(conn.Height));
                    }
                    else
                    {
                        new ApplicationException("CreateConnectionStub: Unknown shape id = " + conn.ShapeID);
                    }
                }
                xmlw.WriteEndElement();
                // Example: two circular connections produce two Connection elements, each with
                // Position, Direction, Normal, Shape/ID 0 and Diameter, and the method returns 2.
                addedConnections++;
            }
            xmlw.WriteEndElement();

            return addedConnections;
        }

        public string CreateCustomObject(
            string systemId,
            Point3D position,
            Vector3D direction,
            Vector3D normal,
            string customPartType,
            string productCode,
            string layerName)
        {
            // Same as CreateCustomObjectWithCustomClass with an empty class name, which leaves the
            // CustomClass element out.
            return CreateCustomObjectWithCustomClass(systemId, position, direction, normal, customPartType, productCode, layerName, string.Empty);
        }

        public string CreateCustomObjectWithCustomClass(
                string systemId,
                Point3D position,
                Vector3D direction,
                Vector3D normal,
                string customPartType,
                string productCode,
                string layerName,
                string customClassName)
        {
            // Builds a CreatePart command for a custom part. Inside Part it writes type
            // EWAPART_CUSTOM, the system, the WCS position, direction and normal, the part type,
            // the class, an optional product code and a Geometry/Layer/Name element. Returns the
            // handle text reported for the new part, which can then be passed to the
            // SetGeometryForCustomObject methods.
            StringBuilder xmlsb = new StringBuilder();
            XmlWriter xmlw = XmlWriter.Create(xmlsb);
            xmlw.WriteStartElement("CreatePart");
            xmlw.WriteStartElement("Part");

            xmlw.WriteStartElement("Type");
            xmlw.WriteElementString("Define", "EWAPART_CUSTOM");
            xmlw.WriteEndElement();

            xmlw.WriteStartElement("System");
            xmlw.WriteElementString("ID", systemId);
            xmlw.WriteEndElement();

            xmlw.WriteStartElement("Position");
            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(position));
            xmlw.WriteEndElement();

            xmlw.WriteStartElement("Direction");
            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(direction));
            xmlw.WriteEndElement();

            xmlw.WriteStartElement("Normal");
            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(normal));
            xmlw.WriteEndElement();

            // CustomPartType and ifcClassType both fall back to "Special" when their input is null
            // or empty. productCode feeds ifcClassType here and, when present, Productcode below,
            // so it is written twice.
            xmlw.WriteElementString("CustomPartType", string.IsNullOrEmpty(customPartType) ? "Special" : customPartType);
            xmlw.WriteElementString("ifcClassType", string.IsNullOrEmpty(productCode) ? "Special" : productCode);

            // Compared with string.Empty rather than IsNullOrEmpty, so a null class name still
            // writes a CustomClass element, with an empty id.
            if (customClassName != string.Empty)
            {
                xmlw.WriteStartElement("CustomClass");
                xmlw.WriteElementString("id", customClassName);
                xmlw.WriteEndElement();
            }

            if (!string.IsNullOrEmpty(productCode))
            {
                xmlw.WriteElementString("Productcode", productCode);
            }

            // Custom Layer
            xmlw.WriteStartElement("Geometry");
            xmlw.WriteStartElement("Layer");
            // The layer name is written as given; a null layer writes an empty Name element.
            xmlw.WriteElementString("Name", layerName);
            xmlw.WriteEndElement();
            xmlw.WriteEndElement();

            // Closes Part, then the CreatePart root.
            xmlw.WriteEndElement();
            xmlw.WriteEndElement();
            xmlw.Flush();
            xmlw.Close();

            // Returns the created part handle
            return CreatePart(xmlsb);
        }

        public void SetGeometryForCustomObject_QModel(string partHandle, Stream qModelStream, string qModelParams)
        {
            // Attaches QModel geometry to an existing part through binary variable slot 1. The
            // stream is loaded into the slot, the part attribute is pointed at slot 1, and then
            // the slot is freed. The data has to be in place when the attribute naming the slot is
            // set. The same slot is used by SetGeometryForCustomObject_GM_Model and for the symbol
            // in AddDeviceToBelviLixProject, so these calls must not be interleaved. The stream is
            // disposed by BinVariableSetData, and return codes are not checked.
            BinVariableSetData(1, qModelStream);
            // The int 1 goes through the ToString branch of SetPartAttribute and is sent as "1",
            // the slot number filled above.
            SetPartAttribute(partHandle, "/Part/Geometry/Source[0]/QModel/binvar", 1);
            BinVariableFree(1);

            // Params are set only when given, after the geometry source, and do not involve the
            // slot.
            if (!string.IsNullOrEmpty(qModelParams))
            {
                SetPartAttribute(partHandle, "/Part/Geometry/Source[0]/QModel/Params", qModelParams);
            }
        }

        public void SetGeometryForCustomObject_QModel(string partHandle, string fileName, string qModelParams)
        {
            // Opens the file read-only and hands the stream to the overload above, which disposes
            // it.
            using (FileStream fs = File.OpenRead(fileName))
            {
                SetGeometryForCustomObject_QModel(partHandle, fs, qModelParams);
                fs.Close();
            }
        }

        public void SetGeometryForCustomObject_GM_Model(string partHandle, Stream gmModelStream)
        {
            // Same slot-1 sequence as the QModel overload, writing to the gm_model source instead;
            // no parameter string is set.
            BinVariableSetData(1, gmModelStream);
            SetPartAttribute(partHandle, "/Part/Geometry/Source[0]/gm_model/binvar", 1);
            BinVariableFree(1);
        }

        public void SetGeometryForCustomObject_ACAD_Block(string partHandle, string acadBlockName)
        {
            // No binary data is involved: the source is a block referenced by name.
            SetPartAttribute(partHandle, "/Part/Geometry/Source[0]/Block/Name", acadBlockName);
        }

        public string CreateAirTerminalDevice(string qpdClassName, string userCode, string productFamilyKey, string productKey, string partTypeDefine, string systemId, Point3D position, Vector3D direction, Vector3D normal, double airFlowLs, int grilleAngleDeg = 0, int collarLengthMm = 0)
        {
            // Builds a CreatePart command with the product identification (QPDClass, Usercode,
            // product family and product keys) at root level and the placed part inside Part. The
            // air flow is written under qv_set with invariant culture, so 12.5 appears as "12.5".
            // Returns the new part's handle text.
            StringBuilder xmlsb = new StringBuilder();
            XmlWriter xmlw = XmlWriter.Create(xmlsb);
            xmlw.WriteStartElement("CreatePart");

            xmlw.WriteStartElement("QPDClass");
            xmlw.WriteElementString("Name", qpdClassName);
            xmlw.WriteEndElement();
            xmlw.WriteElementString("Usercode", userCode);
            xmlw.WriteElementString("Productfamilykey", productFamilyKey);
            xmlw.WriteElementString("Productkey", productKey);

            xmlw.WriteStartElement("Part");
            xmlw.WriteStartElement("Type");
            xmlw.WriteElementString("Define", partTypeDefine);
            xmlw.WriteEndElement();

            xmlw.WriteStartElement("System");
            xmlw.WriteElementString("ID", systemId);
            xmlw.WriteEndElement();

            xmlw.WriteStartElement("Position");
            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(position));
            xmlw.WriteEndElement();

            xmlw.WriteStartElement("Direction");
            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(direction));
            xmlw.WriteEndElement();

            xmlw.WriteStartElement("Normal");
            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(normal));
            xmlw.WriteEndElement();

            xmlw.WriteStartElement("qv_set");
            xmlw.WriteElementString("ls", airFlowLs.ToString(CultureInfo.InvariantCulture));
            xmlw.WriteEndElement();

            // Grille angle and collar length are optional: the 0 defaults and negative values
            // leave the elements out.
            if (grilleAngleDeg > 0)
            {
                xmlw.WriteElementString("GrilleAngle", grilleAngleDeg.ToString());
            }

            if (collarLengthMm > 0)
            {
                xmlw.WriteElementString("CollarLength", collarLengthMm.ToString());
            }

            xmlw.WriteEndElement();
            xmlw.WriteEndElement();
            xmlw.Flush();
            xmlw.Close();

            // Returns the created part handle
            return CreatePart(xmlsb);
        }

        public string CreateControlAndBalancingValveShunt(
            string userCode,
            string productFamilyKey,
            string productKey,
            string systemId,
            string secondarySystemId,
            string behaviorList,
            string qvSizingLs,
            string drivingPressureMinPa,
            string bValveDpMin,
            string bValveDpMax,
            string controlValveKvs,
            string deltaTMode,
            string deltaT,
            string qvTolPrs,
            string dpTolPrs,
            Point3D pos,
            Vector3D dir,
            Vector3D nor)
        {
            // Creates a shunt station from strings that are placed into the XML unchanged, through
            // an XDocument rather than an XmlWriter. Points and vectors are formatted by
            // POrVTostring, and a null string argument becomes an empty element. Inside Part the
            // order is Type, Behavior, Position, Normal, Direction, System, Shunt. This method and
            // the next two build the same tree and differ only in the ValveConfiguration ID and in
            // the ControlValve and BalancingValve subtree.
            XDocument xdoc = new XDocument(
                new XElement("CreatePart",
                    new XElement("QPDClass", new XElement("Name", "hShuntStationType")),
                    new XElement("Usercode", userCode),
                    new XElement("Productfamilykey", productFamilyKey),
                    new XElement("Productkey", productKey),
                    new XElement("SecondaryHeatingSystem", new XElement("ID", secondarySystemId)),
                    new XElement("Part",
                        new XElement("Type", new XElement("Define", "EWAPART_SHUNT")),
                        new XElement("Behavior", new XElement("List", behaviorList)),
                        new XElement("Position", new XElement("WCS", POrVTostring(pos))),
                        new XElement("Normal", new XElement("WCS", POrVTostring(nor))),
                        new XElement("Direction", new XElement("WCS", POrVTostring(dir))),
                        new XElement("System", new XElement("ID", systemId)),
                        new XElement("Shunt",
                            new XElement("ValveConfiguration", new XElement("ID", "3001")),
                            new XElement("Qv_Sizing", new XElement("ls", qvSizingLs)),
                            new XElement("DrivingPressure", new XElement("min", new XElement("Pa", drivingPressureMinPa))),
                            new XElement("ControlValve", new XElement("kv", controlValveKvs)),
                            new XElement("BalancingValve", 
                                new XElement("kv", 
                                    new XElement("dpmin", bValveDpMin),
                                    new XElement("dpmax", bValveDpMax))),
                            new XElement("deltaTmode", new XElement("ID", deltaTMode)),
                            new XElement("deltaT", deltaT),
                            new XElement("Tolerance", 
                                new XElement("Qv", new XElement("prs", qvTolPrs)),
                                new XElement("dp", new XElement("prs", dpTolPrs)))
                        )
                    )
                )
            );

            // CreatePart(XDocument) writes the tree without formatting; XDocument.ToString emits
            // no XML declaration.
            return CreatePart(xdoc);
        }

        public string CreateAdjustableControlValveShunt(
            string userCode,
            string productFamilyKey,
            string productKey,
            string systemId,
            string secondarySystemId,
            string behaviorList,
            string qvSizingLs,
            string drivingPressureMinPa,
            string cValveKVforMinDp,
            string cValveKVforMaxDp,
            string deltaTMode,
            string deltaT,
            string qvTolPrs,
            string dpTolPrs,
            Point3D pos,
            Vector3D dir,
            Vector3D nor)
        {
            // Variant with ValveConfiguration ID "3002": no BalancingValve, and the two kv values
            // go under ControlValve/kv as dpmin and dpmax.
            XDocument xdoc = new XDocument(
                new XElement("CreatePart",
                    new XElement("QPDClass", new XElement("Name", "hShuntStationType")),
                    new XElement("Usercode", userCode),
                    new XElement("Productfamilykey", productFamilyKey),
                    new XElement("Productkey", productKey),
                    new XElement("SecondaryHeatingSystem", new XElement("ID", secondarySystemId)),
                    new XElement("Part",
                        new XElement("Type", new XElement("Define", "EWAPART_SHUNT")),
                        new XElement("Behavior", new XElement("List", behaviorList)),
                        new XElement("Position", new XElement("WCS", POrVTostring(pos))),
                        new XElement("Normal", new XElement("WCS", POrVTostring(nor))),
                        new XElement("Direction", new XElement("WCS", POrVTostring(dir))),
                        new XElement("System", new XElement("ID", systemId)),
                        new XElement("Shunt",
                            new XElement("ValveConfiguration", new XElement("ID", "3002")),
                            new XElement("Qv_Sizing", new XElement("ls", qvSizingLs)),
                            new XElement("DrivingPressure", new XElement("min", new XElement("Pa", drivingPressureMinPa))),
                            new XElement("ControlValve",
                                new XElement("kv",
                                    new XElement("dpmin", cValveKVforMinDp),
                                    new XElement("dpmax", cValveKVforMaxDp))),
                            new XElement("deltaTmode", new XElement("ID", deltaTMode)),
                            new XElement("deltaT", deltaT),
                            new XElement("Tolerance",
                                new XElement("Qv", new XElement("prs", qvTolPrs)),
                                new XElement("dp", new XElement("prs", dpTolPrs)))
                        )
                    )
                )
            );

            return CreatePart(xdoc);
        }

        public string CreatePressureIndependentControlValveShunt(
            string userCode,
            string productFamilyKey,
            string productKey,
            string systemId,
            string secondarySystemId,
            string behaviorList,
            string qvSizingLs,
            string drivingPressureMinPa,
            string cValveDpMinPa,
            string cValveDpMaxPa,
            string deltaTMode,
            string deltaT,
            string qvTolPrs,
            string dpTolPrs,   
            Point3D pos,
            Vector3D dir,
            Vector3D nor)
        {
            // Variant with ValveConfiguration ID "3003", where ControlValve holds dpmin and dpmax
            // as Pa elements directly rather than inside kv.
            XDocument xdoc = new XDocument(
                new XElement("CreatePart",
                    new XElement("QPDClass", new XElement("Name", "hShuntStationType")),
                    new XElement("Usercode", userCode),
                    new XElement("Productfamilykey", productFamilyKey),
                    new XElement("Productkey", productKey),
                    new XElement("SecondaryHeatingSystem", new XElement("ID", secondarySystemId)),
                    new XElement("Part",
                        new XElement("Type", new XElement("Define", "EWAPART_SHUNT")),
                        new XElement("Behavior", new XElement("List", behaviorList)),
                        new XElement("Position", new XElement("WCS", POrVTostring(pos))),
                        new XElement("Normal", new XElement("WCS", POrVTostring(nor))),
                        new XElement("Direction", new XElement("WCS", POrVTostring(dir))),
                        new XElement("System", new XElement("ID", systemId)),
                        new XElement("Shunt",
                            new XElement("ValveConfiguration", new XElement("ID", "3003")),
                            new XElement("Qv_Sizing", new XElement("ls", qvSizingLs)),
                            new XElement("DrivingPressure", new XElement("min", new XElement("Pa", drivingPressureMinPa))),
                            new XElement("ControlValve",
                                new XElement("dpmin", new XElement("Pa", cValveDpMinPa)),
                                new XElement("dpmax", new XElement("Pa", cValveDpMaxPa))),
                            new XElement("deltaTmode", new XElement("ID", deltaTMode)),
                            new XElement("deltaT", deltaT),
                            new XElement("Tolerance",
                                new XElement("Qv", new XElement("prs", qvTolPrs)),
                                new XElement("dp", new XElement("prs", dpTolPrs)))
                        )
                    )
                )
            );

            return CreatePart(xdoc);
        }


        public string CreateManifold(
            string qpdClassName,
            string userCode,
            string productFamilyKey,
            string productKey,
            string partTypeDefine,
            string systemId,
            MagiDefines.EWA_SystemType systemTypeId,
            Point3D position,
            Vector3D direction,
            Vector3D normal,
            MagiDefines.EWA_SystemType secondarySystemTypeId)
        {
            // Builds a CreatePart command for a manifold. The primary system type is sent as the
            // integer value of the enum, and a Manifold/Secondary/System/Type element follows when
            // secondarySystemTypeId is anything other than SystemType_None. Returns the new part's
            // handle text.
            StringBuilder xmlsb = new StringBuilder();
            XmlWriter xmlw = XmlWriter.Create(xmlsb);
            xmlw.WriteStartElement("CreatePart");

            xmlw.WriteStartElement("QPDClass");
            xmlw.WriteElementString("Name", qpdClassName);
            xmlw.WriteEndElement();
            xmlw.WriteElementString("Usercode", userCode);
            xmlw.WriteElementString("Productfamilykey", productFamilyKey);
            xmlw.WriteElementString("Productkey", productKey);

            xmlw.WriteStartElement("Part");
            xmlw.WriteStartElement("Type");
            xmlw.WriteElementString("Define", partTypeDefine);
            xmlw.WriteEndElement();

            xmlw.WriteStartElement("System");
            xmlw.WriteElementString("ID", systemId);
            xmlw.WriteStartElement("Type");
            // The enum is cast to int so that its numeric value, not its name, is written.
            xmlw.WriteElementString("ID", ((int)systemTypeId).ToString());
            xmlw.WriteEndElement();
            xmlw.WriteEndElement();

            xmlw.WriteStartElement("Position");
            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(position));
            xmlw.WriteEndElement();

            xmlw.WriteStartElement("Direction");
            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(direction));
            xmlw.WriteEndElement();

            xmlw.WriteStartElement("Normal");
            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(normal));
            xmlw.WriteEndElement();
            // Part is closed here, before the Manifold block, so Manifold becomes a sibling of
            // Part directly under CreatePart.
            xmlw.WriteEndElement();

            if (secondarySystemTypeId != MagiDefines.EWA_SystemType.SystemType_None)
            {
                // Manifold secondary system for return
                xmlw.WriteStartElement("Manifold");
                xmlw.WriteStartElement("Secondary");
                xmlw.WriteStartElement("System");
                xmlw.WriteStartElement("Type");
                xmlw.WriteElementString("ID", ((int)secondarySystemTypeId).ToString());
                xmlw.WriteEndElement();
                xmlw.WriteEndElement();
                xmlw.WriteEndElement();
                xmlw.WriteEndElement();
            } 

            xmlw.WriteEndElement();
            xmlw.Flush();
            xmlw.Close();

            // Returns the created part handle
            return CreatePart(xmlsb);
        }

        public string CreateValve(
            string qpdClass,
            string typeDefine,
            string userCode,
            string productFamilyKey,
            string productKey,
            Point3D position,
            Vector3D direction,
            Vector3D normal,
            string pipeSegmantAcadHandle,
            bool isSizeLocked)
        {
            // Builds a CreatePart command that places a valve on an existing segment through
            // Connection/ConnectedTo. No System element is written. The product key elements are
            // spelled ProductFamilyKey and ProductKey here, while the other creators write
            // Productfamilykey and Productkey.
            StringBuilder xmlsb = new StringBuilder();
            XmlWriter xmlw = XmlWriter.Create(xmlsb);
            xmlw.WriteStartElement("CreatePart");
            {
                xmlw.WriteStartElement("QPDClass");
                xmlw.WriteElementString("Name", qpdClass);
                xmlw.WriteEndElement();
                xmlw.WriteElementString("Usercode", userCode);
                xmlw.WriteElementString("ProductFamilyKey", productFamilyKey);
                xmlw.WriteElementString("ProductKey", productKey);
                xmlw.WriteStartElement("Part");
                {
                    xmlw.WriteStartElement("Type");
                    xmlw.WriteElementString("Define", typeDefine);
                    xmlw.WriteEndElement();

                    // Locked/Size "1" is written only when the size is to be locked; otherwise the
                    // element is absent.
                    if (isSizeLocked)
                    {
                        xmlw.WriteStartElement("Locked");
                        xmlw.WriteElementString("Size", "1");
                        xmlw.WriteEndElement();
                    }

                    xmlw.WriteStartElement("Position");
                    xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(position));
                    xmlw.WriteEndElement();

                    xmlw.WriteStartElement("Direction");
                    xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(direction));
                    xmlw.WriteEndElement();

                    xmlw.WriteStartElement("Normal");
                    xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(normal));
                    xmlw.WriteEndElement();

                    xmlw.WriteStartElement("Connection");
                    // The segment handle is written without an IsRealAcadHandle check, unlike the
                    // pipe and duct ends below.
                    xmlw.WriteElementString("ConnectedTo", pipeSegmantAcadHandle);
                    xmlw.WriteEndElement();
                }
                xmlw.WriteEndElement();
            }
            xmlw.WriteEndElement();
            xmlw.Flush();
            xmlw.Close();

            // Returns the created part handle
            return CreatePart(xmlsb);
        }

        public string CreatePipe(
            string acadHandle1,
            Point3D? pos1,
            string acadHandle2,
            Point3D? pos2,
            string systemId,
            int systemTypeId,
            Vector3D normal,
            string pipeSeriesId,
            double diameter,
            double ldCoefficient = 0,
            bool isSizeLocked = false)
        {
            // Builds a circular EWAPART_DUCT part, Shape ID 0 with a Diameter, from up to two
            // ends. No Direction element is written. System/Type is written for every
            // systemTypeId, including negative ones, unlike CreateDuct. Each end is given as a
            // handle to connect to, a position, or both.
            StringBuilder xmlsb = new StringBuilder();
            XmlWriter xmlw = XmlWriter.Create(xmlsb);
            xmlw.WriteStartElement("CreatePart");
            {
                xmlw.WriteStartElement("Part");
                {
                    xmlw.WriteStartElement("Type");
                    xmlw.WriteElementString("Define", "EWAPART_DUCT");
                    xmlw.WriteEndElement();

                    xmlw.WriteStartElement("System");
                    {
                        xmlw.WriteElementString("ID", systemId);
                        xmlw.WriteStartElement("Type");
                        xmlw.WriteElementString("ID", systemTypeId.ToString());
                        xmlw.WriteEndElement();
                    }
                    xmlw.WriteEndElement();

                    xmlw.WriteStartElement("Normal");
                    xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(normal));
                    xmlw.WriteEndElement();

                    xmlw.WriteStartElement("Serie");
                    xmlw.WriteElementString("ID", pipeSeriesId);
                    xmlw.WriteEndElement();

                    xmlw.WriteStartElement("Shape");
                    xmlw.WriteElementString("ID", "0");
                    xmlw.WriteEndElement();

                    xmlw.WriteElementString("Diameter", TypeConversion.NPVtoString(diameter));

                    // A zero coefficient leaves the Bend element out, so 0 cannot be sent
                    // explicitly.
                    if (ldCoefficient != 0)
                    {
                        xmlw.WriteStartElement("Bend");
                        // Written with the invariant culture, like the values from NPVtoString.
                        xmlw.WriteElementString("LDCoefficient", ldCoefficient.ToString(CultureInfo.InvariantCulture));
                        xmlw.WriteEndElement();
                    }

                    if (isSizeLocked)
                    {
                        xmlw.WriteStartElement("Locked");
                        xmlw.WriteElementString("Size", "1");
                        xmlw.WriteEndElement();
                    }

                    // An end produces a Connection element when its handle passes IsRealAcadHandle
                    // or its position is given, and both children are written when both are
                    // available. Example: a real acadHandle1 with pos1 null writes only
                    // ConnectedTo, while a non-real acadHandle2 with pos2 set writes only
                    // Position. An end with neither gets no Connection element.
                    if (AcadHandlesList.IsRealAcadHandle(acadHandle1) || pos1 != null)
                    {
                        xmlw.WriteStartElement("Connection");

                        if (AcadHandlesList.IsRealAcadHandle(acadHandle1))
                        {
                            xmlw.WriteElementString("ConnectedTo", acadHandle1);
                        }

                        if (pos1 != null)
                        {
                            xmlw.WriteStartElement("Position");
                            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(pos1));
                            xmlw.WriteEndElement();
                        }

                        xmlw.WriteEndElement();
                    }

                    // The second end is written after the first, so element order follows the
                    // argument order.
                    if (AcadHandlesList.IsRealAcadHandle(acadHandle2) || pos2 != null)
                    {
                        xmlw.WriteStartElement("Connection");

                        if (AcadHandlesList.IsRealAcadHandle(acadHandle2))
                        {
                            xmlw.WriteElementString("ConnectedTo", acadHandle2);
                        }

                        if (pos2 != null)
                        {
                            xmlw.WriteStartElement("Position");
                            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(pos2));
                            xmlw.WriteEndElement();
                        }

                        xmlw.WriteEndElement();
                    }
                }
                xmlw.WriteEndElement();
            }
            xmlw.WriteEndElement();
            xmlw.Flush();
            xmlw.Close();

            // Returns the created part handle
            return CreatePart(xmlsb);
        }

        public string CreateDuct(
            string acadHandle1,
            Point3D? pos1,
            string acadHandle2,
            Point3D? pos2,
            string systemId,
            int systemTypeId,
            Vector3D? direction,
            Vector3D normal,
            string pipeSeriesId,
            bool isCircular,
            double dim1,
            double dim2,
            double ldCoefficient,
            bool isSizeLocked)
        {
            // Builds an EWAPART_DUCT part that may be circular or rectangular, with an optional
            // Direction. dim1 is the diameter for a circular duct and the width otherwise, and
            // dim2 is used only as the height of a rectangular duct. System/Type is omitted for a
            // negative systemTypeId, and the ends follow the same rules as in CreatePipe.
            StringBuilder xmlsb = new StringBuilder();
            XmlWriter xmlw = XmlWriter.Create(xmlsb);
            xmlw.WriteStartElement("CreatePart");
            {
                xmlw.WriteStartElement("Part");
                {
                    xmlw.WriteStartElement("Type");
                    xmlw.WriteElementString("Define", "EWAPART_DUCT");
                    xmlw.WriteEndElement();

                    xmlw.WriteStartElement("System");
                    {
                        xmlw.WriteElementString("ID", systemId);

                        if (systemTypeId >= 0)
                        {
                            xmlw.WriteStartElement("Type");
                            xmlw.WriteElementString("ID", systemTypeId.ToString());
                            xmlw.WriteEndElement();
                        }
                    }
                    xmlw.WriteEndElement();

                    // Optional Direction - used if both points are DuctJoint where direction points away from joint
                    if (direction != null)
                    {
                        // Written only when a direction is supplied; the overload without a
                        // direction passes null.
                        xmlw.WriteStartElement("Direction");
                        xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(direction));
                        xmlw.WriteEndElement();
                    }

                    xmlw.WriteStartElement("Normal");
                    xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(normal));
                    xmlw.WriteEndElement();

                    xmlw.WriteStartElement("Serie");
                    xmlw.WriteElementString("ID", pipeSeriesId);
                    xmlw.WriteEndElement();

                    xmlw.WriteStartElement("Shape");
                    // Shape is closed inside each branch right after its ID, so Diameter, Width
                    // and Height become siblings of Shape, not its children. Moving that
                    // WriteEndElement would change the document's structure.
                    if (isCircular)
                    {
                        xmlw.WriteElementString("ID", "0");
                        xmlw.WriteEndElement();

                        xmlw.WriteElementString("Diameter", TypeConversion.NPVtoString(dim1));
                    }
                    else
                    {
                        xmlw.WriteElementString("ID", "1");
                        xmlw.WriteEndElement();

                        xmlw.WriteElementString("Width", TypeConversion.NPVtoString(dim1));
                        xmlw.WriteElementString("Height", TypeConversion.NPVtoString(dim2));
                    }

                    // Same Bend rule as CreatePipe: only a nonzero coefficient is written, with
                    // invariant culture.
                    if (ldCoefficient != 0)
                    {
                        xmlw.WriteStartElement("Bend");
                        xmlw.WriteElementString("LDCoefficient", ldCoefficient.ToString(CultureInfo.InvariantCulture));
                        xmlw.WriteEndElement();
                    }

                    if(isSizeLocked)
                    {
                        xmlw.WriteStartElement("Locked");
                        xmlw.WriteElementString("Size", "1");
                        xmlw.WriteEndElement();
                    }

                    // Same end rules as CreatePipe: a Connection element per end that has a real
                    // handle, a position, or both.
                    if (AcadHandlesList.IsRealAcadHandle(acadHandle1) || pos1 != null)
                    {
                        xmlw.WriteStartElement("Connection");

                        if (AcadHandlesList.IsRealAcadHandle(acadHandle1))
                        {
                            xmlw.WriteElementString("ConnectedTo", acadHandle1);
                        }

                        if (pos1 != null)
                        {
                            xmlw.WriteStartElement("Position");
                            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(pos1));
                            xmlw.WriteEndElement();
                        }

                        xmlw.WriteEndElement();
                    }

                    if (AcadHandlesList.IsRealAcadHandle(acadHandle2) || pos2 != null)
                    {
                        xmlw.WriteStartElement("Connection");

                        if (AcadHandlesList.IsRealAcadHandle(acadHandle2))
                        {
                            xmlw.WriteElementString("ConnectedTo", acadHandle2);
                        }

                        if (pos2 != null)
                        {
                            xmlw.WriteStartElement("Position");
                            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(pos2));
                            xmlw.WriteEndElement();
                        }
                        xmlw.WriteEndElement();
                    }
                }
                xmlw.WriteEndElement();
            }
            xmlw.WriteEndElement();
            xmlw.Flush();
            xmlw.Close();

            // Returns the created part handle
            return CreatePart(xmlsb);
        }

        public string CreateDuct(
            string acadHandle1,
            Point3D? pos1,
            string acadHandle2,
            Point3D? pos2,
            string systemId,
            int systemTypeId,
            Vector3D normal,
            string ductSeriesId,
            bool isCircular,
            double dim1,
            double dim2,
            double ldCoefficient,
            bool isSizeLocked)
        {
            // Overload without a direction; it forwards null, so the Direction element is left
            // out.
            return CreateDuct(acadHandle1, pos1, acadHandle2, pos2, systemId, systemTypeId, null, normal, ductSeriesId, isCircular, dim1, dim2, ldCoefficient, isSizeLocked);
        }

        public string CreateJointPart(
            string ductHandle,
            Point3D position)
        {
            // Builds a CreatePart command for an EWAPART_JOINTPART at position, connected to
            // ductHandle, and returns the new part's handle text. The handle is written as given,
            // with no IsRealAcadHandle check.
            StringBuilder xmlsb = new StringBuilder();
            XmlWriter xmlw = XmlWriter.Create(xmlsb);
            xmlw.WriteStartElement("CreatePart");
            {
                xmlw.WriteStartElement("Part");
                {
                    xmlw.WriteStartElement("Type");
                    xmlw.WriteElementString("Define", "EWAPART_JOINTPART");
                    xmlw.WriteEndElement();

                    xmlw.WriteStartElement("Position");
                    xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(position));
                    xmlw.WriteEndElement();

                    xmlw.WriteStartElement("Connection");
                    xmlw.WriteElementString("ConnectedTo", ductHandle);
                    xmlw.WriteEndElement();
                }
                xmlw.WriteEndElement();
            }
            xmlw.WriteEndElement();
            xmlw.Flush();
            xmlw.Close();

            // Returns the created part handle
            return CreatePart(xmlsb);
        }

        public string CreateClimateBeam(
            string qpdClassName,
            string userCode,
            string productFamilyKey,
            string productKey,
            string systemId,
            Point3D position,
            Vector3D direction,
            Vector3D normal,
            double airFlowLs,
            string coolingSystemId,
            double coolingPowerW,
            string heatingSystemId,
            double heatingPowerW)
        {
            // Builds a CreatePart command for an EWAPART_COOLINGBEAM. Part carries one system ID.
            // A separate CoolingBeam element, a sibling of Part, lists SupplyAir, Cooling and
            // Heating blocks, each with its own system. Returns the new part's handle text.
            StringBuilder xmlsb = new StringBuilder();
            XmlWriter xmlw = XmlWriter.Create(xmlsb);
            xmlw.WriteStartElement("CreatePart");
            {
                xmlw.WriteStartElement("QPDClass");
                xmlw.WriteElementString("Name", qpdClassName);
                xmlw.WriteEndElement();

                xmlw.WriteElementString("Usercode", userCode);
                xmlw.WriteElementString("Productfamilykey", productFamilyKey);
                xmlw.WriteElementString("Productkey", productKey);

                xmlw.WriteStartElement("Part");
                {
                    xmlw.WriteStartElement("Type");
                    xmlw.WriteElementString("Define", "EWAPART_COOLINGBEAM");
                    xmlw.WriteEndElement();

                    // The Part system falls back from systemId to coolingSystemId to
                    // heatingSystemId, treating only null or empty as missing. Example: systemId
                    // "", coolingSystemId "5" and heatingSystemId "7" give "5". A coolingSystemId
                    // of "-1" is used here as is, whereas the Cooling block below treats "-1" as
                    // absent.
                    string systemIdOfIndicator = string.IsNullOrEmpty(systemId) ? coolingSystemId : systemId;
                    if (string.IsNullOrEmpty(systemIdOfIndicator))
                    {
                        systemIdOfIndicator = heatingSystemId;
                    }

                    xmlw.WriteStartElement("System");
                    xmlw.WriteElementString("ID", systemIdOfIndicator);
                    xmlw.WriteEndElement();

                    xmlw.WriteStartElement("Position");
                    xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(position));
                    xmlw.WriteEndElement();

                    xmlw.WriteStartElement("Direction");
                    xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(direction));
                    xmlw.WriteEndElement();

                    xmlw.WriteStartElement("Normal");
                    xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(normal));
                    xmlw.WriteEndElement();
                }
                xmlw.WriteEndElement();

                xmlw.WriteStartElement("CoolingBeam");
                {
                    // SupplyAir is written whenever systemId is non-empty; the flow value is not
                    // checked.
                    if (!string.IsNullOrEmpty(systemId))
                    {
                        xmlw.WriteStartElement("SupplyAir");
                        {
                            xmlw.WriteStartElement("System");
                            xmlw.WriteElementString("ID", systemId);
                            xmlw.WriteEndElement();

                            xmlw.WriteStartElement("qv_set");
                            xmlw.WriteElementString("ls", airFlowLs.ToString(CultureInfo.InvariantCulture));
                            xmlw.WriteEndElement();
                        }
                        xmlw.WriteEndElement();
                    }

                    // Cooling is left out for "-1" and "". A null ID passes both tests and writes
                    // a System with an empty ID. The cooling power goes into a p_heating element,
                    // and dp_set/pa is fixed at "0".
                    if (coolingSystemId != "-1" && coolingSystemId != "")
                    {
                        xmlw.WriteStartElement("Cooling");
                        {
                            xmlw.WriteStartElement("System");
                            xmlw.WriteElementString("ID", coolingSystemId);
                            xmlw.WriteEndElement();

                            xmlw.WriteStartElement("p_heating");
                            xmlw.WriteElementString("w", coolingPowerW.ToString(CultureInfo.InvariantCulture));
                            xmlw.WriteEndElement();

                            xmlw.WriteStartElement("dp_set");
                            xmlw.WriteElementString("pa", "0");
                            xmlw.WriteEndElement();
                        }
                        xmlw.WriteEndElement();
                    }

                    // Same rules as the Cooling block, for the heating system and power.
                    if (heatingSystemId != "-1" && heatingSystemId != "")
                    {
                        xmlw.WriteStartElement("Heating");
                        {
                            xmlw.WriteStartElement("System");
                            xmlw.WriteElementString("ID", heatingSystemId);
                            xmlw.WriteEndElement();

                            xmlw.WriteStartElement("p_heating");
                            xmlw.WriteElementString("w", heatingPowerW.ToString(CultureInfo.InvariantCulture));
                            xmlw.WriteEndElement();

                            xmlw.WriteStartElement("dp_set");
                            xmlw.WriteElementString("pa", "0");
                            xmlw.WriteEndElement();
                        }
                        xmlw.WriteEndElement();
                    }
                }
                xmlw.WriteEndElement();
            }
            xmlw.WriteEndElement();
            xmlw.Flush();
            xmlw.Close();

            // Returns the created part handle
            return CreatePart(xmlsb);
        }

        public string CreateFanCoil(
            string qpdClassName,
            string userCode,
            string productFamilyKey,
            string productKey,
            string systemId, 
            Point3D position,
            Vector3D direction,
            Vector3D normal, 
            string coolingSystemId = "",
            double coolingPowerW = -1,
            string heatingSystemId = "",
            double heatingPowerW = -1,
            double supplyAirFlowLs = -1,
            string supplyAirSystemId = "",
            string secondarySupplyAirSystemId = "",
            string returnAirSystemId = "",
            string exhaustAirSystemId = "",
            string circulationAirSystemId = "")
        {
            // Builds a CreatePart command for an EWAPART_FANCOIL. As in CreateClimateBeam, the
            // optional system blocks sit in a CoolingBeam element next to Part. Here each block
            // has its own condition, and the defaults ("" for IDs, -1 for values) leave it out.
            // The Part system ID is written from systemId without a check.
            StringBuilder xmlsb = new StringBuilder();
            XmlWriter xmlw = XmlWriter.Create(xmlsb);
            xmlw.WriteStartElement("CreatePart");
            {
                xmlw.WriteStartElement("QPDClass");
                xmlw.WriteElementString("Name", qpdClassName);
                xmlw.WriteEndElement();

                xmlw.WriteElementString("Usercode", userCode);
                xmlw.WriteElementString("Productfamilykey", productFamilyKey);
                xmlw.WriteElementString("Productkey", productKey);

                xmlw.WriteStartElement("Part");
                {
                    xmlw.WriteStartElement("Type");
                    xmlw.WriteElementString("Define", "EWAPART_FANCOIL");
                    xmlw.WriteEndElement();

                    xmlw.WriteStartElement("System");
                    xmlw.WriteElementString("ID", systemId);
                    xmlw.WriteEndElement();

                    xmlw.WriteStartElement("Position");
                    xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(position));
                    xmlw.WriteEndElement();

                    xmlw.WriteStartElement("Direction");
                    xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(direction));
                    xmlw.WriteEndElement();

                    xmlw.WriteStartElement("Normal");
                    xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(normal));
                    xmlw.WriteEndElement();
                }
                xmlw.WriteEndElement();

                xmlw.WriteStartElement("CoolingBeam");
                {
                    // Supply air needs both an ID and a positive flow. For example, an ID with the
                    // default flow of -1 writes nothing.
                    if (!string.IsNullOrEmpty(supplyAirSystemId) && supplyAirFlowLs > 0.0)
                    {
                        xmlw.WriteStartElement("SupplyAir");
                        {
                            xmlw.WriteStartElement("System");
                            xmlw.WriteElementString("ID", supplyAirSystemId);
                            xmlw.WriteEndElement();

                            xmlw.WriteStartElement("qv_set");
                            xmlw.WriteElementString("ls", supplyAirFlowLs.ToString(CultureInfo.InvariantCulture));
                            xmlw.WriteEndElement();
                        }
                        xmlw.WriteEndElement();
                    }

                    // The secondary supply, return, exhaust and circulation air blocks carry only
                    // a system ID and are written when that ID is non-empty.
                    if (!string.IsNullOrEmpty(secondarySupplyAirSystemId))
                    {
                        xmlw.WriteStartElement("SupplyAirSecondary");
                        {
                            xmlw.WriteStartElement("System");
                            xmlw.WriteElementString("ID", secondarySupplyAirSystemId);
                            xmlw.WriteEndElement();
                        }
                        xmlw.WriteEndElement();
                    }

                    if (!string.IsNullOrEmpty(returnAirSystemId))
                    {
                        xmlw.WriteStartElement("ReturnAirFromRoom");
                        {
                            xmlw.WriteStartElement("System");
                            xmlw.WriteElementString("ID", returnAirSystemId);
                            xmlw.WriteEndElement();
                        }
                        xmlw.WriteEndElement();
                    }

                    // Cooling needs a non-empty ID other than "-1" and a positive power, so the
                    // defaults leave it out. The power is written under p_heating, as in
                    // CreateClimateBeam.
                    if (!string.IsNullOrEmpty(coolingSystemId) && coolingSystemId != "-1" && coolingPowerW > 0.0)
                    {
                        xmlw.WriteStartElement("Cooling");
                        {
                            xmlw.WriteStartElement("System");
                            xmlw.WriteElementString("ID", coolingSystemId);
                            xmlw.WriteEndElement();

                            xmlw.WriteStartElement("p_heating");
                            xmlw.WriteElementString("w", coolingPowerW.ToString(CultureInfo.InvariantCulture));
                            xmlw.WriteEndElement();

                            xmlw.WriteStartElement("dp_set");
                            xmlw.WriteElementString("pa", "0");
                            xmlw.WriteEndElement();
                        }
                        xmlw.WriteEndElement();
                    }

                    // Same three conditions for the heating block.
                    if (!string.IsNullOrEmpty(heatingSystemId) && heatingSystemId != "-1" && heatingPowerW > 0.0)
                    {
                        xmlw.WriteStartElement("Heating");
                        {
                            xmlw.WriteStartElement("System");
                            xmlw.WriteElementString("ID", heatingSystemId);
                            xmlw.WriteEndElement();

                            xmlw.WriteStartElement("p_heating");
                            xmlw.WriteElementString("w", heatingPowerW.ToString(CultureInfo.InvariantCulture));
                            xmlw.WriteEndElement();

                            xmlw.WriteStartElement("dp_set");
                            xmlw.WriteElementString("pa", "0");
                            xmlw.WriteEndElement();
                        }
                        xmlw.WriteEndElement();
                    }

                    if (!string.IsNullOrEmpty(exhaustAirSystemId))
                    {
                        xmlw.WriteStartElement("ExhaustAir");
                        {
                            xmlw.WriteStartElement("System");
                            xmlw.WriteElementString("ID", exhaustAirSystemId);
                            xmlw.WriteEndElement();
                        }
                        xmlw.WriteEndElement();
                    }

                    if (!string.IsNullOrEmpty(circulationAirSystemId))
                    {
                        xmlw.WriteStartElement("CirculationAir");
                        {
                            xmlw.WriteStartElement("System");
                            xmlw.WriteElementString("ID", circulationAirSystemId);
                            xmlw.WriteEndElement();
                        }
                        xmlw.WriteEndElement();
                    }
                }
                xmlw.WriteEndElement();
            }
            xmlw.WriteEndElement();
            xmlw.Flush();
            xmlw.Close();

            // Returns the created part handle
            return CreatePart(xmlsb);
        }

        public string CreateProvisionForVoid(
            string layerVar, 
            Point3D position,
            Vector3D direction,
            Vector3D normal,
            string shape,
            string diameter,
            string length,
            bool isForVentilation,
            bool isForPiping,
            bool isForPlumbing,
            bool isForSprinkler,
            bool isForElectrical,
            bool isNew,
            string feedback,
            string status,
            List<string> userVariables,
            string note)
        {
            // Builds a CreatePart command for an EWAPART_VOID_PROVISION. layerVar goes into a PFV
            // element before Part, and shape, diameter and length are strings written as given.
            // The five service flags and isNew become "1" or "0". Returns the new part's handle
            // text.
            StringBuilder xmlsb = new StringBuilder();
            XmlWriter xmlw = XmlWriter.Create(xmlsb);
            xmlw.WriteStartElement("CreatePart");
            {
                xmlw.WriteElementString("PFV", layerVar);

                xmlw.WriteStartElement("Part");

                xmlw.WriteStartElement("Type");
                xmlw.WriteElementString("Define", "EWAPART_VOID_PROVISION");
                xmlw.WriteEndElement();

                xmlw.WriteStartElement("Position");
                xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(position));
                xmlw.WriteEndElement();

                xmlw.WriteStartElement("Direction");
                xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(direction));
                xmlw.WriteEndElement();

                xmlw.WriteStartElement("Normal");
                xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(normal));
                xmlw.WriteEndElement();

                xmlw.WriteStartElement("Shape");
                xmlw.WriteElementString("ID", shape);
                xmlw.WriteEndElement();

                xmlw.WriteElementString("Diameter", diameter);
                xmlw.WriteElementString("Length", length);

                // Void groups is_for, is_new and Constructor; the user variables and Note follow
                // Void inside Part.
                xmlw.WriteStartElement("Void");
                
                xmlw.WriteStartElement("is_for");
                xmlw.WriteElementString("Ventilation", isForVentilation ? "1" : "0");
                xmlw.WriteElementString("Piping", isForPiping ? "1" : "0");
                xmlw.WriteElementString("Plumbing", isForPlumbing ? "1" : "0");
                xmlw.WriteElementString("Sprinkler", isForSprinkler ? "1" : "0");
                xmlw.WriteElementString("Electrical", isForElectrical ? "1" : "0");
                xmlw.WriteEndElement();

                xmlw.WriteElementString("is_new", isNew ? "1" : "0");
                 
                xmlw.WriteStartElement("Constructor");
                xmlw.WriteElementString("Feedback", feedback);
                xmlw.WriteElementString("Status", status);
                xmlw.WriteEndElement();

                xmlw.WriteEndElement();

                // User variables are numbered from 1 by list position, and empty entries are
                // skipped without renumbering. Example: ["a", "", "c"] writes UserVar1 = a and
                // UserVar3 = c. userVariables must not be null. A null entry is not equal to
                // string.Empty and writes an empty element.
                for(int i = 0; i < userVariables.Count; ++i)
                {
                    if(userVariables[i] != string.Empty)
                    {
                        xmlw.WriteElementString("UserVar" + (i + 1).ToString(), userVariables[i]);
                    }
                }

                xmlw.WriteElementString("Note", note);

                // Closes Part; the CreatePart root is closed after the block.
                xmlw.WriteEndElement();

            }
            xmlw.WriteEndElement();
            xmlw.Flush();
            xmlw.Close();

            // Returns the created part handle
            return CreatePart(xmlsb);
        }

        public string CreateFlowDamper(
            string userCode,
            string productFamilyKey,
            string productKey,
            string partTypeDefine,
            string systemId,
            Point3D position,
            Vector3D direction,
            Vector3D normal,
            double airFlowLs,
            string connectedTo,
            int grilleAngleDeg,
            int collarLengthMm)
        {
            // Builds a CreatePart command for a flow damper. It uses the fixed QPDClass name
            // "dFlowDamperType" and writes a size lock unconditionally, followed by the system,
            // the WCS pose and a connection to connectedTo. Returns the new part's handle text.
            StringBuilder xmlsb = new StringBuilder();
            XmlWriter xmlw = XmlWriter.Create(xmlsb);
            xmlw.WriteStartElement("CreatePart");
            {
                xmlw.WriteStartElement("QPDClass");
                xmlw.WriteElementString("Name", "dFlowDamperType");
                xmlw.WriteEndElement();
                xmlw.WriteElementString("Usercode", userCode);
                xmlw.WriteElementString("Productfamilykey", productFamilyKey);
                xmlw.WriteElementString("Productkey", productKey);

                xmlw.WriteStartElement("Part");
                {
                    xmlw.WriteStartElement("Type");
                    xmlw.WriteElementString("Define", partTypeDefine);
                    xmlw.WriteEndElement();

                    xmlw.WriteStartElement("Locked");
                    xmlw.WriteElementString("Size", "1");
                    xmlw.WriteEndElement();

                    xmlw.WriteStartElement("System");
                    xmlw.WriteElementString("ID", systemId);
                    xmlw.WriteEndElement();

                    xmlw.WriteStartElement("Position");
                    xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(position));
                    xmlw.WriteEndElement();

                    xmlw.WriteStartElement("Direction");
                    xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(direction));
                    xmlw.WriteEndElement();

                    xmlw.WriteStartElement("Normal");
                    xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(normal));
                    xmlw.WriteEndElement();

                    xmlw.WriteStartElement("Connection");
                    // connectedTo is passed through TypeConversion.NPVtoString before being
                    // written, unlike the handle in CreateValve, which is written directly.
                    xmlw.WriteElementString("ConnectedTo", TypeConversion.NPVtoString(connectedTo));
                    xmlw.WriteEndElement();
                }
                xmlw.WriteEndElement();
            }
            xmlw.WriteEndElement();
            xmlw.Flush();
            xmlw.Close();

            // Returns the created part handle
            return CreatePart(xmlsb);
        }


        private string CreatePart(StringBuilder xmlsb)
        {
            // Sends the finished XmlWriter text as one CreatePart command. Callers flush and close
            // their writer first so that the builder holds the complete document. The handle text
            // comes from the out parameter; the return value of the call is not read.
            string handles = string.Empty;
            
            magiCom.CreatePart(xmlsb.ToString(), out handles);
            
            return handles;
        }

        private string CreatePart(XDocument xdoc)
        {
            // XDocument form: the tree is written on one line, without indentation and without an
            // XML declaration.
            string handles = string.Empty;
            magiCom.CreatePart(xdoc.ToString(SaveOptions.DisableFormatting), out handles);
            return handles;
        }

        public bool IsPartOfName(string handle, List<string> names)
        {
            // Case-sensitive substring match against the part type name: true when any entry
            // occurs within it. Example: the type name "Pipe bend" with names ["Pipe"] gives true,
            // and with ["pipe"] false. An empty names list gives false.
            string partName = GetPartAttribute<string>(handle, "/part/type/name");

            return names.Any(name => partName.Contains(name));
        }

        public bool IsPartOfType(string partHandle, int partTypeId)
        {
            // A failed read returns 0, so asking for type ID 0 also matches parts whose type could
            // not be read.
            return GetPartAttribute<int>(partHandle, "/Part/Type/ID") == partTypeId;
        }

        public bool IsPartOfType(string partHandle, string partTypeDefine)
        {
            // A failed read returns null, which matches a null partTypeDefine.
            return GetPartAttribute<string>(partHandle, "/Part/Type/Define") == partTypeDefine;
        }

        public bool IsPartOfType(string partHandle, uint magiQpdClassId)
        {
            // Maps the part's Define text to a QPD class ID through MagiDefines and compares it
            // with the given ID; an empty or null handle returns false without a query.
            if (string.IsNullOrEmpty(partHandle))
            {
                return false;
            }

            string partDefine = GetPartAttribute<string>(partHandle, "/part/type/define");
            uint partQpdClassId = MagiDefines.GetQpdClassIdByPartTypeDefine(partDefine);

            return (magiQpdClassId == partQpdClassId);
        }

        public bool IsPartOfManufacturer(string partHandle, string manufacturer)
        {
            if (string.IsNullOrEmpty(partHandle) || string.IsNullOrEmpty(manufacturer))
            {
                return false;
            }

            // A part whose manufacturer cannot be read gives null, which compares unequal because
            // manufacturer is non-empty here. The comparison ignores case under the current
            // culture.
            string partManufacturer = GetPartAttribute<string>(partHandle, "/part/product/manufacturer");
            
            return string.Equals(manufacturer, partManufacturer, StringComparison.CurrentCultureIgnoreCase);
        }

        public bool IsPartRectangular(string partHandle)
        {
            // Shape ID 1 is the ID CreateDuct writes for non-circular ducts; a failed read returns
            // 0 and gives false.
            return GetPartAttribute<int>(partHandle, "/Part/Shape/ID") == 1;
        }

        public void MovePart(AcadHandlesList partHandles,
            Point3D fromPos,
            Vector3D fromDir,
            Vector3D fromNor,
            Point3D toPos,
            Vector3D toDir,
            Vector3D toNor)
        {
            // Sends one MovePart command for all the given handles, from one placement to another,
            // each given by position, direction and normal in WCS. The return value of the MagiCOM
            // call is not read.
            StringBuilder xmlsb = new StringBuilder();
            XmlWriter xmlw = XmlWriter.Create(xmlsb);

            xmlw.WriteStartElement("MovePart");

            // GetAcadHandlesString gives the list as the single text placed in PartList; ErasePart
            // and SetPackagePartList use the same form.
            xmlw.WriteElementString("PartList", partHandles.GetAcadHandlesString());

            xmlw.WriteStartElement("FromPosition");
            xmlw.WriteStartElement("Position");
            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(fromPos));
            xmlw.WriteEndElement();
            xmlw.WriteStartElement("Direction");
            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(fromDir));
            xmlw.WriteEndElement();
            xmlw.WriteStartElement("Normal");
            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(fromNor));
            xmlw.WriteEndElement();
            xmlw.WriteEndElement();

            xmlw.WriteStartElement("ToPosition");
            xmlw.WriteStartElement("Position");
            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(toPos));
            xmlw.WriteEndElement();
            xmlw.WriteStartElement("Direction");
            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(toDir));
            xmlw.WriteEndElement();
            xmlw.WriteStartElement("Normal");
            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(toNor));
            xmlw.WriteEndElement();
            xmlw.WriteEndElement();
                
            xmlw.WriteEndElement();
            xmlw.Flush();
            xmlw.Close();

            magiCom.MovePart(xmlsb.ToString());
        }

        public void MovePart(AcadHandlesList partHandles,
            Point3D sourcePos,
            Point3D targetPos)
        {
            // Position-only move: FromPosition and ToPosition each carry just a Position, so no
            // direction or normal is sent.
            StringBuilder xmlsb = new StringBuilder();
            XmlWriter xmlw = XmlWriter.Create(xmlsb);

            xmlw.WriteStartElement("MovePart");

            xmlw.WriteElementString("PartList", partHandles.GetAcadHandlesString());

            xmlw.WriteStartElement("FromPosition");
            xmlw.WriteStartElement("Position");
            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(sourcePos));
            xmlw.WriteEndElement();
            xmlw.WriteEndElement();

            xmlw.WriteStartElement("ToPosition");
            xmlw.WriteStartElement("Position");
            xmlw.WriteElementString("WCS", TypeConversion.NPVtoString(targetPos));
            xmlw.WriteEndElement();
            xmlw.WriteEndElement();

            xmlw.WriteEndElement();
            xmlw.Flush();
            xmlw.Close();

            magiCom.MovePart(xmlsb.ToString());
        }

        public void ErasePart(AcadHandlesList partHandles)
        {
            // Converts the list to its handle string and sends it through the string overload.
            ErasePart(partHandles.GetAcadHandlesString());
        }

        public void ErasePart(string partHandleStr)
        {
            // Sends an Erasepart command with the handle text in PartList; the root element is
            // spelled Erasepart. The MagiCOM return value is not read.
            StringBuilder xmlsb = new StringBuilder();
            XmlWriter xmlw = XmlWriter.Create(xmlsb);

            xmlw.WriteStartElement("Erasepart");

            xmlw.WriteElementString("PartList", partHandleStr);

            xmlw.WriteEndElement();
            xmlw.Flush();
            xmlw.Close();

            magiCom.ErasePart(xmlsb.ToString());
        }

        public string GetPackageMainPart(string partHandle)
        {
            // Empty string on a failed read. A stored "0" is passed on unchanged, and
            // FindMainParts reads it as meaning the part is its own main part.
            return GetPartAttribute(partHandle, "/part/package/mainpart", "");
        }

        public AcadHandlesList GetPackagePartList(string mainPartHandle)
        {
            // A failed read passes "" to the AcadHandlesList constructor, which decides what an
            // empty text turns into.
            return new AcadHandlesList(GetPartAttribute(mainPartHandle, "/Part/Package/PartList", ""));
        }

        public void SetPackagePartList(string mainPartHandle, AcadHandlesList partHandles)
        {
            // Stores the list in the same string form that GetPackagePartList parses back.
            SetPartAttribute(mainPartHandle, "/Part/Package/PartList", partHandles.GetAcadHandlesString());
        }

        /// <summary>
        /// Maps each handle to its package main part without duplicates. A "0" result means the
        /// part is its own main part. An empty result is skipped unless onlyBelviLixHandles is
        /// false, in which case the handle itself is kept.
        /// </summary>
        public List<string> FindMainParts(List<string> partHandles, bool onlyBelviLixHandles = true)
        {
            // Order of first appearance is kept. Example: A with main part "0" and B with main
            // part "A" both map to A, giving [A]. C with "" is dropped when onlyBelviLixHandles is
            // true and kept as C when it is false.
            List<string> mainParts = new List<string>();

            foreach (string handle in partHandles)
            {
                string mainPart = GetPackageMainPart(handle);
                if (mainPart == "0")
                {
                    mainPart = handle;
                }
                else if (!onlyBelviLixHandles && mainPart == string.Empty)
                {
                    mainPart = handle;
                }

                // Contains is a linear search, so the cost of removing duplicates grows with the
                // square of the result size. Null or empty main parts are never added.
                if (!mainParts.Contains(mainPart) && !string.IsNullOrEmpty(mainPart))
                {
                    mainParts.Add(mainPart);
                }
            }

            return mainParts;
        }

        public void CreateProductPackage(
            string mainPartHandle,
            AcadHandlesList partHandles,
            string behaviourMove,
            string behaviourHiding, 
            string behaviourBom, 
            string behaviourCalculation = "")
        {
            // Turns mainPartHandle into a package: the part list is written first, then each
            // behaviour attribute whose value is non-empty. An empty behaviour argument leaves the
            // stored value as it was rather than clearing it. Return codes are not checked.
            SetPackagePartList(mainPartHandle, partHandles);

            if (!string.IsNullOrEmpty(behaviourMove))
            {
                SetPartAttribute(mainPartHandle, "/Part/Package/Behaviour/MOVE", behaviourMove);
            }

            if (!string.IsNullOrEmpty(behaviourHiding))
            {
                SetPartAttribute(mainPartHandle, "/Part/Package/Behaviour/Hiding", behaviourHiding);
            }

            if (!string.IsNullOrEmpty(behaviourBom))
            {
                // BOM attributes
                SetPartAttribute(mainPartHandle, "/Part/Package/Behaviour/BOM", behaviourBom);
            }
             
            if (!string.IsNullOrEmpty(behaviourCalculation))
            {
                // Enable/disable calculation
                SetPartAttribute(mainPartHandle, "/Part/Package/Behaviour/Calculation", behaviourCalculation);
            }
        }

        public void GetTwoConnectedParts(string segment, out string part0, out string part1)
        {
            // Reads the ConnectedTo handles of connections 0 and 1 only. The count is read as
            // double, so a failed read gives 0 and both outputs stay empty. A failed handle read
            // after a positive count gives null.
            part0 = "";
            part1 = "";

            double count = GetPartAttribute<double>(segment, "Count(/Part/Connection)");
            if (count > 0)
            {
                part0 = GetPartAttribute<string>(segment, "/Part/Connection[0]/ConnectedTo");
            }

            if (count > 1)
            {
                part1 = GetPartAttribute<string>(segment, "/Part/Connection[1]/ConnectedTo");
            }
        }

        public AcadHandlesList GetAllConnectedParts(string partHandle, bool onlyRealHandles = true)
        {
            AcadHandlesList allConnectedParts = new AcadHandlesList();

            // The count is read as double and compared with an int index, so a text of "3" gives
            // indices 0, 1 and 2. When onlyRealHandles is false, every ConnectedTo text is added,
            // including a null from a failed read.
            double count = GetPartAttribute<double>(partHandle, "Count(/Part/Connection)");
            for (int c = 0; c < count; c++)
            {
                string connHandle = GetPartAttribute<string>(partHandle, "/Part/Connection[" + c + "]/ConnectedTo");
                if (!onlyRealHandles || AcadHandlesList.IsRealAcadHandle(connHandle))
                {
                    allConnectedParts.Add(connHandle);
                }
            }

            return allConnectedParts;
        }

        public void SetPartCustomExtents(string partHandle, Point3D extMin, Point3D extMax)
        {
            // Point3D values go through SetPartAttPoint inside SetPartAttribute, so no text
            // formatting is involved.
            SetPartAttribute(partHandle, "/Part/Custom/ExtentsMin", extMin);
            SetPartAttribute(partHandle, "/Part/Custom/ExtentsMax", extMax);
        }

        public bool GetPartCustomExtents(string partHandle, ref Point3D extMin, ref Point3D extMax)
        {
            // The origin is both the fallback and the marker for missing data, so extents actually
            // stored as (0,0,0) for either corner are reported as not set. Example: min (0,0,0)
            // and max (100,50,20) return false even though both were read.
            Point3D defPt = new Point3D();
            extMin = GetPartAttribute(partHandle, "/Part/Custom/ExtentsMin", defPt);
            extMax = GetPartAttribute(partHandle, "/Part/Custom/ExtentsMax", defPt);
            return (extMin != defPt && extMax != defPt); // return true if the magi com calls return non-zero points (i.e. extents were set)
        }

        public List<string> FindParts(
            string customPartType,
            string className,
            Dictionary<string, string> customAttributes)
        {
            // Sends a SelectPart command with method ALL that skips frozen and hidden parts and
            // filters by class name, custom part type and optional custom attribute values.
            // Returns the reported handles split into a list. An empty className selects the class
            // " MAGIPathwaySegment ".
            StringBuilder xmlSb = new StringBuilder();
            XmlWriter xmlWr = XmlWriter.Create(xmlSb);

            xmlWr.WriteStartElement("SelectPart");

            // The spaces around " ALL " and " true " are part of the text sent.
            xmlWr.WriteElementString("Method", " ALL ");

            xmlWr.WriteStartElement("Filter");
            xmlWr.WriteElementString("SkipFrozen", " true ");
            xmlWr.WriteElementString("SkipHidden", " true ");

            xmlWr.WriteStartElement("Part");

            xmlWr.WriteStartElement("Class");
            if (className == "")
            {
                xmlWr.WriteElementString("Name", " MAGIPathwaySegment ");
            }
            else
            {
                xmlWr.WriteElementString("Name", className);
            }
            xmlWr.WriteEndElement();

            xmlWr.WriteElementString("customparttype", customPartType);

            if (customAttributes.Count > 0)
            {
                xmlWr.WriteStartElement("custom");

                // Each dictionary key becomes an element name, so keys must be valid XML names;
                // XmlWriter throws on anything else.
                foreach (KeyValuePair<string, string> keyValuePair in customAttributes)
                {
                    xmlWr.WriteElementString(keyValuePair.Key, keyValuePair.Value);
                }

                xmlWr.WriteEndElement();
            }

            xmlWr.WriteEndElement();

            xmlWr.WriteEndElement();
            xmlWr.WriteEndElement();

            xmlWr.Flush();
            xmlWr.Close();

            string handleString = "";
            // The handle text is split on single spaces without removing empty entries. Example:
            // "1A 2B" gives ["1A", "2B"]. An empty reply gives a list holding one empty string,
            // and two adjacent spaces produce an empty entry.
            magiCom.SelectPart(xmlSb.ToString(), out handleString);

            // Since there might be several BelviLix parts with expected parameters, split the list of handles
            return handleString.Split(' ').ToList<string>();
        }

        /// <summary>
        /// Crossing-window selection by two corners. From MagiCOM version 20150700 all three
        /// coordinates are sent, and before that only X and Y. The coordinates use invariant-culture
        /// ToString.
        /// </summary>
        public string SelectPart(double x1, double y1, double z1, double x2, double y2, double z2, string className = "")
        {
            // Uses the same filter and class default as FindParts, with method SSGET and crossing
            // method C instead of ALL.
            StringBuilder xmlSb = new StringBuilder();
            XmlWriter xmlWr = XmlWriter.Create(xmlSb);

            string xMin = x1.ToString(CultureInfo.InvariantCulture);
            string yMin = y1.ToString(CultureInfo.InvariantCulture);
            string zMin = z1.ToString(CultureInfo.InvariantCulture);
            string xMax = x2.ToString(CultureInfo.InvariantCulture);
            string yMax = y2.ToString(CultureInfo.InvariantCulture);
            string zMax = z2.ToString(CultureInfo.InvariantCulture);

            xmlWr.WriteStartElement("SelectPart");

            xmlWr.WriteElementString("Method", " SSGET ");
            xmlWr.WriteElementString("SSGetMethod", " C ");

            xmlWr.WriteStartElement("Points");
            // Goes through the singleton rather than this.magiCom. Both normally refer to the same
            // object.
            if (GetMagiComUtilsInstance().GetVersion() >= 20150700)
            {
                // Example: corners (0,0,0) and (10,5,3) give " 0 0 0 10 5 3 ". Below the version
                // threshold the Z values are dropped and the text is " 0 0 10 5 ".
                xmlWr.WriteValue(" " + xMin + " " + yMin + " " + zMin + " " + xMax + " " + yMax + " " + zMax + " ");
            }
            else
            {
                xmlWr.WriteValue(" " + xMin + " " + yMin + " " + xMax + " " + yMax + " ");
            }

            xmlWr.WriteEndElement();

            xmlWr.WriteStartElement("Filter");

            xmlWr.WriteElementString("SkipFrozen", " true ");
            xmlWr.WriteElementString("SkipHidden", " true ");

            xmlWr.WriteStartElement("Part");

            xmlWr.WriteStartElement("Class");
            if (className == "")
            {
                xmlWr.WriteElementString("Name", " MAGIPathwaySegment ");
            }
            else
            {
                xmlWr.WriteElementString("Name", className);
            }
            xmlWr.WriteEndElement();

            xmlWr.WriteEndElement();

            xmlWr.WriteEndElement();
            xmlWr.WriteEndElement();

            xmlWr.Flush();
            xmlWr.Close();

            string handleString = "";
            magiCom.SelectPart(xmlSb.ToString(), out handleString);

            return handleString;
        }

        public string SelectPart(List<Point3D> polygonPoints, string className = "", string ssGetMethod = " CP ")
        {
            // Selects by a point list, with the CP method by default, sending only X and Y of each
            // point; Z is dropped. Example: points (1,2,5) and (3,4,5) give "1 2 3 4". Like the
            // corner overload, it returns the raw handle text unsplit.
            StringBuilder xmlSb = new StringBuilder();
            XmlWriter xmlWr = XmlWriter.Create(xmlSb);

            xmlWr.WriteStartElement("SelectPart");

            xmlWr.WriteElementString("Method", " SSGET ");
            xmlWr.WriteElementString("SSGetMethod", ssGetMethod);

            xmlWr.WriteStartElement("Points");
            string pointsStr = string.Empty;
            bool first = true;
            // Points are joined with single spaces, and unlike the corner overload no leading or
            // trailing space is added. An empty list sends an empty Points element.
            foreach (var p in polygonPoints)
            {
                if (!first)
                {
                    pointsStr += " ";
                }
                else
                {
                    first = false;
                }
                pointsStr += p.X.ToString(CultureInfo.InvariantCulture) + " " + p.Y.ToString(CultureInfo.InvariantCulture);
            }

            xmlWr.WriteValue(pointsStr);

            xmlWr.WriteEndElement();

            xmlWr.WriteStartElement("Filter");

            xmlWr.WriteElementString("SkipFrozen", " true ");
            xmlWr.WriteElementString("SkipHidden", " true ");

            xmlWr.WriteStartElement("Part");

            xmlWr.WriteStartElement("Class");
            if (className == "")
            {
                xmlWr.WriteElementString("Name", " MAGIPathwaySegment");
            }
            else
            {
                xmlWr.WriteElementString("Name", className);
            }
            xmlWr.WriteEndElement();

            xmlWr.WriteEndElement();

            xmlWr.WriteEndElement();
            xmlWr.WriteEndElement();

            xmlWr.Flush();
            xmlWr.Close();

            string handleString = "";
            magiCom.SelectPart(xmlSb.ToString(), out handleString);

            return handleString;
        }

        public List<string> GetPartCoolingAndHeatingSystemIds(string handle)
        {
            // Lists, in package order, the system IDs of those package members of handle whose
            // system type is HeatingCooling. Any exception discards partial results and returns an
            // empty list. A member whose type cannot be read yields 0 for the comparison.
            List <string> heatingAndCoolingSystems = new List<string>();
            try
            {
                foreach (string partHandle in GetPackagePartList(handle))
                {
                    if (GetPartAttribute<int>(partHandle, "/part/system/type/id") == (int)MagiDefines.EWA_SystemType.SystemType_HeatingCooling) //HeatingCooling
                    {
                        heatingAndCoolingSystems.Add(GetPartAttribute<string>(partHandle, "/part/system/id"));
                    }
                }
            }

            catch
            {
                return new List<string>();
            }
            return heatingAndCoolingSystems;
        }

        public string GetPartSystemId(string handle)
        {
            try
            {
                // A failed read returns null rather than string.Empty; the catch covers exceptions
                // only.
                return GetPartAttribute<string>(handle, "/part/system/id");
            }

            catch
            {
                return string.Empty;
            }
        }

        public int SetLineTypeDefinition(string handle, string layerName, string color, string lineTypeName)
        {
            // Serializes a Linetypedef document and stores the whole XML text as the value of the
            // part's Linetypedef[0] attribute. The document holds the layer name, the color and
            // the line type name under a Linetype element with id "1". Returns the
            // SetPartAttribute code.
            StringBuilder xmlsb = new StringBuilder();
            XmlWriter xmlw = XmlWriter.Create(xmlsb);
            xmlw.WriteStartElement("Linetypedef");
            {
                xmlw.WriteStartElement("Linetype");
                // The attribute is written right after WriteStartElement and before any child,
                // which XmlWriter requires.
                xmlw.WriteAttributeString("id", "1");
                {
                    xmlw.WriteStartElement("Layer");
                    xmlw.WriteElementString("Name", layerName);
                    xmlw.WriteEndElement();
                    xmlw.WriteElementString("Color", color);
                    xmlw.WriteStartElement("Linetype");
                    xmlw.WriteElementString("Name", lineTypeName);
                    xmlw.WriteEndElement();
                }
                xmlw.WriteEndElement();
            }
            xmlw.WriteEndElement();
            xmlw.Flush();
            xmlw.Close();

            return SetPartAttribute(handle, "/Part/Geometry/Linetypedef[0]", xmlsb.ToString());
        }

        public string GetPartHyperlink(string handle)
        {
            return GetPartAttribute<string>(handle, "/part/product/hyperlink");
        }

        /// <summary>
        /// Gets the radiator's connection set (coupling) handle
        /// </summary>
        public string GetRadiatorConnectionSetHandle(string radiatorHandle)
        {
            // The handle must have a readable class name, because Equals is called on the result
            // and a failed read returns null. Any class other than hRadiatorType returns null.
            if (!GetPartAttribute<string>(radiatorHandle, "/part/qpdclass/name").Equals("hRadiatorType"))
            {
                return null;
            }

            int connectCount = GetPartAttribute<int>(radiatorHandle, "count(/part/connection)");
            if (connectCount == 0)
            {
                // No connections found
                return null;
            }

            // Find Hydronic Devices Connections
            for (int i = 0; i < connectCount; i++)
            {
                // Two-level search: for each neighbour of the radiator, that neighbour's own
                // neighbours are checked, and the first hRadiatorCoupling found is returned. The
                // first-level neighbours themselves are not class-tested.
                string handle = GetPartAttribute<string>(radiatorHandle, "/part/connection[" + i + "]/connectedto");
                int count = GetPartAttribute<int>(handle, "count(/part/connection)");

                for (int j = 0; j < count; j++)
                {
                    string connectedToHandle = GetPartAttribute<string>(handle, "/part/connection[" + j +
                        "]/connectedto");
                    // This read passes string.Empty as the default, so a part without a class name
                    // is skipped instead of raising.
                    if (GetPartAttribute<string>(connectedToHandle, "/part/qpdclass/name", string.Empty).Equals("hRadiatorCoupling"))
                    {
                        return connectedToHandle;
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Gets connection set supply port parameters
        /// </summary>
        public bool GetConnectionSetSupplyPortData(string connSetHandle, 
                        out Point3D position, out Vector3D direction, out Vector3D normal, out double size)
        {
            // Outputs start as the origin, zero vectors and 0, so they are defined on every false
            // return.
            position = new Point3D();
            direction = new Vector3D();
            normal = new Vector3D();
            size = 0.0;

            // Only an hRadiatorCoupling is accepted; as in GetRadiatorConnectionSetHandle, the
            // class name must be readable for Equals to be called on it.
            if (!GetPartAttribute<string>(connSetHandle, "/part/qpdclass/name").Equals("hRadiatorCoupling"))
            {
                return false;
            }

            int connCount = GetPartAttribute<int>(connSetHandle, "count(/part/connection)");
            if (connCount == 0)
            {
                // No connections found
                return false;
            }

            for (int i = 0; i < connCount; i++)
            {
                // The first connection whose ConnectedTo is "0" is taken as the open supply port,
                // and its WCS position, direction, normal and diameter are returned. A coupling
                // with no such connection returns false.
                if (GetPartAttribute<string>(connSetHandle, "/part/connection[" + i + "]/connectedto") == "0")
                {
                    // Connection is not connected, orientate the duct opening
                    position = GetPartAttribute<Point3D>(connSetHandle, "/part/connection[" + i + "]/position/wcs");
                    direction = GetPartAttribute<Vector3D>(connSetHandle, "/part/connection[" + i + "]/direction/wcs");
                    normal = GetPartAttribute<Vector3D>(connSetHandle, "/part/connection[" + i + "]/normal/wcs");
                    size = GetPartAttribute<double>(connSetHandle, "/part/connection[" + i + "]/ductsize/diameter");
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets connection set return port parameters
        /// </summary>
        public bool GetConnectionSetReturnPortData(string connSetHandle, 
                        out Point3D position, out Vector3D direction, out Vector3D normal, out double size, out string returnPortHandle)
        {
            // All outputs are reset first so they are defined on every false return.
            position = new Point3D();
            direction = new Vector3D();
            normal = new Vector3D();
            size = 0.0;
            returnPortHandle = string.Empty;

            if (!GetPartAttribute<string>(connSetHandle, "/part/qpdclass/name").Equals("hRadiatorCoupling"))
            {
                return false;
            }

            // Three stages follow. First, a part of class hRadiatorType is found beyond a
            // dDuctType neighbour of the coupling, and its handle is kept in dumpingDuctHandle.
            // Second, a dDuctType neighbour of that part is searched for a connected part that is
            // neither hRadiatorType nor hRadiatorCoupling, kept in emptyConnectionPortHandle.
            // Third, that part's first connection marked "0" supplies the returned port data.
            string dumpingDuctHandle = string.Empty;
            int connCount = GetPartAttribute<int>(connSetHandle, "count(/part/connection)");
            if (connCount == 0)
            {
                // No connections found
                return false;
            }

            for (int i = 0; i < connCount; i++)
            {
                string connectedToHandle = GetPartAttribute<string>(connSetHandle, "/part/connection[" + i + "]/connectedto");
                // The string.Empty default makes an unreadable neighbour compare unequal instead
                // of throwing; the later class-name reads in this method pass no default.
                if (GetPartAttribute<string>(connectedToHandle, "/part/qpdclass/name", string.Empty).Equals("dDuctType"))
                {
                    // Connection set connected to duct (possible return port duct which connects to the second radiator)
                    string dumpingDuctTempHandle = connectedToHandle;
                    int dumpingDuctConnCount = GetPartAttribute<int>(dumpingDuctTempHandle, "count(/part/connection)");
                    if (dumpingDuctConnCount != 0)
                    {
                        for (int j = 0; j < dumpingDuctConnCount; j++)
                        {
                            connectedToHandle = GetPartAttribute<string>(dumpingDuctTempHandle, "/part/connection[" + j + "]/connectedto");
                            if (GetPartAttribute<string>(connectedToHandle, "/part/qpdclass/name").Equals("hRadiatorType"))
                            {
                                // Duct connected to radiator
                                dumpingDuctHandle = connectedToHandle;
                                // This break leaves only the inner loop; the test below then ends
                                // the outer loop once a handle has been found.
                                break;
                            }
                        }

                        if (!string.IsNullOrEmpty(dumpingDuctHandle))
                        {
                            break;
                        }
                    }
                }
            }

            if (string.IsNullOrEmpty(dumpingDuctHandle))
            {
                // Not connected to radiator, no return port
                return false;
            }

            // Find return port
            string emptyConnectionPortHandle = string.Empty;
            // The second stage starts from the part found in the first stage and walks its
            // connections from index 0.
            connCount = GetPartAttribute<int>(dumpingDuctHandle, "count(/part/connection)");
            if (connCount == 0)
            {
                // No connections found
                return false;
            }
            for (int i = 0; i < connCount; i++)
            {
                string connectedToHandle = GetPartAttribute<string>(dumpingDuctHandle, "/part/connection[" + i + "]/connectedto");
                if (GetPartAttribute<string>(connectedToHandle, "/part/qpdclass/name").Equals("dDuctType"))
                {
                    // Connection set connected to duct
                    string returnPortDuctTempHandle = connectedToHandle;
                    int returnPortDuctConnCount = GetPartAttribute<int>(returnPortDuctTempHandle, "count(/part/connection)");
                    if (returnPortDuctConnCount != 0)
                    {
                        for (int j = 0; j < returnPortDuctConnCount; j++)
                        {
                            connectedToHandle = GetPartAttribute<string>(returnPortDuctTempHandle, "/part/connection[" + j + "]/connectedto");
                            string connectedToBlockName = GetPartAttribute<string>(connectedToHandle, "/part/qpdclass/name");
                            // The first part connected to this duct that is neither a radiator nor
                            // a coupling is taken as the port candidate.
                            if (!connectedToBlockName.Equals("hRadiatorType") && !connectedToBlockName.Equals("hRadiatorCoupling"))
                            {
                                // Duct connected to different component than radiator and radiator connection set
                                emptyConnectionPortHandle = connectedToHandle;
                                break;
                            }
                        }

                        if (!string.IsNullOrEmpty(emptyConnectionPortHandle))
                        {
                            break;
                        }

                    }
                }
            }

            if (string.IsNullOrEmpty(emptyConnectionPortHandle))
            {
                return false;
            }

            connCount = GetPartAttribute<int>(emptyConnectionPortHandle, "count(/part/connection)");
            if (connCount == 0)
            {
                // No connections found
                return false;
            }

            for (int i = 0; i < connCount; i++)
            {
                // Same open-connection rule as the supply port: the first ConnectedTo of "0"
                // supplies position, direction, normal and diameter, and returnPortHandle is set
                // only on success.
                if (GetPartAttribute<string>(emptyConnectionPortHandle, "/part/connection[" + i + "]/connectedto") == "0")
                {
                    // Connection is not connected, orientate the duct opening
                    position = GetPartAttribute<Point3D>(emptyConnectionPortHandle, "/part/connection[" + i + "]/position/wcs");
                    direction = GetPartAttribute<Vector3D>(emptyConnectionPortHandle, "/part/connection[" + i + "]/direction/wcs");
                    normal = GetPartAttribute<Vector3D>(emptyConnectionPortHandle, "/part/connection[" + i + "]/normal/wcs");
                    size = GetPartAttribute<double>(emptyConnectionPortHandle, "/part/connection[" + i + "]/ductsize/diameter");
                    returnPortHandle = emptyConnectionPortHandle;
                    return true;
                }
            }

            return false;
        }

        public int GetNumberOfConnections(string partHandle)
        {
            // 0 on a failed read, so loops bounded by the result do not run.
            return GetPartAttribute<int>(partHandle, "count(/part/connection)", 0);
        }

        public string GetConnectedTo(string partHandle, int index)
        {
            // Empty string instead of null on a failed read, so callers can use string methods on
            // the result.
            return GetPartAttribute<string>(partHandle, "/part/connection[" + index + "]/connectedto", string.Empty);
        }

        public string GetPartTypeName(string partHandle)
        {
            // Empty string on a failed read, so GetPipeDuctOpenEndHandle can lowercase the name
            // without a null check.
            return GetPartAttribute<string>(partHandle, "/part/type/name", string.Empty);
        }

        public List<string> GetConnectedParts(string partHandle)
        {
            List<string> connectedPartHandles = new List<string>();

            // Every connection is listed, unconnected ones with their ConnectedTo text and failed
            // reads as empty strings, so the list length equals the count read here.
            int connectionCount = GetNumberOfConnections(partHandle);
            for (int i = 0; i < connectionCount; i++)
            {
                connectedPartHandles.Add(GetConnectedTo(partHandle, i));
            }

            return connectedPartHandles;
        }

        public string GetPipeDuctOpenEndHandle(string partHandle)
        {
            // Checks if the Pipe/Duct is connected to an OpenEnd from east or west and returns
            // the handle of the OpenEnd that is connected
            List<string> connectedTo = GetConnectedParts(partHandle);

            // Matches case-insensitively through ToLower. Exactly one open end is required, so
            // none or two give an empty result. Example: a pipe with an "Open End" at one side and
            // a bend at the other returns the open end's handle. Each type name is read twice,
            // here and again in the filter below.
            int openEndCount = connectedTo.Count(part => GetPartTypeName(part).ToLower().Contains("open end"));

            if (openEndCount != 1)
            { 
                return string.Empty; 
            }
            else 
            { 
                var openEnds = connectedTo.Where(handle => GetPartTypeName(handle).ToLower().Contains("open end"));
                // The loop returns its first element, the single match counted above.
                foreach (string openEnd in openEnds)
                {
                    return openEnd; 
                } 
            }
           
            return string.Empty;
        }

        public PlatformSettings ReadPlatformSettings()
        {
            // Collects platform and unit settings. Inside the try, the object from the first line
            // is replaced by one holding the AutoCAD platform data and fresh unit objects. When
            // the host is not loaded, the method returns with only the platform data, the language
            // and the flag set; otherwise the version and nine unit pairs are filled from the
            // project. Any exception jumps to the catch, which overwrites the language and the
            // units with fixed values.
            PlatformSettings platformSettings = new PlatformSettings();
             try
             {
                 platformSettings =
                    new PlatformSettings
                    {
                        Platform = "AutoCAD",
                        PlatformVersion = ACADUtils.GetAutoCADYear().ToString(),
                        PlatformVersionBuild = ACADUtils.GetAutoCADVersionString(3, '.'),
                        Language = new Language(),
                        AirFlowUnit = new FlowUnit(),
                        PipingLiquidFlowUnit = new FlowUnit(),
                        PipingLiquidPressureUnit = new PressureUnit(),
                        PipingLiquidTemperatureUnit = new TemperatureUnit(),
                        WaterLiquidFlowUnit = new FlowUnit(),
                        WaterLiquidPressureUnit = new PressureUnit(),
                        WaterLiquidTemperatureUnit = new TemperatureUnit(),
                        SprinklerLiquidFlowUnit = new FlowUnit(),
                        SprinklerLiquidPressureUnit = new PressureUnit(),
                        SprinklerLiquidTemperatureUnit = new TemperatureUnit()
                    };

                 // Language is assigned after the object initializer, once the Language object
                 // exists to receive the value.
                 platformSettings.Language.Value = ACADUtils.GetAutoCadLanguage();

                 platformSettings.BelviLix = IsBelviLixLoaded();
                 // Without a loaded host, the version and units are left as created: the unit
                 // objects exist, but their Value and Name keep whatever their constructors set.
                 if (!platformSettings.BelviLix)
                 {
                     return platformSettings;
                 }

                 platformSettings.BelviLixVersion = GetVersion();

                 string unit, label;
                 // Each helper starts from empty strings and fills them only for a recognised unit
                 // ID, so an unknown ID stores an empty Value and Name.
                 GetVentilationFlowUnitAndLabel(out unit, out label);
                 platformSettings.AirFlowUnit.Value = unit;
                 platformSettings.AirFlowUnit.Name = label;

                 GetPipingSystemsFlowUnitAndLabel(out unit, out label);
                 platformSettings.PipingLiquidFlowUnit.Value = unit;
                 platformSettings.PipingLiquidFlowUnit.Name = label;

                 GetPipingSystemsPressureUnitAndLabel(out unit, out label);
                 platformSettings.PipingLiquidPressureUnit.Value = unit;
                 platformSettings.PipingLiquidPressureUnit.Name = label;

                 GetPipingSystemsTemperatureUnitAndLabel(out unit, out label);
                 platformSettings.PipingLiquidTemperatureUnit.Value = unit;
                 platformSettings.PipingLiquidTemperatureUnit.Name = label;

                 GetWaterSystemsFlowUnitAndLabel(out unit, out label);
                 platformSettings.WaterLiquidFlowUnit.Value = unit;
                 platformSettings.WaterLiquidFlowUnit.Name = label;

                 GetWaterSystemsPressureUnitAndLabel(out unit, out label);
                 platformSettings.WaterLiquidPressureUnit.Value = unit;
                 platformSettings.WaterLiquidPressureUnit.Name = label;

                 GetWaterSystemsTemperatureUnitAndLabel(out unit, out label);
                 platformSettings.WaterLiquidTemperatureUnit.Value = unit;
                 platformSettings.WaterLiquidTemperatureUnit.Name = label;

                 GetSprinklerSystemsFlowUnitAndLabel(out unit, out label);
                 platformSettings.SprinklerLiquidFlowUnit.Value = unit;
                 platformSettings.SprinklerLiquidFlowUnit.Name = label;

                 GetSprinklerSystemsPressureUnitAndLabel(out unit, out label);
                 platformSettings.SprinklerLiquidPressureUnit.Value = unit;
                 platformSettings.SprinklerLiquidPressureUnit.Name = label;

                 GetSprinklerSystemsTemperatureUnitAndLabel(out unit, out label);
                 platformSettings.SprinklerLiquidTemperatureUnit.Value = unit;
                 platformSettings.SprinklerLiquidTemperatureUnit.Name = label;
             }

             catch
             {
                 // The catch writes into whatever object platformSettings refers to when the
                 // exception occurred. If the initializer itself threw, that is the object from
                 // the first line, whose members come from PlatformSettings' own constructor. The
                 // fixed values also replace any units already read before the failure.
                 platformSettings.Language.Value = "en";

                 platformSettings.AirFlowUnit.Value = "l/s";
                 platformSettings.AirFlowUnit.Name = "Liters per second";
                 platformSettings.PipingLiquidFlowUnit.Value = "l/s";
                 platformSettings.PipingLiquidFlowUnit.Name = "Liters per second";

                 platformSettings.PipingLiquidPressureUnit.Value = "kPa";
                 platformSettings.PipingLiquidPressureUnit.Name = "Kilopascals";
                 platformSettings.PipingLiquidTemperatureUnit.Value = "C";
                 platformSettings.PipingLiquidTemperatureUnit.Name = "Celsius";

                 platformSettings.WaterLiquidFlowUnit.Value = "l/s";
                 platformSettings.WaterLiquidFlowUnit.Name = "Liters per second";
                 platformSettings.WaterLiquidPressureUnit.Value = "kPa";
                 platformSettings.WaterLiquidPressureUnit.Name = "Kilopascals";
                 platformSettings.WaterLiquidTemperatureUnit.Value = "C";
                 platformSettings.WaterLiquidTemperatureUnit.Name = "Celsius";

                 platformSettings.SprinklerLiquidFlowUnit.Value = "l/s";
                 platformSettings.SprinklerLiquidFlowUnit.Name = "Liters per second";
                 platformSettings.SprinklerLiquidPressureUnit.Value = "mbar";
                 platformSettings.SprinklerLiquidPressureUnit.Name = "Millibars";
                 platformSettings.SprinklerLiquidTemperatureUnit.Value = "C";
                 platformSettings.SprinklerLiquidTemperatureUnit.Name = "Celsius";
             }

            return platformSettings;
        }

        public bool IsBelviLixLoaded(int version = 20220000)
        {
            // Checks only that the host is loaded and meets the given minimum version; no open
            // project is required.
            return IsBelviLixAndProjectLoaded(version, false);
        }

        public bool IsBelviLixAndProjectLoaded(int version = 20220000, bool checkOpenProject = true)
        {
            // Don't care about actual available version by default.
            int availableVersion;
            // The reported version is discarded; the three-argument overload returns it.
            return IsBelviLixAndProjectLoaded(version, checkOpenProject, out availableVersion);
        }

        public bool IsBelviLixForHpvLoaded()
        {
            // Error logging is turned off only around this probe, where a failed read is an
            // expected answer, and is then restored to its previous value.
            bool currentLogErrors = magiCom.LogErrors;
            magiCom.LogErrors = false;
            // The empty handle addresses drawing-level data; a non-empty project file name counts
            // as loaded.
            bool isValid = !string.IsNullOrEmpty(GetPartAttribute<string>(string.Empty, "/dwg/epjfilename", string.Empty));
            magiCom.LogErrors = currentLogErrors;
            return isValid;
        }

        public bool IsBelviLixForMceLoaded()
        {
            bool currentLogErrors = magiCom.LogErrors;
            magiCom.LogErrors = false;
            // Tests against null, the result of a failed read with no default, so an empty stored
            // name still counts as loaded.
            bool isValid = GetPartAttribute<string>(string.Empty, "/project/e/name") != null;
            magiCom.LogErrors = currentLogErrors;
            return isValid;
        }

        public string GetMarketAreaForHPV()
        {
            bool currentLogErrors = magiCom.LogErrors;
            magiCom.LogErrors = false;
            // Empty string when the tag cannot be read; logging is suppressed for the read as in
            // the probes above.
            string marketAreaCode = GetPartAttribute("", "/project/hpv/marketarea/current/tag", "");
            magiCom.LogErrors = currentLogErrors;
            return marketAreaCode;
        }

        public string GetMarketAreaFoMCE()
        {
            bool currentLogErrors = magiCom.LogErrors;
            magiCom.LogErrors = false;
            // Same probe as GetMarketAreaForHPV, under the other project path.
            string marketAreaCode = GetPartAttribute("", "/project/e/marketarea/current/tag", "");
            magiCom.LogErrors = currentLogErrors;
            return marketAreaCode;
        }

        public string GetExcludeVersion()
        {
            bool currentLogErrors = magiCom.LogErrors;
            magiCom.LogErrors = false;
            // Empty string on a failed read, with logging suppressed around it as in the other
            // probes.
            string excludeVersion = GetPartAttribute("", "/app/excludeversion", "");
            magiCom.LogErrors = currentLogErrors;
            return excludeVersion;
        }

        /// <summary>
        /// The empty handle addresses drawing-level data, and the int 0 is sent as the text "0".
        /// </summary>
        public void DisablePagiCADProjectFileAccessChecks()
        {
            // This method allows changing BelviLix Project (.epj) variables without checking if the BelviLix Project file is open in another instance.
            SetPartAttribute("", "/dwg/flag/noPrjFileAccessCheck", 0);
        }

        /// <summary>
        /// Member names are used verbatim through ToString as the path segment under /project, for
        /// example "/project/heating/system", so renaming or recasing a member changes the paths
        /// queried.
        /// </summary>
        public enum SystemTypeName
        {
            ductwork,
            heating,
            water,
            sewer,
            sprinkler,
            gas,
            electric,
            data,
            cableroute
        }

        public int AddDeviceToBelviLixProject(string databaseFilePath, string className, string userCode, string familyId, string productId)
        {
            // Path-based overload without a symbol: it forwards null for the stream and symbol
            // arguments and 0 as the symbol length, which leaves the symbol element out.
            return AddDeviceToBelviLixProject(databaseFilePath, null, className, userCode, familyId, productId, null, 0, null);
        }

        public int AddDeviceToBelviLixProject(Stream databaseStream, string className, string userCode, string familyId, string productId)
        {
            // Stream-based counterpart; the stream is copied into binary slot 0 and disposed
            // there.
            return AddDeviceToBelviLixProject(null, databaseStream, className, userCode, familyId, productId, null, 0, null);
        }

        /// <summary>
        /// Path-based overload with a symbol model, which is sent through binary slot 1.
        /// </summary>
        public int AddDeviceToBelviLixProject(string databaseFilePath, string className, string userCode, string familyId, 
                                        string productId, Stream symbolGmModelStream, int symbolLength, string symbolScalingMethod)
        {
            return AddDeviceToBelviLixProject(databaseFilePath, null, className, userCode, familyId, productId, 
                symbolGmModelStream, symbolLength, symbolScalingMethod);
        }

        /// <summary>
        /// Stream-based overload with a symbol model: the database goes through slot 0 and the
        /// symbol through slot 1.
        /// </summary>
        public int AddDeviceToBelviLixProject(Stream databaseStream, string className, string userCode, 
                        string familyId, string productId, Stream symbolGmModelStream, int symbolLength, string symbolScalingMethod)
        {
            return AddDeviceToBelviLixProject(null, databaseStream, className, userCode, familyId, productId, 
                symbolGmModelStream, symbolLength, symbolScalingMethod);
        }

        public int AddDuctPipeSeriesToBelviLixProject(string databaseFilePath, string className, string seriesId)
        {
            // Path and stream overloads of the series import forward the missing source as null.
            return AddDuctPipeSeriesToBelviLixProject(databaseFilePath, null, className, seriesId);
        }

        public int AddDuctPipeSeriesToBelviLixProject(Stream databaseStream, string className, string seriesId)
        {
            return AddDuctPipeSeriesToBelviLixProject(null, databaseStream, className, seriesId);
        }

        public int AddDuctSizeToDuctSerie(string seriesId, string ductSize, string bendRD, string fitOnLen, string extDuctLen)
        {
            // Sends a ManageProductData command with function AddDuctSerieSize, adding one named
            // size with its bend, fit-on and extra-length texts to series seriesId. All values are
            // sent as given, and the MagiCOM result code is returned.
            StringBuilder sbAddDuctSerieSize = new StringBuilder();
            XmlWriter xmlWr = XmlWriter.Create(sbAddDuctSerieSize);

            xmlWr.WriteStartElement("ManageProductData");

            xmlWr.WriteStartElement("Function");
            xmlWr.WriteElementString("Name", "AddDuctSerieSize");
            xmlWr.WriteEndElement();

            xmlWr.WriteStartElement("Serie");
            xmlWr.WriteElementString("ID", seriesId);
            xmlWr.WriteStartElement("Size");
            xmlWr.WriteElementString("Name", ductSize);
            xmlWr.WriteElementString("Bend_R_D", bendRD);
            xmlWr.WriteElementString("FitOnLength", fitOnLen);
            xmlWr.WriteElementString("ExtraDuctLength", extDuctLen);
            xmlWr.WriteEndElement();
            xmlWr.WriteEndElement();

            xmlWr.WriteEndElement();
            xmlWr.Flush();
            xmlWr.Close();

            return magiCom.ManageProductData(sbAddDuctSerieSize.ToString());
        }

        public List<BelviLixProjectSystem> GetSystems(SystemTypeName systemTypeName)
        {
            // Lists the project's systems of one kind. For each index it reads the ID, name and
            // user code under /project/<kind>/system[i] and maps the kind to a system type. For
            // heating systems it adds temperatures, the transfer medium and a pipe system type.
            // The last constructor argument is the index as text.
            string systemName = systemTypeName.ToString();

            // A failed count read gives -1 and an empty list; a count of 0 also yields an empty
            // list, through the loop.
            int systemCount = GetPartAttribute("", "count(/project/" + systemName + "/system)", -1);
            if (systemCount == -1)
            {
                return new List<BelviLixProjectSystem>(); // No systems in the project
            }

            List<BelviLixProjectSystem> systemProjectList = new List<BelviLixProjectSystem>();

            for (int i = 0; i < systemCount; i++)
            {
                double supplyTemp;
                double returnTemp;
                string transferMediaName;
                double transferMediaDensity;
                // Leaves zeros and an empty name for every kind other than heating.
                GetHeatingAndCoolingSystemData(systemName, i, out supplyTemp, out returnTemp, out transferMediaName, out transferMediaDensity);

                systemProjectList.Add(new BelviLixProjectSystem(GetPartAttribute<string>("", "/project/" + systemName + "/system[" + i + "]/id"),
                                        GetPartAttribute<string>("", "/project/" + systemName + "/system[" + i + "]/name"),
                                        SystemNameToSystemTypeId(systemName, i),
                                        GetPartAttribute<string>("", "/project/" + systemName + "/system[" + i + "]/usercode"),
                                        GetPipeSystemType(systemName, supplyTemp, returnTemp),
                                        supplyTemp,
                                        returnTemp,
                                        transferMediaDensity,
                                        transferMediaName,
                                        i.ToString()));
            }

            return systemProjectList;
        }

        public List<MagiProjPipeSerie> GetPipeSeries()
        {
            // A failed count read gives -1, so the loop does not run and the list is empty; a
            // failed size count likewise gives an empty size list.
            int serieCount = GetPartAttribute<int>("", "Count(/Project/piping/pipeserie)", -1);

            List<MagiProjPipeSerie> pipeSeries = new List<MagiProjPipeSerie>();
            for (int i = 0; i < serieCount; i++)
            {
                int pipeSizeCount = GetPartAttribute<int>("", "Count(/Project/piping/pipeserie[" + i + "]/size)", -1);

                List<MagiProjPipeSerieSize> pipeSizes = new List<MagiProjPipeSerieSize>();
                for (int j = 0; j < pipeSizeCount; j++)
                {
                    // Sizes are read by name only, in index order.
                    pipeSizes.Add(new MagiProjPipeSerieSize(GetPartAttribute<string>("", "/Project/piping/pipeserie[" + i + "]/size[" + j + "]/name")));
                }

                pipeSeries.Add(new MagiProjPipeSerie(GetPartAttribute<string>("", "/Project/piping/pipeserie[" + i + "]/ID"),
                                        GetPartAttribute<string>("", "/Project/piping/pipeserie[" + i + "]/name"),
                                        GetPartAttribute<string>("", "/Project/piping/pipeserie[" + i + "]/usercode"),
                                        pipeSizes));
            }

            return pipeSeries;
        }

        public List<MagiProjDuctSerie> GetDuctSeries()
        {
            // Same structure as GetPipeSeries, under /project/ductwork; duct sizes are stored as
            // MagiProjPipeSerieSize objects.
            int serieCount = GetPartAttribute<int>("", "count(/project/ductwork/ductserie)", -1);

            List<MagiProjDuctSerie> ductSeries = new List<MagiProjDuctSerie>();

            for (int i = 0; i < serieCount; i++)
            {
                int ductSizeCount = GetPartAttribute<int>("", "count(/project/ductwork/ductserie[" + i + "]/size)", -1);

                List<MagiProjPipeSerieSize> ductSizes = new List<MagiProjPipeSerieSize>();
                for (int j = 0; j < ductSizeCount; j++)
                {
                    ductSizes.Add(new MagiProjPipeSerieSize(GetPartAttribute<string>("", "/project/ductwork/ductserie[" + i + "]/size[" + j + "]/name")));
                }

                ductSeries.Add(new MagiProjDuctSerie(GetPartAttribute<string>("", "/project/ductwork/ductserie[" + i + "]/ID"),
                                        GetPartAttribute<string>("", "/project/ductwork/ductserie[" + i + "]/name"),
                                        GetPartAttribute<string>("", "/project/ductwork/ductserie[" + i + "]/usercode"),
                                        ductSizes));
            }

            return ductSeries;
        }

        /// <summary>
        /// Gets floor point in WCS
        /// </summary>
        public T GetFloorPosition<T>()
        {
            // The caller chooses T, for example Point3D; a failed read returns default(T), the
            // origin for Point3D.
            return GetPartAttribute<T>("", "/dwg/floor/position/wcs");
        }

        public string GetProjNewUserCode(string className, string userCodeTemplate, List<string> userCodePostfixes)
        {
            // Existing codes of the class go into a SortedList used as a set. SortedList.Add
            // throws on a duplicate or null key, so two parts with the same code, or a failed code
            // read, raise an exception here.
            SortedList<string, int> userCodeIdList = new SortedList<string, int>();

            int partCount = GetPartAttribute("", "Count(/Project/QPDClass[" + className + "]/Part)", 0);
            for (int i = 0; i < partCount; i++)
            {
                userCodeIdList.Add(GetPartAttribute<string>("", "/Project/QPDClass[" + className + "]/Part[" + i + "]/Usercode"), i);
            }

            // Tries numbers from 1 upward. For each number, an existing code formed with any of
            // the postfixes marks the number as taken. Otherwise the template plus the number is
            // the candidate, and the loop continues while it exists. Example: template "RAD",
            // existing "RAD1" and "RAD2A", postfixes ["A"]: 1 is taken through "RAD1", 2 through
            // "RAD2A", and "RAD3" is returned. With no existing codes the result is the template
            // followed by 1.
            string newUserCode = string.Empty;

            partCount = 0;
            do
            {
                partCount++;

                bool codeFound = false;
                if (userCodePostfixes != null)
                {
                    foreach (string postfix in userCodePostfixes)
                    {
                        newUserCode = userCodeTemplate + partCount.ToString() + postfix;
                        if (userCodeIdList.Count > 0 && userCodeIdList.ContainsKey(newUserCode))
                        {
                            codeFound = true;
                            break;
                        }
                    }
                }

                if (!codeFound)
                {
                    newUserCode = userCodeTemplate + partCount.ToString();
                }
            } while (userCodeIdList.Count > 0 && userCodeIdList.ContainsKey(newUserCode));

            return newUserCode;
        }

        public bool IsProjUserCodeInUse(string className, string userCodeToCheck, List<string> userCodePostfixes)
        {
            bool isInUse = false;
            // True when some part's code equals userCodeToCheck or, when postfixes are given,
            // equals userCodeToCheck followed by one of them. Example: the code "V1" with
            // postfixes ["S"] is in use if a part has "V1" or "V1S". Both code reads use the same
            // path.
            int partCount = GetPartAttribute("", "Count(/Project/QPDClass[" + className + "]/Part)", 0);
            for (int i = 0; i < partCount; i++)
            {
                string currentUserCode = GetPartAttribute<string>("", "/Project/QPDClass[" + className + "]/Part[" + i + "]/Usercode");
                string currentUserCodeRaw = GetPartAttribute<string>("", "/Project/QPDClass[" + className + "]/Part[" + i + "]/Usercode");

                if (currentUserCodeRaw == userCodeToCheck)
                {
                    // In use
                    return true;
                }

                if (userCodePostfixes != null)
                {
                    foreach (string postfix in userCodePostfixes)
                    {
                        if (currentUserCode == (userCodeToCheck + postfix))
                        {
                            // In use
                            return true;
                        }
                    }
                }
                else
                {
                    isInUse = (currentUserCode == userCodeToCheck);
                }
            }

            return isInUse;
        }

        public string FindProductInBelviLixProject(string className, string productKey, string productSizeKey = null, string manufacturer = null)
        {
            // Returns the user code of the first part in the class whose ProductKey matches and,
            // when manufacturer is given, whose manufacturer matches too; null when none matches.
            // Both comparisons are ordinal and case-sensitive.
            string retUserCode = null;

            int partCount = GetPartAttribute("", "Count(/Project/QPDClass[" + className + "]/Part)", 0);
            for (int i = 0; i < partCount; i++)
            {
                string currentProductKey = GetPartAttribute<string>("", "/Project/QPDClass[" + className + "]/Part[" + i + "]/ProductKey");
                if (currentProductKey != productKey)
                {
                    continue;
                }

                // Check manufacturer
                if(!string.IsNullOrEmpty(manufacturer))
                {
                    string currentManufacturer = GetPartAttribute<string>("", "/Project/QPDClass[" + className + "]/Part[" + i + "]/manufacturer");
                    if (currentManufacturer != manufacturer)
                    {
                        continue;
                    }
                }

                retUserCode = GetPartAttribute<string>("", "/Project/QPDClass[" + className + "]/Part[" + i + "]/UserCode");
                break;
            }

            return retUserCode;
        }

        public uint FindVariantSizeIndexFromFamily(string className, string familyKey, string variantKey)
        {
            // Searches every part whose ProductKey equals familyKey and returns the zero-based
            // index of the first size whose ProductKey equals variantKey. 0 is returned both for a
            // match at index 0 and when nothing matches, so the result alone does not tell them
            // apart.
            int partCount = GetPartAttribute("", "Count(/Project/QPDClass[" + className + "]/Part)", 0);
            for (int i = 0; i < partCount; i++)
            {
                string currentProductKey = GetPartAttribute<string>("", "/Project/QPDClass[" + className + "]/Part[" + i + "]/ProductKey");
                if (currentProductKey != familyKey)
                {
                    continue;
                }
       
                int sizeCount = GetPartAttribute("", "Count(/Project/QpdClass[" + className + "]/Part[" + i + "]/Size)", 0);
                for (int j = 0; j < sizeCount; j++)
                {
                    string currentVariantKey = GetPartAttribute<string>("", "/Project/QPDClass[" + className + "]/Part[" + i + "]/Size[" + j + "]/ProductKey");
                    if (currentVariantKey != variantKey)
                    {
                        continue;
                    }

                    return (uint)j;
                }
            }

            return 0;
        }

        public int LinkStubToProduct(string stubHandle, string familyID, string variantID, string qpdClass)
        {
            // All three setters run, since | does not short-circuit, and their codes are combined
            // bitwise, giving 0 only when all three return 0. Example: codes 0, 0 and -1 give -1;
            // codes 0, 2 and 0 give 2.
            return SetPartAttribute(stubHandle, "/Part/CustomClass/ID", qpdClass) |
                       SetPartAttribute(stubHandle, "/Part/Serie/ID", familyID) |
                       SetPartAttribute(stubHandle, "/Part/ProductKey", variantID);
        }

        public int FindDuctSeriesInBelviLixProject(string seriesName, string seriesUserCode)
        {
            // A null handle addresses project data. A failed count read gives 0, so -1 is
            // returned. Otherwise the numeric ID of the first series matching both name and user
            // code is returned.
            int count = GetPartAttribute<int>(null, "count(/project/ductwork/ductserie)");
            for (int i = 0; i < count; i++)
            {
                if (GetPartAttribute<string>(null, "/project/ductwork/ductserie[" + i + "]/name") == seriesName &&
                    GetPartAttribute<string>(null, "/project/ductwork/ductserie[" + i + "]/usercode") == seriesUserCode)
                {
                    return GetPartAttribute<int>(null, "/project/ductwork/ductserie[" + i + "]/id");
                }
            }

            return -1;
        }

        public void GetVentilationFlowUnitAndLabel(out string unit, out string label)
        {
            unit = string.Empty; 
            label = string.Empty;
            // Reads the unit ID of unit group 2 under /project/ductwork and turns it into a symbol
            // and a label; an unrecognised or unreadable ID leaves both empty.
            Int32 unitGroupIndex = 2;
            SystemTypeName systemTypeName = SystemTypeName.ductwork;

            string unitIdStr = GetPartAttribute<string>(null, "/project/" + systemTypeName.ToString() + "/unitgroup[" + unitGroupIndex.ToString() + "]/unit/id");
            GetFlowUnitAndLabelWithUnitId(unitIdStr, ref unit, ref label);
        }

        public bool IsBelviLixAndProjectLoaded(int minimumVersion, bool checkOpenProject, out int availableVersion)
        {
            // Three checks in order: the host is loaded, its version is at least minimumVersion,
            // and, when requested, a project is open in either of the two probed forms. A
            // minimumVersion of 0 or less skips the version query, so availableVersion stays 0
            // even when the host is loaded. It is also 0 when the host is not loaded.
            availableVersion = 0;

            if (!magiCom.IsLoaded())
            {
                return false;
            }

            if (minimumVersion > 0)
            {
                availableVersion = magiCom.GetVersion();
                if (availableVersion < minimumVersion)
                {
                    return false;
                }
            }

            if (checkOpenProject)
            {
                return IsBelviLixForHpvLoaded() || IsBelviLixForMceLoaded();
            }

            return true;
        }

        private static void GetFlowUnitAndLabelWithUnitId(string unitIdStr, ref string unit, ref string label)
        {
            int unitId;
            // Maps a numeric unit ID to a symbol and a label. Non-numeric text or an ID outside
            // the five flow cases leaves unit and label unchanged, which is why callers set them
            // to empty first.
            if(int.TryParse(unitIdStr, out unitId))
            {
                switch((QpdUnit.UnitId)unitId)
                {
                    case QpdUnit.UnitId.UnitQvLs:
                        unit = "l/s";
                        label = "Liters per second";
                        break;
                    case QpdUnit.UnitId.UnitQvLmin:
                        unit = "l/min";
                        label = "Liters per minute";
                        break;
                    case QpdUnit.UnitId.UnitQvLh:
                        unit = "l/h";
                        label = "Liters per hour";
                        break;
                    case QpdUnit.UnitId.UnitQvM3S:
                        unit = "m3/s";
                        label = "Cubic meters per second";
                        break;
                    case QpdUnit.UnitId.UnitQvM3H:
                        unit = "m3/h";
                        label = "Cubic meters per hour";
                        break;
                }
            }
        }

        private static void GetPressureUnitAndLabelWithUnitId(string unitIdStr, ref string unit, ref string label)
        {
            int unitId;
            // Pressure counterpart with four cases; a miss likewise leaves both values unchanged.
            if (int.TryParse(unitIdStr, out unitId))
            {
                switch ((QpdUnit.UnitId)unitId)
                {
                    case QpdUnit.UnitId.UnitDpPa:
                        unit = "Pa";
                        label = "Pascals";
                        break;
                    case QpdUnit.UnitId.UnitDpKpa:
                        unit = "kPa";
                        label = "Kilopascals";
                        break;
                    case QpdUnit.UnitId.UnitDpBar:
                        unit = "bar";
                        label = "Bars";
                        break;
                    case QpdUnit.UnitId.UnitDpMbar:
                        unit = "mbar";
                        label = "Millibars";
                        break;
                }
            }
        }

        private static void GetTemperatureUnitAndLabelWithUnitId(string unitIdStr, ref string unit, ref string label)
        {
            int unitId;
            // Temperature counterpart with two cases; a miss leaves both values unchanged.
            if (int.TryParse(unitIdStr, out unitId))
            {
                switch ((QpdUnit.UnitId)unitId)
                {
                    case QpdUnit.UnitId.UnitTc:
                        unit = "C";
                        label = "Celsius";
                        break;
                    case QpdUnit.UnitId.UnitTk:
                        unit = "K";
                        label = "Kelvin";
                        break;
                }
            }
        }

        private MagiDefines.EWA_SystemType SystemNameToSystemTypeId(string systemName, int i)
        {
            // Ductwork systems carry their own type ID, read per index. Every other kind maps to a
            // fixed type, and electric, data, cableroute and unrecognised names map to
            // SystemType_None.
            if (systemName == SystemTypeName.ductwork.ToString())
            {
                return (MagiDefines.EWA_SystemType)GetPartAttribute<int>("", "/project/" + systemName + "/system[" + i + "]/type/id");
            }

            if (systemName == SystemTypeName.heating.ToString())
            {
                return MagiDefines.EWA_SystemType.SystemType_HeatingCooling;
            }

            if (systemName == SystemTypeName.water.ToString())
            {
                return MagiDefines.EWA_SystemType.SystemType_Water;
            }

            if (systemName == SystemTypeName.sewer.ToString())
            {
                return MagiDefines.EWA_SystemType.SystemType_Sewer;
            }

            if (systemName == SystemTypeName.sprinkler.ToString())
            {
                return MagiDefines.EWA_SystemType.SystemType_Sprinkler;
            }

            if (systemName == SystemTypeName.gas.ToString())
            {
                return MagiDefines.EWA_SystemType.SystemType_Gas;
            }

            if (systemName == SystemTypeName.electric.ToString())
            {
                return MagiDefines.EWA_SystemType.SystemType_None;
            }

            if (systemName == SystemTypeName.data.ToString())
            {
                return MagiDefines.EWA_SystemType.SystemType_None;
            }

            if (systemName == SystemTypeName.cableroute.ToString())
            {
                return MagiDefines.EWA_SystemType.SystemType_None;
            }

            return MagiDefines.EWA_SystemType.SystemType_None;
        }

        private void GetHeatingAndCoolingSystemData(string systemName, int i, out double supplyTemp, out double returnTemp, out string transferMediaName, out double transferMediaDensity)
        {
           // All outputs get neutral values first, so the early returns leave them defined.
           supplyTemp = 0.0; returnTemp = 0.0; transferMediaName = string.Empty; transferMediaDensity = 0.0;
            if (systemName != SystemTypeName.heating.ToString())
            {
                return;
            }

            supplyTemp = GetPartAttribute<double>(string.Empty, "/project/" + systemName + "/system[" + i + "]/temp/supply", 0.0);
            returnTemp = GetPartAttribute<double>(string.Empty, "/project/" + systemName + "/system[" + i + "]/temp/return", 0.0);

            // The stored transfer-medium ID counts from 1. Values below 1, including the -1
            // default for a failed read, leave the name and density at their neutral values;
            // otherwise the ID minus one is used as the index. Example: ID 2 reads
            // transfermedia[1].
            int systemTransferMediaId = GetPartAttribute(string.Empty, "/project/" + systemName + "/system[" + i + "]/transfermedia/id", -1);
            if (systemTransferMediaId < 1)
            {
                return;
            }
            systemTransferMediaId -= 1;

            transferMediaName = GetPartAttribute<string>(string.Empty, "/project/" + systemName + "/transfermedia[" + systemTransferMediaId + "]/name");
            transferMediaDensity = GetPartAttribute<double>(string.Empty, "/project/" + systemName + "/transfermedia[" + systemTransferMediaId + "]/density");
        }

        private PipeSystemType GetPipeSystemType(string systemTypeName, double supplyTemp, double returnTemp)
        {
            // Non-heating kinds give CHW. For heating, a supply temperature above the return
            // temperature gives HHD, and anything else gives HHS; equal temperatures, such as the
            // zeros left by failed reads, give HHS.
            if (systemTypeName != SystemTypeName.heating.ToString())
            {
                return PipeSystemType.CHW;
            }

            return (supplyTemp > returnTemp) ? PipeSystemType.HHD : PipeSystemType.HHS;
        }

        private void GetPipingSystemsFlowUnitAndLabel(out string unit, out string label)
        {
            unit = string.Empty; label = string.Empty;
            // Piping systems take their units from the heating kind. Across these helpers group 2
            // is read for flow, 4 for pressure and 9 for temperature, and the ventilation flow
            // reader also uses group 2.
            Int32 unitGroupIndex = 2;
            SystemTypeName systemTypeName = SystemTypeName.heating;

            string unitIdStr = GetPartAttribute<string>(null, "/project/" + systemTypeName.ToString() + "/unitgroup[" + unitGroupIndex.ToString() + "]/unit/id");
            GetFlowUnitAndLabelWithUnitId(unitIdStr, ref unit, ref label);
        }

        private void GetPipingSystemsPressureUnitAndLabel(out string unit, out string label)
        {
            unit = string.Empty;
            label = string.Empty;
            // Group 4 is read here and mapped with the pressure table.
            Int32 unitGroupIndex = 4;
            SystemTypeName systemTypeName = SystemTypeName.heating;

            string unitIdStr = GetPartAttribute<string>(null, "/project/" + systemTypeName.ToString() + "/unitgroup[" + unitGroupIndex.ToString() + "]/unit/id");
            GetPressureUnitAndLabelWithUnitId(unitIdStr, ref unit, ref label);
        }

        private void GetPipingSystemsTemperatureUnitAndLabel(out string unit, out string label)
        {
            unit = string.Empty;
            label = string.Empty;
            // Group 9 is read here and mapped with the temperature table.
            Int32 unitGroupIndex = 9;
            SystemTypeName systemTypeName = SystemTypeName.heating;

            string unitIdStr = GetPartAttribute<string>(null, "/project/" + systemTypeName.ToString() + "/unitgroup[" + unitGroupIndex.ToString() + "]/unit/id");
            GetTemperatureUnitAndLabelWithUnitId(unitIdStr, ref unit, ref label);
        }

        private void GetWaterSystemsFlowUnitAndLabel(out string unit, out string label)
        {
            unit = string.Empty; label = string.Empty;
            Int32 unitGroupIndex = 2;
            // Same as the piping flow reader, but under /project/water.
            SystemTypeName systemTypeName = SystemTypeName.water;

            string unitIdStr = GetPartAttribute<string>(null, "/project/" + systemTypeName.ToString() + "/unitgroup[" + unitGroupIndex.ToString() + "]/unit/id");
            GetFlowUnitAndLabelWithUnitId(unitIdStr, ref unit, ref label);
        }

        private void GetWaterSystemsPressureUnitAndLabel(out string unit, out string label)
        {
            unit = string.Empty;
            label = string.Empty;
            Int32 unitGroupIndex = 4;
            SystemTypeName systemTypeName = SystemTypeName.water;

            string unitIdStr = GetPartAttribute<string>(null, "/project/" + systemTypeName.ToString() + "/unitgroup[" + unitGroupIndex.ToString() + "]/unit/id");
            GetPressureUnitAndLabelWithUnitId(unitIdStr, ref unit, ref label);
        }

        private void GetWaterSystemsTemperatureUnitAndLabel(out string unit, out string label)
        {
            unit = string.Empty;
            label = string.Empty;
            Int32 unitGroupIndex = 9;
            SystemTypeName systemTypeName = SystemTypeName.water;

            string unitIdStr = GetPartAttribute<string>(null, "/project/" + systemTypeName.ToString() + "/unitgroup[" + unitGroupIndex.ToString() + "]/unit/id");
            GetTemperatureUnitAndLabelWithUnitId(unitIdStr, ref unit, ref label);
        }

        private void GetSprinklerSystemsFlowUnitAndLabel(out string unit, out string label)
        {
            unit = string.Empty; label = string.Empty;
            Int32 unitGroupIndex = 2;
            // Sprinkler counterpart of the flow reader, using the same group index 2.
            SystemTypeName systemTypeName = SystemTypeName.sprinkler;

            string unitIdStr = GetPartAttribute<string>(null, "/project/" + systemTypeName.ToString() + "/unitgroup[" + unitGroupIndex.ToString() + "]/unit/id");
            GetFlowUnitAndLabelWithUnitId(unitIdStr, ref unit, ref label);
        }

        private void GetSprinklerSystemsPressureUnitAndLabel(out string unit, out string label)
        {
            unit = string.Empty;
            label = string.Empty;
            Int32 unitGroupIndex = 4;
            SystemTypeName systemTypeName = SystemTypeName.sprinkler;

            string unitIdStr = GetPartAttribute<string>(null, "/project/" + systemTypeName.ToString() + "/unitgroup[" + unitGroupIndex.ToString() + "]/unit/id");
            GetPressureUnitAndLabelWithUnitId(unitIdStr, ref unit, ref label);
        }

        private void GetSprinklerSystemsTemperatureUnitAndLabel(out string unit, out string label)
        {
            unit = string.Empty;
            label = string.Empty;
            Int32 unitGroupIndex = 9;
            SystemTypeName systemTypeName = SystemTypeName.sprinkler;

            string unitIdStr = GetPartAttribute<string>(null, "/project/" + systemTypeName.ToString() + "/unitgroup[" + unitGroupIndex.ToString() + "]/unit/id");
            GetTemperatureUnitAndLabelWithUnitId(unitIdStr, ref unit, ref label);
        }

        private int AddDeviceToBelviLixProject(string qbase_file_path, Stream qbase_stream, string class_name, string user_code, string family_id, string product_id, Stream symbol_gm_model_stream, int symbol_length, string symbol_scaling_method)
        {
            // Imports one device into the project with a ManageProductData Add command. The
            // database comes from a file path, from a stream copied into binary slot 0, or from
            // both, and an optional symbol model goes into slot 1. Slots are filled before the
            // command, referenced by number inside it and freed after it, the symbol first.
            // Returns the ManageProductData result code.
            int qbase_binvar = 0;
            // The stream is copied into slot 0 and disposed by BinVariableSetData; with a null
            // stream the slot is not touched.
            if (qbase_stream != null && BinVariableSetData(qbase_binvar, qbase_stream) != 0)
            {
                new ArgumentException("Can't set qbase_stream data to binary variable " + magiCom.GetLastCallString());
            }

            int symbol_gm_model_binvar = 1;
            if (symbol_gm_model_stream != null && BinVariableSetData(symbol_gm_model_binvar, symbol_gm_model_stream) != 0)
            {
                new ArgumentException("Can't set symbol_gm_model_stream data to binary variable " + magiCom.GetLastCallString());
            }

            StringBuilder sbAddDeviceToBelviLixProject = new StringBuilder();
            XmlWriter xmlWr = XmlWriter.Create(sbAddDeviceToBelviLixProject);

            xmlWr.WriteStartElement("ManageProductData");

            xmlWr.WriteStartElement("Function");
            xmlWr.WriteElementString("Name", "Add");
            xmlWr.WriteEndElement();

            // QPD is written only when some database source is given, and it holds both Filename
            // and binvar when both sources were supplied.
            if (!string.IsNullOrEmpty(qbase_file_path) || qbase_stream != null)
            {
                xmlWr.WriteStartElement("QPD");
                if (!string.IsNullOrEmpty(qbase_file_path))
                {
                    xmlWr.WriteElementString("Filename", qbase_file_path);
                }
                if (qbase_stream != null)
                {
                    xmlWr.WriteElementString("binvar", qbase_binvar.ToString());
                }
                xmlWr.WriteEndElement();
            }

            xmlWr.WriteStartElement("QPDClass");
            xmlWr.WriteElementString("Name", class_name);
            xmlWr.WriteEndElement();
            xmlWr.WriteElementString("Usercode", user_code);
            xmlWr.WriteElementString("Productfamilykey", family_id);
            // Productkey is optional: a null or empty product ID leaves it out, while
            // Productfamilykey is written in every case.
            if (!string.IsNullOrEmpty(product_id))
            {
                xmlWr.WriteElementString("Productkey", product_id);
            }

            if (symbol_gm_model_stream != null)
            {
                xmlWr.WriteStartElement("symbol");

                xmlWr.WriteStartElement("Source");

                xmlWr.WriteStartElement("gm_model");
                xmlWr.WriteElementString("binvar", symbol_gm_model_binvar.ToString());
                xmlWr.WriteEndElement();

                xmlWr.WriteEndElement();

                xmlWr.WriteElementString("Length", symbol_length.ToString());
                // An empty scaling method falls back to "Nonuniform"; the length is written as
                // integer text.
                xmlWr.WriteElementString("ScalingMethod", string.IsNullOrEmpty(symbol_scaling_method) ? "Nonuniform" : symbol_scaling_method);

                xmlWr.WriteEndElement();
            }

            xmlWr.WriteEndElement();
            xmlWr.Flush();
            xmlWr.Close();

            // The command runs before the slots are freed below, because it reads the data by slot
            // number.
            int retResult = magiCom.ManageProductData(sbAddDeviceToBelviLixProject.ToString());

            if (symbol_gm_model_stream != null && BinVariableFree(symbol_gm_model_binvar) != 0)
            {
                new Exception("Can't free symbol_gm_model_stream binary variable " + magiCom.GetLastCallString());
            }

            if (qbase_stream != null && BinVariableFree(qbase_binvar) != 0)
            {
                new Exception("Can't free qbase_stream binary variable " + magiCom.GetLastCallString());
            }

            if (retResult < 0)
            {
                new Exception("Can not add device to BelviLix project " + magiCom.GetLastCallString());
            }

            return retResult;
        }

        private int AddDuctPipeSeriesToBelviLixProject(string databaseFilePath, Stream databaseStream, string className, string seriesId)
        {
            // Imports a duct or pipe series with a ManageProductData Add command carrying QPDClass
            // and Serie ID. A database stream gets the same slot-0 handling as in
            // AddDeviceToBelviLixProject. Returns the command's result code.
            int databaseBinvar = 0;
            if (databaseStream != null && BinVariableSetData(databaseBinvar, databaseStream) != 0)
            {
                new ArgumentException("Can't set database stream data to binary variable " + magiCom.GetLastCallString());
            }

            StringBuilder sbAddDeviceToBelviLixProject = new StringBuilder();
            XmlWriter xmlWr = XmlWriter.Create(sbAddDeviceToBelviLixProject);

            xmlWr.WriteStartElement("ManageProductData");

            xmlWr.WriteStartElement("Function");
            xmlWr.WriteElementString("Name", "Add");
            xmlWr.WriteEndElement();

            if (!string.IsNullOrEmpty(databaseFilePath) || databaseStream != null)
            {
                xmlWr.WriteStartElement("QPD");
                if (!string.IsNullOrEmpty(databaseFilePath))
                {
                    xmlWr.WriteElementString("Filename", databaseFilePath);
                }
                if (databaseStream != null)
                {
                    xmlWr.WriteElementString("binvar", databaseBinvar.ToString());
                }
                xmlWr.WriteEndElement();
            }

            xmlWr.WriteStartElement("QPDClass");
            xmlWr.WriteElementString("Name", className);
            xmlWr.WriteEndElement();

            xmlWr.WriteStartElement("Serie");
            xmlWr.WriteElementString("ID", seriesId);
            xmlWr.WriteEndElement();

            xmlWr.WriteEndElement();
            xmlWr.Flush();
            xmlWr.Close();

            // Slot 0 is freed only after this call, since the command refers to it by number.
            int retResult = magiCom.ManageProductData(sbAddDeviceToBelviLixProject.ToString());

            if (databaseStream != null && BinVariableFree(databaseBinvar) != 0)
            {
                new Exception("Can't free database stream binary variable " + magiCom.GetLastCallString());
            }

            if (retResult < 0)
            {
                new Exception("Can not add device to BelviLix project " + magiCom.GetLastCallString());
            }

            return retResult;
        }
    }
}
