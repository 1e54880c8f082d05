/*
 * Declares builders that turn routing data into WPF Media3D models: main, branch and radiator
 * routes, radiators, rooms, obstacles, a start point, guide lines, utilities and a heatmap. Six
 * methods return a single Model3D and four return a Model3DGroup. Point3D is aliased to the
 * MathNet type, so points are passed in as MathNet values and only the returned models are WPF
 * types.
 */
using MathNet.Spatial.Euclidean;
using SyveRia.Models;
using RadiatorConnections.BL.Models;
using RadiatorConnections.BL.Models.Results;
using RadiatorConnections.UI.Models;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using Point3D = MathNet.Spatial.Euclidean.Point3D;

namespace RadiatorConnections.UI.Interfaces
{
    public interface IWpf3DModelBuilder
    {
        Model3D CreateMainRouteModel(List<Point3D> supplyMainRoute, List<Point3D> returnMainRoute, double mainPipeSize);        
        Model3D CreateBranchRouteModel(List<SingleRadiatorConnectionRouteResult> branchRoutes, double pipeSize);
        Model3D CreateRadiatorRouteModel(List<Radiator> radiators, List<SingleRadiatorConnectionRouteResult> connectionRoutes);
        Model3D CreateRadiatorsModel(List<Radiator> radiators, AutoRouterSpace space);
        Model3DGroup CreateRoomsModel(AutoRouterSpace space);
        Model3DGroup CreateObstacleModel(IEnumerable<Obstacle> obstacles);
        Model3D CreateStartPointModel(Point3D startPoint);
        Model3DGroup CreateGuideLinesModel(List<Line2D> guideLines, double height);
        Model3DGroup CreateUtilities(ViewUtilsParameter parameter);        

        Model3D CreateHeatmap(HeatmapParameter parameter);
    }
}
