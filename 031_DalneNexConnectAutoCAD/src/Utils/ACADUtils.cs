/*
 * Static helpers around AutoCAD's .NET API for the active drawing: they map the host version to a
 * release year, prompt the user for points, distances and selections, create and erase model-space
 * entities (lines, block references, MText, arrow solids), read block and viewport data, and
 * convert points, vectors and matrices between AutoCAD geometry types and WPF Media3D types. Most
 * methods fetch the active document on each call, lock it, open a transaction and hand objects out
 * as hexadecimal handle strings, which GetObjectId turns back into ObjectIds. Three static fields
 * carry state between calls: MeasureDistance hooks Editor_PointMonitor so mTrackedPoint follows
 * the cursor, and InsertDxfBlock stores the UCS that RestoreCurrentCoordinateSystem later writes
 * back. Many methods catch exceptions and return an empty string, zero or the origin instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using BelviLix.Plugins.CAD.Utils;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Color = System.Windows.Media.Color;
using Path = System.IO.Path;

#nullable disable
namespace DalneNex.Connect.AutoCAD.Utils;

/// <summary>
/// Every member is static, so the three fields below are shared by all callers in the process.
/// </summary>
public class ACADUtils
{
	/// <summary>
	/// Read by Editor_PointMonitor, which overwrites mTrackedPoint on each cursor event while this
	/// is false. MeasureDistance resets it to false before it subscribes the handler.
	/// </summary>
	private static bool mTrackPoint = false;

	/// <summary>
	/// Last raw cursor point from the point monitor. MeasureDistance applies the inverse UCS matrix
	/// to it, so it is treated as a world-coordinate point.
	/// </summary>
	private static Point3d mTrackedPoint;

	/// <summary>
	/// UCS matrix captured by InsertDxfBlock. RestoreCurrentCoordinateSystem writes it back to the
	/// editor.
	/// </summary>
	private static Matrix3d mSavedUCS;

	public static Version GetAutoCADVersion()
	{
		return Application.Version;
	}

	public static string GetAutoCADTitle()
	{
		// For example, host version 24.3 gives "AutoCAD 2024". An unknown version throws here,
		// because the exception from VersionToAutoCADYear is not caught.
		return $"AutoCAD {GetAutoCADYear()}";
	}

	public static int GetAutoCADYear()
	{
		return VersionToAutoCADYear(GetAutoCADVersion());
	}

	public static int VersionToAutoCADYear(int acadRevisionMajor, int acadRevisionMinor = 0)
	{
		// The minor number defaults to 0, so VersionToAutoCADYear(18) resolves as 18.0 and gives
		// 2010.
		return VersionToAutoCADYear(new Version(acadRevisionMajor, acadRevisionMinor));
	}

	public static int VersionToAutoCADYear(Version version)
	{
		// Matches the major number, then the minor number. Build and revision are ignored. Only
		// the listed pairs are known: 19.2 or 25.0, for example, reaches the throw at the end.
		switch (version.Major)
		{
		case 1:
			switch (version.Minor)
			{
			case 0:
				return 1982;
			case 2:
			case 3:
			case 4:
				return 1983;
			}
			// A break leaves the outer switch and falls through to the ArgumentOutOfRangeException
			// below. Every unmatched minor number ends there.
			break;
		case 2:
			switch (version.Minor)
			{
			case 0:
				return 1984;
			case 1:
				return 1985;
			case 5:
				return 1986;
			case 6:
				return 1987;
			}
			break;
		case 9:
			// Majors 9 to 14, 21 and 22 accept only minor 0. Any other minor number breaks out to
			// the throw.
			if (version.Minor != 0)
			{
				break;
			}
			return 1987;
		case 10:
			if (version.Minor != 0)
			{
				break;
			}
			return 1988;
		case 11:
			if (version.Minor != 0)
			{
				break;
			}
			return 1990;
		case 12:
			if (version.Minor != 0)
			{
				break;
			}
			return 1992;
		case 13:
			if (version.Minor != 0)
			{
				break;
			}
			return 1994;
		case 14:
			if (version.Minor != 0)
			{
				break;
			}
			return 1997;
		case 15:
			switch (version.Minor)
			{
			case 0:
				return 2000;
			// Both 15.0 and 15.1 give 2000.
			case 1:
				return 2000;
			case 2:
				return 2002;
			}
			break;
		case 16:
			switch (version.Minor)
			{
			case 0:
				return 2004;
			case 1:
				return 2005;
			case 2:
				return 2006;
			}
			break;
		case 17:
			switch (version.Minor)
			{
			case 0:
				return 2007;
			case 1:
				return 2008;
			case 2:
				return 2009;
			}
			break;
		case 18:
			switch (version.Minor)
			{
			case 0:
				return 2010;
			case 1:
				return 2011;
			case 2:
				return 2012;
			}
			break;
		case 19:
			switch (version.Minor)
			{
			case 0:
				return 2013;
			case 1:
				return 2014;
			}
			break;
		case 20:
			switch (version.Minor)
			{
			case 0:
				return 2015;
			case 1:
				return 2016;
			}
			break;
		case 21:
			if (version.Minor != 0)
			{
				break;
			}
			return 2017;
		case 22:
			if (version.Minor != 0)
			{
				break;
			}
			return 2018;
		case 23:
			switch (version.Minor)
			{
			case 0:
				return 2019;
			case 1:
				return 2020;
			}
			break;
		case 24:
			switch (version.Minor)
			{
			case 0:
				return 2021;
			case 1:
				return 2022;
			case 2:
				return 2023;
			case 3:
				return 2024;
			}
			break;
		}
		// Reached for every pair not listed above. GetAutoCADYear and GetAutoCADTitle pass it on
		// to their callers.
		throw new ArgumentOutOfRangeException("version", "Given version is unknown AutoCAD version.");
	}

	/// <summary>
	/// Prompts for a point and returns the prompt result's coordinates as a Media3D point. Unlike
	/// AcquirePoint3d, it returns the raw value and does not report whether the prompt succeeded.
	/// </summary>
	public static System.Windows.Media.Media3D.Point3D AcquirePoint(string text)
	{
		try
		{
			Document mdiActiveDocument = Application.DocumentManager.MdiActiveDocument;
			PromptPointOptions promptPointOptions = new PromptPointOptions("");
			// The leading newline starts the prompt on a fresh command-line row.
			promptPointOptions.Message = "\n" + text;
			PromptPointResult pointResult = mdiActiveDocument.Editor.GetPoint(promptPointOptions);
			return new System.Windows.Media.Media3D.Point3D(pointResult.Value.X, pointResult.Value.Y, pointResult.Value.Z);
		}
		catch (System.Exception e)
		{
			new BelviLix.Plugins.ApplicationException(e.Message);
		}
		// Reached only when an exception was caught above. The caller then gets the origin.
		return new System.Windows.Media.Media3D.Point3D(0.0, 0.0, 0.0);
	}

	/// <summary>
	/// blockHandle must name a block definition, because its ObjectId becomes the definition of the
	/// new reference. The reference goes into model space at insertPos with default scale and
	/// rotation. The method returns the new reference's handle, or an empty string when the tables
	/// cannot be opened. GetObjectId runs outside any try, so a malformed handle string throws to
	/// the caller.
	/// </summary>
	public static string InsertBlockToDrawing(Point3d insertPos, string blockHandle)
	{
		ObjectId blockObjectID = GetObjectId(blockHandle);
		Database database = Application.DocumentManager.MdiActiveDocument.Database;
		// Locks the document for writing so the database can be changed even when the call does
		// not come from a running command.
		using (Application.DocumentManager.MdiActiveDocument.LockDocument(DocumentLockMode.ProtectedAutoWrite, null, null, true))
		{
			using (Transaction transaction = database.TransactionManager.StartTransaction())
			{
				ObjectId id = database.BlockTableId;
				BlockTable blockTable = id.GetObject(OpenMode.ForRead) as BlockTable;
				if (blockTable == null)
				{
					transaction.Abort();
					return string.Empty;
				}
				id = blockTable[BlockTableRecord.ModelSpace];
				BlockTableRecord blockTableRecord = id.GetObject(OpenMode.ForWrite) as BlockTableRecord;
				if (blockTableRecord == null)
				{
					transaction.Abort();
					return string.Empty;
				}
				BlockReference entity = new BlockReference(insertPos, blockObjectID);
				blockTableRecord.AppendEntity(entity);
				// Registers the new reference with the transaction, so the commit makes it part of
				// the database.
				transaction.AddNewlyCreatedDBObject(entity, true);
				transaction.Commit();
				return entity.Handle.ToString();
			}
		}
	}

	public static double GetDistance(string text, bool callCancelCommand = true)
	{
		try
		{
			Document mdiActiveDocument = Application.DocumentManager.MdiActiveDocument;
			PromptDistanceOptions promptDistanceOptions = new PromptDistanceOptions(text + "\n");
			// Adds a hidden, enabled keyword whose global name is a carriage return.
			// MeasureDistance adds the same keyword and treats a Keyword status like OK.
			promptDistanceOptions.Keywords.Add("\r", "", "", false, true);
			PromptDoubleResult distanceResult = mdiActiveDocument.Editor.GetDistance(promptDistanceOptions);
			// By default the command is cancelled after every prompt, success included. Callers
			// that keep prompting pass false.
			if (callCancelCommand)
			{
				CancelCommand();
			}
			// The status is not checked here: the caller receives whatever value the prompt result
			// holds.
			return distanceResult.Value;
		}
		catch (System.Exception e)
		{
			new BelviLix.Plugins.ApplicationException(e.Message);
		}
		return 0.0;
	}

	/// <summary>
	/// Subscribed by MeasureDistance for the length of its two prompts. While mTrackPoint is false,
	/// each cursor move stores the raw point.
	/// </summary>
	public static void Editor_PointMonitor(object sender, PointMonitorEventArgs e)
	{
		if (!mTrackPoint)
		{
			mTrackedPoint = e.Context.RawPoint;
			mTrackPoint = false;
		}
	}

	/// <summary>
	/// Asks for a base point, then for a distance with a rubber band drawn from that point. On OK
	/// or Keyword, it writes the flattened base point to startPoint and writes to vector the offset
	/// from the base point to the last tracked cursor point, in UCS. It returns false when a prompt
	/// fails, and the ref outputs are then left unchanged.
	/// </summary>
	public static bool MeasureDistance(string text, ref System.Windows.Media.Media3D.Point3D startPoint, ref System.Windows.Media.Media3D.Vector3D vector)
	{
		Document mdiActiveDocument = Application.DocumentManager.MdiActiveDocument;
		// Set to false only when a prompt fails. It also decides whether the command is cancelled
		// at the end.
		bool gotDistance = true;
		try
		{
			mTrackPoint = false;
			// The handler must be attached before the prompts, so that mTrackedPoint follows the
			// cursor during GetDistance.
			mdiActiveDocument.Editor.PointMonitor += new PointMonitorEventHandler(Editor_PointMonitor);
			gotDistance = AcquirePoint3d(text, out Point3d acadPoint);
			if (gotDistance)
			{
				// Dropping Z keeps the base point, and therefore the rubber band, in the XY plane.
				acadPoint = new Point3d(acadPoint.X, acadPoint.Y, 0.0);
				PromptDistanceOptions pdo = new PromptDistanceOptions("");
				pdo.BasePoint = acadPoint;
				pdo.UseBasePoint = true;
				pdo.Keywords.Add("\r", "", "", false, true);
				PromptDoubleResult distanceResult = mdiActiveDocument.Editor.GetDistance(pdo);
				if (distanceResult.Status == PromptStatus.OK || distanceResult.Status == PromptStatus.Keyword)
				{
					// GetPoint returns UCS coordinates, so the tracked world point is taken into
					// UCS with the inverse UCS matrix before it is subtracted.
					Point3d trackingVector = mTrackedPoint.TransformBy(Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem.Inverse());
					bool orthoModeOn = IsOrthModeOn();
					System.Windows.Media.Media3D.Vector3D v = new System.Windows.Media.Media3D.Vector3D(trackingVector.X - acadPoint.X, trackingVector.Y - acadPoint.Y, trackingVector.Z - acadPoint.Z);
					// With ortho on, the smaller component is zeroed. Example: base (0,0,0) and
					// tracked (5,2,0) give xDistance 5 and yDistance 2, so v.Y becomes 0 and the
					// result is (5,0,0). Equal components keep both values.
					if (orthoModeOn)
					{
						double xDistance = new Vector2d(trackingVector.X - acadPoint.X, 0.0).Length;
						double yDistance = new Vector2d(0.0, trackingVector.Y - acadPoint.Y).Length;
						if (xDistance < yDistance)
						{
							v.X = 0.0;
						}
						else if (yDistance < xDistance)
						{
							v.Y = 0.0;
						}
					}
					vector = v;
					startPoint = AcadPointToDotNetPoint(acadPoint);
				}
				else
				{
					gotDistance = false;
				}
			}
		}
		catch (System.Exception e)
		{
			new BelviLix.Plugins.ApplicationException(e.Message);
		}
		// Runs on every path, because the catch falls through, so the handler never outlives this
		// call.
		mdiActiveDocument.Editor.PointMonitor -= new PointMonitorEventHandler(Editor_PointMonitor);
		if (!gotDistance)
		{
			// After a failed or cancelled prompt, any command still running is ended.
			CancelCommand();
		}
		return gotDistance;
	}

	public static double CalculateDistance(System.Windows.Media.Media3D.Point3D point1, System.Windows.Media.Media3D.Point3D point2)
	{
		// Euclidean distance. For example, (0,0,0) and (3,4,0) give 5.
		return System.Math.Sqrt(System.Math.Pow(System.Math.Abs(point1.X - point2.X), 2.0) + System.Math.Pow(System.Math.Abs(point1.Y - point2.Y), 2.0) + System.Math.Pow(System.Math.Abs(point1.Z - point2.Z), 2.0));
	}

	/// <summary>True when exactly one object was selected before the command started; its handle is given out.</summary>
	public static bool SingleObjectSelected(out string handle)
	{
		handle = null;
		// When no pick-first set exists or it holds more than one object, the out handle stays
		// null.
		if (!ObjectsSelected(out var handles) || handles.Count != 1)
			return false;
		handle = handles[0];
		return true;
	}

	/// <summary>True when objects were selected before the command started (the pick-first set); their handles are given out.</summary>
	public static bool ObjectsSelected(out List<string> handles)
	{
		handles = new List<string>();
		// SelectImplied reads the pick-first set. Its status is not OK when nothing is
		// preselected.
		PromptSelectionResult implied = Application.DocumentManager.MdiActiveDocument.Editor.SelectImplied();
		if (implied.Status != PromptStatus.OK)
			return false;
		foreach (ObjectId id in implied.Value.GetObjectIds())
			handles.Add(id.Handle.ToString());
		return handles.Count > 0;
	}

	/// <summary>
	/// Prompts for a selection and returns the handles of the selected entities. retVal becomes
	/// success for OK, cancel for Cancel, nothingSelected for Error, and success for any other
	/// status. If an exception occurs, retVal is left unchanged and the handles collected so far
	/// are returned.
	/// </summary>
	public static AcadHandlesList SelectObjects(string prompt, ref SelectObjectsRetVal retVal, bool bSingleOnly)
	{
		AcadHandlesList acadHandlesList = new AcadHandlesList();
		try
		{
			Document mdiActiveDocument = Application.DocumentManager.MdiActiveDocument;
			using (mdiActiveDocument.LockDocument(DocumentLockMode.ProtectedAutoWrite, null, null, true))
			{
				using (Transaction transaction = mdiActiveDocument.TransactionManager.StartTransaction())
				{
					try
					{
						PromptSelectionOptions promptSelectionOptions = new PromptSelectionOptions();
						promptSelectionOptions.SingleOnly = bSingleOnly;
						// Together with SingleOnly, this ends the prompt after a single pick, so
						// at most one object comes back.
						promptSelectionOptions.SinglePickInSpace = bSingleOnly;
						promptSelectionOptions.MessageForAdding = prompt;
						PromptSelectionResult selection = mdiActiveDocument.Editor.GetSelection(promptSelectionOptions);
						if (selection.Status == PromptStatus.OK)
						{
							foreach (SelectedObject item in selection.Value)
							{
								// Null items and objects that are not entities are skipped, so the
								// list can be shorter than the selection set.
								if (item != null)
								{
									Entity entity = transaction.GetObject(item.ObjectId, OpenMode.ForRead) as Entity;
									if (entity != null)
									{
										acadHandlesList.Add(entity.Handle.ToString());
									}
								}
							}
							retVal = SelectObjectsRetVal.success;
						}
						else
						{
							// For example, a None status yields success with an empty list.
							retVal = ((selection.Status == PromptStatus.Cancel) ? SelectObjectsRetVal.cancel : ((selection.Status == PromptStatus.Error) ? SelectObjectsRetVal.nothingSelected : SelectObjectsRetVal.success));
						}
					}
					catch (System.Exception e2)
					{
						transaction.Abort();
						new BelviLix.Plugins.ApplicationException(e2.Message);
					}
				}
			}
		}
		catch (System.Exception e)
		{
			new BelviLix.Plugins.ApplicationException(e.Message);
		}
		return acadHandlesList;
	}

	public static void CancelCommand()
	{
		// Two escape characters end the current command and a nested one. SendStringToExecute
		// queues them, so they run only after the calling code returns control to AutoCAD.
		Application.DocumentManager.MdiActiveDocument.SendStringToExecute("\u001B\u001B", false, false, false);
	}

	/// <summary>
	/// Takes both endpoints as UCS coordinates and stores the line in world coordinates in model
	/// space. It returns the new line's handle, or an empty string on any failure.
	/// </summary>
	public static string AddLine(System.Windows.Media.Media3D.Point3D startPoint, System.Windows.Media.Media3D.Point3D endPoint)
	{
		try
		{
			Document mdiActiveDocument = Application.DocumentManager.MdiActiveDocument;
			using (mdiActiveDocument.LockDocument(DocumentLockMode.ProtectedAutoWrite, null, null, true))
			{
				using (Transaction transaction = mdiActiveDocument.TransactionManager.StartTransaction())
				{
					try
					{
						using DocumentLock innerLock = mdiActiveDocument.LockDocument();
						BlockTable blockTable = transaction.GetObject(mdiActiveDocument.Database.BlockTableId, OpenMode.ForRead) as BlockTable;
						if (blockTable == null)
						{
							// Throwing here leads to the inner catch, which aborts the
							// transaction. The method then falls through to the empty-string
							// return.
							throw new System.Exception();
						}
						BlockTableRecord blockTableRecord = transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
						Line line = new Line(new Point3d(startPoint.X, startPoint.Y, startPoint.Z), new Point3d(endPoint.X, endPoint.Y, endPoint.Z));
						// The UCS matrix maps UCS coordinates into world coordinates, so the line
						// lands where the user sees those points.
						line.TransformBy(mdiActiveDocument.Editor.CurrentUserCoordinateSystem);
						if (blockTableRecord == null)
						{
							throw new System.Exception();
						}
						ObjectId lineId = blockTableRecord.AppendEntity(line);
						transaction.AddNewlyCreatedDBObject(line, true);
						transaction.Commit();
						return lineId.Handle.ToString();
					}
					catch (System.Exception e2)
					{
						transaction.Abort();
						new BelviLix.Plugins.ApplicationException(e2.Message);
					}
				}
			}
		}
		catch (System.Exception e)
		{
			new BelviLix.Plugins.ApplicationException(e.Message);
		}
		return "";
	}

	/// <summary>
	/// Builds a shaft cylinder and a cone head as two Solid3d objects and appends them to entities.
	/// They are not added to any database; the caller owns them. With length 10, the head is 2 long
	/// with radius 2, and the shaft is 6 long with radius about 0.67. Along a unit direction, the
	/// shaft centre is 7 from start_pt and the head centre is 10 from it.
	/// </summary>
	public static void CreateArrow(ref List<Entity> entities, System.Windows.Media.Media3D.Point3D start_pt, System.Windows.Media.Media3D.Vector3D arrow_direction, System.Windows.Media.Media3D.Vector3D arrow_normal, double length, int color, bool mirror)
	{
		double headLength = length / 5.0;
		double headRadius = headLength;
		double shaftLength = length - headLength * 2.0;
		double shaftRadius = headRadius / 3.0;
		System.Windows.Media.Media3D.Point3D arrowStart = start_pt;
		// Mirroring starts from the far end and flips the direction. With length 10, the shaft
		// centre stays at 7 and the head centre moves to 4, pointing back toward start_pt.
		if (mirror)
		{
			arrowStart += arrow_direction * length;
			arrow_direction = -arrow_direction;
		}
		else
		{
			arrowStart += arrow_direction * headLength * 2.0;
		}
		Solid3d arrowHead = new Solid3d();
		Solid3d arrowShaft = new Solid3d();
		// A top radius of 0 makes the head a cone. Both frustums are created centred on the origin
		// along their local Z axis.
		arrowHead.CreateFrustum(headLength, headRadius, headRadius, 0.0);
		arrowShaft.CreateFrustum(shaftLength, shaftRadius, shaftRadius, shaftRadius);
		arrowShaft.ColorIndex = color;
		arrowHead.ColorIndex = color;
		List<System.Windows.Media.Media3D.Point3D> pos = new List<System.Windows.Media.Media3D.Point3D>();
		List<System.Windows.Media.Media3D.Vector3D> dir = new List<System.Windows.Media.Media3D.Vector3D>();
		List<System.Windows.Media.Media3D.Vector3D> nor = new List<System.Windows.Media.Media3D.Vector3D>();
		pos.Add(MovePointByVector(arrowStart, arrow_direction * shaftLength / 2.0));
		pos.Add(MovePointByVector(arrowStart, arrow_direction * shaftLength));
		dir.Add(arrow_direction);
		dir.Add(arrow_direction);
		nor.Add(arrow_normal);
		nor.Add(arrow_normal);
		// Maps the solid's local Z axis onto the arrow direction and its local X axis onto the
		// given normal, then moves the solid's centre to the point computed above.
		Matrix3d shaftTransform = dotNetMatrixToAcadMatrix(AlignCoordinateSystem(new System.Windows.Media.Media3D.Point3D(0.0, 0.0, 0.0), new System.Windows.Media.Media3D.Vector3D(0.0, 0.0, 1.0), new System.Windows.Media.Media3D.Vector3D(1.0, 0.0, 0.0), pos[0], dir[0], nor[0]));
		arrowShaft.TransformBy(shaftTransform);
		Matrix3d headTransform = dotNetMatrixToAcadMatrix(AlignCoordinateSystem(new System.Windows.Media.Media3D.Point3D(0.0, 0.0, 0.0), new System.Windows.Media.Media3D.Vector3D(0.0, 0.0, 1.0), new System.Windows.Media.Media3D.Vector3D(1.0, 0.0, 0.0), pos[1], dir[1], nor[1]));
		arrowHead.TransformBy(headTransform);
		entities.Add(arrowShaft);
		entities.Add(arrowHead);
	}

	/// <summary>
	/// Reads a DXF file into a side database and inserts it into the active drawing as a block
	/// definition named BlockName. It returns the handle of the new block table record, or an empty
	/// string when the file is missing or the insert fails. The UCS is saved first and restored
	/// after the insert.
	/// </summary>
	public static string InsertDxfBlock(string DxfFileName, string BlockName)
	{
		mSavedUCS = Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem;
		string result = "";
		if (!File.Exists(DxfFileName))
		{
			// This early return happens after the UCS was saved but before anything could change
			// it.
			return string.Empty;
		}
		try
		{
			Database mdiActiveDocumentDB = Application.DocumentManager.MdiActiveDocument.Database;
			using Database dxfDb = new Database(false, false);
			// DxfIn writes its log to a file in the temporary directory.
			dxfDb.DxfIn(DxfFileName, Path.GetTempPath() + "\\InsertDxfBlock.log");
			ObjectId objectId = mdiActiveDocumentDB.Insert(BlockName, dxfDb, true);
			if (!objectId.IsNull && objectId.IsValid)
			{
				result = objectId.Handle.ToString();
			}
		}
		catch (System.Exception e)
		{
			new BelviLix.Plugins.ApplicationException(e.Message);
		}
		// Runs after success and after a caught failure alike. It also leaves mSavedUCS set for
		// RestoreCurrentCoordinateSystem.
		Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem = mSavedUCS;
		return result;
	}

	public static string GetSafeBlockNameFromDxfFileName(string dxf_file_name)
	{
		// Drops the directory and the .dxf extension, then replaces characters that are not valid
		// in symbol names. The false argument disallows the vertical bar. For example,
		// "parts/Valve-1.dxf" gives "Valve-1".
		return SymbolUtilityServices.RepairSymbolName(SymbolUtilityServices.GetSymbolNameFromPathName(dxf_file_name, "dxf"), false);
	}

	/// <summary>
	/// Returns the handle of the block definition with this name, or an empty string when there is
	/// none or a lookup fails.
	/// </summary>
	public static string FindBlockByName(string BlockName)
	{
		string result = string.Empty;
		Document mdiActiveDocument = Application.DocumentManager.MdiActiveDocument;
		Database database = mdiActiveDocument.Database;
		using (mdiActiveDocument.LockDocument(DocumentLockMode.ProtectedAutoWrite, null, null, true))
		{
			using Transaction transaction = database.TransactionManager.StartTransaction();
			try
			{
				// The trailing arguments skip erased objects and open the object even when it is
				// on a locked layer.
				BlockTable blockTable = transaction.GetObject(database.BlockTableId, OpenMode.ForRead, false, true) as BlockTable;
				if (blockTable != null && blockTable.Has(BlockName))
				{
					BlockTableRecord blockTableRecord = transaction.GetObject(blockTable[BlockName], OpenMode.ForRead, false, true) as BlockTableRecord;
					if (blockTableRecord != null)
					{
						result = blockTableRecord.Handle.ToString();
					}
				}
			}
			catch (System.Exception e)
			{
				new BelviLix.Plugins.ApplicationException(e.Message);
			}
			finally
			{
				// Nothing is changed, so the transaction is always aborted, including after
				// success.
				transaction.Abort();
			}
		}
		return result;
	}

	/// <summary>
	/// Measures a block definition by building a temporary reference at the origin. The reference
	/// is never added to the drawing. The extents come back in the definition's own coordinates at
	/// scale 1. The method returns false when the block is missing or has no bounds, and ext_min
	/// and ext_max are then left unchanged.
	/// </summary>
	public static bool GetBlockExtentsBlockByName(string BlockName, ref System.Windows.Media.Media3D.Point3D ext_min, ref System.Windows.Media.Media3D.Point3D ext_max)
	{
		bool result = false;
		Document mdiActiveDocument = Application.DocumentManager.MdiActiveDocument;
		Database database = mdiActiveDocument.Database;
		using (mdiActiveDocument.LockDocument(DocumentLockMode.ProtectedAutoWrite, null, null, true))
		{
			using Transaction transaction = database.TransactionManager.StartTransaction();
			try
			{
				BlockTable blockTable = transaction.GetObject(database.BlockTableId, OpenMode.ForRead, false, true) as BlockTable;
				if (blockTable != null && blockTable.Has(BlockName))
				{
					BlockTableRecord blockTableRecord = transaction.GetObject(blockTable[BlockName], OpenMode.ForRead, false, true) as BlockTableRecord;
					if (blockTableRecord != null)
					{
						BlockReference blockReference = new BlockReference(default(Point3d), blockTableRecord.Id);
						if (blockReference.Bounds.HasValue)
						{
							Extents3d geometricExtents = blockReference.GeometricExtents;
							ext_min = new System.Windows.Media.Media3D.Point3D(geometricExtents.MinPoint.X, geometricExtents.MinPoint.Y, geometricExtents.MinPoint.Z);
							ext_max = new System.Windows.Media.Media3D.Point3D(geometricExtents.MaxPoint.X, geometricExtents.MaxPoint.Y, geometricExtents.MaxPoint.Z);
							result = true;
						}
						// The temporary reference is not database-resident, so it is disposed by
						// hand.
						blockReference.Dispose();
					}
				}
			}
			catch (System.Exception e)
			{
				new BelviLix.Plugins.ApplicationException(e.Message);
			}
			finally
			{
				transaction.Abort();
			}
		}
		return result;
	}

	/// <summary>
	/// Returns the name of the definition that a block reference points to, or an empty string when
	/// the handle names some other object or the lookup fails.
	/// </summary>
	public static string GetBlockNameByBlockReferenceHandle(string block_reference_handle)
	{
		string result = string.Empty;
		Document mdiActiveDocument = Application.DocumentManager.MdiActiveDocument;
		using (mdiActiveDocument.LockDocument(DocumentLockMode.ProtectedAutoWrite, null, null, true))
		{
			using Transaction transaction = mdiActiveDocument.TransactionManager.StartTransaction();
			try
			{
				ObjectId objectId = GetObjectId(block_reference_handle);
				BlockReference blockReference = mdiActiveDocument.TransactionManager.GetObject(objectId, OpenMode.ForRead) as BlockReference;
				if (blockReference != null)
				{
					result = blockReference.Name;
				}
			}
			catch (System.Exception e)
			{
				new BelviLix.Plugins.ApplicationException(e.Message);
			}
			finally
			{
				transaction.Abort();
			}
		}
		return result;
	}

	/// <summary>
	/// Wraps the recursive overload in its own transaction and commits it.
	/// </summary>
	public static void ExplodeBlock(Database db, ObjectId id, bool erase)
	{
		using Transaction transaction = db.TransactionManager.StartTransaction();
		ExplodeBlock(transaction, db, id, erase);
		transaction.Commit();
	}

	/// <summary>
	/// Explodes a block reference into its owner space, then recursively explodes every nested
	/// block reference that the explosion creates. With erase set, the original reference and each
	/// intermediate one are erased, so only plain entities remain. Ids that are not block
	/// references are ignored.
	/// </summary>
	public static void ExplodeBlock(Transaction tr, Database db, ObjectId id, bool erase)
	{
		BlockReference blockReference = tr.GetObject(id, OpenMode.ForRead) as BlockReference;
		if (blockReference == null)
		{
			return;
		}
		ObjectIdCollection toExplode = new ObjectIdCollection();
		// Collects the ids of block references appended to the database while the explosion runs.
		ObjectEventHandler appendedHandler = delegate(object s, ObjectEventArgs e)
		{
			if (e.DBObject is BlockReference)
			{
				toExplode.Add(e.DBObject.ObjectId);
			}
		};
		db.ObjectAppended += appendedHandler;
		blockReference.ExplodeToOwnerSpace();
		// Unhooked before the recursion, so each nested call gathers only its own new references
		// in its own list.
		db.ObjectAppended -= appendedHandler;
		foreach (ObjectId item in toExplode)
		{
			ExplodeBlock(tr, db, item, erase);
		}
		toExplode.Clear();
		if (erase)
		{
			// Erasing needs write access, so the reference opened for reading is upgraded first
			// and downgraded afterwards.
			blockReference.UpgradeOpen();
			blockReference.Erase();
			blockReference.DowngradeOpen();
		}
	}

	/// <summary>
	/// Erases the entity named by the handle. A malformed handle, a missing object or an object
	/// that is not an entity fails the cast or the lookup, and the exception is caught.
	/// </summary>
	public static void RemoveObject(string handle)
	{
		try
		{
			ObjectId objectId = GetObjectId(handle);
			Document mdiActiveDocument = Application.DocumentManager.MdiActiveDocument;
			using (mdiActiveDocument.LockDocument(DocumentLockMode.ProtectedAutoWrite, null, null, true))
			{
				using Transaction transaction = mdiActiveDocument.TransactionManager.StartTransaction();
				try
				{
					using DocumentLock innerLock = mdiActiveDocument.LockDocument();
					Entity entity = (Entity)transaction.GetObject(objectId, OpenMode.ForWrite);
					entity.Erase();
					transaction.Commit();
				}
				catch (System.Exception e2)
				{
					transaction.Abort();
					new BelviLix.Plugins.ApplicationException(e2.Message);
				}
			}
		}
		catch (System.Exception e)
		{
			new BelviLix.Plugins.ApplicationException(e.Message);
		}
	}

	public static ObjectId GetObjectId(string handleStr)
	{
		Document mdiActiveDocument = Application.DocumentManager.MdiActiveDocument;
		// Parses the handle as base 16, so "2A3" gives 675. This line is outside the try, so a
		// malformed string throws FormatException to the caller.
		long value = System.Convert.ToInt64(handleStr, 16);
		Handle handle = new Handle(value);
		try
		{
			// The false argument asks for an existing id only. A failed lookup returns the null
			// ObjectId instead of throwing.
			return mdiActiveDocument.Database.GetObjectId(false, handle, 0);
		}
		catch (System.Exception)
		{
			return default(ObjectId);
		}
	}

	public static bool IsOrthModeOn()
	{
		// ORTHOMODE is 1 when ortho is on and 0 when it is off.
		return System.Convert.ToInt32(Application.GetSystemVariable("ORTHOMODE")) > 0;
	}

	public static short GetACADColorIndexFromRGB(Color rgb_color)
	{
		// Alpha is dropped, and the ColorIndex that AutoCAD reports for this RGB value is
		// returned.
		return Autodesk.AutoCAD.Colors.Color.FromColor(System.Drawing.Color.FromArgb(rgb_color.R, rgb_color.G, rgb_color.B)).ColorIndex;
	}

	public static Color GetRGBFromACADColorIndex(short color_index)
	{
		// Looks up the RGB value of the index in AutoCAD's colour palette.
		Autodesk.AutoCAD.Colors.Color acadColor = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByAci, color_index);
		return Color.FromRgb(acadColor.Red, acadColor.Green, acadColor.Blue);
	}

	/// <summary>
	/// Fills the ref parameters from the active tiled viewport record: its size in drawing units,
	/// its target, its view direction and its twist. Exceptions are not caught here. When it
	/// returns, the result is always true.
	/// </summary>
	public static bool GetActiveViewPortInfo(ref double height, ref double width, ref Point3d target, ref Vector3d viewDir, ref double viewTwist, bool getViewCenter)
	{
		// Writes the on-screen view into the viewport table first, so that the *Active record
		// reflects the current view.
		Application.DocumentManager.MdiActiveDocument.Editor.UpdateTiledViewportsInDatabase();
		Database workingDatabase = HostApplicationServices.WorkingDatabase;
		Document mdiActiveDocument = Application.DocumentManager.MdiActiveDocument;
		using (mdiActiveDocument.LockDocument(DocumentLockMode.ProtectedAutoWrite, null, null, true))
		{
			using Transaction transaction = workingDatabase.TransactionManager.StartTransaction();
			ViewportTable viewportTable = (ViewportTable)transaction.GetObject(workingDatabase.ViewportTableId, OpenMode.ForRead);
			ViewportTableRecord viewportTableRecord = (ViewportTableRecord)transaction.GetObject(viewportTable["*Active"], OpenMode.ForRead);
			height = viewportTableRecord.Height;
			width = viewportTableRecord.Width;
			target = viewportTableRecord.Target;
			viewDir = viewportTableRecord.ViewDirection;
			viewTwist = viewportTableRecord.ViewTwist;
			transaction.Abort();
		}
		return true;
	}

	public static System.Windows.Media.Media3D.Point3D TransformPointToWCS(System.Windows.Media.Media3D.Point3D pointToTransform)
	{
		Point3d acadPoint = dotNetPointToAcadPoint(pointToTransform);
		Matrix3d editorCS = Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem;
		CoordinateSystem3d coordinateSystem3d = editorCS.CoordinateSystem3d;
		// Aligning the world axes to the UCS frame gives the matrix that maps UCS coordinates to
		// world coordinates. For example, with an unrotated UCS whose origin is (10,0,0), the
		// point (1,2,0) becomes (11,2,0).
		Matrix3d ucsToWcs = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, coordinateSystem3d.Origin, coordinateSystem3d.Xaxis, coordinateSystem3d.Yaxis, coordinateSystem3d.Zaxis);
		return AcadPointToDotNetPoint(acadPoint.TransformBy(ucsToWcs));
	}

	public static Point3d TransformPointToWCS(Point3d pointToTransform)
	{
		Matrix3d editorCS = Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem;
		CoordinateSystem3d coordinateSystem3d = editorCS.CoordinateSystem3d;
		Matrix3d ucsToWcs = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, coordinateSystem3d.Origin, coordinateSystem3d.Xaxis, coordinateSystem3d.Yaxis, coordinateSystem3d.Zaxis);
		return pointToTransform.TransformBy(ucsToWcs);
	}

	/// <summary>
	/// Vectors ignore the translation part, so only the UCS axes rotate the vector.
	/// </summary>
	public static System.Windows.Media.Media3D.Vector3D TransformVectorToWCS(System.Windows.Media.Media3D.Vector3D vectorToTransForm)
	{
		Vector3d acadVector = dotNetVectorToAcadVector(vectorToTransForm);
		Matrix3d editorCS = Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem;
		CoordinateSystem3d coordinateSystem3d = editorCS.CoordinateSystem3d;
		Matrix3d ucsToWcs = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, coordinateSystem3d.Origin, coordinateSystem3d.Xaxis, coordinateSystem3d.Yaxis, coordinateSystem3d.Zaxis);
		return AcadVectorToDotNetVector(acadVector.TransformBy(ucsToWcs));
	}

	public static System.Windows.Media.Media3D.Vector3D TransformByUCS(System.Windows.Media.Media3D.Vector3D vector)
	{
		Vector3d acadVector = dotNetVectorToAcadVector(vector);
		// Applies the UCS matrix itself, which maps UCS into world coordinates, the same mapping
		// that TransformVectorToWCS uses.
		acadVector = acadVector.TransformBy(Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem);
		return AcadVectorToDotNetVector(acadVector);
	}

	public static System.Windows.Media.Media3D.Point3D TransformByUCSNoInverse(System.Windows.Media.Media3D.Point3D point)
	{
		Point3d acadPoint = dotNetPointToAcadPoint(point);
		// Applies the UCS matrix without inversion, taking a UCS point into world coordinates.
		acadPoint = acadPoint.TransformBy(Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem);
		return AcadPointToDotNetPoint(acadPoint);
	}

	/// <summary>
	/// Writes the UCS saved by InsertDxfBlock back to the editor.
	/// </summary>
	public static void RestoreCurrentCoordinateSystem()
	{
		CoordinateSystem3d coordinateSystem = mSavedUCS.CoordinateSystem3d;
		Vector3d xaxis = coordinateSystem.Xaxis;
		coordinateSystem = mSavedUCS.CoordinateSystem3d;
		// The write is skipped only when the saved matrix's X axis equals both its Y and Z axes,
		// which no real UCS frame has.
		if (xaxis.Equals(coordinateSystem.Yaxis))
		{
			coordinateSystem = mSavedUCS.CoordinateSystem3d;
			Vector3d xaxis2 = coordinateSystem.Xaxis;
			coordinateSystem = mSavedUCS.CoordinateSystem3d;
			if (xaxis2.Equals(coordinateSystem.Zaxis))
			{
				return;
			}
		}
		Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem = mSavedUCS;
	}

	public static System.Windows.Media.Media3D.Point3D TransformByUCS(System.Windows.Media.Media3D.Point3D point)
	{
		Point3d acadPoint = dotNetPointToAcadPoint(point);
		// Unlike the vector overload of the same name, this one applies the inverse matrix,
		// mapping world coordinates into UCS.
		acadPoint = acadPoint.TransformBy(Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem.Inverse());
		return AcadPointToDotNetPoint(acadPoint);
	}

	public static System.Windows.Media.Media3D.Point3D AcadPointToDotNetPoint(Point3d acadPoint)
	{
		return new System.Windows.Media.Media3D.Point3D(acadPoint.X, acadPoint.Y, acadPoint.Z);
	}

	public static Point3d dotNetPointToAcadPoint(System.Windows.Media.Media3D.Point3D dotNetPoint)
	{
		return new Point3d(dotNetPoint.X, dotNetPoint.Y, dotNetPoint.Z);
	}

	public static System.Windows.Media.Media3D.Vector3D AcadVectorToDotNetVector(Vector3d acadVector)
	{
		return new System.Windows.Media.Media3D.Vector3D(acadVector.X, acadVector.Y, acadVector.Z);
	}

	public static Vector3d dotNetVectorToAcadVector(System.Windows.Media.Media3D.Vector3D dotNetVector)
	{
		return new Vector3d(dotNetVector.X, dotNetVector.Y, dotNetVector.Z);
	}

	public static Matrix3d dotNetMatrixToAcadMatrix(System.Windows.Media.Media3D.Matrix3D m)
	{
		// Media3D matrices keep the translation in the bottom row (OffsetX/Y/Z), while AutoCAD
		// matrices keep it in the last column. The values are therefore passed transposed, in
		// row-major order. For example, OffsetX 5 lands at element (0,3).
		return new Matrix3d(new double[16]
		{
			m.M11, m.M21, m.M31, m.OffsetX, m.M12, m.M22, m.M32, m.OffsetY, m.M13, m.M23,
			m.M33, m.OffsetZ, m.M14, m.M24, m.M34, m.M44
		});
	}

	public static System.Windows.Media.Media3D.Matrix3D AcadMatrixToDotNetMatrix(Matrix3d m)
	{
		// The inverse of dotNetMatrixToAcadMatrix: the elements are read column by column, so the
		// translation returns to OffsetX/Y/Z.
		return new System.Windows.Media.Media3D.Matrix3D(m.get_ElementAt(0, 0), m.get_ElementAt(1, 0), m.get_ElementAt(2, 0), m.get_ElementAt(3, 0), m.get_ElementAt(0, 1), m.get_ElementAt(1, 1), m.get_ElementAt(2, 1), m.get_ElementAt(3, 1), m.get_ElementAt(0, 2), m.get_ElementAt(1, 2), m.get_ElementAt(2, 2), m.get_ElementAt(3, 2), m.get_ElementAt(0, 3), m.get_ElementAt(1, 3), m.get_ElementAt(2, 3), m.get_ElementAt(3, 3));
	}

	/// <summary>
	/// Rotates the XY part of rotateByAngle by the angle between the XY projections of angleFrom
	/// and angleTo, and keeps Z. For example, from (1,0) to (0,1) is π/2, so (2,0,5) becomes
	/// (0,2,5).
	/// </summary>
	public static System.Windows.Media.Media3D.Point3D RotateVectorByAngle(System.Windows.Media.Media3D.Vector3D angleFrom, System.Windows.Media.Media3D.Vector3D angleTo, System.Windows.Media.Media3D.Point3D rotateByAngle)
	{
		Vector2d fromVector = new Vector2d(angleFrom.X, angleFrom.Y);
		Vector2d other = new Vector2d(angleTo.X, angleTo.Y);
		Vector2d rotated = new Vector2d(rotateByAngle.X, rotateByAngle.Y);
		double angle = fromVector.GetAngleTo(other);
		rotated = rotated.RotateBy(angle);
		rotateByAngle.X = rotated.X;
		rotateByAngle.Y = rotated.Y;
		return rotateByAngle;
	}

	public static System.Windows.Media.Media3D.Vector3D GetDistanceFromLineVector(System.Windows.Media.Media3D.Point3D point, System.Windows.Media.Media3D.Point3D surfacePoint1, System.Windows.Media.Media3D.Point3D surfacePoint2)
	{
		System.Windows.Media.Media3D.Vector3D vector3D = new System.Windows.Media.Media3D.Vector3D(point.X - surfacePoint1.X, point.Y - surfacePoint1.Y, point.Z - surfacePoint1.Z);
		System.Windows.Media.Media3D.Vector3D vector = new System.Windows.Media.Media3D.Vector3D(surfacePoint2.X - surfacePoint1.X, surfacePoint2.Y - surfacePoint1.Y, surfacePoint2.Z - surfacePoint1.Z);
		double length = System.Windows.Media.Media3D.Vector3D.DotProduct(vector3D, vector);
		// Subtracts the projection onto the line, leaving the perpendicular vector from the line
		// to the point. For example, p1 (0,0,0), p2 (2,0,0) and point (1,3,0) give a dot product
		// of 2 and LengthSquared 4, so the result is (1,3,0) − 0.5·(2,0,0) = (0,3,0). Coincident
		// p1 and p2 make LengthSquared zero, so the result becomes NaN.
		return vector3D - length / vector.LengthSquared * vector;
	}

	/// <summary>
	/// Rotates counter-clockwise in the XY plane by an angle in radians. Z is left as it was.
	/// </summary>
	public static System.Windows.Media.Media3D.Vector3D RotateVector(System.Windows.Media.Media3D.Vector3D vector, double angle)
	{
		Vector2d source = new Vector2d(vector.X, vector.Y);
		Vector2d rotated = source.RotateBy(angle);
		vector.X = rotated.X;
		vector.Y = rotated.Y;
		return vector;
	}

	public static System.Windows.Media.Media3D.Vector3D RotateVector(System.Windows.Media.Media3D.Vector3D vector, double angle, System.Windows.Media.Media3D.Vector3D axis)
	{
		Vector3d source = new Vector3d(vector.X, vector.Y, vector.Z);
		Vector3d rotationAxis = new Vector3d(axis.X, axis.Y, axis.Z);
		// Right-hand rotation, in radians, about an axis through the origin.
		Vector3d rotated = source.RotateBy(angle, rotationAxis);
		vector.X = rotated.X;
		vector.Y = rotated.Y;
		vector.Z = rotated.Z;
		return vector;
	}

	public static double GetAngle(System.Windows.Media.Media3D.Vector3D vector1, System.Windows.Media.Media3D.Vector3D vector2)
	{
		Vector3d first = new Vector3d(vector1.X, vector1.Y, vector1.Z);
		Vector3d other = new Vector3d(vector2.X, vector2.Y, vector2.Z);
		// The unsigned angle between the vectors, in radians, from 0 to π.
		return first.GetAngleTo(other);
	}

	public static System.Windows.Media.Media3D.Point3D MovePointByVector(System.Windows.Media.Media3D.Point3D position, System.Windows.Media.Media3D.Vector3D moveByVector)
	{
		// Identity with the translation in the last column, so the result is position plus the
		// vector. For example, (1,1,1) moved by (2,0,0) gives (3,1,1).
		double[] matrix_data = new double[16]
		{
			1.0, 0.0, 0.0, moveByVector.X, 0.0, 1.0, 0.0, moveByVector.Y, 0.0, 0.0,
			1.0, moveByVector.Z, 0.0, 0.0, 0.0, 1.0
		};
		Matrix3d transform = new Matrix3d(matrix_data);
		Point3d movedPoint = new Point3d(position.X, position.Y, position.Z);
		movedPoint = movedPoint.TransformBy(transform);
		return new System.Windows.Media.Media3D.Point3D(movedPoint.X, movedPoint.Y, movedPoint.Z);
	}

	/// <summary>
	/// Each frame has its origin, X = dir, Z = nor and Y = nor × dir. The result maps frame 0 onto
	/// frame 1, in Media3D layout.
	/// </summary>
	public static System.Windows.Media.Media3D.Matrix3D AlignCoordinateSystem(System.Windows.Media.Media3D.Point3D p0, System.Windows.Media.Media3D.Vector3D dir0, System.Windows.Media.Media3D.Vector3D nor0, System.Windows.Media.Media3D.Point3D p1, System.Windows.Media.Media3D.Vector3D dir1, System.Windows.Media.Media3D.Vector3D nor1)
	{
		Vector3d fromDirection = new Vector3d(dir0.X, dir0.Y, dir0.Z);
		Vector3d fromNormal = new Vector3d(nor0.X, nor0.Y, nor0.Z);
		Vector3d toDirection = new Vector3d(dir1.X, dir1.Y, dir1.Z);
		Vector3d toNormal = new Vector3d(nor1.X, nor1.Y, nor1.Z);
		Matrix3d matrix = Matrix3d.AlignCoordinateSystem(new Point3d(p0.X, p0.Y, p0.Z), fromDirection, fromNormal.CrossProduct(fromDirection), fromNormal, new Point3d(p1.X, p1.Y, p1.Z), toDirection, toNormal.CrossProduct(toDirection), toNormal);
		return AcadMatrixToDotNetMatrix(matrix);
	}

	public static System.Windows.Media.Media3D.Matrix3D GetTransformationMatrix(System.Windows.Media.Media3D.Point3D pos, System.Windows.Media.Media3D.Vector3D dir, System.Windows.Media.Media3D.Vector3D nor)
	{
		Point3d origin = dotNetPointToAcadPoint(pos);
		Vector3d xAxis = dotNetVectorToAcadVector(dir);
		Vector3d zAxis = dotNetVectorToAcadVector(nor);
		// Y completes the frame from Z and X. With dir (1,0,0) and nor (0,0,1), Y is (0,1,0) and
		// the matrix is a pure translation to pos.
		Vector3d yAxis = zAxis.CrossProduct(xAxis);
		Matrix3d matrix = Matrix3d.AlignCoordinateSystem(default(Point3d), new Vector3d(1.0, 0.0, 0.0), new Vector3d(0.0, 1.0, 0.0), new Vector3d(0.0, 0.0, 1.0), origin, xAxis, yAxis, zAxis);
		return AcadMatrixToDotNetMatrix(matrix);
	}

	public static System.Windows.Media.Media3D.Vector3D GetViewPortViewDirection()
	{
		Document mdiActiveDocument = Application.DocumentManager.MdiActiveDocument;
		ViewTableRecord currentView = mdiActiveDocument.Editor.GetCurrentView();
		string name = mdiActiveDocument.Editor.GetCurrentView().Name;
		// Returns the current view's direction scaled to unit length.
		return AcadVectorToDotNetVector(currentView.ViewDirection.GetNormal());
	}

	/// <summary>
	/// Creates an MText in model space on layerName, creating the layer if it is missing. It uses
	/// styleName, creating that style with the isocp font if it is missing. It returns the new
	/// ObjectId boxed as object, or ObjectId.Null when the block table cannot be opened. The
	/// current layer is switched only for the duration of the call. The current text style stays
	/// set to styleName afterwards.
	/// </summary>
	public static object CreateMultilineText(string text, System.Windows.Media.Media3D.Point3D point, System.Windows.Media.Media3D.Vector3D dir, double width, string layerName, string styleName, double defaultTextHeight)
	{
		ObjectId result;
		Point3d location = new Point3d(point.X, point.Y, point.Z);
		Vector3d direction = dotNetVectorToAcadVector(dir);
		Document mdiActiveDocument = Application.DocumentManager.MdiActiveDocument;
		Database database = mdiActiveDocument.Database;
		// The current layer is remembered so it can be put back before the commit.
		ObjectId clayer = database.Clayer;
		using (mdiActiveDocument.LockDocument(DocumentLockMode.ProtectedAutoWrite, null, null, true))
		{
			using Transaction transaction = database.TransactionManager.StartTransaction();
			database.Clayer = GetLayer(transaction, database, layerName);
			TextStyleTableRecord textStyleTableRecord = null;
			// The table is opened for writing so that a missing style can be added to it.
			TextStyleTable textStyleTable = (TextStyleTable)transaction.GetObject(database.TextStyleTableId, OpenMode.ForWrite);
			if (textStyleTable.Has(styleName))
			{
				textStyleTableRecord = (TextStyleTableRecord)transaction.GetObject(textStyleTable[styleName], OpenMode.ForRead);
			}
			if (textStyleTableRecord == null)
			{
				textStyleTableRecord = new TextStyleTableRecord();
				textStyleTableRecord.Name = styleName;
				textStyleTableRecord.Font = new Autodesk.AutoCAD.GraphicsInterface.FontDescriptor("isocp", false, false, 0, 0);
				textStyleTableRecord.PriorSize = 125.0;
				textStyleTable.Add(textStyleTableRecord);
				transaction.AddNewlyCreatedDBObject(textStyleTableRecord, true);
			}
			database.Textstyle = textStyleTableRecord.Id;
			BlockTable blockTable = transaction.GetObject(database.BlockTableId, OpenMode.ForRead) as BlockTable;
			if (blockTable == null)
			{
				transaction.Abort();
				return ObjectId.Null;
			}
			BlockTableRecord blockTableRecord = transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
			MText mText = new MText();
			mText.SetDatabaseDefaults();
			mText.Location = location;
			mText.Direction = direction;
			mText.Width = width;
			mText.Contents = text;
			mText.TextStyleId = textStyleTableRecord.Id;
			mText.ShowBorders = true;
			mText.SetLayerId(database.Clayer, true);
			blockTableRecord?.AppendEntity(mText);
			transaction.AddNewlyCreatedDBObject(mText, true);
			result = mText.Id;
			// The current layer is restored. The text keeps the layer it was given at the
			// SetLayerId call above.
			database.Clayer = clayer;
			transaction.Commit();
		}
		return result;
	}

	/// <summary>
	/// Returns the id of the named layer, adding it with colour index 3 when it is absent. When the
	/// layer table cannot be read, the current layer is returned instead.
	/// </summary>
	public static ObjectId GetLayer(Transaction trans, Database db, string layerName)
	{
		LayerTable layerTable = trans.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
		if (layerTable != null && !layerTable.Has(layerName))
		{
			using LayerTableRecord layerTableRecord = new LayerTableRecord();
			layerTableRecord.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByAci, 3);
			layerTableRecord.Name = layerName;
			// Opening the already open table for writing within the same transaction upgrades it,
			// so that Add can succeed.
			trans.GetObject(db.LayerTableId, OpenMode.ForWrite);
			layerTable.Add(layerTableRecord);
			trans.AddNewlyCreatedDBObject(layerTableRecord, true);
		}
		if (layerTable != null && layerTable.Has(layerName))
		{
			return layerTable[layerName];
		}
		return db.Clayer;
	}

	/// <summary>
	/// Returns the last id in model-space order, or the null id when model space is empty. It is
	/// paired with GetInstalledObjectHandles to find entities created afterwards.
	/// </summary>
	public static ObjectId GetLastObjectId()
	{
		ObjectId result = default(ObjectId);
		Database database = Application.DocumentManager.MdiActiveDocument.Database;
		using (Transaction transaction = database.TransactionManager.StartTransaction())
		{
			BlockTable blockTable = transaction.GetObject(database.BlockTableId, OpenMode.ForRead) as BlockTable;
			if (blockTable == null)
			{
				return result;
			}
			BlockTableRecord blockTableRecord = transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
			if (blockTableRecord == null)
			{
				return result;
			}
			BlockTableRecordEnumerator enumerator = blockTableRecord.GetEnumerator();
			while (enumerator.MoveNext())
			{
				result = enumerator.Current;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns handles of model-space objects that come after lastObjectId in iteration order. If
	/// lastObjectId is never met, for example the null id from an empty drawing, the list stays
	/// empty.
	/// </summary>
	public static List<string> GetInstalledObjectHandles(ObjectId lastObjectId)
	{
		List<string> list = new List<string>();
		Document mdiActiveDocument = Application.DocumentManager.MdiActiveDocument;
		Database database = mdiActiveDocument.Database;
		using Transaction transaction = mdiActiveDocument.TransactionManager.StartTransaction();
		BlockTable blockTable = transaction.GetObject(database.BlockTableId, OpenMode.ForRead) as BlockTable;
		if (blockTable == null)
		{
			return list;
		}
		BlockTableRecord blockTableRecord = transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
		if (blockTableRecord == null)
		{
			return list;
		}
		BlockTableRecordEnumerator enumerator = blockTableRecord.GetEnumerator();
		bool lastObjectFound = false;
		while (enumerator.MoveNext())
		{
			ObjectId current = enumerator.Current;
			if (lastObjectFound)
			{
				list.Add(current.Handle.ToString());
				continue;
			}
			if (current == lastObjectId)
			{
				lastObjectFound = true;
			}
		}
		return list;
	}

	public static List<string> GetAllObjectHandles()
	{
		List<string> list = new List<string>();
		Database database = Application.DocumentManager.MdiActiveDocument.Database;
		try
		{
			using Transaction transaction = database.TransactionManager.StartTransaction();
			BlockTable blockTable = transaction.GetObject(database.BlockTableId, OpenMode.ForRead) as BlockTable;
			if (blockTable == null)
			{
				return list;
			}
			// "*MODEL_SPACE" names the same record as BlockTableRecord.ModelSpace.
			ObjectId modelSpaceId = blockTable["*MODEL_SPACE"];
			BlockTableRecord blockTableRecord = transaction.GetObject(modelSpaceId, OpenMode.ForRead) as BlockTableRecord;
			if (blockTableRecord == null)
			{
				return list;
			}
			BlockTableRecordEnumerator enumerator = blockTableRecord.GetEnumerator();
			while (enumerator.MoveNext())
			{
				list.Add(enumerator.Current.Handle.ToString());
			}
		}
		catch (System.Exception ex)
		{
			// The exception is written to the console and then rethrown unchanged.
			System.Console.WriteLine(ex);
			throw;
		}
		return list;
	}

	/// <summary>
	/// Returns true with the picked point only for OK status. On cancel, any other status or an
	/// exception, it returns false with the default point.
	/// </summary>
	private static bool AcquirePoint3d(string text, out Point3d point)
	{
		try
		{
			Document mdiActiveDocument = Application.DocumentManager.MdiActiveDocument;
			PromptPointOptions promptPointOptions = new PromptPointOptions("");
			promptPointOptions.Message = "\n" + text;
			PromptPointResult promptPointResult = mdiActiveDocument.Editor.GetPoint(promptPointOptions);
			if (promptPointResult.Status == PromptStatus.OK)
			{
				point = promptPointResult.Value;
				return true;
			}
		}
		catch (System.Exception e)
		{
			new BelviLix.Plugins.ApplicationException(e.Message);
		}
		point = default(Point3d);
		return false;
	}

	public static double ToRadians(double degrees)
	{
		// For example, 180 degrees gives π.
		return degrees * Math.PI / 180.0;
	}

	/// <summary>True when the handle names an MText object of the active drawing.</summary>
	public static bool IsMTEXTObject(string handle)
	{
		Document mdiActiveDocument = Application.DocumentManager.MdiActiveDocument;
		using Transaction transaction = mdiActiveDocument.Database.TransactionManager.StartTransaction();
		// Uses the same base-16 parsing as GetObjectId, but nothing here is caught, so any
		// exception from parsing or lookup reaches the caller.
		ObjectId id = mdiActiveDocument.Database.GetObjectId(false, new Handle(Convert.ToInt64(handle, 16)), 0);
		return transaction.GetObject(id, OpenMode.ForRead) is MText;
	}

	/// <summary>
	/// As the seven-argument form; the text then gets the given height, its colour as a 24-bit RGB
	/// value and the attachment point of the alignment.
	/// </summary>
	public static object CreateMultilineText(string text, System.Windows.Media.Media3D.Point3D point, System.Windows.Media.Media3D.Vector3D dir, double width, string layerName, string styleName, double defaultTextHeight, int rgbColor, MtextAlign align)
	{
		// The text is created first with the seven-argument form, then reopened in a second
		// transaction for the extra properties. A null id skips that step and is returned as it
		// is.
		object result = CreateMultilineText(text, point, dir, width, layerName, styleName, defaultTextHeight);
		if (result is ObjectId id && !id.IsNull)
		{
			Document mdiActiveDocument = Application.DocumentManager.MdiActiveDocument;
			using (mdiActiveDocument.LockDocument(DocumentLockMode.ProtectedAutoWrite, null, null, true))
			{
				using Transaction transaction = mdiActiveDocument.Database.TransactionManager.StartTransaction();
				MText mText = (MText)transaction.GetObject(id, OpenMode.ForWrite);
				mText.TextHeight = defaultTextHeight;
				// The RGB value is split into bytes. For example, 0xFF8000 gives red 255, green
				// 128 and blue 0.
				mText.Color = Autodesk.AutoCAD.Colors.Color.FromRgb((byte)((rgbColor >> 16) & 255), (byte)((rgbColor >> 8) & 255), (byte)(rgbColor & 255));
				// Any alignment value not listed maps to TopCenter.
				mText.Attachment = align switch
				{
					MtextAlign.Left => AttachmentPoint.TopLeft,
					MtextAlign.Right => AttachmentPoint.TopRight,
					MtextAlign.MIDDLE => AttachmentPoint.MiddleCenter,
					MtextAlign.bottomCenter => AttachmentPoint.BottomCenter,
					_ => AttachmentPoint.TopCenter
				};
				transaction.Commit();
			}
		}
		return result;
	}
}
