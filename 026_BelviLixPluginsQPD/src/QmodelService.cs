using System.Collections.Generic;
using System.IO;
using System.Linq;
using Qbase;
using Qdraw;

namespace BelviLix.Plugins.QPD
{
    public class QmodelService
    {
        private readonly C3dGeometry geometry;

        /// <summary>
        /// Both constructors do the same setup; the order matters because parameter values are
        /// applied after the model and origin are set.
        /// </summary>
        public QmodelService(ref MemoryStream modelStream, string parameters)
        {
            geometry = new C3dGeometry();
            geometry.setQModel(ref modelStream);
            geometry.useOriginalPictureOrigin();
            geometry.setQmodelParameterSetValues(parameters);
        }

        public QmodelService(MemoryStream modelStream, string parameters)
        {
            geometry = new C3dGeometry();
            geometry.setQModel(ref modelStream);
            geometry.useOriginalPictureOrigin();
            geometry.setQmodelParameterSetValues(parameters);
        }


        /// <summary>
        /// Gets legacy (support for DXF setting) qmodel information
        /// </summary>
        /// <param name="modelStream"></param>
        /// <param name="result"></param>
        /// <returns>True if the model version could be read (in case of exception returns false)</returns>
        public static bool IsLegacyModel(MemoryStream modelStream, out bool result)
        {
            // Defaults to true so that a false return from the read leaves the caller with
            // "legacy".
            result = true;
            try
            {
                var baseFile = new CQbaseFile();
                if (baseFile.readStreamBuffer(modelStream) == false)
                {
                    return false;
                }

                // Models whose version prefix is below 2013 count as legacy; an unreadable version
                // gives 0 and so also counts as legacy.
                result = (ModelVersion(baseFile) < 2013);
                return true;
            }
            catch
            {
                // On an exception the result is reset to false, unlike the failed-read path above,
                // which leaves it true.
                result = false;
            }
            return false;
        }


        /// <summary>
        /// Create a qmodel file from given base64 string. File is saved to given path
        /// </summary>
        /// <param name="modelBase64"></param>
        /// <param name="pathFileName"></param>
        /// <returns></returns>
        public static bool WriteModelFile(string modelBase64, string pathFileName)
        {
            try
            {
                if (string.IsNullOrEmpty(modelBase64) || string.IsNullOrEmpty(pathFileName))
                {
                    return false;
                }

                // Invalid base64 throws here and is turned into a false return by the catch.
                var modelByteStream = new MemoryStream(System.Convert.FromBase64String(modelBase64));
                var baseFile = new CQbaseFile();
                if (baseFile.readStreamBuffer(modelByteStream) == false)
                {
                    return false;
                }
                // Success is judged by the file existing afterwards, not by a return value from
                // the write.
                baseFile.writeStreamFile(pathFileName);
                return File.Exists(pathFileName);

            }
            catch
            {
                // ignored
            }
            return false;
        }

        /// <summary>
        /// Gets models ports
        /// </summary>
        /// <returns></returns>
        public List<ConnectionPort> GetConnectionPorts()
        {
            return GetAllConnectionPorts();
        }

        /// <summary>
        /// Gets models points
        /// </summary>
        /// <returns></returns>
        public List<ConnectionPort> GetConnectionPoints()
        {
            return GetAllConnectionPoints();
        }

        /// <summary>
        /// Gets points with hvac port type (200-699)
        /// </summary>
        /// <returns></returns>
        public List<ConnectionPort> GetHvacConnectionPorts()
        {
            // Point IDs encode the system type; ranges are inclusive at both ends.
            return GetAllConnectionPoints().Where(port => port.ID >= 200 && port.ID <= 699).ToList();
        }

        /// <summary>
        /// Gets points with ventilation port type (200-260)
        /// </summary>
        /// <returns></returns>
        public List<ConnectionPort> GetVentilationConnectionPorts()
        {
            return GetAllConnectionPoints().Where(port => port.ID >= 200 && port.ID <= 260).ToList();
        }

        /// <summary>
        /// Gets points with cold water port type (421-440)
        /// </summary>
        /// <returns></returns>
        public List<ConnectionPort> GetConnectionPortsDomesticColdWater()
        {
            return GetAllConnectionPoints().Where(port => port.ID >= 421 && port.ID <= 440).ToList();
        }

        /// <summary>
        /// Gets points with sewer port type (601-699)
        /// </summary>
        /// <returns></returns>
        public List<ConnectionPort> GetConnectionPortsSewer()
        {
            return GetAllConnectionPoints().Where(port => port.ID >= 601 && port.ID <= 699).ToList();
        }

        /// <summary>
        /// Gets point with type 111 which defines location of part
        /// </summary>
        /// <returns></returns>
        public ConnectionPort GetInstallationPoint()
        {
            // Sized for one entry; the call is expected to fill it with the matching points for
            // type 111.
            var points = new CQmdConnectionPoint[1];
            if (!geometry.getConnectionPoints(111, 111, ref points))
            {
                return null;
            }

            // First throws if the returned array is empty, even when the call reported success.
            return points.Select(point => new ConnectionPort(point)).ToList().First();
        }


        /// <summary>
        /// Get model parameters and values in form var1=x;var2=y;var3=z;var4=w;
        /// </summary>
        /// <returns></returns>
        public string GetModelParameters()
        {
            string result = string.Empty;
            try
            {
                // Fixed buffer of 100; any unfilled entries would make parameter.id throw, and the
                // catch then returns whatever was built so far.
                var parameters = new CQmdParameter[100];
                this.geometry.getQmodelParameters(ref parameters);
                foreach (var parameter in parameters)
                {
                    // Builds "id=value;" pairs, always ending with a trailing semicolon; an empty
                    // string means none were read or the first entry failed.
                    result = result + parameter.id + "=" + parameter.value + ";";
                }
            }
            catch
            {
                // ignored
            }

            return result;
        }

