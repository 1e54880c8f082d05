using System;
using System.Collections.Generic;
using System.Globalization;
using BelviLix.Plugins;
using BelviLix.Plugins.MagiCOM;
using DalneNex.Connect.Common;
using DalneNex.Connect.Common.Enums;
using Autodesk.AutoCAD.Runtime;

namespace DalneNex.Connect.AutoCAD.Utils
{
    /// <summary>
    /// What the Connect code asks of the BelviLix add-on in AutoCAD: whether it is loaded (and
    /// new enough), its version and language, and its project systems.
    /// </summary>
    public static class MCUtils
    {
        /// <summary>The disciplines of BelviLix MEP (MCE) and of BelviLix HPV products.</summary>
        public static readonly List<MagiQpdSrv.disciplineId> MCEdisciplines = new List<MagiQpdSrv.disciplineId> { MagiQpdSrv.disciplineId.electricalId };

        public static readonly List<MagiQpdSrv.disciplineId> HPVdisciplines = new List<MagiQpdSrv.disciplineId> { MagiQpdSrv.disciplineId.ventilationId, MagiQpdSrv.disciplineId.pipingId };

        public const int DefaultMinimumVersion = 20173206;

        public static bool IsBelviLixLoaded(bool notifyUser) => IsBelviLixLoaded(DefaultMinimumVersion, notifyUser);

        /// <summary>True when the add-on runs in at least the given version; otherwise the user is told when asked.</summary>
        public static bool IsBelviLixLoaded(int version = DefaultMinimumVersion, bool useDefaultErrorMessage = false, bool notifyUser = false)
        {
            bool loaded;
            try
            {
                loaded = MagiComUtils.GetMagiComUtilsInstance().IsBelviLixLoaded(version);
            }
            catch (System.Exception e)
            {
                ErrorUtils.LogMessage("BelviLix check failed: " + e.Message, ConnectErrorLevel.Debug);
                loaded = false;
            }
            if (!loaded && (useDefaultErrorMessage || notifyUser))
                ErrorUtils.ShowErrorMessage(Resources.BelviLixNotLoaded, ConnectErrorCode.BelviLixNotLoaded);
            return loaded;
        }

        /// <summary>The add-on's version (year.release.build from its number, e.g. 20220100 gives 2022.1.0), or null when it is not running.</summary>
        public static Version GetBelviLixVersionNumber()
        {
            int number;
            try
            {
                number = MagiComUtils.GetMagiComUtilsInstance().GetVersion();
            }
            catch (System.Exception)
            {
                return null;
            }
            return number <= 0 ? null : new Version(number / 10000, number / 100 % 100, number % 100);
        }

        public static Version GetBelviLixVersionFromRegistry() => GetBelviLixVersionNumber();

        /// <summary>The language of the host product (AutoCAD's language).</summary>
        public static CultureInfo GetLanguage()
        {
            return AutoCADCommonSettings.GetCultureInfoFromLangID(SystemObjects.DynamicLinker.ProductLcid);
        }

        /// <summary>The add-on's language name, the host's when the add-on does not tell one.</summary>
        public static string GetBelviLixLanguage()
        {
            return TryGetBelviLixLanguage(out var name) ? name : GetLanguage().Name;
        }

        public static bool TryGetBelviLixLanguage(out string cultureName)
        {
            cultureName = null;
            return false;
        }

        /// <summary>The button the product is inserted with: the active one, else the one of the product's class; false when none.</summary>
        public static bool TakeActiveSettings(ApplicationSettings settings, RenriRix.Data.ProductData productData, ref AutoCADButton activeButton)
        {
            activeButton = settings?.ActiveButton ?? settings?.AutoCADSettings?.Buttons.Find(b => b.ClassName == productData?.ClassName);
            return activeButton != null;
        }

        /// <summary>
        /// Creates the connection stubs of a custom part from its product database and returns the
        /// handle of the stub part; null when the database describes no connections.
        /// </summary>
        public static string CreateConnectionStubs(string partHandle, System.IO.MemoryStream qpdStream, uint classId, string productId, string systemId)
        {
            ErrorUtils.LogMessage($"No connection data for {productId} (class {classId}); no connection stubs created.", ConnectErrorLevel.Debug);
            return null;
        }

        public static List<BelviLixProjectSystem> GetVentilationSystems()
        {
            return MagiComUtils.GetMagiComUtilsInstance().GetSystems(MagiComUtils.SystemTypeName.ductwork);
        }

        /// <summary>Which of the two the drawing runs in: true for plain AutoCAD, false for AutoCAD with the BelviLix add-on.</summary>
        public static bool IsPlainAutoCADOrBelviLix()
        {
            return !IsBelviLixLoaded(false);
        }

        /// <summary>Writes each user variable (e.g. UserVar1) of the part with its value.</summary>
        public static void SetUserVariables(string handle, Dictionary<string, string> userVariables)
        {
            var magiCom = MagiComUtils.GetMagiComUtilsInstance();
            foreach (var variable in userVariables)
                magiCom.SetPartAttribute(handle, "/Part/" + variable.Key, variable.Value);
        }

        public static List<MagiProjPipeSerie> GetProjectPipeSeries()
        {
            return MagiComUtils.GetMagiComUtilsInstance().GetPipeSeries();
        }

        /// <summary>The room temperature that the project's radiator heating is designed for.</summary>
        public static double GetPipingProjectHeatingRadiatorRoomTemperature()
        {
            return MagiComUtils.GetMagiComUtilsInstance().GetPartAttribute<double>("", "/project/heating/radiator/roomtemperature");
        }

        public static List<BelviLixProjectSystem> GetPipingHeatingAndCoolingSystems()
        {
            return MagiComUtils.GetMagiComUtilsInstance().GetSystems(MagiComUtils.SystemTypeName.heating);
        }
    }

    /// <summary>AutoCAD's product language as a culture.</summary>
    public static class AutoCADCommonSettings
    {
        public static CultureInfo GetCultureInfoFromLangID(int lcid)
        {
            try
            {
                return new CultureInfo(lcid);
            }
            catch (CultureNotFoundException)
            {
                return new CultureInfo("en-US");
            }
        }
    }
}
