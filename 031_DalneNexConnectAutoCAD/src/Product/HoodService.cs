/*
 * Places kitchen-hood packages in the active AutoCAD drawing and keeps them in step with edited
 * hood data. Positions of sub-parts and of the hood label are found by moving the hood's Position
 * sideways, perpendicular to its Direction, by amounts that depend on the insertion point and the
 * width. ReplaceHood erases the old package parts and inserts a fresh hood at the old placement,
 * while UpdateHood keeps the parts, rewrites their airflow attributes and stores the hood as JSON
 * in an Xrecord on the hood object and on each part. Both methods first copy the old hood's code,
 * systems and placement onto the new one. MeasureKitchenDeviceGroupArea turns entered length and
 * width into whole-number sizes.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using BelviLix.Plugins.CAD.Utils;
using BelviLix.Plugins.MagiCOM;
using DalneNex.Connect.AutoCAD.Settings;
using DalneNex.Connect.Common.Models;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Media.Media3D;
using RenriRix.Data;
using Newtonsoft.Json;
using ACADUtils = DalneNex.Connect.AutoCAD.Utils.ACADUtils;
using XDataUtils = DalneNex.Connect.AutoCAD.Utils.XDataUtils;

namespace DalneNex.Connect.AutoCAD.Product
{
    public partial class HoodService : ProductCreator
    {
        public HoodService()
        {
            // Captures the document that is active when the service is created, not when its
            // methods later run.
            acadDoc = Application.DocumentManager.MdiActiveDocument;
        }
        /// <summary>
        /// Picks the sideways offset from the insertion point: for Middle the part sits YPos
        /// against the sideways direction, and for RightBack the offset starts half the width away,
        /// e.g. width 1200 and YPos 200 give 1200 / 2 - 200 = 400. Any other insertion point yields
        /// a point on the Z axis at the hood's top level, not relative to Position.
        /// </summary>
        private Point3D GetHoodDevicePos(KitchenHood hood, ProductData productData, double YPos)
        {
            var pos = new Point3D();
            switch (hood.InsertionPoint)
            {
                case KitchenHood.eInsertionPoint.Middle:
                    var distance = -YPos;
                    pos = CalculateSubPartPosition(hood, distance);
                    break;
                case KitchenHood.eInsertionPoint.RightBack:
                    distance = hood.Width / 2 - YPos;
                    pos = CalculateSubPartPosition(hood, distance);
                    break;
                default:
                    pos = new Point3D(0, 0, hood.TopLevelOfTheHood);
                    break;
            }

            return pos;
        }
        private void AddHoodTextToDrawing(KitchenHood hood)
        {
            // Fills the label template; {SupplyAirflow} is replaced only when the hood includes a
            // supply device, otherwise that placeholder text stays in the label. Invariant culture
            // keeps a dot as the decimal separator whatever the user's locale.
            var hoodText = hood.HoodTextFormat;
            hoodText = hoodText.Replace("{UserCode}", hood.UserCode);
            hoodText = hoodText.Replace("{ExtractAirflow}", hood.ExtractAirflow.ToString(CultureInfo.InvariantCulture));
            if (hood.IncludesSupplyDevice)
            {
                hoodText = hoodText.Replace("{SupplyAirflow}", hood.SupplyAirflow.ToString(CultureInfo.InvariantCulture));
            }
            var hoodTextInsertionPoint = hood.Position;
            // The label is moved away from the hood along its direction turned by 90 degrees.
            var translatedTextDirection = ACADUtils.RotateVector(hood.Direction, ACADUtils.ToRadians(90));
            var dirVector = new Vector3d(translatedTextDirection.X, translatedTextDirection.Y, translatedTextDirection.Z);
            // For RightBack the offset grows with the width, half the width plus 700, e.g. width
            // 1200 gives 1300; every other insertion point uses a fixed 650.
            if (hood.InsertionPoint == KitchenHood.eInsertionPoint.RightBack)
            {
                dirVector = dirVector.MultiplyBy(hood.Width / 2.0 + 700);
            }
            else
            {
                dirVector = dirVector.MultiplyBy(650);
            }
            hoodTextInsertionPoint = ACADUtils.MovePointByVector(hoodTextInsertionPoint, ACADUtils.AcadVectorToDotNetVector(dirVector));
            ACADUtils.CreateMultilineText(hoodText, hoodTextInsertionPoint, hood.Direction, 1200, "Hood Text", "hoodTxt", 125, 4080, MtextAlign.bottomCenter);
        }
        /// <summary>
        /// Turns Direction a quarter turn in the XY plane, (x, y, z) to (-y, x, z), and moves
        /// Position that far along it; e.g. Direction (1, 0, 0) and distance 400 move Position by
        /// (0, 400, 0). A Direction that is not unit length scales the offset with it.
        /// </summary>
        public Point3D CalculateSubPartPosition(KitchenHood hood, double distance)
        {
            var translatedTextDirection = new Vector3D(hood.Direction.Y * -1, hood.Direction.X, hood.Direction.Z);
            var vectorOffset = Vector3D.Multiply(distance, translatedTextDirection);
            return ACADUtils.MovePointByVector(hood.Position, vectorOffset);
        }

        public void ReplaceHood(ApplicationSettings settings, KitchenHood oldHood, KitchenHood newHood)
        {
            // The old package's parts are erased first; the new hood then takes over the old code,
            // systems and placement and is inserted in their place.
            MagiComUtils magiCom = MagiComUtils.GetMagiComUtilsInstance();
            AcadHandlesList oldPaHandles = magiCom.GetPackagePartList(oldHood.ObjectHandle);
            magiCom.ErasePart(oldPaHandles);

            newHood.UserCode = oldHood.UserCode;
            newHood.SelectedExtractSystem = oldHood.SelectedExtractSystem;
            newHood.SelectedSupplySystem = oldHood.SelectedSupplySystem;
            newHood.Position = oldHood.Position;
            newHood.Direction = oldHood.Direction;
            newHood.Normal = oldHood.Normal;
            newHood.TopLevelOfTheHood = oldHood.TopLevelOfTheHood;
            InsertHood(settings, ref newHood, false, true);

        }
        public void UpdateHood(ApplicationSettings appSettings, KitchenHood oldHood, KitchenHood newHood)
        {
            MagiComUtils magiCom = MagiComUtils.GetMagiComUtilsInstance();
            AcadHandlesList paHandles = magiCom.GetPackagePartList(oldHood.ObjectHandle);

            var extract = 0.0;
            var supply = 0.0;
            var totalExtract = 0.0;
            var totalSupply = 0.0;
            var specificExtract = 0.0;

            // When several devices share a type, the last one's airflow is the one written for
            // extract and for supply, and specificExtract comes from the last supply device.
            newHood.Devices.ForEach(dev =>
            {
                switch (dev.DeviceType)
                {
                    case HoodDeviceType.HoodExtract:
                        extract = dev.Airflow;
                        totalExtract += dev.Airflow;
                        break;
                    case HoodDeviceType.HoodSupply:
                        supply = dev.Airflow;
                        totalSupply += dev.Airflow;
                        specificExtract = dev.SpecificFlowBalanceCalc;
                        break;
                }
            });

            // Only parts whose type ID is 72 or 83 are written; every other part keeps its
            // attributes.
            foreach (var item in paHandles)
            {
                var type = magiCom.GetPartAttribute<int>(item, "/Part/Type/ID");
                switch (type)
                {
                    case 72:
                        magiCom.SetPartAttribute(item, "/Part/Qv_set/ls", extract);
                        break;
                    case 83:
                        magiCom.SetPartAttribute(item, "/Part/Qv_set/ls", supply);
                        magiCom.SetPartAttribute(item, "/part/qv_hood_forcalc/ls", specificExtract);
                        break;
                }
            }

            newHood.UserCode = oldHood.UserCode;
            newHood.SelectedExtractSystem = oldHood.SelectedExtractSystem;
            newHood.SelectedSupplySystem = oldHood.SelectedSupplySystem;
            newHood.Position = oldHood.Position;
            newHood.Direction = oldHood.Direction;
            newHood.Normal = oldHood.Normal;
            newHood.TopLevelOfTheHood = oldHood.TopLevelOfTheHood;

            // Keeping the old handle makes the stored JSON point at the existing hood object,
            // which is not recreated here.
            newHood.ObjectHandle = oldHood.ObjectHandle;
            var hoodJson = JsonConvert.SerializeObject(newHood);
            // The same JSON goes onto the hood object and onto every package part, so the hood
            // data can be read back from any of them.
            XDataUtils.SetXrecord(oldHood.ObjectHandle, appSettings.AppName, appSettings.XRecordKey, hoodJson);
            paHandles.ToList().ForEach(
                handle =>
                {
                    XDataUtils.SetXrecord(handle, appSettings.AppName, appSettings.XRecordKey, hoodJson);
                });
        }
        /// <summary>
        /// Distances are rounded to whole units with Math.Round's default banker's rounding, so 2.5
        /// becomes 2 and 3.5 becomes 4. With lengthOnly set, widthText is not read and Width is 0.
        /// </summary>
        public DeviceGroupArea MeasureKitchenDeviceGroupArea(bool lengthOnly, string lengthText, string widthText)
        {
            var MeasurementsInCM = false;
            var length = ACADUtils.GetDistance(lengthText, MeasurementsInCM);
            if (!lengthOnly)
            {
                var width = ACADUtils.GetDistance(widthText, MeasurementsInCM);
                return new DeviceGroupArea { Length = (int)Math.Round(length, 0), Width = (int)Math.Round(width, 0) };
            }
            else
            {
                return new DeviceGroupArea { Length = (int)Math.Round(length, 0), Width = 0 };
            }
        }
    }
}