        /// <summary>
        /// Gets single model parameter value
        /// </summary>
        /// <param name="parameterName">Name of the parameter to query</param>
        /// <param name="parameterValue">Extracted parameter value</param>
        /// <returns>Returns true if parameter exist otherwise false</returns>
        public bool GetModelParameterValue(string parameterName, out string parameterValue)
        {
            parameterValue = string.Empty;
            try
            {
                var parameters = new CQmdParameter[100];
                this.geometry.getQmodelParameters(ref parameters);

                foreach (var parameter in parameters)
                {
                    // Match is exact and case-sensitive; the first matching parameter wins.
                    if (parameter.id.Equals(parameterName))
                    {
                        parameterValue = parameter.value;
                        return true;
                    }
                }
            }
            catch
            {
                // ignored
            }

            return false;
        }


        /// <summary>
        /// Get model public variables
        /// </summary>
        /// <returns></returns>
        public string GetModelPublicVariables()
        {
            var result = string.Empty;
            try
            {
                var variables = GetPublicVariables();
                foreach (var variable in variables)
                {
                    // Formats the double with the current culture, so the decimal separator
                    // follows the thread's settings.
                    result = result + variable.id + "=" + variable.value.ToString() + ";";
                }
            }
            catch
            {
                // ignored
            }

            return result;
        }

        /// <summary>
        /// Get current single public variable
        /// </summary>
        /// <param name="variableName">Name of the variable to query</param>
        /// <param name="variableValue">Extracted variable value</param>
        /// <returns>Returns true if variable exist otherwise false</returns>
        public bool GetPublicVariableValue(string variableName, out double variableValue)
        {
            variableValue = 0;

            try
            {
                var variables = GetPublicVariables();
                foreach (var variable in variables)
                {
                    if (variable.id.Equals(variableName))
                    {
                        variableValue = variable.value;
                        return true;
                    }
                }
            }
            catch
            {
            }

            return false;
        }


        /// <summary>
        /// Gets min and max level values of part
        /// </summary>
        /// <returns></returns>
        public bool GetPartMinAndMaxLevel(out double minLevel, out double maxLevel)
        {
            var picture = new C3dGmodel();
            // The picture model must be recalculated first so the bounding box reflects the
            // current parameter values.
            geometry.calculatePictureModel();
            geometry.getPictureModel(ref picture);

            C3dPoint pointMin = new C3dPoint();
            C3dPoint pointMax = new C3dPoint();
            var boxFound = picture.getBoundingBox(ref pointMin, ref pointMax);
            if (!boxFound)
            {
                minLevel = 0;
                maxLevel = 0;
                return false;
            }

            // Only the z extents are used, giving the part's lowest and highest level.
            minLevel = pointMin.z;
            maxLevel = pointMax.z;
            return true;
        }

        /// <summary>
        /// Tries to export given qmodel file into dxf
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public bool ConvertQmodelToDxf(string filePath)
        {
            // Resolution is raised before writing and stays set on this geometry for later draws.
            geometry.setCalculationResolution(calculationResolution.HighetResolution);
            return geometry.writeDxf(filePath);
        }

        /// <summary>
        /// Draws the 3d view into the given memory stream
        /// </summary>
        /// <param name="pngStream"></param>
        /// <param name="pixWidth"></param>
        /// <param name="pixHeight"></param>
        /// <param name="angleHorizontal"></param>
        /// <param name="angleVertical"></param>
        /// <param name="zoomValue"></param>
        public bool DrawPng(ref MemoryStream pngStream, short pixWidth, short pixHeight, float angleHorizontal, float angleVertical, float zoomValue = 1)
        {
            // The vertical angle is negated before it is passed on, so callers give it in the
            // opposite sign convention.
            geometry.setViewAngle(angleHorizontal, -angleVertical);
            geometry.zoom(zoomValue);
            return geometry.drawPng(ref pngStream, pixWidth, pixHeight);
        }

        private static long ModelVersion(CQbaseFile modelFile)
        {
            if (!modelFile.fetchFirstMember((uint)qmdKeyWordEnum.E_QKW_QMODEL))
            {
                return 0;
            }

            int versionNumber = 0;
            if (!modelFile.getLong((short)qmdHeaderEnum.E_QMD_HDR_QMODELVERSION, ref versionNumber))
            {
                return 0;
            }

            // The stored number is read by its leading four digits, for example 20131205 gives
            // 2013; numbers with fewer than four digits give 0.
            var version = versionNumber.ToString();
            if (version.Length < 4)
            {
                return 0;
            }

            if (long.TryParse(version.Substring(0, 4), out long result))
            {
                return result;
            }

            return 0;
        }


        private CQmdVariable[] GetPublicVariables()
        {
            // Calculations are updated first so the variables reflect the parameter values applied
            // in the constructor.
            geometry.updateQmodelCalculations();
            var variables = new CQmdVariable[100];
            this.geometry.getQmodelPublicVariables(ref variables);
            return variables;
        }

        private List<ConnectionPort> GetAllConnectionPorts()
        {
            // At most 32 ports are read into this buffer.
            var ports = new CQmdConnectionPort[32];
            geometry.getConnectionPorts(ref ports);

            return ports.Select(port => new ConnectionPort(port)).ToList();
        }

        private List<ConnectionPort> GetAllConnectionPoints()
        {
            var points = new CQmdConnectionPoint[32];
            // Points with IDs 200 to 799 are read, at most 32; the filters above narrow this set
            // further.
            geometry.getConnectionPoints(200, 799, ref points);
            return points.Select(point => new ConnectionPort(point)).ToList();
        }

    }
}
