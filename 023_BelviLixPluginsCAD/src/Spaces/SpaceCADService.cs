/*
 * Builds rooms from the AutoCAD drawing: the user draws rectangles or polygons, each outline
 * becomes a Space of closed line curves, and the air and pipe-system products found in that
 * outline below the room height are read into the project. SpaceSelection runs one selection per
 * loop pass and then asks the room selection dialog for the next shape, unless only one room is
 * wanted. AddSpaceObject appends the new space, fetches products for it by its index, and then
 * deletes the temporary outline entities from the drawing. Device placement, update, replacement
 * and deletion are handed to the ventilation service, and ShowInsertProductsView opens the insert
 * dialog only when BelviLix is loaded.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Windows;
using BelviLix.Plugins.Application.ViewModels;
using BelviLix.Plugins.Application.Ventilation;
using BelviLix.Plugins.Application.Views;
using BelviLix.Plugins.CAD.ACAD;
using BelviLix.Plugins.CAD.Utils;
using BelviLix.Plugins.Common;
using BelviLix.Plugins.CAD.Utils;
using BelviLix.Plugins.CAD.Ventilation;
using BelviLix.Plugins.CAD.Properties;
using BelviLix.Plugins.Models;
using static BelviLix.Plugins.Models.CustomerData;
using BelviLix.Plugins.Models.Spaces;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.MagiCOM;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.QPD;
using BelviLix.Plugins.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CoreApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using BelviLix.Plugins.CAD.ACAD;
using SpaceService = BelviLix.Plugins.Services.SpaceService;
using System.Windows.Media.Media3D;
using Line = Autodesk.AutoCAD.DatabaseServices.Line;

namespace BelviLix.Plugins.CAD.Spaces
{
    public class SpaceCADService : SpaceService
    {
        /// <summary>
        /// Shared instance set in the constructor; used for the BelviLix check, part selection in
        /// an area and reading part attributes.
        /// </summary>
        MagiComUtils magiCom;
        /// <summary>
        /// Used by DeleteDevice and product fetching; UpdateDevice and ReplaceDevice use their own
        /// parameter of the same name instead of this field.
        /// </summary>
        VentilationCADService ventilationService;

        public SpaceCADService(VentilationCADService service)
        {
            magiCom = MagiComUtils.GetMagiComUtilsInstance();
            ventilationService = service;
        }

        /// <summary>
        /// Collects rooms until the shape becomes None or the user cancels. Undefined returns null
        /// straight away. A failed room, a cancel or an exception discards every room gathered so
        /// far and returns null.
        /// </summary>
        public override SpaceProject SpaceSelection(string prompt, bool singleOnly = false, RoomSelectionType selType = RoomSelectionType.Undefined, double roomHeight = 0d, SupportedRoomShapes allowedRoomShapes = SupportedRoomShapes.All, bool showErrorMessageForDisallowedShapes = false)
        {
            SpaceProject spaceProject = new SpaceProject();
            try
            {
                while (selType != RoomSelectionType.None)
                {
                    switch (selType)
                    {
                        case RoomSelectionType.Rectangular:
                        {
                            Polyline rectangle = null;
                            // The jig returns the corner points and hands back the drawn polyline
                            // through the out parameter, so it can be deleted once the room is
                            // stored.
                            List<Point3D> rectPoints = JigglerUtils.StartRectangularJig(Resources.FirstCornerSelectText, Resources.SecondCornerSelectText, retry: true, out rectangle);
                            List<Entity> rectangleEntities = new List<Entity>();
                            rectangleEntities.Add(rectangle);

                            // False when the jig gave no points; the whole selection then ends
                            // with null.
                            if (!AddSpaceObject(rectPoints, rectangleEntities, ref spaceProject, roomHeight))
                                return null;

                            break;
                        }
                        case RoomSelectionType.Polygon:
                        {
                            PolygonDraw polygonDraw = new PolygonDraw();
                            List<Point3D> polygonPoints = polygonDraw.StartPolygonDraw(Resources.RoomBorderSelectionText);
                            // Self-crossing outlines are rejected before any space is created.
                            bool isValidOutline = ValidatePolygonForIntersections(polygonDraw.LineEntities);

                            if (!isValidOutline)
                            {
                                MessageBox.Show(Resources.InvalidRoomShapeText, CustomerSpecificData.ApplicationName);
                                // The drawn lines are removed so that the rejected outline does
                                // not stay in the drawing.
                                ACADUtils.DeleteEntities(polygonDraw.LineEntities);
                                return null;
                            }

                            if (!AddSpaceObject(polygonPoints, polygonDraw.LineEntities, ref spaceProject, roomHeight))
                                return null;

                            break;
                        }
                        case RoomSelectionType.Undefined:
                            return null;
                    }

                    if (singleOnly)
                        selType = RoomSelectionType.None;
                    else
                    {
                        // Unsupported shapes are offered unless the allowed shapes are exactly
                        // RectAndPolygon; with the default All this is true.
                        bool allowSelectingUnsupportedRoomTypes = allowedRoomShapes != SupportedRoomShapes.RectAndPolygon;
                        // roomHeight is passed by ref, so the height chosen in the dialog applies
                        // to the next room drawn.
                        selType = VentilationApplication.RoomTypeSelection(ref roomHeight, allowSelectingUnsupportedRoomTypes, false, false);
                    }

                    // Cancelling after several rooms still returns null, not the rooms drawn so
                    // far.
                    if (selType == RoomSelectionType.Cancel)
                        return null;
                }

                return spaceProject;   
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, CustomerSpecificData.ApplicationName);
                return null;
            }
           
        }

        /// <summary>
        /// AutoCAD keeps no spaces of its own: they are the rooms the user selects in the drawing, starting with the
        /// selection type chosen in the room selection dialog. Null when the user cancels.
        /// </summary>
        public override SpaceProject ReadSpacesFromActiveProject()
        {
            double roomHeight = 0d;
            // The height chosen in this first dialog becomes the starting room height for the
            // selection loop.
            RoomSelectionType selType = VentilationApplication.RoomTypeSelection(ref roomHeight, true, false, true);
            return selType == RoomSelectionType.Cancel ? null : SpaceSelection("Select spaces", false, selType, roomHeight);
        }

        /// <summary>
        /// Places the product through the ventilation service (VentilationCADService.PlaceAirDevice). The
        /// result is always an empty string, even on success.
        /// </summary>
        public override string PlaceAirDevice(Space space, AirDevice airDevice, ProductInstance productInstance, VentilationService ventilationService)
        {
            (ventilationService as VentilationCADService)?.PlaceAirDevice(airDevice, productInstance);
            return string.Empty;
        }

        public override string UpdateDevice(AirDeviceInstance origInst, AirDeviceInstance newInst, AirDevice newDevice, VentilationService ventilationService, Space space)
        {
            // Calls the service passed in, not the field set in the constructor.
            ventilationService.UpdateDevice(origInst, newInst, newDevice);
            return string.Empty;
        }

        public override string ReplaceDevice(Space space, ProductInstance origInstance, ProductInstance newInstance, AirDevice newDevice, VentilationService ventilationService)
        {
            // Both instances are cast to AirDeviceInstance; any other ProductInstance type throws
            // InvalidCastException here.
            ventilationService.ReplaceDevice((AirDeviceInstance)origInstance, (AirDeviceInstance)newInstance, newDevice);
            return string.Empty;
        }

        public override bool DeleteDevice(Space space, ProductInstance productInstance)
        {
            // Unlike UpdateDevice and ReplaceDevice, this uses the service given to the
            // constructor.
            return ventilationService.DeleteDevice(productInstance);
        }

        public override bool ShowInsertProductsView(SpaceProject customerSpaceProject, object viewConfig = null, List<BelviLixProjectSystem> selectedSystems = null, PlatformSettings settings = null)
        {
           
            // The view opens only when BelviLix is loaded; the number is passed to
            // IsBelviLixLoaded as-is. Only the first space's instances are checked.
            if (magiCom.IsBelviLixLoaded(20130400))
            {
                // viewConfig must be null or an InsertProductsViewConfig; any other type throws
                // here.
                InsertProductsViewConfig insertConfig = (InsertProductsViewConfig)viewConfig;
                // Indexes the first space directly, so an empty SpaceList throws
                // ArgumentOutOfRangeException.
                List<ProductInstance> prodToDisplay = customerSpaceProject.SpaceList[0].ProductInstances;

                if (insertConfig != null && insertConfig.ShowProductsToDelete == false)
                {
                    // True when every instance is a Delete, or when the list is empty. With
                    // deletions hidden there is nothing to show, so all instances are marked
                    // executable and true is returned without opening a dialog.
                    if (!prodToDisplay.Exists(prod => prod.Operation != ProductInstance.OperationType.Delete))
                    {
                        prodToDisplay.ForEach(prod => prod.CanExecuteOperation = true);
                        return true;
                    }
                }

                // ShowDialog returns bool?; a null result counts as false through
                // GetValueOrDefault.
                bool? result = false;

                // Both branches build the model from the same arguments; the flag only picks the
                // newer or older view and model.
                if (CustomerSpecificData.UseNewInsertProductsView)
                {
                    var model = new InsertProductsViewModelNew(customerSpaceProject, CADSystemsService.GetVentilationSystems(), CADSystemsService.GetPipingHeatingAndCoolingSystems(), insertConfig, selectedSystems, settings, true)
                    {
                        IsAutoCad = true
                    };                            
                        
                    var insertProductsView = new InsertProductsViewNew(model);
                    result = insertProductsView.ShowDialog();
                }
                else
                {
                    var model = new InsertProductsViewModel(customerSpaceProject, CADSystemsService.GetVentilationSystems(), CADSystemsService.GetPipingHeatingAndCoolingSystems(), insertConfig, selectedSystems, settings, true)
                    {
                        IsAutoCad = true
                    };

                    var insertProductsView = new InsertProductsView(model);
                    result = insertProductsView.ShowDialog();
                }
                return result.GetValueOrDefault();
                               
            }
            // Without BelviLix loaded no dialog opens and false is returned.
            return false;

        }

        /// <summary>
        /// Copies the user code of a product already in the BelviLix project to every space
        /// instance with that family ID.
        /// </summary>
        private void CheckIfProductsAlreadyAddedToMcProject(SpaceProject project)
        {
            foreach (AirDevice device in project.AirDevices)
            {
                string userCode = magiCom.FindProductInBelviLixProject(device.Class, device.ID);
                // If product is found in BelviLix project
                if (!string.IsNullOrEmpty(userCode))
                {
                    // Find all space product instances with this family id. 
                    // It is almost certain that only one product instace is found,
                    // but to be safe I used list also here...
                    foreach (var space in project.SpaceList)
                    {
                        // Matches by family ID; every matching instance in every space gets the
                        // same user code.
                        var insts = space.ProductInstances.FindAll(prod => prod.FamilyId == device.ID);
                        if (insts.Count > 0)
                        {
                            insts.ForEach(inst => inst.UserCode = userCode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false only for null or empty points. A failed entity deletion throws, and
        /// SpaceSelection turns that into a message and null.
        /// </summary>
        private bool AddSpaceObject(List<Point3D> polygonPoints, List<Entity> entities, ref SpaceProject project, double roomHeight)
        {
            if (polygonPoints != null && polygonPoints.Count > 0)
            {
                var space = CreateSpaceObject(polygonPoints, roomHeight);
                project.SpaceList.Add(space);
                // The new space is the last in the list. For example, the second room drawn is
                // fetched with index 1.
                bool fetchSuccess = FetchProductsWithinArea(polygonPoints, ref project, project.SpaceList.Count - 1);
                if (fetchSuccess)
                {
                    // Delete DB resectangle so that it is not saved to file.
                    if (ACADUtils.DeleteEntities(entities))
                        return true;
                    else
                        throw new Exception("Failed to delete the area selection entities.");
                }
            }
            return false;
        }

        /// <summary>
        /// Checks every ordered pair of distinct lines. Crossings at the subject line's own start
        /// or end point, such as shared corners, are allowed; any other crossing makes the outline
        /// invalid. A square is valid, while a bow-tie whose edges cross mid-span is not. Each
        /// entity must be a Line, or the cast throws.
        /// </summary>
        private bool ValidatePolygonForIntersections(List<Entity> entities)
        {
            Point3dCollection intersectionPoints = new Point3dCollection();
            for (int i = 0; i < entities.Count; i++)
            {
                Line subjectLine = (Line)entities[i];
                for (int j = 0; j < entities.Count; j++)
                {
                    if (i != j)
                    {
                        // ExtendNone counts only crossings within the drawn segments, not on their
                        // extensions.
                        subjectLine.IntersectWith(entities[j], Intersect.ExtendNone, intersectionPoints, IntPtr.Zero, IntPtr.Zero);
                        if (intersectionPoints.Count > 0)
                        {
                            foreach (Point3d intersection in intersectionPoints)
                            {
                                if (!subjectLine.StartPoint.IsEqualTo(intersection, Tolerance.Global) && !subjectLine.EndPoint.IsEqualTo(intersection, Tolerance.Global))
                                {
                                        return false;
                                }
                            }
                            // The collection is reused across pairs, so it is emptied before the
                            // next pair adds its points.
                            intersectionPoints.Clear();
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Turns n points into n line curves and closes the outline with an edge from the last
        /// point back to the first. Four corners p0 to p3 give p0-p1, p1-p2, p2-p3 and p3-p0. A
        /// single point gives one curve from itself to itself. Every space gets the fixed name
        /// "Room".
        /// </summary>
        private Models.Spaces.Space CreateSpaceObject(List<Point3D> areaPoints, double heightLevel)
        {
            var space = new Models.Spaces.Space();
            space.Height = heightLevel;
            space.Name = "Room";

            for (int i = 0; i < areaPoints.Count; i++)
            {
                if (i == areaPoints.Count - 1)
                {
                    SpaceCurve curve = new SpaceCurve();
                    curve.StartPoint = areaPoints[i];
                    curve.EndPoint = areaPoints[0];
                    curve.Type = "Line";
                    space.Curves.Add(curve);
                }
                else
                {
                    SpaceCurve curve = new SpaceCurve();
                    curve.StartPoint = areaPoints[i];
                    curve.EndPoint = areaPoints[i + 1];
                    curve.Type = "Line";
                    space.Curves.Add(curve);
                }

            }

            return space;
        }

        /// <summary>
        /// Returns false only for null or empty points; otherwise it reads the products into the
        /// project and the indexed space and returns true.
        /// </summary>
        private bool FetchProductsWithinArea(List<Point3D> points, ref SpaceProject project, int activeSpaceIndex)
        {
            if (points != null && points.Count > 0)
            {
                // Device parts and component parts are selected separately in the outline, then
                // merged into one handle list.
                AcadHandlesList airProducts = new AcadHandlesList(magiCom.SelectPart(points, "MAGIPathwayDevice", " CP "));
                AcadHandlesList pipeSystemProducts = new AcadHandlesList(magiCom.SelectPart(points, "MAGIPathwayComponent", " CP "));

                airProducts.Add(pipeSystemProducts);
                List<string> productHandles = new List<string>();
                productHandles.AddRange(airProducts);

                // The selection also returns inner parts of the product somehow, so they need to be sorted out.
                productHandles = ventilationService.FilterOutSubPartHandles(productHandles);

                // Only accept products that are inside the space.
                Models.Spaces.Space space = project.SpaceList[activeSpaceIndex];
                // Products whose WCS position Z lies above the room height are dropped. With
                // height 2.7, a product at Z 3.0 is removed and one at 2.5 is kept. With the
                // default height 0, anything above Z 0 is removed.
                productHandles.RemoveAll(handle => magiCom.GetPartAttribute<Point3D>(handle, "/part/position/wcs").Z > space.Height);
                // Fills project.AirDevices and this space's ProductInstances from the remaining
                // handles.
                ventilationService.ReadProducts(productHandles, project.AirDevices, space.ProductInstances);

                return true;
            }
            return false;
        }
    }
}
