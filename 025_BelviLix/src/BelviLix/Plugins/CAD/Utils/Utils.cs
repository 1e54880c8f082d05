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
		// Attachments the DalneNex plug-ins place their texts with.
		MIDDLE = 4, bottomCenter = 5
	}

	public enum SelectObjectsRetVal
	{
		/// <summary>
		/// Init (-1) marks a result that has not been set yet, kept apart from OK (0).
		/// </summary>
		Init = -1, OK = 0, Cancelled = 1, Error = 2,
		// The same outcomes under the names the plug-ins test them by (AutoCAD's RTNORM/RTCAN); the
		// selection loops of 031 read objects selected as a selection change, nothing selected as accept.
		None = Init, eOk = OK, RTNORM = OK, success = OK, RTCAN = Cancelled, cancel = Cancelled, nothingSelected = Error,
		IF_SELECTION_CHANGE = OK, IF_SELECTION_CANCEL = Cancelled, IF_SELECTION_ACCEPT = Error
	}
}
