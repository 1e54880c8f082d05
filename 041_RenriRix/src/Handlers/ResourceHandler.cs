using System.Collections.Generic;
using RenriRix.Enums;

namespace RenriRix.Handlers
{
    /// <summary>
    /// The error code and the texts of a ResourceCode. The code is the level's letter and the
    /// code's number (for example E313); the texts come from Resources.resx, where a
    /// "<code>_Log" entry, if present, is the log text.
    /// </summary>
    public static class ResourceHandler
    {
        /// <summary>Codes of the errors shown during the active feature.</summary>
        internal static List<string> FeatureErrorList { get; } = new List<string>();

        public static string GetErrorCode(ResourceCode resCode)
        {
            return resCode.ToString().Substring(0, 1) + ((int)resCode).ToString();
        }

        public static string GetTextResource(ResourceCode resCode)
        {
            return Resources.GetString(resCode.ToString()) ?? resCode.ToString();
        }

        public static string GetTextResourceUI(ResourceCode resCode, bool addToFeatureErrorList = false)
        {
            if (addToFeatureErrorList)
            {
                lock (FeatureErrorList)
                {
                    FeatureErrorList.Add(GetErrorCode(resCode));
                }
            }
            return GetTextResource(resCode);
        }

        public static string GetTextResourceLog(ResourceCode resCode)
        {
            return Resources.GetString(resCode + "_Log") ?? GetTextResource(resCode);
        }
    }
}
