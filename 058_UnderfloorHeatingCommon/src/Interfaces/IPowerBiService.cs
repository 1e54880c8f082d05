/*
 * Asynchronously requests refreshes of the route and room shape dashboards, each reporting a bool
 * result.
 */
namespace UnderfloorHeating.Common.Interfaces
{
    using System.Threading.Tasks;

    public interface IPowerBiService
    {
        Task<bool> RefreshUfhRouteDashboardAsync();

        Task<bool> RefreshRoomShapeDashboardAsync();
    }
}
