/*
 * Re-fits existing Brinebex provision parts to their pipes after a new product is chosen. The
 * pre-operation stage asks for a wall and provisions and reads the JSON record on each provision
 * to find its pipe. It re-reads those pipes from the drawing or an xref and builds a
 * ProvisionRequest for the product selection. After a product is browsed and chosen, the
 * post-operation stage resizes and moves every provision onto its pipe through the MagiCOM API. It
 * marks each one as a slave, then writes the serialized product data onto one master provision.
 * The post stage reads the wall, pipe and provision fields that the pre stage filled, so both must
 * run on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using BelviLix.Plugins.CAD.Utils;
using BelviLix.Plugins.MagiCOM;
using DalneNex.Connect.AutoCAD.Commands;
using DalneNex.Connect.AutoCAD.Brinebex.Input;
using DalneNex.Connect.AutoCAD.Brinebex.Model;
using DalneNex.Connect.AutoCAD.Brinebex.Serialization;
using DalneNex.Connect.Common;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Enums;
using DalneNex.Connect.Common.Product;
using Newtonsoft.Json;
using BrinebexApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using BrinebexException = Autodesk.AutoCAD.Runtime.Exception;

namespace DalneNex.Connect.AutoCAD.Brinebex
{
    // The one ACADUtils and XDataUtils of the Connect code (031).
    using ACADUtils = DalneNex.Connect.AutoCAD.Utils.ACADUtils;
    using XDataUtils = DalneNex.Connect.AutoCAD.Utils.XDataUtils;

    public class EditUnit : InsertCommandBase
    {
        /// <summary>
        /// These selections are reset by InitEditUnit and filled in StartPreOperation, then read
        /// again in StartPostOperation.
        /// </summary>
        private WallSelection wallSelection;
        private PipeSelection pipeSelection;
        private ProvisionSelection provisionSelection;
        /// <summary>
        /// Holds only the records of provisions whose stored manufacturer matches the configured
        /// one, so it can be shorter than provisionSelection.Provisions.
        /// </summary>
        private List<ProvisionData> provisionsData;

        /// <summary>
        /// Hides the base member with a name derived from this type.
        /// </summary>
        public static new string CommandName => CommandBase.GetCommandName(typeof(EditUnit));
        /// <summary>
        /// Static, so every EditUnit instance reads and writes the same feature info through Info.
        /// </summary>
        public static ConnectFeatureInfo FeatureInfo { get; set; }
        public override string CommandsName => CommandName;
        public override ConnectFeatureInfo Info
        {
            get => FeatureInfo;
            set => FeatureInfo = value;
        }

        public EditUnit()
        {
            // Receives whatever FeatureInfo holds at construction time.
            productSelection = new BrinebexProductSelection(GALSARENApp.AllSettings, Info);
            InvokeOnFeatureCreated();
        }

        protected override string AppName => GALSARENApp.AllSettings.AppName;

        /// <summary>
        /// Pipes in an xref are matched by IFC GUID, local pipes by handle. pipeSelection is null
        /// until ProcessProvisionsData runs, so this must not be read earlier.
        /// </summary>
        private bool UseXref => !string.IsNullOrEmpty(pipeSelection.XrefFile);

        [CommandMethod("GALSARENBrinebexEditUnit")]
        public override void Execute()
        {
            base.Execute();
        }

        /// <summary>
        /// Each step returns false to abort the command. Only BrinebexException is caught here;
        /// other exceptions pass to the caller.
        /// </summary>
        public override bool StartPreOperation(params object[] parameters)
        {
            try
            {
                if (!BrinebexUtils.IsBelviLixLoaded())
                {
                    ErrorUtils.ShowErrorMessage(Resources.BelviLixNotLoaded, ConnectErrorCode.BelviLixNotLoaded);
                    return false;
                }

                InitEditUnit();

                // A cancelled wall pick still counts as success here; ProcessProvisionsData then
                // takes the wall points from the stored provision data.
                if (!SelectWall() || !SelectProvisions())
                {
                    return false;
                }

                if (!ReadDataFromProvisionObjects() || !ProcessProvisionsData())
                {
                    return false;
                }

                if (!BrinebexUtils.PipeSelectionMaterialsAreSupported(pipeSelection))
                {
                    return false;
                }

                var pipeDistance = BrinebexUtils.CalculateDistance(pipeSelection.Pipes, wallSelection.StartPoint);

                if (!BrinebexUtils.IsPipeSelectionValid(pipeSelection, wallSelection))
                {
                    return false;
                }

                // Uses the first non-empty comment among the selected provisions, or an empty
                // string if none has one.
                var comment = string.Empty;
                foreach (var provision in provisionSelection.Provisions.Where(provision => !string.IsNullOrEmpty(provision.Comment)))
                {
                    comment = provision.Comment;
                    break;
                }

                ((BrinebexProductSelection)productSelection).ProvisionRequest = new ProvisionRequest
                {
                    Distance = pipeDistance,
                    Thickness = wallSelection.Thickness,
                    Series = pipeSelection.Direction == PipeSelection.PipeDirection.Horizontal ? "s" : "h",
                    Pipes = pipeSelection.Pipes,
                    Comment = comment
                };

                return productSelection.Initialize();
            }
            catch (BrinebexException se)
            {
                ErrorUtils.ShowErrorMessage(se.Message);
                return false;
            }
        }

        /// <summary>
        /// Succeeds only if browsing left a product in CustomData.
        /// </summary>
        public override bool StartOperation(params object[] parameters)
        {
            productSelection.BrowseProducts();
            return !IsCancelled();
        }

        public override bool StartPostOperation(params object[] parameters)
        {
            try
            {
                if (IsCancelled())
                {
                    return false;
                }

                // CustomData is expected to be the JSON of a Provision. Its pipes are replaced
                // with the pipes read from the drawing, so they are what gets serialized onto the
                // master.
                var provisionData = JsonConvert.DeserializeObject<Provision>(productSelection.CustomData as string);
                provisionData.Pipes = pipeSelection.Pipes;

                ModifyProvisionObjects(provisionData);

                return true;
            }
            catch (BrinebexException se)
            {
                ErrorUtils.ShowErrorMessage(se.Message);
                return false;
            }
        }

        private void ModifyProvisionObjects(Provision provisionData)
        {
            var magiCom = MagiComUtils.GetMagiComUtilsInstance();

            foreach (var provision in provisionSelection.Provisions)
            {
                Pipe pipe;

                // Provisions without a matching manufacturer record got no pipe in
                // ReadDataFromProvisionObjects and are left untouched.
                if (!provision.Pipes.Any())
                {
                    continue;
                }

                try
                {
                    // If the stored pipe is no longer among the selected pipes, First throws and
                    // the catch erases the provision part.
                    pipe = UseXref
                        ? pipeSelection.Pipes.First(p => p.IfcGuid == provision.Pipes.First().IfcGuid)
                        : pipeSelection.Pipes.First(p => p.Handle == provision.Pipes.First().Handle);
                }
                catch
                {
                    magiCom.ErasePart(new AcadHandlesList { provision.Handle });
                    continue;
                }

                // Diameter comes from the product series and the pipe size; length becomes the
                // product thickness.
                magiCom.SetPartAttribute(provision.Handle, "/part/diameter", BrinebexUtils.GetDiameter(provisionData.Series, pipe.Size).ToString());
                magiCom.SetPartAttribute(provision.Handle, "/part/length", provisionData.Thickness.ToString());

                // The current placement is read first because MovePart takes both the old frame
                // and the new one.
                var position = magiCom.GetPartAttribute<Point3D>(provision.Handle, "/part/position/wcs");
                var direction = magiCom.GetPartAttribute<Vector3D>(provision.Handle, "/part/direction/wcs");
                var normal = magiCom.GetPartAttribute<Vector3D>(provision.Handle, "/part/normal/wcs");

                var dir = new Vector3d(direction.X, direction.Y, direction.Z);
                var closestPoint = new Line3d(pipe.StartPoint, pipe.EndPoint).GetClosestPointTo(wallSelection.StartPoint).Point;
                // A product 300 thick in a 250 wall gives 50, so the part is placed 25 back along
                // its direction from the pipe point nearest the wall start and projects 25 past
                // each wall face.
                var distanceFromStartToWallStart = provisionData.Thickness - wallSelection.Thickness;

                Point3d newPosition = closestPoint - (dir * (distanceFromStartToWallStart / 2));

                // Position and direction go through the current UCS matrix; the normal is passed
                // on unchanged.
                if (pipeSelection.TransformToWcs)
                {
                    var transformation = BrinebexApp.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem;
                    newPosition = newPosition.TransformBy(transformation);
                    dir = dir.TransformBy(transformation);
                }

                magiCom.MovePart(new AcadHandlesList { provision.Handle },
                    position, direction, normal, new Point3D(newPosition.X, newPosition.Y, newPosition.Z), new Vector3D(dir.X, dir.Y, dir.Z), normal);

                // Every re-fitted provision is first written as a slave; the master is overwritten
                // after the loop.
                SetSlaveProvisionData(magiCom, provision.Handle, pipe.Handle, pipe.IfcGuid);
            }

            // The master is the provision attached to the first pipe of the sorted pipe selection.
            var masterProvisionHandle = UseXref
                ? provisionSelection.Provisions.Find(pr => pr.Pipes.Any() && pr.Pipes.First().IfcGuid == pipeSelection.Pipes.First().IfcGuid).Handle
                : provisionSelection.Provisions.Find(pr => pr.Pipes.Any() && pr.Pipes.First().Handle == pipeSelection.Pipes.First().Handle).Handle;

            // Looked up again by handle to get the pipe handle and GUID stored on that provision.
            var masterProvision = provisionSelection.Provisions.Find(pr => pr.Handle == masterProvisionHandle);

            SetMasterProvisionData(provisionData, magiCom, masterProvisionHandle, masterProvision.Pipes.First().Handle, masterProvision.Pipes.First().IfcGuid);
        }

        private void SetMasterProvisionData(Provision provisionData, MagiComUtils magiCom, string handle, string pipeHandle, string ifcGuid)
        {
            // store data required for results in "Void Note" field.
            magiCom.SetPartAttribute(handle, "/part/void/note", provisionData.Code + Environment.NewLine + provisionData.Comment);

            // The serialized product data is cut into ChunkSize pieces and stored in order as
            // uservar[0], uservar[1] and so on.
            var data = BrinebexUtils.Split(new ProvisionSerializer().Serialize(provisionData, BrinebexUtils.GetSideVector(pipeSelection, wallSelection)), ProvisionSerializer.ChunkSize).ToList();
            var i = 0;
            foreach (var part in data)
            {
                magiCom.SetPartAttribute(handle, "/part/uservar[" + i++ + "]", part);
            }

            // The master keeps only its own pipe in the saved record, like the slaves.
            BrinebexUtils.SaveDataToProvisionObject(handle, AppName, wallSelection, new List<string> { pipeHandle }, new List<string> { ifcGuid }, pipeSelection.XrefFile);
        }

        private void SetSlaveProvisionData(MagiComUtils magiCom, string handle, string pipeHandle, string pipeIfcGuid)
        {
            // Slaves carry a fixed note and no product code or comment.
            magiCom.SetPartAttribute(handle, "/part/void/note", "Brinebex");

            // Clears the first four uservar slots so a slave carries no serialized product data.
            for (var i = 0; i < 4; i++)
            {
                magiCom.SetPartAttribute(handle, "/part/uservar[" + i + "]", string.Empty);
            }

            BrinebexUtils.SaveDataToProvisionObject(handle, AppName, wallSelection, new List<string> { pipeHandle }, new List<string> { pipeIfcGuid }, pipeSelection.XrefFile);
        }

        /// <summary>
        /// Clears state left over from a previous run of the same instance.
        /// </summary>
        private void InitEditUnit()
        {
            wallSelection = null;
            pipeSelection = null;
            provisionSelection = null;
            provisionsData = null;
        }

        private bool SelectWall(bool showErrorMessage = true)
        {
            wallSelection = new WallInput().Select();

            // Cancelling the wall pick returns true, unlike SelectProvisions where cancelling
            // aborts.
            if (wallSelection.IsCancelled)
            {
                return true;
            }

            if (!wallSelection.IsValid)
            {
                if (showErrorMessage)
                {
                    ErrorUtils.ShowInfoMessage(Resources.InvalidWallSelection);
                }

                return false;
            }
            return true;
        }

        private bool SelectProvisions(bool showErrorMessage = true)
        {
            var provisionInput = new ProvisionInput();
            provisionSelection = provisionInput.Select();

            // A cancelled provision pick returns false, which ends StartPreOperation.
            if (provisionSelection.IsCancelled)
            {
                return false;
            }

            if (!provisionSelection.IsValid)
            {
                if (showErrorMessage)
                {
                    ErrorUtils.ShowInfoMessage(Resources.InvalidProvisionSelection);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Any exception, such as a missing xrecord, bad JSON or empty pipe lists making First
        /// throw, turns into false and aborts the command.
        /// </summary>
        private bool ReadDataFromProvisionObjects()
        {
            try
            {
                provisionsData = new List<ProvisionData>();

                foreach (var provision in provisionSelection.Provisions)
                {
                    var manufacturer = XDataUtils.GetXrecord(provision.Handle, GALSARENApp.AllSettings.AppName, GALSARENApp.AllSettings.XRecordKeyManufacturerName);

                    // Only provisions tagged with the configured manufacturer name are read. Each
                    // gets a Pipe built from the first handle and GUID in its record.
                    if (manufacturer == GALSARENApp.AllSettings.ManufacturerName)
                    {
                        var data = XDataUtils.GetXrecord(provision.Handle, GALSARENApp.AllSettings.AppName, GALSARENApp.AllSettings.XRecordKey);
                        var provisionData = JsonConvert.DeserializeObject<ProvisionData>(data);

                        provisionsData.Add(provisionData);
                        provision.Pipes.Add(new Pipe(provisionData.PipeHandles.First(), provisionData.PipeIfcGuids.First()));
                    }
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        private bool ProcessProvisionsData()
        {
            try
            {
                if ((provisionsData != null) && provisionsData.Any())
                {
                    // The first record supplies the wall points and the xref file for the whole
                    // selection.
                    var provisionData = provisionsData.First();

                    if (wallSelection.IsCancelled)
                    {
                        wallSelection.StartPoint = provisionData.StartPoint;
                        wallSelection.EndPoint = provisionData.EndPoint;
                    }

                    pipeSelection = new PipeSelection
                    {
                        XrefFile = provisionData.XrefFile,
                        Operation = this
                    };

                    var pipesData = new List<Pipe>();

                    if (UseXref)
                    {
                        // Sends one GUID per record, the first of each, to ReadObjectsFromXref
                        // while the xref is open. The result is cast with as, so any other type
                        // comes back as null.
                        var pipeGuids = provisionsData.Select(data => data.PipeIfcGuids.First()).ToList();
                        pipesData = XrefUtils.OpenXref(pipeSelection.XrefFile, ReadObjectsFromXref, pipeGuids) as List<Pipe>;
                    }
                    else
                    {
                        foreach (var data in provisionsData)
                        {
                            // Pipes whose handle no longer yields complete pipe data are dropped
                            // without a message.
                            var pipeData = GetPipeData(data.PipeHandles.First());

                            if (pipeData != null)
                            {
                                pipesData.Add(pipeData);
                            }
                        }
                    }

                    // An empty pipe list ends the command with a message.
                    if (pipesData?.Count < 1)
                    {
                        ErrorUtils.ShowInfoMessage(Resources.BrinebexPipesNotfound);
                        return false;
                    }

                    // The sorted order matters: its first pipe decides the master provision in
                    // ModifyProvisionObjects.
                    pipeSelection.Pipes = BrinebexUtils.SortPipes(ref pipesData);
                    pipeSelection.Distance = PipeSelection.DefaultDistance;

                    pipeSelection.Editor = BrinebexApp.DocumentManager.MdiActiveDocument.Editor;
                }
                else
                {
                    ErrorUtils.ShowInfoMessage(Resources.BrinebexPipesNotfound);
                    return false;
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns a List&lt;Pipe&gt; typed as object to suit the xref callback. An empty or null
        /// GUID list gives an empty list.
        /// </summary>
        private object GetPipeData(List<string> ifcGuids)
        {
            var pipes = new List<Pipe>();

            if ((ifcGuids == null) || (ifcGuids.Count < 1))
            {
                return pipes;
            }

            var pipeCounter = 0;

            // If every selected provision has a pipe handle, pipes are read by those handles for
            // each matching GUID. Otherwise every object in the drawing is scanned for a matching
            // IFC GUID.
            if (provisionSelection.Provisions.All(provision => !string.IsNullOrEmpty(provision.Pipes.First().Handle)))
            {

                // If user has attached pipe handles
                foreach (var provision in provisionSelection.Provisions)
                {
                    foreach (var ifcguid in ifcGuids)
                    {
                        if (provision.Pipes.First().IfcGuid != ifcguid)
                        {
                            continue;
                        }

                        var pipeData = GetPipeData(provision.Pipes.First().Handle);

                        if (pipeData != null)
                        {
                            pipes.Add(pipeData);
                        }
                    }
                }
            }
            else
            {
                // No handles - gets all drawings values
                var handles = ACADUtils.GetAllObjectHandles();

                foreach (var handle in handles)
                {
                    foreach (var ifcGuid in ifcGuids)
                    {
                        if (PipeDataCollector.GetIfcGuid(handle, out var guid) && ifcGuid.Equals(guid))
                        {
                            var pipeData = GetPipeData(handle);

                            if (pipeData != null)
                            {
                                pipes.Add(pipeData);
                                pipeCounter++;
                            }
                        }

                        // The full scan stops as soon as it has found as many pipes as there are
                        // GUIDs; two GUIDs stop it after the second match.
                        if (pipeCounter == ifcGuids.Count)
                        {
                            return pipes;
                        }
                    }
                }
            }

            return pipes;
        }

        /// <summary>
        /// Callback for XrefUtils.OpenXref; a null argument yields an empty string list instead of
        /// pipes.
        /// </summary>
        private object ReadObjectsFromXref(object args)
        {
            if (args != null)
            {
                return GetPipeData(args as List<string>);
            }

            return new List<string>();
        }

        private Pipe GetPipeData(string pipeHandle)
        {
            // The non-short-circuit & runs every collector even after one fails. A Pipe is built
            // only when all of them return true.
            if (true
                & PipeDataCollector.CheckPartClassName(pipeHandle)
                & PipeDataCollector.GetSize(pipeHandle, out var size)
                & PipeDataCollector.GetMaterial(pipeHandle, out var material)
                & PipeDataCollector.GetStartAndEndPoints(pipeHandle, out var startPoint, out var endPoint)
                & PipeDataCollector.GetIfcGuid(pipeHandle, out var ifcGuid)
                )
            {
                return new Pipe(pipeHandle, ifcGuid, Convert.ToInt32(size), material, startPoint, endPoint);
            }

            return null;
        }

        /// <summary>
        /// A null CustomData means no product was chosen in the browser.
        /// </summary>
        private bool IsCancelled()
        {
            return productSelection.CustomData == null;
        }
    }
}
