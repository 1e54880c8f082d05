/*
 * Inserts provision units on selected pipes at a selected wall. StartPreOperation checks that
 * BelviLix is loaded, has the user pick a wall and pipes, and validates materials and geometry. It
 * then stores a ProvisionRequest on the product selection. StartOperation opens the product
 * browser, and StartPostOperation deserializes the chosen product and creates one unit per pipe
 * before saving data to the new objects. The wallSelection and pipeSelection fields and
 * productSelection.CustomData carry state between the three steps, so they must run in that order.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using BelviLix.Plugins.CAD.Utils;

using DalneNex.Connect.AutoCAD.Commands;
using DalneNex.Connect.AutoCAD.Brinebex.Input;
using DalneNex.Connect.AutoCAD.Brinebex.Model;
using DalneNex.Connect.Common;
using DalneNex.Connect.Common.Data;
using DalneNex.Connect.Common.Enums;

using Newtonsoft.Json;

using System.Linq;

using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace DalneNex.Connect.AutoCAD.Brinebex
{
    // The one ACADUtils and XDataUtils of the Connect code (031).
    using ACADUtils = DalneNex.Connect.AutoCAD.Utils.ACADUtils;
    using XDataUtils = DalneNex.Connect.AutoCAD.Utils.XDataUtils;

    public sealed class InsertUnit : InsertCommandBase
    {
        /// <summary>
        /// Filled by SelectWall and SelectPipes in StartPreOperation, then reused by
        /// StartPostOperation to place and record the units.
        /// </summary>
        private WallSelection wallSelection;

        private PipeSelection pipeSelection;

        public InsertUnit()
        {
            // The Brinebex subclass is needed because StartPreOperation casts productSelection to
            // BrinebexProductSelection to set its ProvisionRequest.
            productSelection = new BrinebexProductSelection(GALSARENApp.AllSettings, Info);
            InvokeOnFeatureCreated();
        }

        public static string CommandName => GetCommandName(typeof(InsertUnit));

        public static ConnectFeatureInfo FeatureInfo { get; set; }

        public override string CommandsName => CommandName;

        public override ConnectFeatureInfo Info { get => FeatureInfo; set => FeatureInfo = value; }

        protected override string AppName => GALSARENApp.AllSettings.AppName;

        [Autodesk.AutoCAD.Runtime.CommandMethod("GALSARENBrinebexInsertUnit")]
        public override void Execute()
        {
            base.Execute();
        }

        public override bool StartPreOperation(params object[] parameters)
        {
            try
            {
                if (!BrinebexUtils.IsBelviLixLoaded())
                {
                    ErrorUtils.ShowErrorMessage(Resources.BelviLixNotLoaded, ConnectErrorCode.BelviLixNotLoaded);
                    return false;
                }

                // Short-circuit order applies here: the pipe prompt only appears after a valid
                // wall pick, and materials are only checked once both picks are valid.
                if (!SelectWall() || !SelectPipes() || !BrinebexUtils.PipeSelectionMaterialsAreSupported(pipeSelection))
                {
                    return false;
                }

                // The distance is measured from the pipes to the wall's start point and goes into
                // the request below.
                int distance = BrinebexUtils.CalculateDistance(pipeSelection.Pipes, wallSelection.StartPoint);

                if (!BrinebexUtils.IsPipeSelectionValid(pipeSelection, wallSelection))
                {
                    return false;
                }

                ((BrinebexProductSelection)productSelection).ProvisionRequest = new ProvisionRequest
                {
                    Distance = distance,
                    Thickness = wallSelection.Thickness,
                    Series = pipeSelection.Direction == PipeSelection.PipeDirection.Vertical ? "s" : "h",
                    Pipes = pipeSelection.Pipes
                };

                // The request is attached before Initialize, with series "s" for a vertical pipe
                // run and "h" for any other direction. Initialize's result decides whether the
                // command continues.
                return productSelection.Initialize();
            }
            catch (Exception ex)
            {
                // The Exception alias limits this catch to AutoCAD runtime exceptions.
                ErrorUtils.ShowErrorMessage(ex.Message);
                return false;
            }
        }

        public override bool StartOperation(params object[] parameters)
        {
            productSelection.BrowseProducts();

            // Success means the browser left a chosen product in CustomData, which
            // StartPostOperation then reads as JSON.
            return productSelection.CustomData != null;
        }

        public override bool StartPostOperation(params object[] parameters)
        {
            try
            {
                if (IsCancelled())
                {
                    return false;
                }

                // The chosen product's pipe list is replaced by the pipes the user picked, so each
                // created unit works from the drawing's pipes.
                var data = JsonConvert.DeserializeObject<Provision>(productSelection.CustomData as string);
                data.Pipes = pipeSelection.Pipes;

                var inserter = new ProvisionInserter();

                var sideVector = BrinebexUtils.GetSideVector(pipeSelection, wallSelection);
                // Taken before any unit is created, so GetInstalledObjectHandles below can start
                // from the last object that existed beforehand.
                var objId = ACADUtils.GetLastObjectId();

                foreach (var pipe in pipeSelection.Pipes)
                {
                    var unitLine = new Line3d(pipe.StartPoint, pipe.EndPoint);

                    // The unit's point is the point on the pipe's line closest to the wall's start
                    // point, projected along the selection's rotation vector.
                    var point = unitLine.GetProjectedClosestPointTo(wallSelection.StartPoint, pipeSelection.RotationVector).Point;

                    var vector = unitLine.Direction;
                    // The pipe direction is flipped to agree with the wall direction. For example,
                    // pipe (0,0,-1) against wall (0,0,1) gives a dot product of -1 and becomes
                    // (0,0,1), while a perpendicular pipe keeps its direction.
                    if (vector.DotProduct(wallSelection.Direction) < 0)
                    {
                        vector = -vector;
                    }

                    int thickness = wallSelection.Thickness;

                    // Only the first pipe of the selection gets true for the first-unit argument.
                    inserter.Create(data, point, vector, pipe, thickness, pipe == pipeSelection.Pipes.First(), sideVector);
                }

                // When the drawing had no object before insertion, objId is Null and no data is
                // saved to the new objects.
                if (objId != ObjectId.Null)
                {
                    var handles = ACADUtils.GetInstalledObjectHandles(objId);
                    BrinebexUtils.SaveDataToProvisionObjects(handles, AppName, wallSelection, pipeSelection);
                }

                return true;
            }
            catch (Exception ex)
            {
                ErrorUtils.ShowErrorMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Cancelling returns false without a message; an invalid wall shows a message unless
        /// showErrorMessage is false.
        /// </summary>
        private bool SelectWall(bool showErrorMessage = true)
        {
            wallSelection = new WallInput().Select();
            if (wallSelection.IsCancelled)
            {
                return false;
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

        /// <summary>
        /// Follows the same pattern as SelectWall, but for the pipe pick.
        /// </summary>
        private bool SelectPipes(bool showErrorMessage = true)
        {
            var pipeInput = new PipeInput();
            pipeSelection = pipeInput.Select();

            if (pipeSelection.IsCancelled)
            {
                return false;
            }

            if (!pipeSelection.IsValid)
            {
                if (showErrorMessage)
                {
                    ErrorUtils.ShowInfoMessage(Resources.InvalidPipeSelection);
                }
                return false;
            }

            return true;
        }

        private bool IsCancelled() => productSelection.CustomData == null;
    }
}
