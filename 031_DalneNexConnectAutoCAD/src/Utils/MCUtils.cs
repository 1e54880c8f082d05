using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media.Media3D;
using BelviLix.Plugins;
using BelviLix.Plugins.MagiCOM;
using BelviLix.Plugins.QPD;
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

        /// <summary>The culture of the language the add-on names in English (English gives en); false when it names none.</summary>
        public static bool TryGetBelviLixLanguage(out string cultureName)
        {
            string name;
            try
            {
                name = MagiComUtils.GetMagiComUtilsInstance().GetPartAttribute<string>("", "/app/language/name");
            }
            catch (System.Exception)
            {
                name = null;
            }
            cultureName = string.IsNullOrEmpty(name) ? null
                : CultureInfo.GetCultures(CultureTypes.AllCultures).FirstOrDefault(c => string.Equals(c.EnglishName, name, StringComparison.OrdinalIgnoreCase))?.Name;
            return cultureName != null;
        }

        /// <summary>The button the product is inserted with: the active one, else the one of the product's class; false when none.</summary>
        public static bool TakeActiveSettings(ApplicationSettings settings, RenriRix.Data.ProductData productData, ref AutoCADButton activeButton)
        {
            activeButton = settings?.ActiveButton ?? settings?.AutoCADSettings?.Buttons.Find(b => b.ClassName == productData?.ClassName);
            return activeButton != null;
        }

        /// <summary>
        /// Creates the connection stubs of a custom part from its product database and returns the
        /// handle of the stub part; null when the database describes no connections. The connections
        /// are the ports of the Q-model the database holds (the part's geometry, see
        /// QbaseHandler.GetQmodel) for the part's Q-model parameters.
        /// </summary>
        public static string CreateConnectionStubs(string partHandle, System.IO.MemoryStream qpdStream, uint classId, string productId, string systemId)
        {
            var magiCom = MagiComUtils.GetMagiComUtilsInstance();
            var ports = new QmodelService(qpdStream, magiCom.GetPartAttribute<string>(partHandle, "/Part/Geometry/Source[0]/QModel/Params")).GetConnectionPorts();
            if (ports.Count == 0)
            {
                ErrorUtils.LogMessage($"No connection data for {productId} (class {classId}); no connection stubs created.", ConnectErrorLevel.Debug);
                return null;
            }
            return CreateConnectionStubs(magiCom, partHandle, ports, int.Parse(systemId));
        }

        /// <summary>One stub part with a connection at each port, placed with the part (the model's X along its direction, Z along its normal).</summary>
        private static string CreateConnectionStubs(MagiComUtils magiCom, string partHandle, List<ConnectionPort> ports, int systemId)
        {
            var placement = ACADUtils.GetTransformationMatrix(magiCom.GetPartAttribute<Point3D>(partHandle, "/part/position/wcs"),
                magiCom.GetPartAttribute<Vector3D>(partHandle, "/part/direction/wcs"), magiCom.GetPartAttribute<Vector3D>(partHandle, "/part/normal/wcs"));
            var connections = new List<IBelviLixConnectionStub>();
            foreach (var port in ports)
                connections.Add(new BelviLixConnectionStub
                {
                    Position = placement.Transform(port.Position),
                    Direction = placement.Transform(port.Direction),
                    Normal = placement.Transform(port.Normal),
                    ShapeID = port.Shape,
                    Diameter = port.Diameter,
                    Width = port.Width,
                    Height = port.Height
                });
            return magiCom.CreateConnectionStub(MagiComUtils.ConnectionStub_FunctionalType.Component, partHandle, connections, systemId);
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
