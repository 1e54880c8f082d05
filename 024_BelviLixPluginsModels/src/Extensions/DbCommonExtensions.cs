/*
 * Extension methods on DBCommon that load its geometry model and classify it. GetModelStream
 * prefers the in-memory QModel bytes, then the base64 text, and only then searches .qmd files on
 * disk, throwing when no file or several files fit. The Is… checks compare the Class or DeviceType
 * string exactly and return false for null. The remaining helpers read the description for
 * language "ALL", decide whether a database must be created, and store behavior flags as integers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BelviLix.Plugins.Common;

namespace BelviLix.Plugins.Models.Extensions
{
    public static class DbCommonExtensions
    {
        /// <summary>
        ///     Returns QModel MemoryStream.
        /// </summary>
        public static MemoryStream GetModelStream(this DBCommon dbCommon)
        {
            // Source order matters: the QModel bytes win even when base64 text is also set.
            if (dbCommon.QModel != null)
            {
                return new MemoryStream(dbCommon.QModel);
            }

            if (!string.IsNullOrEmpty(dbCommon.GeometryModelBase64Encoded))
            {
                return new MemoryStream(Convert.FromBase64String(dbCommon.GeometryModelBase64Encoded));
            }

            // From here the search is on disk, starting with every .qmd file below the folder of
            // the running assembly, subfolders included.
            bool geometryModelFilesAreRemote = true;
            string modelFilePath = string.Empty;
            DirectoryInfo directoryInfo = new DirectoryInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
            FileInfo[] availableModelFiles = directoryInfo.GetFiles("*.qmd", SearchOption.AllDirectories);

            // If no geom files in the local plugin structure, check the temp folder where the geoms are installed on update.
            if (!availableModelFiles.Any() && !string.IsNullOrEmpty(CustomerData.CustomerSpecificData.AppTempPath))
            {
                // Also indicate that we are using files that are locally stored.
                geometryModelFilesAreRemote = false;
                DirectoryInfo tempGeomDirInfo = new DirectoryInfo(CustomerData.CustomerSpecificData.AppTempPath);
                // Non-recursive search for names that start with the model ID, with any extension.
                // More than one hit throws, so this branch yields at most one file.
                availableModelFiles = tempGeomDirInfo.GetFiles(dbCommon.GeometryModelID + "*");
                if (availableModelFiles.Length > 1)
                {
                    throw new Exception("Ambiguous geometry model information");
                }
            }

            foreach (FileInfo fi in availableModelFiles)
            {
                // In the temp-folder case the single file found is taken as is. Otherwise the name
                // must equal GeometryModelID plus ".qmd", ignoring case: for ID "AB12" the file
                // "ab12.qmd" matches but "AB12_old.qmd" does not. The first match in search order
                // wins.
                if (!geometryModelFilesAreRemote ||
                    (fi.Name.Equals(dbCommon.GeometryModelID + ".qmd", StringComparison.CurrentCultureIgnoreCase) &&
                     fi.Name.ToUpper().Contains(dbCommon.GeometryModelID.ToUpper())))
                {
                    modelFilePath = fi.FullName;
                    break;
                }
            }

            // Reached when no file fits, for example when local .qmd files exist but none has the
            // model's name; the temp folder is not searched in that case.
            if (string.IsNullOrEmpty(modelFilePath))
            {
                throw new Exception("No geometry model data.");
            }

            byte[] data;
            // The whole file is copied into memory and closed before returning, so the returned
            // stream does not keep the file open.
            using (FileStream fileStream = new FileStream(modelFilePath, FileMode.Open, FileAccess.Read))
            {
                data = new byte[fileStream.Length];
                fileStream.Read(data, 0, (int)fileStream.Length);
            }

            return new MemoryStream(data);
        }

        public static bool IsFanType(this DBCommon dbCommon)
        {
            // Exact, case-sensitive match on Class, and a null dbCommon gives false rather than
            // throwing. The checks below follow the same rule.
            return dbCommon != null && dbCommon.Class == "dFanType";
        }

        public static bool IsCoolingBeamType(this DBCommon dbCommon)
        {
            return dbCommon != null && dbCommon.Class == "CoolingBeamType";
        }

        public static bool IsSilencerType(this DBCommon dbCommon)
        {
            return dbCommon != null && dbCommon.Class == "dSilencerType";
        }

        public static bool IsFireDamperType(this DBCommon dbCommon)
        {
            return dbCommon != null && dbCommon.Class == "dFireDamperType";
        }

        public static bool IsFlowDamperType(this DBCommon dbCommon)
        {
            return dbCommon != null && dbCommon.Class == "dFlowDamperType";
        }

        public static bool IsOtherComponentType(this DBCommon dbCommon)
        {
            return dbCommon != null && dbCommon.Class == "dOtherComponentType";
        }

        public static bool IsFanForOneSystem(this DBCommon dbCommon)
        {
            return dbCommon != null && dbCommon.DeviceType == "FAN_ONE_SYSTEM";
        }

        public static bool IsAirTerminalDevice(this DBCommon dbCommon)
        {
            // True for any one of the four listed air terminal classes.
            return dbCommon != null && (dbCommon.Class == "dOutdoorType" || dbCommon.Class == "dExhaustType" ||
                                                        dbCommon.Class == "dSupplyType" || dbCommon.Class == "dExtractType");
        }

        /// <summary>
        /// Returns the the ALL language description or an empty string if it does not exist
        /// </summary>
        public static string GetDescriptionAll(this DBCommon dbCommon)
        {
            try
            {
                // Single throws when no entry, or more than one entry, has language "ALL", and a
                // null dbCommon also throws inside the try. The catch turns each of these cases
                // into an empty string.
                return dbCommon.Descriptions == null ? string.Empty : dbCommon.Descriptions.Single(dc => dc.Language == "ALL").Description;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns true, if a new project database must be created.
        /// </summary>
        public static bool CreateDatabase(this DBCommon dbCommon)
        {
            // Any value of DatabaseExistent other than true asks for a new database.
            return dbCommon.DatabaseExistent != true;
        }

        /// <summary>
        /// Sets the behavioral flags.
        /// </summary>
        public static void SetBehavior(this DBCommon dbCommon, List<Behavior> flags)
        {
            // Replaces the stored list with the integer values of the flags, in the same order and
            // with duplicates kept. A null list makes Select throw.
            dbCommon.Behavior = flags.Select(flag => (int)flag).ToList();
        }
    }
}
