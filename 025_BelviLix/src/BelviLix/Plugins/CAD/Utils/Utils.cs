using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using g = Autodesk.AutoCAD.Geometry;

namespace BelviLix.Plugins.CAD.Utils
{
	public enum MtextAlign
	{
		Left = 1, Center = 2, Right = 3,
		// Text attached at its middle and at its bottom centre, as the Connect code (031) places labels.
		MIDDLE = 4, bottomCenter = 5
	}

	public enum SelectObjectsRetVal
	{
		/// <summary>
		/// Init (-1) marks a result that has not been set yet, kept apart from OK (0).
		/// </summary>
		Init = -1, OK = 0, Cancelled = 1, Error = 2,
		// The names the Connect code (031) uses: objects selected, prompt cancelled, nothing selected.
		success = OK, cancel = Cancelled, nothingSelected = Error,
		IF_SELECTION_CHANGE = OK, IF_SELECTION_CANCEL = Cancelled, IF_SELECTION_ACCEPT = Error
	}
}
