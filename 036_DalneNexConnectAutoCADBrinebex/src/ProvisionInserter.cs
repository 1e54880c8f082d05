/*
 * Places one provision for a void through the MagiCOM client. The position and direction it
 * receives are in the current user coordinate system; they are adjusted for thickness and
 * converted to world coordinates. Only the first provision of a placement carries the serialized
 * provision data and its code and comment text.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Geometry;
using BelviLix.Plugins.MagiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace DalneNex.Connect.AutoCAD.Brinebex
{
    public class ProvisionInserter
    {
        public void Create(Model.Provision provision, Point3d position, Vector3d direction, Model.Pipe pipe, int originalThickness, bool isFirst = false, Vector3d sideVector = new Vector3d())
        {
            var comClient = MagiComUtils.GetMagiComUtilsInstance();
            List<string> code;
            if (isFirst)
            {
                // The serialized provision is cut into chunks of ProvisionSerializer.ChunkSize.
                // Later provisions send a single empty string instead.
                code = BrinebexUtils.Split(new Serialization.ProvisionSerializer().Serialize(provision, sideVector), Serialization.ProvisionSerializer.ChunkSize).ToList();
            }
            else
            {
                code = new List<string>() { string.Empty };
            }
            int diameter = BrinebexUtils.GetDiameter(provision.Series, pipe.Size);
            // Series "h" uses the Y axis as the group vector; every other series uses Z.
            var group = provision.Series == "h" ? new Vector3D(0, 1, 0) : new Vector3D(0, 0, 1);
            double delta = provision.Thickness - originalThickness;
            // The point is moved back along the direction by half the change in thickness. For
            // example, a thickness of 300 against an original of 200 gives a delta of 100, so the
            // point moves 50 units opposite to the direction.
            var pos = position - direction * (delta / 2.0);
            var curUcs = Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem;
            // Point and direction are converted from the active document's UCS to world
            // coordinates before being passed to the COM call.
            pos = pos.TransformBy(curUcs);
            direction = direction.TransformBy(curUcs);
            comClient.CreateProvisionForVoid("MyLayerVar", new Point3D(pos.X, pos.Y, pos.Z), new Vector3D(direction.X, direction.Y, direction.Z), group, "0", diameter.ToString(), provision.Thickness.ToString(), false, true, false, false, false, true,
                string.Empty, "2", code,
                isFirst ? provision.Code + Environment.NewLine + provision.Comment : "Brinebex");
        }
    }
}
