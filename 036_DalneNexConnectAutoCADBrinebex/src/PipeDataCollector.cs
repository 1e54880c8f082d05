/*
 * Reads pipe data for a BelviLix part handle through MagiCOM path queries. Each method creates its
 * own MagiCOM instance and returns false when a checked query returns a nonzero code or no
 * matching entry is found. GetSize and GetMaterial both look up the part's series ID among the
 * project's pipe series. GetSize reads the outside diameter of the matching size, and GetMaterial
 * reads the series material.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Geometry;

using BelviLix.Plugins.MagiCOM;

using System;

namespace DalneNex.Connect.AutoCAD.Brinebex
{
    public static class PipeDataCollector
    {
        #region Public

        /// <summary>
        /// Converts BelviLix's coordinate system to current AutoCAD's selected coordinate system
        /// </summary>
        public static bool GetStartAndEndPoints(string handle, out Point3d startPoint, out Point3d endPoint)
        {
            var magiCom = new MagiCOM();

            // The outs start at the origin. If the end query fails, startPoint is already
            // converted while endPoint stays at the origin.
            startPoint = new Point3d(0, 0, 0);
            endPoint = new Point3d(0, 0, 0);

            if (magiCom.GetPartAttPoint(handle, "/Part/Connection[0]/Position/WCS", out var x, out var y, out var z) != 0)
            {
                return false;
            }

            var p1 = new Point3d(x, y, z);

            // The UCS matrix maps user coordinates to world coordinates, so its inverse turns the
            // WCS position into current UCS values. With the UCS origin moved to (100,0,0) and
            // unchanged axes, a world point (150,0,0) becomes (50,0,0).
            startPoint = p1.TransformBy(Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem.Inverse());

            //End

            if (magiCom.GetPartAttPoint(handle, "/Part/Connection[1]/Position/WCS", out x, out y, out z) != 0)
            {
                return false;
            }

            var p2 = new Point3d(x, y, z);

            endPoint = p2.TransformBy(Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem.Inverse());

            return true;
        }

        /// <summary>
        /// Gets the outside diameter of the pipe size matching its nominal diameter
        /// </summary>
        public static bool GetSize(string handle, out double nominalSize)
        {
            var magicom = new MagiCOM();

            // Stays 0 when the diameter attribute is empty, and the method still returns true in
            // that case.
            nominalSize = default;
            //Size

            if (magicom.GetPartAtt(handle, "/part/Diameter", out string size) != 0)
            {
                return false;
            }

            // Sometimes the size of the pipe is undefined in air conditioning
            if (string.IsNullOrEmpty(size))
            {
                return true;
            }

            // The first space-separated token is parsed and rounded to an int, so "50 mm" gives
            // 50. Convert.ToInt32 rounds halves to even, so "12.5" gives 12. From here on, a false
            // return leaves this rounded nominal size in the out value.
            nominalSize = Convert.ToInt32(double.Parse(size.Split(' ')[0]));

            magicom.GetPartAtt(handle, "/Part/Serie/ID", out string serie);

            magicom.GetPartAttDouble("0", "count(/project/piping/pipeserie)", out double nSeries);

            // The count query yields a double, which is truncated to the number of series to scan;
            // the indices in the queries start at 0.
            int count = (int)nSeries;

            try
            {
                for (int i = 0; i < count; i++)
                {
                    //search seriesfor right one
                    magicom.GetPartAtt("0", $"/project/piping/pipeserie[{i}]/ID", out string sSerie);
                    if (sSerie != serie)
                    {
                        continue;
                    }
                    magicom.GetPartAtt("0", $"count(/project/piping/pipeserie[{i}]/size)", out string countstring);
                    // A size count or size name that does not parse as an integer throws, which
                    // ends the search through the catch below with false.
                    int nSize = int.Parse(countstring);

                    for (int j = 0; j < nSize; j++)
                    {
                        magicom.GetPartAtt("0", $"/project/piping/pipeserie[{i}]/size[{j}]/name", out string name);
                        int actualSize = int.Parse(name);

                        if (nominalSize != actualSize)
                        {
                            continue;
                        }

                        magicom.GetPartAttDouble("0", $"/project/piping/pipeserie[{i}]/size[{j}]/dout", out double outsideDiameter);

                        // The out parameter is reused: the nominal size is replaced by the outside
                        // diameter of the matching size in the part's series.
                        nominalSize = outsideDiameter;

                        return true;
                    }
                }
            }
            catch
            {
            }

            // Reached when no series and size pair matches, or when a parse failure ended the
            // search.
            return false;
        }

        /// <summary>
        /// Gets name of material
        /// </summary>
        public static bool GetMaterial(string handle, out string name)
        {
            var magicom = new MagiCOM();

            name = string.Empty;

            if (magicom.GetPartAtt(handle, "/Part/Serie/ID", out string serie) != 0)
            {
                return false;
            }

            magicom.GetPartAttDouble("0", "count(/project/piping/pipeserie)", out double nSeries);

            int count = (int)nSeries;

            // The first series whose ID equals the part's series gives the material; no match
            // returns false with an empty name.
            for (int i = 0; i < count; i++)
            {
                //search seriesfor right one
                magicom.GetPartAtt("0", $"/project/piping/pipeserie[{i}]/ID", out string sSerie);

                if (sSerie != serie)
                {
                    continue;
                }

                magicom.GetPartAtt("0", $"/Project/Piping/PipeSerie[{i}]/Material", out string material);

                name = material;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the ifc guid
        /// </summary>
        public static bool GetIfcGuid(string handle, out string ifcGuid)
        {
            var magicom = new MagiCOM();

            //Get ifc guid
            if (magicom.GetPartAtt(handle, "/part/ifcguid", out ifcGuid) != 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks that part is really pipe
        /// </summary>
        public static bool CheckPartClassName(string handle)
        {
            var magicom = new MagiCOM();

            if (magicom.GetPartAtt(handle, "/part/qpdclass/name", out string name) != 0)
            {
                return false;
            }

            // The comparison is exact and case-sensitive.
            return name == "dDuctType";
        }

        #endregion Public
    }
}
