// The half of AddUnitText that draws the label: a leader from the unit to the point the user drags to, with the product code.
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace DalneNex.Connect.AutoCAD.Brinebex
{
    public partial class AddUnitText
    {
        /// <summary>The leader starts at the middle of the unit; false when the user cancels the position.</summary>
        private bool AddProductCodeTextForUnit(SelectedObject unit, string code)
        {
            var document = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (var transaction = document.TransactionManager.StartTransaction())
            {
                var entity = (Entity)transaction.GetObject(unit.ObjectId, OpenMode.ForRead);
                var extents = entity.GeometricExtents;
                var start = extents.MinPoint + (extents.MaxPoint - extents.MinPoint) * 0.5;

                var leader = new MLeader();
                leader.SetDatabaseDefaults();
                var jig = new DirectionalLeaderJig(code, start, leader);
                if (document.Editor.Drag(jig).Status != PromptStatus.OK)
                {
                    return false;
                }

                var space = (BlockTableRecord)transaction.GetObject(document.Database.CurrentSpaceId, OpenMode.ForWrite);
                space.AppendEntity(leader);
                transaction.AddNewlyCreatedDBObject(leader, true);
                transaction.Commit();
                return true;
            }
        }
    }
}
