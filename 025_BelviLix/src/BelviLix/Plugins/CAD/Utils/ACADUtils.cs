// Host (AutoCAD) version and language, as MagiComUtils reports them in the platform settings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media.Media3D;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace BelviLix.Plugins.CAD.Utils
{
    public static class ACADUtils
    {
        /// <summary>The release year of the running host, e.g. version 24.1 gives 2022; 0 for an unknown version.</summary>
        public static int GetAutoCADYear()
        {
            Version v = Application.Version;
            switch (v.Major)
            {
                case 18: return 2010 + v.Minor;
                case 19: return 2013 + v.Minor;
                case 20: return 2015 + v.Minor;
                case 21: return 2017;
                case 22: return 2018;
                case 23: return 2019 + v.Minor;
                case 24: return 2021 + v.Minor;
                case 25: return 2025 + v.Minor;
                default: return 0;
            }
        }

        /// <summary>The first fieldCount parts of the host version joined by separator, e.g. "24.1.0".</summary>
        public static string GetAutoCADVersionString(int fieldCount, char separator)
        {
            Version v = Application.Version;
            int[] parts = { v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0) };
            return string.Join(separator.ToString(), parts.Take(Math.Min(Math.Max(fieldCount, 1), 4)));
        }

        /// <summary>The two-letter language code of the host product's language, e.g. "en".</summary>
        public static string GetAutoCadLanguage()
        {
            return new CultureInfo(SystemObjects.DynamicLinker.ProductLcid).TwoLetterISOLanguageName;
        }

        /// <summary>Lets the user select objects (one when singleOnly) and returns their handles; retVal tells OK, Cancelled or Error.</summary>
        public static AcadHandlesList SelectObjects(string prompt, ref SelectObjectsRetVal retVal, bool singleOnly)
        {
            var handles = new AcadHandlesList();
            var result = Application.DocumentManager.MdiActiveDocument.Editor.GetSelection(
                new PromptSelectionOptions { MessageForAdding = prompt, SingleOnly = singleOnly, SinglePickInSpace = singleOnly });
            if (result.Status == PromptStatus.OK)
            {
                handles.AddRange(result.Value.GetObjectIds().Select(id => id.Handle.ToString()));
                retVal = SelectObjectsRetVal.OK;
            }
            else
            {
                retVal = result.Status == PromptStatus.Cancel ? SelectObjectsRetVal.Cancelled : SelectObjectsRetVal.Error;
            }
            return handles;
        }

        /// <summary>The object added to the drawing last (the highest handle in model space), or null.</summary>
        public static ObjectId GetLastObjectId()
        {
            var db = Application.DocumentManager.MdiActiveDocument.Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead);
                ObjectId last = ObjectId.Null;
                foreach (ObjectId id in space)
                {
                    if (last.IsNull || id.Handle.Value > last.Handle.Value)
                        last = id;
                }
                return last;
            }
        }

        /// <summary>Erases the object with the handle; false when it cannot be found or erased.</summary>
        public static bool DeleteObject(string handle)
        {
            try
            {
                var doc = Application.DocumentManager.MdiActiveDocument;
                using (doc.LockDocument())
                using (var tr = doc.Database.TransactionManager.StartTransaction())
                {
                    var id = XDataUtils.ObjectIdOf(doc.Database, handle);
                    tr.GetObject(id, OpenMode.ForWrite).Erase();
                    tr.Commit();
                }
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>Erases the entities that are in the drawing; false when one cannot be erased.</summary>
        public static bool DeleteEntities(List<Entity> entities)
        {
            try
            {
                var doc = Application.DocumentManager.MdiActiveDocument;
                using (doc.LockDocument())
                using (var tr = doc.Database.TransactionManager.StartTransaction())
                {
                    foreach (Entity entity in entities.Where(e => e != null && !e.ObjectId.IsNull))
                        tr.GetObject(entity.ObjectId, OpenMode.ForWrite).Erase();
                    tr.Commit();
                }
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>A point given in the current UCS, in world coordinates.</summary>
        public static Point3D TransformByUCS(Point3D point)
        {
            var p = new Point3d(point.X, point.Y, point.Z).TransformBy(Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem.Inverse());
            return new Point3D(p.X, p.Y, p.Z);
        }

        /// <summary>A direction given in the current UCS, in world coordinates.</summary>
        public static Vector3D TransformByUCS(Vector3D vector)
        {
            var v = new Vector3d(vector.X, vector.Y, vector.Z).TransformBy(Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem);
            return new Vector3D(v.X, v.Y, v.Z);
        }
    }
}
