using System;
using System.Windows.Media.Media3D;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace BelviLix.Plugins.CAD.Utils
{
    /// <summary>Places new objects where the user picks: they move from the base point to the picked point, keeping their height.</summary>
    public static class JigglerUtils
    {
        /// <exception cref="OperationCanceledException">The user cancelled the point prompt.</exception>
        public static void Jigg(AcadHandlesList handles, Point3D basePoint, double height = 0)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var result = doc.Editor.GetPoint(new PromptPointOptions("\nSpecify insertion point"));
            if (result.Status != PromptStatus.OK)
                throw new OperationCanceledException("Insertion cancelled.");
            var move = Matrix3d.Displacement(new Vector3d(result.Value.X - basePoint.X, result.Value.Y - basePoint.Y, 0));
            using (doc.LockDocument())
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                foreach (var handle in handles)
                {
                    var id = doc.Database.GetObjectId(false, new Handle(Convert.ToInt64(handle, 16)), 0);
                    (tr.GetObject(id, OpenMode.ForWrite) as Entity)?.TransformBy(move);
                }
                tr.Commit();
            }
        }
    }
}
