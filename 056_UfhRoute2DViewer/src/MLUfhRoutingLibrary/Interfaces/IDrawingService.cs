/*
 * Contract for drawing one heating solution against its routing parameters into an output file,
 * with cell types optionally shown.
 */
namespace MLUfhRoutingLibrary.Interfaces
{
    using SyveRia.Extensions;
    using UnderfloorHeating.BL.Models;
    using UnderfloorHeating.Common.Models;

    public interface IDrawingService
    {
        void Draw(
            BranchAndBoundRouteParameters Parameters,
            UnderfloorHeatingSolution Result,
            bool ShowCellTypes,
            string output_file_address);
    }
}
