/*
 * Triggers two remote dashboard refresh workflows by posting a JSON request with a null body to
 * fixed HTTP trigger endpoints, one per method. Each method returns true once the post completes.
 * Any exception becomes false, so callers get no error detail; with Flurl's defaults this includes
 * non-success status codes as well as network failures.
 */
using Flurl.Http;
using System;
using System.Threading.Tasks;
using UnderfloorHeating.Common.Interfaces;

namespace UnderfloorHeating.Common.Services
{
    public class PowerBiService : IPowerBiService
    {
        public async Task<bool> RefreshUfhRouteDashboardAsync()
        {
            var webHookUrl = "https://prod-79.westeurope.logic.azure.com:443/workflows/<workflow-id>/triggers/manual/paths/invoke?api-version=2016-06-01&sp=%2Ftriggers%2Fmanual%2Frun&sv=1.0&sig=<signature>";
            try
            {
                await webHookUrl.PostJsonAsync(null);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<bool> RefreshRoomShapeDashboardAsync()
        {
            var webHookUrl = "https://prod-75.westeurope.logic.azure.com/workflows/<workflow-id>/triggers/manual/paths/invoke?api-version=2016-06-01&sp=%2Ftriggers%2Fmanual%2Frun&sv=1.0&sig=<signature>";
            try
            {
                await webHookUrl.PostJsonAsync(null);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
